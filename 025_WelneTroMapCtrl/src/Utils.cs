/*
 * Converts a direction and a distance to an offset pointing the opposite way: angle 0 with
 * distance 10 gives (-10, 0), and angle 90 gives (0, -10).
 */
using System;
using System.Windows;

namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 坐标计算
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// 极坐标转直角坐标，取反方向：angle 是从该点指向原点的方向（度），
        /// 返回该点相对原点的偏移。
        /// </summary>
        public static Point OtherComputeCartesianCoordinate(double angle, int distance)
        {
            double rad = angle * Math.PI / 180;
            return new Point(-distance * Math.Cos(rad), -distance * Math.Sin(rad));
        }
    }
}
