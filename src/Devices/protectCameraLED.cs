namespace SOLNOTEC.Devices
{
    /// <summary>
    /// Serialization wrapper that represents the contents of a UniFi Protect Cameras
    /// </summary>
	public class protectCameraLED
	{
        /// <summary>
        /// Only LED field mapped; other LED keys in the JSON are not carried.
        /// </summary>
        private bool _isEnabled;

        /// <summary>
        /// protectCameraLED
        /// </summary>
        public protectCameraLED() { }
        /// <summary>
        /// isEnabled
        /// </summary>
        public bool isEnabled
        {
            get
            {
                return this._isEnabled;
            }
            set
            {
                this._isEnabled = value;
            }
        }
    }
}
