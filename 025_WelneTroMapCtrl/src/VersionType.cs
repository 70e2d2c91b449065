namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 数据版本
    /// </summary>
    public enum VersionType
    {
        /// <summary>
        /// 未知
        /// </summary>
        Version1 = 0x01,
        /// <summary>
        /// 比率区域，区域位置、大小、角度  版本1
        /// </summary>
        Version2 = 0x02,
        /// <summary>
        /// 比率持续度、透明度  版本2
        /// </summary>
        Version3 = 0x03,
        /// <summary>
        /// 是否显示比率区域  版本3
        /// </summary>
        Version4 = 0x04,
        /// <summary>
        /// 是否显示区域文本  版本4
        /// </summary>
        Version5 = 0x05,
        /// <summary>
        /// 饼图排列方向  版本5
        /// </summary>
        Version6 = 0x06,
        /// <summary>
        /// 配置自动排列   版本6
        /// </summary>
        Version7 = 0x07,
        /// <summary>
        /// 配置动态图  版本7
        /// </summary>
        Version8 = 0x08,
        /// <summary>
        /// 配置项目  版本8
        /// </summary>
        Version9 = 0x09,
        /// <summary>
        /// 配置单个数据动画  版本9
        /// </summary>
        Version10 = 0x0A,
        /// <summary>
        /// 地图标识版本
        /// </summary>
        Version11 = 0x0B,
        /// <summary>
        /// 地图文字版本
        /// </summary>
        Version12 = 0x0C
    }
}
