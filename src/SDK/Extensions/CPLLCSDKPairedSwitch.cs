using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Platform;
using SOLNOTEC.SDK.Platform.Definitions;

namespace SOLNOTEC.SDK.Extensions
{
    /// <summary>
    /// A switch in the host paired with one relay device: on while the device is on; a trigger
    /// toggles the device.
    /// </summary>
    public class CPLLCSDKPairedSwitch : CPLLCSDKPlatformExtension
    {
        private const int pollSeconds = 60;
        private readonly SOLNOTECRelayDevice device;

        /// <summary>
        /// The form PlatformPair creates: the labels are the device's name.
        /// </summary>
        public CPLLCSDKPairedSwitch(CPLLCSDKPlatform owner, SOLNOTECRelayDevice device, bool testing) : this(owner, device, testing, device.Name, device.Name, device.Name) { }

        public CPLLCSDKPairedSwitch(CPLLCSDKPlatform owner, SOLNOTECRelayDevice device, bool testing, string label, string description, string actionLabel) : base(owner, device.ID)
        {
            this.device = device;
            Label = label;
            Description = description;
            ActionLabel = actionLabel;
            UxCategory = DeviceUxCategory.Switch;
            onDebuggingStateChange(testing);
            // Polls only a device that nobody else keeps current.
            if (device.hasPolling) startPolling(pollSeconds, Update);
        }

        public string Name => device.Name;
        public string Label { get; }
        public string Description { get; }
        public string ActionLabel { get; }
        public bool State { get; private set; }
        public bool isAvailable { get; private set; }

        public override void Update() => updateDevice(device);

        public override void updateDevice(SOLNOTECBaseDevice device)
        {
            onConsole?.Invoke("CPLLCSDKPairedSwitch : updateDevice - " + device.Name + " - " + device.isOn);
            State = device.isOn;
            isAvailable = device.isAvailable;
            onUpdate();
        }

        /// <summary>
        /// Toggles the device: open when it is on, closed when it is off.
        /// </summary>
        public override void Trigger(string user)
        {
            onConsole?.Invoke("CPLLCSDKPairedSwitch : Trigger - " + device.Name + " - " + user + " - enabled " + isEnabled);
            if (!isEnabled) return;
            if (device.isOn) device.setOpen();
            else device.setClose();
        }
    }
}
