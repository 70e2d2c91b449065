/*
 * Draws one wedge or ring segment of a pie gauge into its own drawing. The angle passes through an
 * optional handler and is clamped to 0–360. ReDraw builds a closed geometry between the inner and
 * outer radius, starting at the left for a half pie or at the top for a full one.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 饼图（仪表）扇形：半圆从左侧顺时针经顶部展开，整圆从顶部顺时针展开。
    /// </summary>
    public class PiePiece : MapItem
    {
        private MapItemPie m_Parent;
        private Brush m_Fill = Brushes.Black;

        /// <summary>
        /// 角度修正：返回修正后的角度，NaN 表示不修正
        /// </summary>
        public event Func<double, double> ChangeingDegree;

        public PiePiece(MapCanvas canvas, MapItemPie parent)
            : base(canvas)
        {
            m_Parent = parent;
        }

        /// <summary>
        /// 所属饼图
        /// </summary>
        public new MapItemPie Parent { get { return m_Parent; } }

        public double CentreX { get; set; }
        public double CentreY { get; set; }
        public double Radius { get; set; }
        public double InnerRadius { get; set; }

        private double m_WedgeAngle;
        /// <summary>
        /// 扇形角度
        /// </summary>
        public double WedgeAngle
        {
            get { return m_WedgeAngle; }
            set
            {
                double angle = value;
                // A handler may replace the angle, while a NaN result keeps the value passed in;
                // the result is then clamped, so 400 becomes 360 and -5 becomes 0.
                if (ChangeingDegree != null)
                {
                    double changed = ChangeingDegree(value);
                    if (!double.IsNaN(changed))
                        angle = changed;
                }
                if (angle < 0) angle = 0;
                if (angle > 360) angle = 360;
                m_WedgeAngle = angle;
            }
        }

        /// <summary>
        /// 填充画刷
        /// </summary>
        public Brush Fill { get { return m_Fill; } set { m_Fill = value; } }

        /// <summary>
        /// 起始角度（度，屏幕坐标）：半圆从左侧开始，整圆从顶部开始
        /// </summary>
        private double StartAngle
        {
            // Angles are in screen coordinates with y pointing down, so 180 is the left side and
            // 270 is the top, and angles grow clockwise.
            get { return (m_Parent != null && m_Parent.IsFull) ? 270 : 180; }
        }

        private Point PointAt(double radius, double angle)
        {
            double rad = angle * Math.PI / 180;
            return new Point(CentreX + radius * Math.Cos(rad), CentreY + radius * Math.Sin(rad));
        }

        public override void ReDraw()
        {
            using (DrawingContext dc = this.RenderOpen())
            {
                // Returning inside the using block still closes the context, so a deleted,
                // zero-radius or zero-angle piece is drawn as nothing.
                if (m_IsDelete || Radius <= 0 || m_WedgeAngle <= 0)
                    return;
                // A full 360 would make the arc's start and end the same point and draw no arc, so
                // the sweep is capped just short of it.
                double wedge = Math.Min(m_WedgeAngle, 359.99);
                double start = StartAngle;
                double end = start + wedge;
                bool isLarge = wedge > 180;
                StreamGeometry geometry = new StreamGeometry();
                using (StreamGeometryContext ctx = geometry.Open())
                {
                    // The path runs from the inner start to the outer start, along the outer arc
                    // clockwise, to the inner end, then back along the inner arc. With InnerRadius
                    // 0 both inner points are the centre and the shape is a plain wedge. A half
                    // pie of 90 sweeps from the left point to the top.
                    ctx.BeginFigure(PointAt(InnerRadius, start), true, true);
                    ctx.LineTo(PointAt(Radius, start), true, true);
                    ctx.ArcTo(PointAt(Radius, end), new Size(Radius, Radius), 0, isLarge, SweepDirection.Clockwise, true, true);
                    ctx.LineTo(PointAt(InnerRadius, end), true, true);
                    if (InnerRadius > 0)
                        ctx.ArcTo(PointAt(InnerRadius, start), new Size(InnerRadius, InnerRadius), 0, isLarge, SweepDirection.Counterclockwise, true, true);
                }
                geometry.Freeze();
                dc.DrawGeometry(m_Fill, null, geometry);
            }
        }

        public override Visual GetShowObject()
        {
            return this;
        }
    }
}
