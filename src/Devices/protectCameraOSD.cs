/*
 * Holds a camera's on-screen display options, reached through ProtectCamera.osdSettings, as four
 * booleans and one location string behind get/set properties. The booleans start false and
 * overlayLocation starts null, and no setter checks its value.
 */
namespace SOLNOTEC.Devices
{
    /// <summary>
    /// Serialization wrapper that represents the contents of a UniFi Protect Cameras
    /// </summary>
	public class protectCameraOSD
	{
        /// <summary>
        /// False by default, so an object with nothing assigned reports every overlay as off.
        /// </summary>
        private bool _isNameEnabled;
        private bool _isDateEnabled;
        private bool _isLogoEnabled;
        private bool _isDebugEnabled;
        /// <summary>
        /// Free-form string; no list of allowed locations is enforced, so any text, an empty string
        /// or null is kept.
        /// </summary>
        private string _overlayLocation;

        /// <summary>
        /// protectCameraOSD
        /// </summary>
        public protectCameraOSD() { }
        /// <summary>
        /// isNameEnabled
        /// </summary>
        public bool isNameEnabled
        {
            get
            {
                return this._isNameEnabled;
            }
            set
            {
                this._isNameEnabled = value;
            }
        }
        /// <summary>
        /// isDateEnabled
        /// </summary>
        public bool isDateEnabled
        {
            get
            {
                return this._isDateEnabled;
            }
            set
            {
                this._isDateEnabled = value;
            }
        }
        /// <summary>
        /// isLogoEnabled
        /// </summary>
        public bool isLogoEnabled
        {
            get
            {
                return this._isLogoEnabled;
            }
            set
            {
                this._isLogoEnabled = value;
            }
        }
        /// <summary>
        /// isDebugEnabled
        /// </summary>
        public bool isDebugEnabled
        {
            get
            {
                return this._isDebugEnabled;
            }
            set
            {
                this._isDebugEnabled = value;
            }
        }
        /// <summary>
        /// overlayLocation
        /// </summary>
        public string overlayLocation
        {
            get
            {
                return this._overlayLocation;
            }
            set
            {
                this._overlayLocation = value;
            }
        }
    }
}
