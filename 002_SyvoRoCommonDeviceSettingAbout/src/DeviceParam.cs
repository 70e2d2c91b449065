/*
 * Holds the settings structs that wizard pages share through one object. Each dialog fills only
 * the fields its device uses, and each page reads and writes its own.
 */
using VCom.DeviceAPI;

namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// 向导各页之间传递的设备参数(各型号的设置结构)
    /// </summary>
    public class DeviceParam
    {
        public BaseSettingStruct DeviceStruct;

        public CustomASettingStruct CustomAStruct;

        public DeviceMultiComSettingStruct DeviceMultiComStruct;

        public Device4GIOSettingStruct FourGIODeviceStruct;

        public DeviceComSettingStruct DeviceComStruct;

        public DeviceWIFISettingStruct WIFIDeviceStruct;
    }
}
