/*
 * Plain field bag holding a device and event ID, two integer parameters and a list of
 * UiDeviceActInfo entries.
 */
using System.Collections.Generic;


namespace WelneTro.UiObject
{
    public class UiDeviceLinkage
    {
        public string Name;
        public string Desc;
        public int ServerNO;
		public int DeviceID;
        public int EventID;
        public int Param1;
        public int Param2;
        public List<UiDeviceActInfo> ListDeviceActInfo;
    }
}
