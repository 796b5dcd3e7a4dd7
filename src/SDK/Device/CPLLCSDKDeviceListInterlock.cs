/*
 * Wraps a button-list device so that its list is built as an interlock list, then reads the
 * current selection from that list and forwards mode changes to it. Current and setMode only work
 * when _list holds the object that newList created.
 */
using AI.Strings;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;

namespace SOLNOTEC.SDK.Device
{
    public class CPLLCSDKDeviceListInterlock : CPLLCSDKDeviceButtonList
    {
        public CPLLCSDKDeviceListInterlock(ICPLLCOwner owner, SOLNOTECListButtonsDevice device, string item, int number = 10) : base(owner, device, item, number)
        {
        }
        protected override CPLLCSDKExtensionUIButtonList newList(string item, int number)
        {
            onConsole?.Invoke(string.Format(ai.hq(1788267345), getDevice().Name, item, number));
            // The list uses the device's cover type and the requested item and count.
            return new CPLLCSDKExtensionUIListInterlock(getOwner(), getDevice().coverType, 100, item, number);
        }
        public string Current
        {
            get
            {
                // Returns an empty string when _list is missing, is another list type, or has no
                // current value.
                return (_list as CPLLCSDKExtensionUIListInterlock)?.Current ?? string.Empty;
            }
        }
        public void setMode(string mode)
        {
            // The message is logged even when the mode change that follows is skipped.
            onConsole?.Invoke(ai.hq(1788267304) + getDevice().Name + ai.hq(1788234759) + mode);
            (_list as CPLLCSDKExtensionUIListInterlock)?.setMode(mode);
        }
    }
}
