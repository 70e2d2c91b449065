/*
 * Plain data holder for one device in a cascaded device list: model, address and name strings plus
 * its raw settings bytes.
 */
namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// 级联设备列表中的一台设备
    /// </summary>
    public class SubDeviceInfo
    {
        public string ModelName { get; set; }

        public string Address { get; set; }

        public string DeviceName { get; set; }

        /// <summary>
        /// 该设备的设置数据
        /// </summary>
        public byte[] Data { get; set; }
    }
}
