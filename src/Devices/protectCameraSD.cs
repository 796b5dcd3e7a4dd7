using System.Collections.Generic;

namespace SOLNOTEC.Devices
{
    /// <summary>
    /// Serialization wrapper that represents the contents of a UniFi Protect Cameras
    /// </summary>
	public class protectCameraSD
	{
        /// <summary>
        /// Detection types currently enabled; compare featureFlags.smartDetectTypes for the
        /// supported set.
        /// </summary>
        private List<string> _objectTypes;
        private List<string> _audioTypes;

        /// <summary>
        /// protectCameraSD
        /// </summary>
        public protectCameraSD() { }
        /// <summary>
        /// objectTypes
        /// </summary>
        public List<string> objectTypes
        {
            get
            {
                return this._objectTypes;
            }
            set
            {
                this._objectTypes = value;
            }
        }
        /// <summary>
        /// audioTypes
        /// </summary>
        public List<string> audioTypes
        {
            get
            {
                return this._audioTypes;
            }
            set
            {
                this._audioTypes = value;
            }
        }
    }
}
