using System.Collections.Generic;
using System.Linq;

namespace SOLNOTEC.Devices
{
    /// <summary>
    /// Serialization wrapper that represents the contents of a UniFi Protect Cameras
    /// </summary>
	public class protectCameraZone
	{
        /// <summary>
        /// Plain label; protectCameraPrivacy uses "Privacy Mode".
        /// </summary>
        private string _name;
        /// <summary>
        /// A zone with enabled false is still sent, which lets the same zone be turned off.
        /// </summary>
        private bool _enabled;
        /// <summary>
        /// Clockwise from zero index
        /// </summary>
        private List<protectCameraPoint> _points = new List<protectCameraPoint>();

        /// <summary>
        /// protectCameraZone
        /// </summary>
        public protectCameraZone() { }
        /// <summary>
        /// name
        /// </summary>
        public string name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
            }
        }
        /// <summary>
        /// enabled
        /// </summary>
        public bool enabled
        {
            get
            {
                return this._enabled;
            }
            set
            {
                this._enabled = value;
            }
        }
        /// <summary>
        /// points
        /// </summary>
        public List<protectCameraPoint> points
        {
            get
            {
                // Starts as an empty list, never null unless a caller assigns null.
                return this._points;
            }
            set
            {
                this._points = value;
            }
        }
    }
}
