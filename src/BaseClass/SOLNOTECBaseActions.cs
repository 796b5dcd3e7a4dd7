using System;

namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// A client of a device at an address, reporting what it finds and what goes wrong through its callbacks.
    /// </summary>
    public class SOLNOTECBaseActions : IDisposable
    {
        public string Address { get; set; } = string.Empty;

        public Action<string> onConsole;
        public Action<string, Exception> onException;
        public Action<string> onError;
        public Action onInvalidIP;
        public Action onInvalidConnection;
        public Action onInvalidLogin;
        public Action onInvalidToken;
        /// <summary>
        /// Fires once for each device found.
        /// </summary>
        public Action<SOLNOTECBaseDevice> onAdd;
        /// <summary>
        /// Fires when a known device has changed.
        /// </summary>
        public Action<SOLNOTECBaseDevice> onUpdate;

        /// <summary>
        /// Stops reporting devices.
        /// </summary>
        public virtual void Dispose()
        {
            onAdd = null;
            onUpdate = null;
        }
    }
}
