using System;

namespace SOLNOTEC.Devices
{
    /// <summary>
    /// Serialization wrapper that represents a UniFi Protect viewer response
    /// </summary>
	public class ProtectsetViewerResponse
	{
        /// <summary>
        /// Protect identifier for this response
        /// </summary>
        private string _id;
        /// <summary>
        /// Protect model key for this response
        /// </summary>
        private string _modelKey;
        /// <summary>
        /// Protect state for this response
        /// </summary>
        private string _state;
        /// <summary>
        /// User defined name for this response
        /// </summary>
        private string _name;
        /// <summary>
        /// Lower case "liveview" differs from ProtectViewer.liveView, so the JSON key spelling
        /// matters here.
        /// </summary>
        private string _liveview;
        /// <summary>
        /// Echo of the viewer's stream limit returned after a change.
        /// </summary>
        private Int32? _streamLimit;
        /// <summary>
        /// ProtectsetViewerResponse
        /// </summary>
        public ProtectsetViewerResponse() { }
        /// <summary>
        /// id
        /// </summary>
        public string id
        {
            get
            {
                return this._id;
            }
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
                this._modelKey = value;
            }
        }
        /// <summary>
        /// state
        /// </summary>
        public string state
        {
            get
            {
                return this._state;
            }
            set
            {
                this._state = value;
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
                // Identifier of the live view now assigned to the viewer.
                return this._liveview;
            }
            set
            {
                this._liveview = value;
            }
        }
        /// <summary>
        /// streamLimit
        /// </summary>
        public Int32? streamLimit
        {
            get
            {
                return this._streamLimit;
            }
            set
            {
                this._streamLimit = value;
            }
        }
    }
}
