using System;
using System.Collections.Generic;

namespace SOLNOTEC.Devices
{
    /// <summary>
    /// Serialization wrapper that represents a slot of a UniFi Protect live view
    /// </summary>
	public class ProtectViewerSlots
	{
        /// <summary>
        /// Holds camera identifiers, matching ProtectCamera.id, not camera objects.
        /// </summary>
        private List<string> _cameras;
        /// <summary>
        /// Kept as a raw string from the JSON; no values are checked here.
        /// </summary>
        private string _cycleMode;
        /// <summary>
        /// Zero when the JSON omits the interval.
        /// </summary>
        private Int32 _cycleInterval;
        /// <summary>
        /// ProtectViewerSlots
        /// </summary>
        public ProtectViewerSlots() { }
        /// <summary>
        /// cameras
        /// </summary>
        public List<string> cameras
        {
            get
            {
                return this._cameras;
            }
            set
            {
                this._cameras = value;
            }
        }
        /// <summary>
        /// cycleMode
        /// </summary>
        public string cycleMode
        {
            get
            {
                return this._cycleMode;
            }
            set
            {
                this._cycleMode = value;
            }
        }
        /// <summary>
        /// cycleInterval
        /// </summary>
        public Int32 cycleInterval
        {
            get
            {
                return this._cycleInterval;
            }
            set
            {
                this._cycleInterval = value;
            }
        }
    }
}
