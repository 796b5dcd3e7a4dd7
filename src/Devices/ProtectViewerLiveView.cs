using System;
using System.Collections.Generic;

namespace SOLNOTEC.Devices
{
    /// <summary>
    /// Serialization wrapper that represents the contents of a UniFi Protect live view
    /// </summary>
	public class ProtectViewerLiveView
	{
        /// <summary>
        /// Protect identifier for this layout
        /// </summary>
        private string _id;
        /// <summary>
        /// Protect model key for this layout
        /// </summary>
        private string _modelKey;
        /// <summary>
        /// User defined name for this layout
        /// </summary>
        private string _name;
        /// <summary>
        /// Defaults to false when the key is absent from the JSON.
        /// </summary>
        private bool _isDefault;
        private bool _isGlobal;
        private string _owner;
        /// <summary>
        /// Number is kept as received; no grid size is derived from it here.
        /// </summary>
        private Int32 _layout;
        /// <summary>
        /// Null when the JSON has no slots array; callers check before iterating.
        /// </summary>
        private List<ProtectViewerSlots> _slots;
        /// <summary>
        /// ProtectViewerLiveView
        /// </summary>
        public ProtectViewerLiveView() { }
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
        /// isDefault
        /// </summary>
        public bool isDefault
        {
            get
            {
                return this._isDefault;
            }
            set
            {
                this._isDefault = value;
            }
        }
        /// <summary>
        /// isGlobal
        /// </summary>
        public bool isGlobal
        {
            get
            {
                return this._isGlobal;
            }
            set
            {
                this._isGlobal = value;
            }
        }
        /// <summary>
        /// owner
        /// </summary>
        public string owner
        {
            get
            {
                return this._owner;
            }
            set
            {
                this._owner = value;
            }
        }
        /// <summary>
        /// layout
        /// </summary>
        public Int32 layout
        {
            get
            {
                return this._layout;
            }
            set
            {
                this._layout = value;
            }
        }
        /// <summary>
        /// slots
        /// </summary>
        public List<ProtectViewerSlots> slots
        {
            get
            {
                // One entry per position in the layout, in the order the JSON lists them.
                return this._slots;
            }
            set
            {
                this._slots = value;
            }
        }
    }
}
