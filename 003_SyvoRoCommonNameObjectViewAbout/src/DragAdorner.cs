/*
 * Draws a translucent snapshot of a dragged element in the owner's adorner layer and moves it by
 * an offset. The element's image is painted through a VisualBrush onto a single rectangle child.
 * Setting LeftOffset or TopOffset asks the layer to update, which reads GetDesiredTransform again
 * and applies the offset as a translation after the layer's own transform.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace SyvoRo.Common.NameObjectViewAbout
{
    /// <summary>
    /// 拖动时在拖动范围上画出被拖动的图像, 随 LeftOffset/TopOffset 移动
    /// </summary>
    public class DragAdorner : Adorner
    {
        private readonly Rectangle m_Child;
        private double m_LeftOffset;
        private double m_TopOffset;

        public DragAdorner(UIElement owner, UIElement adornElement, double opacity)
            : base(owner)
        {
            // Excluded from hit testing so the snapshot under the pointer does not hide the
            // elements and drop targets beneath it.
            IsHitTestVisible = false;
            m_Child = new Rectangle();
            // Uses the rendered size once the element has been laid out, else its FrameworkElement
            // Width, else 0; the same rule applies to height.
            m_Child.Width = adornElement.RenderSize.Width > 0 ? adornElement.RenderSize.Width : (adornElement as FrameworkElement)?.Width ?? 0;
            m_Child.Height = adornElement.RenderSize.Height > 0 ? adornElement.RenderSize.Height : (adornElement as FrameworkElement)?.Height ?? 0;
            m_Child.Fill = new VisualBrush(adornElement) { Opacity = opacity };
        }

        public double LeftOffset
        {
            get { return m_LeftOffset; }
            set { m_LeftOffset = value; UpdatePosition(); }
        }

        public double TopOffset
        {
            get { return m_TopOffset; }
            set { m_TopOffset = value; UpdatePosition(); }
        }

        private void UpdatePosition()
        {
            AdornerLayer layer = Parent as AdornerLayer;
            if (layer != null)
            {
                layer.Update(AdornedElement);
            }
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return m_Child;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            m_Child.Measure(constraint);
            return m_Child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The rectangle is placed at the origin; its on-screen position comes only from the
            // translation in GetDesiredTransform.
            m_Child.Arrange(new Rect(m_Child.DesiredSize));
            return finalSize;
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            result.Children.Add(new TranslateTransform(m_LeftOffset, m_TopOffset));
            return result;
        }
    }
}
