using System;

namespace SOLNOTEC.Devices
{
    /// <summary>
    /// Serialization wrapper that represents the contents of a UniFi Protect viewer
    /// </summary>
	public class ProtectViewer
	{
        /// <summary>
        /// Protect identifier for this viewer
        /// </summary>
        private string _id;
        /// <summary>
        /// Protect model key for this viewer
        /// </summary>
        private string _modelKey;
        /// <summary>
        /// User defined name for this viewer
        /// </summary>
        private string _name;
        /// <summary>
        /// Current state for this viewer
        /// </summary>
        private string _state;
        /// <summary>
        /// Identifier of a live view, not the live view object itself.
        /// </summary>
        private string _liveView;
        /// <summary>
        /// Null when the JSON gives no limit (JSON null cannot go into an Int32).
        /// </summary>
        private Int32? _streamLimit;
        /// <summary>
        /// ProtectViewer
        /// </summary>
        public ProtectViewer() { }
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
        /// liveView
        /// </summary>
        public string liveView
        {
            get
            {
                return this._liveView;
            }
            set
            {
                this._liveView = value;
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
