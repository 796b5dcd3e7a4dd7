using System;

namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// A device as the driver knows it: identity, availability and on state.
    /// </summary>
    public class SOLNOTECBaseDevice
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string URL { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public bool isAvailable { get; set; }
        public bool isOn { get; set; }
        public bool isInitialized { get; set; }
        public bool hasTransition { get; set; }
        /// <summary>
        /// Whether whoever shows this device polls it for its state.
        /// </summary>
        public bool hasPolling { get; set; } = true;

        /// <summary>
        /// Console messaging callback
        /// </summary>
        public Action<string> onConsole;
        /// <summary>
        /// Exception callback
        /// </summary>
        public Action<string, Exception> onException;
    }

    /// <summary>
    /// Positions of a relay device.
    /// </summary>
    public enum SOLNOTECMoveState { Open, Closed }

    /// <summary>
    /// A device driven by opening and closing.
    /// </summary>
    public class SOLNOTECRelayDevice : SOLNOTECBaseDevice
    {
        public SOLNOTECMoveState state { get; set; } = SOLNOTECMoveState.Closed;

        public virtual void setOpen() => state = SOLNOTECMoveState.Open;

        public virtual void setClose() => state = SOLNOTECMoveState.Closed;
    }

    /// <summary>
    /// A device shown as a list of buttons.
    /// </summary>
    public class SOLNOTECListButtonsDevice : SOLNOTECBaseDevice
    {
        public string coverType { get; set; }
    }
}
