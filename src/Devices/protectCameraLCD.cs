namespace SOLNOTEC.Devices
{
    /// <summary>
    /// Serialization wrapper that represents the contents of a UniFi Protect Cameras
    /// </summary>
	public class protectCameraLCD
	{
        private string _type;
        /// <summary>
        /// Kept as a long so that large numeric JSON values do not overflow an Int32.
        /// </summary>
        private long _resetAt;
        /// <summary>
        /// Null when the JSON carries no message text.
        /// </summary>
        private string _text;

        /// <summary>
        /// protectCameraLCD
        /// </summary>
        public protectCameraLCD() { }
        /// <summary>
        /// type
        /// </summary>
        public string type
        {
            get
            {
                return this._type;
            }
            set
            {
                this._type = value;
            }
        }
        /// <summary>
        /// resetAt
        /// </summary>
        public long resetAt
        {
            get
            {
                return this._resetAt;
            }
            set
            {
                this._resetAt = value;
            }
        }
        /// <summary>
        /// text
        /// </summary>
        public string text
        {
            get
            {
                return this._text;
            }
            set
            {
                this._text = value;
            }
        }
    }
}
