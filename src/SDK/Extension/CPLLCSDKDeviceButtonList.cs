using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// An extension showing a list device as a list of buttons.
    /// </summary>
    public class CPLLCSDKDeviceButtonList : CPLLCSDKExtensionBase
    {
        private readonly ICPLLCOwner owner;
        private readonly SOLNOTECListButtonsDevice device;

        /// <summary>
        /// The list the host shows, made by newList.
        /// </summary>
        protected CPLLCSDKExtensionUIButtonList _list;

        public CPLLCSDKDeviceButtonList(ICPLLCOwner owner, SOLNOTECListButtonsDevice device, string item, int number) : base(owner.pollingScheduler(), owner.onThreadError(), device.ID)
        {
            this.owner = owner;
            this.device = device;
            _list = newList(item, number);
        }

        protected virtual CPLLCSDKExtensionUIButtonList newList(string item, int number) => new CPLLCSDKExtensionUIButtonList(owner, device.coverType, 100, item, number);

        /// <summary>
        /// The list device shown.
        /// </summary>
        protected SOLNOTECListButtonsDevice getDevice() => device;

        /// <summary>
        /// The owner the list is made for.
        /// </summary>
        protected ICPLLCOwner getOwner() => owner;
    }

    /// <summary>
    /// A list of buttons the host shows: number buttons for the item, their ids from firstId on.
    /// </summary>
    public class CPLLCSDKExtensionUIButtonList
    {
        public CPLLCSDKExtensionUIButtonList(ICPLLCOwner owner, string coverType, int firstId, string item, int number)
        {
            Owner = owner;
            CoverType = coverType;
            FirstId = firstId;
            Item = item;
            Number = number;
        }

        public ICPLLCOwner Owner { get; }
        public string CoverType { get; }
        public int FirstId { get; }
        public string Item { get; }
        public int Number { get; }
    }

    /// <summary>
    /// A list of which one mode is current at a time.
    /// </summary>
    public class CPLLCSDKExtensionUIListInterlock : CPLLCSDKExtensionUIButtonList
    {
        private string current = string.Empty;

        public CPLLCSDKExtensionUIListInterlock(ICPLLCOwner owner, string coverType, int firstId, string item, int number) : base(owner, coverType, firstId, item, number) { }

        public string Current { get => current; }

        /// <summary>
        /// Makes the mode the current one, replacing the one before.
        /// </summary>
        public void setMode(string mode) => current = mode ?? string.Empty;
    }
}
