using System.Windows;

namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 地图绘画类型
    /// </summary>
    public enum MapDrawType
    {
        // 未定义
        None = -1,
        // 贝尔曲线
        BesselDrawType,
        // 点集图形（矩形）：保存时写 0
        Points = 0,
        // 椭圆：保存时写 0
        Ellipse = 0,
        // 区域坐标：保存时写 0
        AreaCoords = 0,
        // 类型字中的扩展数据（版本）标志位，即 MapItem.CONTAINVERSION
        ExtendDataType = 0x8000000
    }
}
