/*
 * Builds a privacy setting: one zone covering the whole frame, enabled or disabled, with the
 * microphone set to the opposite of that state.
 */
using System;
using System.Collections.Generic;

namespace SOLNOTEC.Devices
{
    /// <summary>
    /// Serialization wrapper that represents the contents of a UniFi Protect Cameras
    /// </summary>
	public class protectCameraPrivacy
	{
        private bool _isMicEnabled;
        private List<protectCameraZone> _privacyZones = new List<protectCameraZone>();

        /// <summary>
        /// protectCameraPrivacy
        /// </summary>
        public protectCameraPrivacy(bool state, Int32 scale = 100) 
        {
            // Privacy on mutes the microphone: state true gives isMicEnabled false, and false
            // gives true.
            isMicEnabled = !state;
            // Corners run clockwise from the top-left origin. With the default scale of 100 they
            // are (0,0), (100,0), (100,100) and (0,100), which covers the whole 0–100 grid.
            List<protectCameraPoint> points = new List<protectCameraPoint>()
            {
                new protectCameraPoint(0, 0),
                new protectCameraPoint(scale, 0),
                new protectCameraPoint(scale, scale),
                new protectCameraPoint(0, scale)
            };
            // Adds to the list created by the field initializer, so each new object holds exactly
            // this one zone.
            this.privacyZones.Add(new protectCameraZone()
            {
                name = "Privacy Mode",
                enabled = state,
                points = points
            });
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
        /// privacyZones
        /// </summary>
        public List<protectCameraZone> privacyZones
        {
            get
            {
                return this._privacyZones;
            }
            set
            {
                this._privacyZones = value;
            }
        }
    }
}
