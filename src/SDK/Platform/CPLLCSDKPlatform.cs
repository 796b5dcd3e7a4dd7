using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.SimplSharp;
using SOLNOTEC.BaseClass;
using SOLNOTEC.License;
using SOLNOTEC.SDK.Extension;
using SOLNOTEC.SDK.Platform.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using static Crestron.DeviceDrivers.SDK.EntityModel.DataDrivenConfigurationController;

namespace SOLNOTEC.SDK.Platform
{
    /// <summary>
    /// Base of a driver platform: keeps the installer's values, the errors to report back, the
    /// paired extensions, the shared polling and the debug switch of the driver's assembly.
    /// </summary>
    public abstract class CPLLCSDKPlatform : ICPLLCOwner, IDisposable
    {
        private readonly Dictionary<string, CPLLCSDKBuffer> buffers = new Dictionary<string, CPLLCSDKBuffer>();
        private readonly Queue<string> queues = new Queue<string>();
        private readonly ConfigurationItemErrors errors = new ConfigurationItemErrors();
        private readonly Dictionary<string, IPlatformExtension> paired = new Dictionary<string, IPlatformExtension>();
        private readonly CPLLCSDKPollingScheduler scheduler = new CPLLCSDKPollingScheduler();
        private readonly SOLNOTECDebugSwitch debugSwitch;
        private CPLLCIO transport;
        private Timer retry;

        /// <summary>
        /// Console messaging callback; set while in testing mode.
        /// </summary>
        public Action<string> onConsole;

        protected CPLLCSDKPlatform(DriverControllerCreationArgs args, DriverImplementationResources resources, SOLNOTECBaseDevice device, string type, string name)
        {
            Device = device;
            Type = type;
            Name = name;
            debugSwitch = new SOLNOTECDebugSwitch(GetType().Assembly, name, false);
            debugSwitch.onException = onException;
            debugSwitch.onChanged = _ => handleDebug();
            debugSwitch.Start();
        }

        public SOLNOTECBaseDevice Device { get; }
        public string Type { get; }
        public string Name { get; }

        /// <summary>
        /// Seconds before a failed link is tried again.
        /// </summary>
        public int linkRetrySeconds { get; set; } = 30;

        public DataDrivenConfigurationController ConfigurationController { get; protected set; }

        #region Console and errors

        public bool isTestingMode() => debugSwitch.isOn;

        /// <summary>
        /// Writes a console line and logs it, while in testing mode.
        /// </summary>
        public void toConsole(string message)
        {
            if (isTestingMode()) debugSwitch.Log(message);
        }

        public virtual void onException(string area, Exception ex) => CrestronConsole.PrintLine(Name + " / " + area + " : " + ex.Message);

        public void onError(string message) => CrestronConsole.PrintLine(Name + " / " + message);

        public Action<string, Exception> onThreadError() => onException;

        public CPLLCSDKPollingScheduler pollingScheduler() => scheduler;

        /// <summary>
        /// Follows the debug switch: console lines on or off, for the platform and its extensions.
        /// </summary>
        protected virtual void handleDebug()
        {
            onConsole = isTestingMode() ? toConsole : null;
            foreach (IPlatformExtension extension in getConfiguredDevices()) extension.onDebuggingStateChange(isTestingMode());
        }

        #endregion

        #region Configuration

        protected IDictionary<string, CPLLCSDKBuffer> getBuffers() => buffers;

        protected Queue<string> getQueues() => queues;

        protected void setTransportResource(CPLLCIO resource) => transport = resource;

        public CPLLCIO getTransportResource() => transport;

        /// <summary>
        /// Keeps each applied value, marking it Changed when it differs from the one before.
        /// </summary>
        protected virtual ConfigurationItemErrors ApplyConfigurationItems(ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            lock (errors) errors.Clear();
            foreach (CPLLCSDKBuffer buffer in buffers.Values) buffer.Changed = false;
            foreach (KeyValuePair<string, DriverEntityValue?> value in values ?? new Dictionary<string, DriverEntityValue?>())
            {
                if (!buffers.TryGetValue(value.Key, out CPLLCSDKBuffer buffer)) buffers[value.Key] = buffer = new CPLLCSDKBuffer { Changed = true };
                else buffer.Changed = !Equals(buffer.Value, value.Value);
                buffer.Value = value.Value;
            }
            return handleApplyConfigurationItemsReturn();
        }

        /// <summary>
        /// The errors reported since the last apply; null when there are none.
        /// </summary>
        protected ConfigurationItemErrors handleApplyConfigurationItemsReturn()
        {
            lock (errors)
            {
                if (errors.Count == 0) return null;
                ConfigurationItemErrors copy = new ConfigurationItemErrors();
                foreach (KeyValuePair<string, string> error in errors) copy[error.Key] = error.Value;
                return copy;
            }
        }

        protected void invalidIPAddress()
        {
            lock (errors) errors[CPLLCIO.AddressId] = "No gateway answers at this address.";
        }

        protected void invalidUsernamePassword()
        {
            lock (errors) errors[CPLLCIO.UsernameId] = errors[CPLLCIO.PasswordId] = "The username or password is not accepted.";
        }

        #endregion

        #region Linking

        /// <summary>
        /// Tries the link again later, on a timer; the caller goes on at once.
        /// </summary>
        protected void linkAgain(Action link)
        {
            toConsole("CPLLCSDKPlatform : linkAgain - " + linkRetrySeconds);
            Interlocked.Exchange(ref retry, new Timer(_ => link(), null, linkRetrySeconds * 1000, Timeout.Infinite))?.Dispose();
        }

        /// <summary>
        /// Cancels a pending retry.
        /// </summary>
        protected void linkDone() => Interlocked.Exchange(ref retry, null)?.Dispose();

        /// <summary>
        /// The link has ended: every paired extension shows its device again.
        /// </summary>
        protected void onEnd()
        {
            foreach (IPlatformExtension extension in getConfiguredDevices()) extension.Update();
        }

        #endregion

        #region Paired devices

        public List<IPlatformExtension> getConfiguredDevices()
        {
            lock (paired) return paired.Values.ToList();
        }

        protected bool filterPairedDevice(SOLNOTECBaseDevice device)
        {
            lock (paired) return paired.ContainsKey(device.ID);
        }

        /// <summary>
        /// Keeps the extension for its device, hooks its console and exceptions, and shows the device's state.
        /// </summary>
        protected void establishPairedDevice(CPLLCSDKPlatformExtension extension, SOLNOTECBaseDevice device, Definitions.DeviceUxCategory category)
        {
            toConsole("CPLLCSDKPlatform : establishPairedDevice - " + device.ID);
            extension.UxCategory = category;
            extension.onExtensionConsole += toConsole;
            extension.onExtensionException += onException;
            extension.onApplied = _ => _.updateDevice(device);
            lock (paired) paired[device.ID] = extension;
            extension.updateDevice(device);
        }

        /// <summary>
        /// A device has changed: its paired extension shows it.
        /// </summary>
        protected void onUpdate(SOLNOTECBaseDevice device)
        {
            IPlatformExtension extension;
            lock (paired) paired.TryGetValue(device.ID, out extension);
            extension?.updateDevice(device);
        }

        #endregion

        public virtual void Dispose()
        {
            linkDone();
            foreach (IPlatformExtension extension in getConfiguredDevices()) extension.onPlatformDisconnect();
            scheduler.Stop(this);
            debugSwitch.Dispose();
        }
    }
}
