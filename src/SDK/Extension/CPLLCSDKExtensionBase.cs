using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel;
using System;
using System.Collections.Generic;
using static Crestron.DeviceDrivers.SDK.EntityModel.DataDrivenConfigurationController;

namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// Flags an extension keeps for the host.
    /// </summary>
    public class CPLLCSDKExtensionSettings
    {
        public bool isExtension { get; set; }
        public bool isTesting { get; set; }
    }

    /// <summary>
    /// Base of an extension the host shows: its licence and testing state, its own configuration
    /// controller and its polling on the owner's shared scheduler.
    /// </summary>
    public class CPLLCSDKExtensionBase
    {
        private readonly CPLLCSDKPollingScheduler scheduler;
        private readonly Action<string, Exception> threadErrorHandler;

        protected CPLLCSDKExtensionBase(CPLLCSDKPollingScheduler scheduler, Action<string, Exception> threadErrorHandler, string id)
        {
            this.scheduler = scheduler;
            this.threadErrorHandler = threadErrorHandler;
            Id = id;
            ConfigurationController = new DelegateDataDrivenConfigurationController(new ConfigurationControllerArgs(), ApplyConfigurationItems, null, null);
        }

        public string Id { get; }

        /// <summary>
        /// Console messaging callback
        /// </summary>
        public Action<string> onConsole;

        /// <summary>
        /// Fires when the values the host shows have changed.
        /// </summary>
        public event Action<CPLLCSDKExtensionBase> onValuesChanged;

        public CPLLCSDKExtensionSettings Settings { get; } = new CPLLCSDKExtensionSettings();
        public bool isLicensed { get; set; }
        public bool isEnabled { get; set; }
        public bool isTesting { get; set; }

        public DataDrivenConfigurationController ConfigurationController { get; }

        public virtual void onException(string area, Exception ex) => threadErrorHandler?.Invoke(area, ex);

        /// <summary>
        /// Tells the host the values have changed.
        /// </summary>
        protected void onUpdate() => onValuesChanged?.Invoke(this);

        /// <summary>
        /// The scope this extension's polling runs under.
        /// </summary>
        public virtual object pollingScope { get => this; }

        protected void startPolling(int seconds, Action poll) => scheduler.Start(pollingScope, seconds, poll, threadErrorHandler);

        public void stopPolling() => scheduler.Stop(pollingScope);

        protected virtual ConfigurationItemErrors ApplyConfigurationItems(ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values) => null;

        /// <summary>
        /// Disables the extension: its commands no longer reach the device.
        /// </summary>
        protected virtual void onLicenseExpired()
        {
            onConsole?.Invoke("CPLLCSDKExtensionBase : onLicenseExpired - " + Id);
            isEnabled = false;
        }

        protected virtual void onIsLicensed()
        {
            onConsole?.Invoke("CPLLCSDKExtensionBase : onIsLicensed - " + Id);
            isEnabled = true;
        }
    }
}
