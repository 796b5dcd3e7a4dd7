using System;
using System.Collections.Generic;

namespace SOLNOTEC.SDK.Platform
{
    
    /// <summary>
    /// Extension that shares the owning platform's polling scheduler and thread error handler, and
    /// reports console text and exceptions through its own events.
    /// </summary>
    public class CPLLCSDKPlatformExtension : Extension.CPLLCSDKExtensionBase, Interfaces.IPlatformDevice, Interfaces.IPlatformExtension
    {

        #region Events

        /// <summary>
        /// Fires when a console debug messages is sent.
        /// </summary>
        public event sendString onExtensionConsole;

        /// <summary>
        /// Fires when an error has occurred.
        /// </summary>
        public event sendException onExtensionException;

        #endregion

        #region Variables and Objects

        private CPLLCSDKPlatform owner;
        private Definitions.DeviceUxCategory uxCategory;
        private bool applied;

        /// <summary>
        /// Fires when the configuration items have been applied.
        /// </summary>
        internal Action<CPLLCSDKPlatformExtension> onApplied;

        /// <summary>
        /// Recreates the extension.
        /// </summary>
        protected internal Func<bool, Interfaces.IPlatformExtension> remake;

        #endregion

        #region Constructors, Destructors and Finalizers

        /// <summary>
        /// The owner is dereferenced in the base call before the try block runs, so a null owner
        /// throws out of the constructor and is not reported through onException.
        /// </summary>
        protected CPLLCSDKPlatformExtension(CPLLCSDKPlatform owner, string id) : base(owner.pollingScheduler(), owner.onThreadError(), id)
        {
            try
            {
                _owner = owner;
                // Console output goes to onExtensionConsole, so nothing is printed until a
                // listener subscribes.
                onConsole = toExtensionConsole;
                // Starts licensed and enabled; a later onLicenseStateChanged(false) is what moves
                // it to the expired path.
                Settings.isExtension = false;
                isLicensed = true;
                isEnabled = true;
            }
            catch (Exception ex)
            {
                onException("CPLLCSDKPlatformExtension : Constructor", ex);
            }
        }

        #endregion

        #region Methods, Delegates and Functions

        internal CPLLCSDKPlatform _owner  { get => owner; private set => owner = value; }

        /// <summary>
		/// UX device category.
		/// </summary>
        public Definitions.DeviceUxCategory UxCategory { get => uxCategory; set => uxCategory = value; }

        /// <summary>
        /// Check if the required interface objects are available.
        /// </summary>
        public bool hasApplied { get => applied; }

        /// <summary>
        /// Set just before onApplied fires, so a handler that reads hasApplied already sees true.
        /// </summary>
        internal void _hasApplied(bool state) => applied = state;

        private void toExtensionConsole(string message)
        {
            onExtensionConsole?.Invoke(message);
        }

        #endregion

        #region Exceptions

        /// <summary>
		/// Handles the exception error reporting
		/// </summary>
		/// <param name="area">Area the exception occurred</param>
		/// <param name="ex">Exception thrown to be handled</param>
        public override void onException(string area, Exception ex)
        {
            // Exceptions are only forwarded; with no subscriber they are dropped silently.
            onExtensionException?.Invoke(area, ex);
        }

        /// <summary>
		/// Forcefully updates the values.
		/// </summary>
		public virtual void Update()
        {
            onUpdate();
        }

        /// <summary>
        /// Links the device using provided credentials.
        /// </summary>
        public virtual void Link()
        {

        }

        /// <summary>
        /// Triggers the device manually using the simple contract.
        /// </summary>
        public virtual void Trigger(string user)
        {

        }

        /// <summary>
        /// Interface for monitoring updates from the device being handled through the platform.
        /// </summary>
        /// <param name="device"></param>
        public virtual void updateDevice(BaseClass.SOLNOTECBaseDevice device)
        {

        }
		
        #endregion

        #region States

        /// <summary>
        /// Called when a debug state change has requested for the device.
        /// </summary>
        /// <param name="state"></param>
        public virtual void onDebuggingStateChange(bool state)
        {
            isTesting = state;
            // Both the instance flag and Settings are updated so the two testing states stay in
            // step.
            Settings.isTesting = state;
        }

        /// <summary>
        /// Triggered when the platform has disconnected the polling from all threads.
        /// </summary>
        public virtual void onPlatformDisconnect()
        {
            stopPolling();
        }
		
        #endregion

        #region SDK Base Contracts Overridden

        /// <summary>
        /// Used to determine when to stop polling; typically when the platform disconnects.
        /// </summary>
        public override object pollingScope { get => owner; }

        /// <summary>
        /// Marks the extension as applied and notifies the owner before the base class processes
        /// the values, so onApplied handlers run ahead of the base handling.
        /// </summary>
        protected override Crestron.DeviceDrivers.SDK.EntityModel.ConfigurationItemErrors ApplyConfigurationItems(Crestron.DeviceDrivers.SDK.EntityModel.DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, Crestron.DeviceDrivers.EntityModel.Data.DriverEntityValue?> values)
        {
            _hasApplied(true);
            onApplied?.Invoke(this);

            return base.ApplyConfigurationItems(action, stepId, values);
        }
		
        #endregion

        #region Payload License Check

        /// <summary>
        /// Receives confirmation license state has changed.
        /// </summary>
        /// <param name="state"></param>
        public void onLicenseStateChanged(bool state)
        {
            onConsole?.Invoke(string.Format($"CPLLCSDKPlatformExtension : onLicenseStateChanged - Received State: {state}"));
            isLicensed = state;

            // A false state calls onLicenseExpired and a true state calls onIsLicensed, including
            // when the state is unchanged.
            if (!isLicensed) onLicenseExpired();
            else onIsLicensed();
        }
        #endregion
    }
}
