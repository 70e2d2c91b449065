/*
 * Keeps one shared instance and measures how far a canvas point lies left of and above a map
 * item's far corner, returning zero when the point is past that corner on either axis.
 */
using System.Windows;

namespace WelneTro.MapCtrl
{
    public class MapItemPointManager
    {
        /// <summary>
        ///  只允许存在一个
        /// </summary>
        static MapItemPointManager s_MapItemPointManager;

        /// <summary>
        /// 构造函数设置为私有
        /// </summary>
        private MapItemPointManager()
        {
        }


        /// <summary>
        ///  获取单例
        /// </summary>
        /// <returns></returns>
        public static MapItemPointManager GetSingleObject()
        {
            // The instance is created on the first call, and later calls return the same object.
            if (s_MapItemPointManager == null)
            {
                s_MapItemPointManager = new MapItemPointManager();
            }
            return s_MapItemPointManager;
        }

        // 公共函数

        /// <summary>
        /// 得到点
        /// </summary>
        /// <param name="canvaspoint"></param>
        /// <param name="mapitem"></param>
        /// <returns></returns>
        public Point GetPointFromMapItem(Point canvaspoint, MapItem mapitem)
        {
            // A curve view's point is offset by its show rectangle's position to put it in canvas
            // coordinates, and its width and height are added below; other items use their point
            // alone.
            MapCurveView curveview = mapitem as MapCurveView;
            Point pt7 = mapitem.GetPoint();
            if (curveview != null)
            {
                //转换为canvas的坐标系
                pt7.X = pt7.X + curveview.GetShowRect().X;
                pt7.Y = pt7.Y + curveview.GetShowRect().Y;
            }
            //判断这个鼠标按下的点，是否在图元的上面
            double differece_x = canvaspoint.X - (pt7.X + (curveview != null ? curveview.GetShowRect().Width : 0));
            double difference_y = canvaspoint.Y - (pt7.Y + (curveview != null ? curveview.GetShowRect().Height : 0));
            // Example: a point at (15,15) with a 20 by 20 rectangle and canvas point (30,30) gives
            // (-5,-5), while (40,30) gives an X difference of 5, so (0,0) is returned.
            if (differece_x > 0 || difference_y > 0)
            {
                return new Point(0, 0);
            }
            return new Point(differece_x, difference_y);
        }


    }
}
