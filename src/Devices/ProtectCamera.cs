/*
 * Holds one Protect camera record as plain fields behind get/set properties, with no logic of its
 * own. UnifiProtectCamera.SetCamera(ProtectCamera) copies id, name, modelKey and state from it
 * onto the device; the other members are only carried along. The nested settings use the
 * protectCamera* wrapper types, and the constructor creates none of them, so each stays null until
 * something assigns it.
 */
using System;

namespace SOLNOTEC.Devices
{
    /// <summary>
    /// Serialization wrapper that represents the contents of a UniFi Protect Cameras
    /// </summary>
	public class ProtectCamera
	{
        /// <summary>
        /// Protect identifier for this camera
        /// </summary>
        private string _id;
        /// <summary>
        /// Protect model key for this camera
        /// </summary>
        private string _modelKey;
        /// <summary>
        /// User defined name for this camera
        /// </summary>
        private string _name;
        /// <summary>
        /// Current state for this camera
        /// </summary>
        private string _state;
        /// <summary>
        /// Defaults to false when never set; nothing in this class ties it to micVolume.
        /// </summary>
        private bool _isMicEnabled;
        /// <summary>
        /// Null until assigned, like every nested settings object here, so readers must check
        /// before reaching into its members.
        /// </summary>
        private protectCameraOSD _osdSettings;
        private protectCameraLED _ledSettings;
        private protectCameraLCD _lcdMessage;
        /// <summary>
        /// A non-nullable Int32, so an unset value reads as 0 with no way to mark it absent.
        /// UnifiProtectCamera keeps its own _volume, starting at 100, which is not read from here.
        /// </summary>
        private Int32 _micVolume;
        /// <summary>
        /// Also an Int32 defaulting to 0, so 0 cannot be told apart from a slot that was never set.
        /// </summary>
        private Int32 _activePatrolSlot;
        /// <summary>
        /// Free text; nothing checks it against featureFlags.videoModes.
        /// </summary>
        private string _videoMode;
        /// <summary>
        /// Free text; nothing checks it against featureFlags.hasHdr.
        /// </summary>
        private string _hdrType;
        private protectCameraFF _featureFlags;
        private protectCameraSD _smartDetectSettings;

        /// <summary>
        /// ProtectCamera
        /// </summary>
        public ProtectCamera() { }
        /// <summary>
        /// id
        /// </summary>
        public string id
        {
            get
            {
                return this._id;
            }
            // Stored as given, with no trim or null check; SetCamera(ProtectCamera) copies it
            // straight to the device ID.
            set
            {
                this._id = value;
            }
        }
        /// <summary>
        /// modelKey
        /// </summary>
        public string modelKey
        {
            get
            {
                return this._modelKey;
            }
            set
            {
                // SetCamera(ProtectCamera) uses this value as the device Model and turns null into
                // an empty string.
                this._modelKey = value;
            }
        }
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
                // SetCamera(ProtectCamera) copies this to Name with no empty-string fallback, so a
                // null here gives a null device Name.
                this._name = value;
            }
        }
        /// <summary>
        /// state
        /// </summary>
        public string state
        {
            get
            {
                // UnifiProtectCamera treats only "CONNECTED" as available.
                return this._state;
            }
            set
            {
                // The comparison with "CONNECTED" is case-sensitive, so "connected" in lower case
                // does not count as available.
                this._state = value;
            }
        }
        /// <summary>
        /// isMicEnabled
        /// </summary>
        public bool isMicEnabled
        {
            get
            {
                return this._isMicEnabled;
            }
            set
            {
                this._isMicEnabled = value;
            }
        }
        /// <summary>
        /// osdSettings
        /// </summary>
        public protectCameraOSD osdSettings
        {
            get
            {
                return this._osdSettings;
            }
            set
            {
                // Keeps the caller's reference, so later changes to that object show through this
                // property.
                this._osdSettings = value;
            }
        }
        /// <summary>
        /// ledSettings
        /// </summary>
        public protectCameraLED ledSettings
        {
            get
            {
                return this._ledSettings;
            }
            set
            {
                this._ledSettings = value;
            }
        }
        /// <summary>
        /// lcdMessage
        /// </summary>
        public protectCameraLCD lcdMessage
        {
            get
            {
                return this._lcdMessage;
            }
            set
            {
                this._lcdMessage = value;
            }
        }
        /// <summary>
        /// micVolume
        /// </summary>
        public Int32 micVolume
        {
            get
            {
                return this._micVolume;
            }
            set
            {
                // No range check; any Int32, negative included, is stored.
                this._micVolume = value;
            }
        }
        /// <summary>
        /// activePatrolSlot
        /// </summary>
        public Int32 activePatrolSlot
        {
            get
            {
                return this._activePatrolSlot;
            }
            set
            {
                this._activePatrolSlot = value;
            }
        }
        /// <summary>
        /// videoMode
        /// </summary>
        public string videoMode
        {
            get
            {
                return this._videoMode;
            }
            set
            {
                this._videoMode = value;
            }
        }
        /// <summary>
        /// hdrType
        /// </summary>
        public string hdrType
        {
            get
            {
                return this._hdrType;
            }
            set
            {
                this._hdrType = value;
            }
        }
        /// <summary>
        /// featureFlags
        /// </summary>
        public protectCameraFF featureFlags
        {
            get
            {
                return this._featureFlags;
            }
            set
            {
                this._featureFlags = value;
            }
        }
        /// <summary>
        /// smartDetectSettings
        /// </summary>
        public protectCameraSD smartDetectSettings
        {
            get
            {
                return this._smartDetectSettings;
            }
            set
            {
                this._smartDetectSettings = value;
            }
        }
    }
}
