/*
 * Plain field bag describing a named action on a device, with server number and byte or string
 * arguments.
 */
using UiAccess;
using UiTypeDefinition;



namespace WelneTro.UiObject
{
    public class UiDeviceActInfo
    {
         public string Name;
       public string Desc;
        public int DeviceId;
        public int Act;
        public int ServerNO;
		public byte[] ArrayArgument;
		public string StringArgument;
    }
}
