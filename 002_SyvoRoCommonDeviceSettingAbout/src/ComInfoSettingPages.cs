/*
 * Supplies concrete serial-port pages that tell BaseComInfoSettingPage where the port settings
 * live inside the shared wizard parameter object. Each pair of overrides serializes a struct with
 * DeviceDataParse.StructToBytes for loading and rebuilds the same struct type with BytesToStruct
 * for saving. For that reason the write field config has to yield bytes laid out as that struct.
 * The pages differ only in what they pick: one array element, a nested field, a whole gateway
 * struct, or the first of three device structs that is filled in.
 */
using VCom.DeviceAPI;
using VCom.Windows.Common;

namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// 多串口设备的一个串口的参数页(ComIndex 从0起)
    /// </summary>
    public class DeviceMultiComInfoSettingPage : BaseComInfoSettingPage
    {
        public DeviceMultiComInfoSettingPage(DeviceSettingConfigInfo configInfo, SearchNetworkDeviceInfo deviceInfo)
            : base(configInfo, deviceInfo)
        {
        }

        /// <summary>
        /// An index into DeviceMultiComStruct.ComSettings. It defaults to 0, so set it before the
        /// page is entered.
        /// </summary>
        public int ComIndex { get; set; }

        protected override byte[] GetComData(object param)
        {
            // param must be a DeviceParam; any other type makes the cast throw
            // InvalidCastException.
            ComSettingStruct[] coms = ((DeviceParam)param).DeviceMultiComStruct.ComSettings;
            // A missing array or an out-of-range index returns null, which EnterPage treats as
            // nothing to load. For example, ComIndex 2 with a two-element array loads nothing.
            if (coms == null || ComIndex < 0 || ComIndex >= coms.Length)
            {
                return null;
            }
            return DeviceDataParse.StructToBytes(coms[ComIndex]);
        }

        protected override void SetComData(object param, byte[] data)
        {
            ComSettingStruct[] coms = ((DeviceParam)param).DeviceMultiComStruct.ComSettings;
            if (coms != null && ComIndex >= 0 && ComIndex < coms.Length)
            {
                // Only the selected element is replaced; with an out-of-range index the data is
                // ignored.
                coms[ComIndex] = (ComSettingStruct)DeviceDataParse.BytesToStruct(data, typeof(ComSettingStruct));
            }
        }
    }

    /// <summary>
    /// RS485A/C接口通讯服务器的串口参数页
    /// </summary>
    public class CustomAComInfoSettingPage : BaseComInfoSettingPage
    {
        public CustomAComInfoSettingPage(DeviceSettingConfigInfo configInfo, SearchNetworkDeviceInfo deviceInfo)
            : base(configInfo, deviceInfo)
        {
        }

        protected override byte[] GetComData(object param)
        {
            return DeviceDataParse.StructToBytes(((DeviceParam)param).CustomAStruct.ComSetting);
        }

        protected override void SetComData(object param, byte[] data)
        {
            ((DeviceParam)param).CustomAStruct.ComSetting = (ComSettingStruct)DeviceDataParse.BytesToStruct(data, typeof(ComSettingStruct));
        }
    }

    /// <summary>
    /// Modbus网关的串口参数页: 串口参数在网关设置结构中, 字段配置按整个结构取位置
    /// </summary>
    public class ModbusGatewayComInfoSettingPage : BaseComInfoSettingPage
    {
        public ModbusGatewayComInfoSettingPage(DeviceSettingConfigInfo configInfo, SearchNetworkDeviceInfo deviceInfo)
            : base(configInfo, deviceInfo)
        {
        }

        protected override byte[] GetComData(object param)
        {
            // param must be a ModbusGatewayDeviceParam here, not a DeviceParam.
            return DeviceDataParse.StructToBytes(((ModbusGatewayDeviceParam)param).DeviceStruct);
        }

        protected override void SetComData(object param, byte[] data)
        {
            ((ModbusGatewayDeviceParam)param).DeviceStruct = (ModbusGatewaySettingStruct)DeviceDataParse.BytesToStruct(data, typeof(ModbusGatewaySettingStruct));
        }
    }

    /// <summary>
    /// 串口服务器、WIFI通讯模块、4G通讯模块的串口参数页: 字段配置按设备的整个设置结构取位置,
    /// 结构取向导设备参数中已读入的那一个(串口服务器、WIFI, 否则4G)
    /// </summary>
    public class DeviceComInfoSettingPage : BaseComInfoSettingPage
    {
        public DeviceComInfoSettingPage(DeviceSettingConfigInfo configInfo, SearchNetworkDeviceInfo deviceInfo)
            : base(configInfo, deviceInfo)
        {
        }

        protected override byte[] GetComData(object param)
        {
            DeviceParam deviceParam = (DeviceParam)param;
            // Picks the first struct whose marker field is non-null, checking DeviceComStruct by
            // IPAddr, then WIFIDeviceStruct by WIFISetting, and otherwise FourGIODeviceStruct. For
            // example, with IPAddr null and WIFISetting set, the WIFI struct is read.
            if (deviceParam.DeviceComStruct.IPAddr != null)
            {
                return DeviceDataParse.StructToBytes(deviceParam.DeviceComStruct);
            }
            if (deviceParam.WIFIDeviceStruct.WIFISetting != null)
            {
                return DeviceDataParse.StructToBytes(deviceParam.WIFIDeviceStruct);
            }
            return DeviceDataParse.StructToBytes(deviceParam.FourGIODeviceStruct);
        }

        protected override void SetComData(object param, byte[] data)
        {
            // Uses the same test order as GetComData, so the bytes go back into the struct they
            // came from. Changing one order without the other would write a block into the wrong
            // struct type.
            DeviceParam deviceParam = (DeviceParam)param;
            if (deviceParam.DeviceComStruct.IPAddr != null)
            {
                deviceParam.DeviceComStruct = (DeviceComSettingStruct)DeviceDataParse.BytesToStruct(data, typeof(DeviceComSettingStruct));
            }
            else if (deviceParam.WIFIDeviceStruct.WIFISetting != null)
            {
                deviceParam.WIFIDeviceStruct = (DeviceWIFISettingStruct)DeviceDataParse.BytesToStruct(data, typeof(DeviceWIFISettingStruct));
            }
            else
            {
                deviceParam.FourGIODeviceStruct = (Device4GIOSettingStruct)DeviceDataParse.BytesToStruct(data, typeof(Device4GIOSettingStruct));
            }
        }
    }
}
