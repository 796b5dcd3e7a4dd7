using Crestron.DeviceDrivers.EntityModel.Data;
using System;

namespace SOLNOTEC.SDK.Platform
{
    /// <summary>
    /// Console text from an extension.
    /// </summary>
    public delegate void sendString(string message);

    /// <summary>
    /// An exception from an extension, with the area it occurred in.
    /// </summary>
    public delegate void sendException(string area, Exception ex);

    /// <summary>
    /// The last value applied for one configuration item.
    /// </summary>
    public class CPLLCSDKBuffer
    {
        public DriverEntityValue? Value { get; set; }

        /// <summary>
        /// True when the last apply gave this item a different value.
        /// </summary>
        public bool Changed { get; set; }
    }
}

namespace SOLNOTEC.SDK.Platform.Definitions
{
    /// <summary>
    /// How the host shows a paired device.
    /// </summary>
    public enum DeviceUxCategory { Switch }
}

namespace SOLNOTEC.SDK.Platform.Interfaces
{
    /// <summary>
    /// What the host calls on a paired device.
    /// </summary>
    public interface IPlatformDevice
    {
        void Link();
        void Trigger(string user);
        void onLicenseStateChanged(bool state);
    }

    /// <summary>
    /// What the platform calls on its extensions.
    /// </summary>
    public interface IPlatformExtension
    {
        void Update();
        void updateDevice(BaseClass.SOLNOTECBaseDevice device);
        void onDebuggingStateChange(bool state);
        void onPlatformDisconnect();
    }
}
