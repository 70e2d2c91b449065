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
        BesselDrawType
    }
}
