using SOLNOTEC.BaseClass;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace SOLNOTEC.Devices
{
    /// <summary>
    /// Represents a camera that is connected to a 'SOLNOTECUnifiProtect'.
    /// </summary>
    public class UnifiProtectCamera : SOLNOTECRelayDevice
    {
        /// <summary>
        /// SOLNOTECUnifiProtect owner
        /// </summary>
        private SOLNOTECUnifiProtect _owner;
        /// <summary>
        /// Object that matches the Protect JSON object for this device
        /// </summary>
        private ProtectCamera _camera;
        /// <summary>
        /// Raw JSON Object that matches the Protect JSON object for this device
        /// </summary>
        private JObject _raw;
        /// <summary>
        /// String representation of the state for this device
        /// </summary>
        private string _state = string.Empty;
        /// <summary>
        /// Tracks the latest single parameter volume set on this camera
        /// Initializes this number to 100% 
        /// </summary>
        internal Int32 _volume = 100;

        /// <summary>
        /// Create a stand-alone yet 'connected' UnifiProtectCamera object
        /// </summary>
        /// <param name="controller">SOLNOTECUnifiProtect</param>
        /// <param name="protectCamera">Object that matches the Protect JSON object for this device</param>
        internal UnifiProtectCamera(SOLNOTECUnifiProtect controller, ProtectCamera protectCamera)
        {
            // Owner must be set before any call that reaches setPrivacyMode.
            SetOwner(controller);
            Manufacturer = "UniFi";
            hasTransition = false;
            // Marked initialized before SetCamera so the first update reads as a normal device.
            isInitialized = true;

            // This typed path never reads privacy zones, so the on state is forced off afterwards.
            SetCamera(protectCamera);
            // Starts as OFF and Closed until a privacy change sets it.
            setOn(false);
        }
        /// <summary>
        /// Create a stand-alone yet 'connected' UnifiProtectCamera object
        /// </summary>
        /// <param name="controller">SOLNOTECUnifiProtect</param>
        /// <param name="protectCamera"> Raw JSON Object that matches the Protect JSON object for this device</param>
        internal UnifiProtectCamera(SOLNOTECUnifiProtect controller, JObject protectCamera)
        {
            SetOwner(controller);
            Manufacturer = "UniFi";
            hasTransition = false;
            isInitialized = true;

            // This constructor leaves the on state to SetCamera, which derives it from the
            // privacy zones.
            SetCamera(protectCamera);
        }

        /// <summary>
        /// SOLNOTECUnifiProtect owner
        /// </summary>
        public SOLNOTECUnifiProtect Owner
        {
            get { return _owner; }
        }
        /// <summary>
        /// SOLNOTECUnifiProtect
        /// </summary>
        /// <param name="value"></param>
        private void SetOwner(SOLNOTECUnifiProtect value)
        {
            _owner = value;
        }

        /// <summary>
        /// Object that matches the Protect JSON object for this device
        /// </summary>
        public ProtectCamera Camera
        {
            get { return _camera; }
        }
        /// <summary>
        /// Object that matches the Protect JSON object for this device
        /// </summary>
        /// <param name="value"></param>
        private void SetProtectCamera(ProtectCamera value)
        {
            _camera = value;
        }

        /// <summary>
        /// Raw JSON Object that matches the Protect JSON object for this device
        /// </summary>
        public JObject Raw
        {
            get { return _raw; }
        }
        /// <summary>
        /// Raw JSON Object that matches the Protect JSON object for this device
        /// </summary>
        /// <param name="value"></param>
        private void SetRaw(JObject value)
        {
            _raw = value;
        }

        /// <summary>
        /// String representation of the state for this device
        /// </summary>
        public string State
        {
            get { return _state; }
        }
        /// <summary>
        /// String representation of the state for this device
        /// </summary>
        /// <param name="value"></param>
        private void SetState(string value)
        {
            _state = value;
        }

        /// <summary>
        /// Summary of identifier, name, model, state and on/off state
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Used as a change fingerprint by SetCamera, so adding fields here changes what counts
            // as a change.
            return ID + " / " +
                Name + " / " +
                Model + " / " +
                State + " / " +
                (isOn ? "ON" : "OFF");
        }

        /// <summary>
        /// Updates this device from the raw Protect JSON object. Returns TRUE if anything changed.
        /// </summary>
        /// <param name="newRaw"></param>
        internal bool SetCamera(JObject newRaw)
        {
            // The null-conditional calls only guard this log line; a null newRaw still fails on
            // Raw below.
            onConsole?.Invoke("Camera: " + newRaw?.Value<string>("id") + " / " + newRaw?.Value<string>("name"));

            // Snapshot before the update; the return value compares it to the same string built
            // afterwards.
            string begin = ToString() + isAvailable.ToString();

            SetRaw(newRaw);
            // A missing "id" gives a null ID; name, type and state fall back to empty.
            ID = Raw.Value<string>("id");
            Name = Raw.Value<string>("name") ?? string.Empty;
            Model = Raw.Value<string>("type") ?? string.Empty;
            SetState((Raw.Value<string>("state") ?? string.Empty));

            // Only a state of exactly "CONNECTED" sets isAvailable true.
            isAvailable = (State == "CONNECTED");

            // Missing or non-array "privacyZones" gives OFF; ON (privacy on) only if a zone is
            // named "Privacy", the zone that setLoginPrivacyMode adds and removes.
            JArray privacyZones = Raw["privacyZones"] as JArray;
            // Items in the array that are not objects are skipped by OfType.
            setOn(privacyZones != null && privacyZones.OfType<JObject>().Any(zone => zone.Value<string>("name") == "Privacy"));

            // Example: a state going from "DISCONNECTED" to "CONNECTED" changes both State and
            // isAvailable, so this returns true.
            return (begin != ToString() + isAvailable.ToString());
        }
        /// <summary>
        /// Updates this device from the Protect camera object. Returns TRUE if anything changed.
        /// </summary>
        /// <param name="protectCamera"></param>
        internal bool SetCamera(ProtectCamera protectCamera)
        {
            // A null protectCamera passes this log line but throws on the id read below.
            onConsole?.Invoke("Camera: " + protectCamera?.id + " / " + protectCamera?.name);

            string begin = ToString() + isAvailable.ToString();

            SetProtectCamera(protectCamera);
            ID = protectCamera.id;
            // Unlike the JSON path, a null name is stored as null rather than empty.
            Name = protectCamera.name;
            Model = protectCamera.modelKey ?? string.Empty;
            SetState(protectCamera.state ?? string.Empty);
            // Compares the raw value, so a null state sets isAvailable false.
            isAvailable = (protectCamera.state == "CONNECTED");

            return (begin != ToString() + isAvailable.ToString());
        }

        /// <summary>
        /// Sets the on/off state and the matching move state
        /// </summary>
        /// <param name="state"></param>
        internal void setOn(bool state)
        {
            onConsole?.Invoke(string.Format("Set '{0}' return state {1}", Name, state));

            // isOn and the move state always change together: ON is Open and OFF is Closed.
            isOn = state;
            base.state = state ? SOLNOTECMoveState.Open : SOLNOTECMoveState.Closed;
        }

        /// <summary>
        /// Enables privacy mode on this camera.
        /// </summary>
        public override void setClose()
        {
            onConsole?.Invoke("Set Close: " + Name);

            // Only asks the owner to change privacy mode; the local on state changes once the
            // owner reports back.
            Owner.setPrivacyMode(this, true);
        }
        /// <summary>
        /// Disables privacy mode on this camera.
        /// </summary>
        public override void setOpen()
        {
            onConsole?.Invoke("Set Open: " + Name);

            Owner.setPrivacyMode(this, false);
        }
        /// <summary>
        /// Calls setOpen if the last known state is ON, otherwise setClose.
        /// </summary>
        public void setToggle()
        {
            onConsole?.Invoke("Set Toggle: " + Name);

            // ON leads to setOpen and OFF to setClose, following the last reported state.
            if (isOn) { this.setOpen(); }
            else { this.setClose(); }
        }
    }
}
