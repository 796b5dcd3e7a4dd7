namespace SOLNOTEC.Devices
{
    /// <summary>
    /// Serialization wrapper that represents a UniFi Protect viewer name and live view
    /// </summary>
	public class ProtectsetViewerView
	{
        /// <summary>
        /// Only name and liveview are carried, so a request built from this sends just these two
        /// fields.
        /// </summary>
        private string _name;
        /// <summary>
        /// Key spelled "liveview" to match ProtectsetViewerResponse.
        /// </summary>
        private string _liveview;
        /// <summary>
        /// ProtectsetViewerView
        /// </summary>
        public ProtectsetViewerView() { }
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
        /// liveview
        /// </summary>
        public string liveview
        {
            get
            {
                return this._liveview;
            }
            set
            {
                this._liveview = value;
            }
        }
    }
}
