/*名字空间 WelneTro.HelpManager.HelpLine.cs
*功能：帮助步骤之间的箭头
*/
using System.Windows;
using System.Windows.Media;

namespace WelneTro.HelpManager
{
    public class HelpLine : FrameworkElement
    {
        /// <summary>
        /// 箭头长度, 也是两项之间的间隔
        /// </summary>
        public const double DefaultWidth = 40;
        /// <summary>
        /// Length of each arrowhead stroke, both along the shaft and across it; a downward arrow is
        /// twice this wide so the head fits.
        /// </summary>
        private const double ArrowSize = 6;

        /// <summary>
        /// Left: 从左边的项指向右边; Right: 从右边的项指向左边; Bottom: 向下
        /// </summary>
        public enum Direction
        {
            Left,
            Right,
            Bottom,
        }

        /// <summary>
        /// Starts as Left, so a new arrow points from the left item to the right one until
        /// ArrowsDirection is set.
        /// </summary>
        private Direction m_direction = Direction.Left;
        private readonly Pen m_pen = new Pen(Brushes.SteelBlue, 2);

        public HelpLine()
        {
            // 行按 RightToLeft 排列时不镜像, 方向即屏幕上的方向
            FlowDirection = FlowDirection.LeftToRight;
            Opacity = 0;
            // Sizes the element for the default direction; the setter repeats this whenever the
            // direction changes.
            UpdateSize();
        }

        public Direction ArrowsDirection
        {
            get { return m_direction; }
            set
            {
                m_direction = value;
                UpdateSize();
                InvalidateVisual();
            }
        }

        private void UpdateSize()
        {
            // Bottom gives a fixed box 12 wide and 20 tall; Left and Right take the 40-wide gap
            // and leave Height as NaN, so layout sizes it and the shaft sits at mid-height of the
            // row.
            if (m_direction == Direction.Bottom)
            {
                Width = ArrowSize * 2;
                Height = DefaultWidth / 2;
            }
            else
            {
                Width = DefaultWidth;
                Height = double.NaN;
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            double w = ActualWidth;
            double h = ActualHeight;
            Point start, end;
            switch (m_direction)
            {
                case Direction.Bottom:
                    start = new Point(w / 2, 0);
                    end = new Point(w / 2, h);
                    break;
                case Direction.Right:
                    start = new Point(w, h / 2);
                    end = new Point(0, h / 2);
                    break;
                default:
                    start = new Point(0, h / 2);
                    end = new Point(w, h / 2);
                    break;
            }
            drawingContext.DrawLine(m_pen, start, end);

            // back points from the tip toward the start, and side is back turned a quarter turn;
            // each head stroke goes ArrowSize along back plus or minus ArrowSize along side. For
            // Left with width 40, the strokes end at (34, h/2 - 6) and (34, h/2 + 6).
            Vector back = start - end;
            // Before layout the actual size can be zero, which makes start equal end and leaves no
            // direction to normalize, so the head is skipped.
            if (back.Length > 0)
            {
                back.Normalize();
                Vector side = new Vector(-back.Y, back.X);
                drawingContext.DrawLine(m_pen, end, end + back * ArrowSize + side * ArrowSize);
                drawingContext.DrawLine(m_pen, end, end + back * ArrowSize - side * ArrowSize);
            }
        }
    }
}
