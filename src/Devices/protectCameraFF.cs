/*
 * Groups a camera's capability flags, reached through ProtectCamera.featureFlags, as booleans and
 * string lists behind unchecked get/set properties. The booleans start false and the three lists
 * start null. An unset key therefore looks the same as a reported false, and any code that
 * iterates a list must first check it for null. Each setter keeps the list reference it is given
 * rather than copying it.
 */
using System.Collections.Generic;

namespace SOLNOTEC.Devices
{
    /// <summary>
    /// Serialization wrapper that represents the contents of a UniFi Protect Cameras
    /// </summary>
	public class protectCameraFF
	{
        private bool _supportFullHdSnapshot;
        private bool _hasHdr;
        /// <summary>
        /// Null, empty and filled are three distinct states; nothing here turns null into an empty
        /// list.
        /// </summary>
        private List<string> _smartDetectTypes;
        private List<string> _smartDetectAudioTypes;
        /// <summary>
        /// Holds the mode names the camera reports; ProtectCamera.videoMode is a separate string
        /// and is never checked against this list.
        /// </summary>
        private List<string> _videoModes;
        /// <summary>
        /// protectCameraPrivacy sets isMicEnabled without consulting this flag.
        /// </summary>
        private bool _hasMic;
        private bool _hasLedStatus;
        private bool _hasSpeaker;

        /// <summary>
        /// protectCameraFF
        /// </summary>
        public protectCameraFF() { }
        /// <summary>
        /// supportFullHdSnapshot
        /// </summary>
        public bool supportFullHdSnapshot
        {
            get
            {
                return this._supportFullHdSnapshot;
            }
            set
            {
                this._supportFullHdSnapshot = value;
            }
        }
        /// <summary>
        /// hasHdr
        /// </summary>
        public bool hasHdr
        {
            get
            {
                return this._hasHdr;
            }
            set
            {
                this._hasHdr = value;
            }
        }
        /// <summary>
        /// smartDetectTypes
        /// </summary>
        public List<string> smartDetectTypes
        {
            get
            {
                return this._smartDetectTypes;
            }
            set
            {
                // Stores the caller's list itself, so adding to that list afterwards changes what
                // this object reports.
                this._smartDetectTypes = value;
            }
        }
        /// <summary>
        /// smartDetectAudioTypes
        /// </summary>
        public List<string> smartDetectAudioTypes
        {
            get
            {
                return this._smartDetectAudioTypes;
            }
            set
            {
                this._smartDetectAudioTypes = value;
            }
        }
        /// <summary>
        /// videoModes
        /// </summary>
        public List<string> videoModes
        {
            get
            {
                return this._videoModes;
            }
            set
            {
                this._videoModes = value;
            }
        }
        /// <summary>
        /// hasMic
        /// </summary>
        public bool hasMic
        {
            get
            {
                return this._hasMic;
            }
            set
            {
                this._hasMic = value;
            }
        }
        /// <summary>
        /// hasLedStatus
        /// </summary>
        public bool hasLedStatus
        {
            get
            {
                return this._hasLedStatus;
            }
            set
            {
                this._hasLedStatus = value;
            }
        }
        /// <summary>
        /// hasSpeaker
        /// </summary>
        public bool hasSpeaker
        {
            get
            {
                return this._hasSpeaker;
            }
            set
            {
                this._hasSpeaker = value;
            }
        }
    }
}
