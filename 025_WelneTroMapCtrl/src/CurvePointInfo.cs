using System;
using System.Windows;

namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 曲线上的一个点值
    /// </summary>
    public class CurvePointInfo
    {
        /// <summary>
        /// 产生的时间
        /// </summary>
        public DateTime ProduceTime { get; set; }

        /// <summary>
        /// 点值
        /// </summary>
        public double ProduceValue { get; set; }

        /// <summary>
        /// 最后一次绘制的位置
        /// </summary>
        public Point ValuePoint { get; set; }

        /// <summary>
        /// 距现在的秒数，加上拖动差值(负数)
        /// </summary>
        public double GetDifferenceTime(double dragDifference)
        {
            return (DateTime.Now - ProduceTime).TotalSeconds + dragDifference;
        }
    }
}
