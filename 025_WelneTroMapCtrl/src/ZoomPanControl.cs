/*
 * Zooms its content with a ScaleTransform used as a LayoutTransform, so the scaled size feeds
 * layout and the extent of the nearest enclosing ScrollViewer grows with the scale. ContentScale,
 * clamped to its minimum and maximum, drives the transform. Offsets are converted between content
 * units and scroller pixels by multiplying or dividing by the scale. The zoom helpers record a
 * focus point's screen position, change the scale, force layout, then scroll so the point stays in
 * place; the animated zoom fits a rectangle into the viewport and scrolls to it when the animation
 * completes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 缩放平移控件：按 ContentScale 缩放其内容，平移交给外层的 ScrollViewer。
    /// ContentOffsetX/Y 是视区左上角在内容坐标中的位置。
    /// </summary>
    public class ZoomPanControl : ContentControl
    {
        /// <summary>
        /// Two-way by default, so a bound scale follows zooming; every set passes through
        /// CoerceContentScale before OnContentScaleChanged sees it.
        /// </summary>
        public static readonly DependencyProperty ContentScaleProperty =
            DependencyProperty.Register("ContentScale", typeof(double), typeof(ZoomPanControl),
                new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnContentScaleChanged, CoerceContentScale));

        /// <summary>
        /// Changing either limit does not re-coerce the current scale; the new bound applies on the
        /// next set.
        /// </summary>
        public static readonly DependencyProperty MinContentScaleProperty =
            DependencyProperty.Register("MinContentScale", typeof(double), typeof(ZoomPanControl), new FrameworkPropertyMetadata(0.1));

        public static readonly DependencyProperty MaxContentScaleProperty =
            DependencyProperty.Register("MaxContentScale", typeof(double), typeof(ZoomPanControl), new FrameworkPropertyMetadata(10.0));

        /// <summary>
        /// 缩放比例改变
        /// </summary>
        public event Action<double> ScaleChange;

        /// <summary>
        /// 适应地图控件大小后通知：(缩放比例, 控件大小, 地图控件)
        /// </summary>
        public event Action<double, Size, MapCtrlEx> DisplayPanelSize;

        private ScaleTransform m_ScaleTransform = new ScaleTransform(1.0, 1.0);
        private bool m_IsShowExt;
        private const double AnimationDuration = 0.3;

        public ZoomPanControl()
        {
            this.LayoutTransform = m_ScaleTransform;
        }

        public double ContentScale
        {
            get { return (double)GetValue(ContentScaleProperty); }
            set { SetValue(ContentScaleProperty, value); }
        }

        public double MinContentScale
        {
            get { return (double)GetValue(MinContentScaleProperty); }
            set { SetValue(MinContentScaleProperty, value); }
        }

        public double MaxContentScale
        {
            get { return (double)GetValue(MaxContentScaleProperty); }
            set { SetValue(MaxContentScaleProperty, value); }
        }

        private static object CoerceContentScale(DependencyObject d, object baseValue)
        {
            ZoomPanControl c = (ZoomPanControl)d;
            double value = (double)baseValue;
            // NaN or infinite input keeps the current scale, and other values are clamped, so 25
            // with limits 0.1 and 10 gives 10. Max is applied last, so it wins if the limits
            // cross.
            if (double.IsNaN(value) || double.IsInfinity(value))
                return c.ContentScale;
            return Math.Min(Math.Max(value, c.MinContentScale), c.MaxContentScale);
        }

        private static void OnContentScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ZoomPanControl c = (ZoomPanControl)d;
            double scale = (double)e.NewValue;
            c.m_ScaleTransform.ScaleX = scale;
            c.m_ScaleTransform.ScaleY = scale;
            // ScaleChange fires after the transform has been updated, and only when the value
            // actually changes.
            if (c.ScaleChange != null)
                c.ScaleChange(scale);
        }

        /// <summary>
        /// 承载本控件的滚动视图
        /// </summary>
        private ScrollViewer Scroller
        {
            get
            {
                DependencyObject d = this;
                while (d != null)
                {
                    // Climbs logical parents, falling back to visual parents where there is no
                    // logical one, and returns the first ScrollViewer or null; the walk is
                    // repeated on every access.
                    d = LogicalTreeHelper.GetParent(d) ?? (d is Visual ? VisualTreeHelper.GetParent(d) : null);
                    ScrollViewer sv = d as ScrollViewer;
                    if (sv != null)
                        return sv;
                }
                return null;
            }
        }

        /// <summary>
        /// 视区左上角的内容横坐标
        /// </summary>
        public double ContentOffsetX
        {
            get
            {
                ScrollViewer sv = Scroller;
                // Scroller offsets are in scaled pixels, so a HorizontalOffset of 300 at scale 2
                // is content x 150. Without a scroller the offset reads 0 and sets are ignored.
                return sv == null ? 0 : sv.HorizontalOffset / ContentScale;
            }
            set
            {
                ScrollViewer sv = Scroller;
                if (sv != null)
                    sv.ScrollToHorizontalOffset(value * ContentScale);
            }
        }

        /// <summary>
        /// 视区左上角的内容纵坐标
        /// </summary>
        public double ContentOffsetY
        {
            get
            {
                ScrollViewer sv = Scroller;
                return sv == null ? 0 : sv.VerticalOffset / ContentScale;
            }
            set
            {
                ScrollViewer sv = Scroller;
                if (sv != null)
                    sv.ScrollToVerticalOffset(value * ContentScale);
            }
        }

        /// <summary>
        /// 以内容中的一点为中心缩放，该点在屏幕上的位置不变
        /// </summary>
        public void ZoomAboutPoint(double newScale, Point contentZoomFocus)
        {
            ScrollViewer sv = Scroller;
            double oldScale = ContentScale;
            // The focus point's position in the viewport before zooming.
            double screenX = contentZoomFocus.X * oldScale - (sv == null ? 0 : sv.HorizontalOffset);
            double screenY = contentZoomFocus.Y * oldScale - (sv == null ? 0 : sv.VerticalOffset);
            ContentScale = newScale;
            if (sv != null)
            {
                // Layout is forced so the extent reflects the new scale before scrolling;
                // otherwise the offset could be limited to the old extent. The coerced
                // ContentScale is used, not newScale. Focus x 100 at old scale 1 with offset 40
                // gives screen 60; at scale 2 the new offset is 200 - 60 = 140.
                sv.UpdateLayout();
                sv.ScrollToHorizontalOffset(contentZoomFocus.X * ContentScale - screenX);
                sv.ScrollToVerticalOffset(contentZoomFocus.Y * ContentScale - screenY);
            }
        }

        /// <summary>
        /// 以视区中心缩放
        /// </summary>
        public void ZoomAboutPointCenter(double newScale)
        {
            ScrollViewer sv = Scroller;
            if (sv == null)
            {
                ContentScale = newScale;
                return;
            }
            double scale = ContentScale;
            // The viewport centre in content units: offset 100, viewport width 400 and scale 2
            // give x 150.
            Point center = new Point((sv.HorizontalOffset + sv.ViewportWidth / 2) / scale, (sv.VerticalOffset + sv.ViewportHeight / 2) / scale);
            ZoomAboutPoint(newScale, center);
        }

        /// <summary>
        /// 动画缩放到内容区域，使其充满视区
        /// </summary>
        public void AnimatedZoomTo(Rect contentRect)
        {
            // Fits to the enclosing ScrollViewer; when there is none, viewport is null and the
            // control's own size is used.
            AnimatedZoomTo(contentRect, Scroller);
        }

        /// <summary>
        /// 动画缩放到内容区域，使其充满 viewport 的大小
        /// </summary>
        public void AnimatedZoomTo(Rect contentRect, FrameworkElement viewport)
        {
            // Empty or zero-sized rectangles and an unmeasured viewport leave the scale unchanged.
            if (contentRect.IsEmpty || contentRect.Width <= 0 || contentRect.Height <= 0)
                return;
            double width = viewport == null ? ActualWidth : viewport.ActualWidth;
            double height = viewport == null ? ActualHeight : viewport.ActualHeight;
            if (width <= 0 || height <= 0)
                return;
            // The smaller ratio keeps the whole rectangle visible: a viewport of 800 by 600 and a
            // rectangle of 400 by 200 give min(2, 3) = 2. The target is coerced up front so the
            // animation ends inside the limits.
            double newScale = (double)CoerceContentScale(this, Math.Min(width / contentRect.Width, height / contentRect.Height));
            ZoomPanAnimationHelper.StartAnimation(this, ContentScaleProperty, newScale, AnimationDuration, delegate(object sender, EventArgs e)
            {
                // 结束后取消动画并保留最终值，之后仍可直接设置比例
                ZoomPanAnimationHelper.CancelAnimation(this, ContentScaleProperty);
                ContentScale = newScale;
                MapCtrlEx mapCtrl = viewport as MapCtrlEx;
                // DisplayPanelSize is raised only when the viewport is a MapCtrlEx.
                if (mapCtrl != null && DisplayPanelSize != null)
                {
                    DisplayPanelSize(newScale, new Size(mapCtrl.ActualWidth, mapCtrl.ActualHeight), mapCtrl);
                }
                ScrollViewer sv = Scroller;
                if (sv != null)
                {
                    // Layout is updated so that the new extent allows scrolling to the rectangle's
                    // top-left.
                    sv.UpdateLayout();
                    ContentOffsetX = contentRect.X;
                    ContentOffsetY = contentRect.Y;
                }
            });
        }

        public void LineUp()
        {
            ScrollViewer sv = Scroller;
            // Each line-scroll call does nothing when no ScrollViewer encloses the control.
            if (sv != null) sv.LineUp();
        }

        public void LineDown()
        {
            ScrollViewer sv = Scroller;
            if (sv != null) sv.LineDown();
        }

        public void LineLeft()
        {
            ScrollViewer sv = Scroller;
            if (sv != null) sv.LineLeft();
        }

        public void LineRight()
        {
            ScrollViewer sv = Scroller;
            if (sv != null) sv.LineRight();
        }

        /// <summary>
        /// 设置是否显示扩展背景
        /// </summary>
        public void SetIsShowExt(bool isShowExt)
        {
            m_IsShowExt = isShowExt;
        }

        /// <summary>
        /// 是否显示扩展背景
        /// </summary>
        public bool GetIsShowExt()
        {
            return m_IsShowExt;
        }
    }
}
