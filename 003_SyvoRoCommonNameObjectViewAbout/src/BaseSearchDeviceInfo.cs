namespace SyvoRo.Common.NameObjectViewAbout
{
    /// <summary>
    /// 搜索到的设备(表格的一行, 拖到设备树上添加)
    /// </summary>
    public class BaseSearchDeviceInfo
    {
        /// <summary>
        /// 设备型号
        /// </summary>
        public int ModelId { get; set; }

        /// <summary>
        /// 型号名称
        /// </summary>
        public string ModelString { get; set; }

        /// <summary>
        /// 是否已添加
        /// </summary>
        public string IsManage { get; set; }
    }

    /// <summary>
    /// 搜索到的网络设备
    /// </summary>
    public class NetWorkDeviceInfo : BaseSearchDeviceInfo
    {
        public string IP { get; set; }

        public string MAC { get; set; }

        /// <summary>
        /// 设备名称 (添加到设备树时的名称)
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 搜索时设备的应答
        /// </summary>
        public VCom.DeviceAPI.SearchNetworkDeviceInfo SearchDeviceInfo { get; set; }
    }
}
