/*
 * Hosts a map canvas inside a zoom-and-pan control within a scroller, and exposes the display
 * options as dependency properties. A two-way binding keeps ContentScale and the zoom control's
 * scale equal. OnPropertyChanged passes changes to IsExt, IsJump, IsVisableText and
 * MapItemTextColor on to the canvas or to the background-image logic. A left-button mouse drag or
 * a one-finger touch pans the view, and a two-finger pinch zooms it through Zoom. mLastPoint is
 * shared by the mouse handlers, and tmeplength by the manipulation handlers, with
 * ManipulationCompleted resetting it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;


namespace WelneTro.MapCtrl
{
    public partial class MapCtrlEx : UserControl
    {
        public static readonly DependencyProperty ContentScaleProperty;
        public static readonly DependencyProperty IsExtProperty;
        public static readonly DependencyProperty IsEffectProperty;
        public static readonly DependencyProperty IsShowToolTipsProperty;
        public static readonly DependencyProperty IsJumpProperty;
        public static readonly DependencyProperty IsVisableTextProperty;
        public static readonly DependencyProperty MapItemTextColorProperty;

        /// <summary>
        /// Because of the constructor's binding, this value also changes when the zoom control
        /// rescales itself, as in ZoomAboutPoint or AnimatedZoomTo.
        /// </summary>
        public double ContentScale
        {
            get { return (double)GetValue(ContentScaleProperty); }
            set { SetValue(ContentScaleProperty, value); }
        }
        public bool IsExt
        {
            get { return (bool)GetValue(IsExtProperty); }
            set { SetValue(IsExtProperty, value); }
        }
        public bool IsEffect
        {
            get { return (bool)GetValue(IsEffectProperty); }
            set { SetValue(IsEffectProperty, value); }
        }
        public bool IsShowToolTips
        {
            get { return (bool)GetValue(IsShowToolTipsProperty); }
            set { SetValue(IsShowToolTipsProperty, value); }
        }
        public bool IsJump
        {
            get { return (bool)GetValue(IsJumpProperty); }
            set { SetValue(IsJumpProperty, value); }
        }
        public bool IsVisableText
        {
            get { return (bool)GetValue(IsVisableTextProperty); }
            set { SetValue(IsVisableTextProperty, value); }
        }
        public SolidColorBrush MapItemTextColor
        {
            get { return (SolidColorBrush)GetValue(MapItemTextColorProperty); }
            set { SetValue(MapItemTextColorProperty, value); }
        }
        /// <summary>
        /// No property registers a change callback, so OnPropertyChanged is where changes take
        /// effect. Defaults are a scale of 1.0, false for every flag and a black text brush.
        /// </summary>
        static MapCtrlEx()
        {
            Type type = typeof(MapCtrlEx);

            ContentScaleProperty = DependencyProperty.Register("ContentScale", typeof(double), type, new FrameworkPropertyMetadata(1.0));
            IsExtProperty = DependencyProperty.Register("IsExt", typeof(bool), type, new UIPropertyMetadata(false));
            IsEffectProperty = DependencyProperty.Register("IsEffect", typeof(bool), type, new UIPropertyMetadata(false));
            IsShowToolTipsProperty = DependencyProperty.Register("IsShowToolTips", typeof(bool), type, new UIPropertyMetadata(false));
            IsJumpProperty = DependencyProperty.Register("IsJump", typeof(bool), type, new UIPropertyMetadata(false));
            IsVisableTextProperty = DependencyProperty.Register("IsVisableText", typeof(bool), type, new UIPropertyMetadata(false));
            MapItemTextColorProperty = DependencyProperty.Register("MapItemTextColor", typeof(SolidColorBrush), type, new UIPropertyMetadata(Brushes.Black));           
        }

        public MapCanvas UiMapCanvas
        {
            get { return mMapCanvas; }
        }

        public ZoomPanControl ZoomPanel
        {
            get { return mZoomPanControl; }
        }
        /// <summary>
        /// 加载地图文件时进行的操作
        /// </summary>
        public event Action<MapCtrlEx> LoadExtImageEvent;

        /// <summary>
        /// OnExtChange raises this with the new IsExt value, before LoadExtImageEvent.
        /// </summary>
        public event Action<Boolean> ExtChanage;
        /// <summary>
        /// This is the pointer position in this control's coordinates. MouseDown sets it and each
        /// drag move advances it, so every move scrolls only by the distance since the previous
        /// event.
        /// </summary>
        private System.Windows.Point mLastPoint;

        public MapCtrlEx()
        {
            InitializeComponent();

            ManipulationDelta += new EventHandler<ManipulationDeltaEventArgs>(mCanvasScroller_ManipulationDelta);
            ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>(mCanvasScroller_ManipulationCompleted);

            MouseDown += new MouseButtonEventHandler(MapCtrlEx_MouseDown);
            MouseMove += new MouseEventHandler(MapCtrlEx_MouseMove);
            // Any scale change the zoom control makes flows back into ContentScale, and setting
            // ContentScale rescales the zoom control.
            mZoomPanControl.SetBinding(ZoomPanControl.ContentScaleProperty, new System.Windows.Data.Binding("ContentScale") { Source = this, Mode = System.Windows.Data.BindingMode.TwoWay });
            // Without this flag the ManipulationDelta and ManipulationCompleted handlers are never
            // raised.
            IsManipulationEnabled = true;
        }

        void MapCtrlEx_MouseDown(object sender, MouseButtonEventArgs e)
        {
            mLastPoint = e.GetPosition(this);
        }
        void MapCtrlEx_MouseMove(object sender, MouseEventArgs e)
        {
            ShowModel showModel = mMapCanvas.Model;
            // Dragging pans only while the left button is held and either the canvas is in Edit
            // mode or it has no DeleItem.
            if (e.LeftButton == MouseButtonState.Pressed && (showModel == ShowModel.Edit || mMapCanvas.DeleItem == null))
            {
                System.Windows.Point point = e.GetPosition(this);
                double zoom = mZoomPanControl.ContentScale;
                //移动画布
                double xx = mCanvasScroller.HorizontalOffset + (mLastPoint.X - point.X);
                double yy = mCanvasScroller.VerticalOffset + (mLastPoint.Y - point.Y);
                mCanvasScroller.ScrollToHorizontalOffset(xx);
                mCanvasScroller.ScrollToVerticalOffset(yy);
                mLastPoint = point;
            }
        }

        void mCanvasScroller_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            Manipulation.CompleteManipulation(this);
            // Clearing the baseline makes the next pinch start from its own first scale value, not
            // from the scale of the previous gesture.
            tmeplength = null;
        }

        /// <summary>
        /// This holds the cumulative Scale.X seen at the previous two-finger delta. It is null
        /// before the first such delta of a gesture.
        /// </summary>
        double? tmeplength = null;
        void mCanvasScroller_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Cumulative values count from the start of the manipulation, not from the previous
            // event.
            ManipulationDelta deta = e.CumulativeManipulation;
            if (e.Manipulators.Count() == 1)
            {
                mCanvasScroller.ScrollToHorizontalOffset(mCanvasScroller.HorizontalOffset + deta.Translation.X * (-1));
                mCanvasScroller.ScrollToVerticalOffset(mCanvasScroller.VerticalOffset + deta.Translation.Y * (-1));
                // Stopping the manipulation here means each one-finger delta scrolls once.
                e.Cancel();
            }
            else if (e.Manipulators.Count() == 2)
            {
                FrameworkElement element = e.Source as FrameworkElement;

                if (element != null)
                {
                    try
                    {
                        // The first two-finger delta only records a baseline and returns, so the
                        // zoom does not jump by the whole cumulative scale.
                        if (!tmeplength.HasValue)
                        {
                            tmeplength = new double?(deta.Scale.X);
                            return;
                        }
                        System.Windows.Point p1 = e.ManipulationOrigin;
                        e.Handled = true;
                        double tmpzoom;
                        // With a baseline of 1.0 and a current value of 1.1, tmpzoom is 0.1 and a
                        // scale of 2.0 becomes 2.2. Each step is proportional to the current
                        // scale.
                        tmpzoom = deta.Scale.X - tmeplength.Value;
                        double zoom = mZoomPanControl.ContentScale;
                        zoom += zoom * tmpzoom;

                        // Zoom anchors on the mouse position over gridCanvas, not on the
                        // manipulation origin p1.
                        Zoom(zoom, tmpzoom);

                        // The baseline advances so the next delta only adds its own change.
                        tmeplength = new double?(deta.Scale.X);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    return;
                }
            }
        }


        /// <summary>
        /// This runs for every dependency property change on the control and dispatches on the
        /// name. ContentScale, IsEffect, IsShowToolTips and all other properties fall through to
        /// default. Each changed name is also written to the console.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            Console.WriteLine(e.Property.Name);
            switch (e.Property.Name)
            {
                case "IsExt":
                    OnExtChange(IsExt);
                    break;
                case "IsJump":
                    mMapCanvas.IsJump = IsJump;
                    break;
                case "IsVisableText":
                    mMapCanvas.IsVisablText = IsVisableText;
                    break;
                case "MapItemTextColor":
                    // A null brush falls back to black, so the canvas always receives a color.
                    if (MapItemTextColor == null)
                    {
                        mMapCanvas.FontColor = Colors.Black;
                    }
                    else
                    {
                        mMapCanvas.FontColor = MapItemTextColor.Color;
                    }
                    break;                
                default:
                    break;
            }
        }

        /// <summary>
        /// The order is: update the zoom control's flag, notify ExtChanage, then raise
        /// LoadExtImageEvent only while the zoom control reports the image as shown, so a handler
        /// can call ExtImage. Visibility changes last. Hidden, unlike Collapsed, keeps the image's
        /// layout space.
        /// </summary>
        protected void OnExtChange(Boolean obj)
        {
            mZoomPanControl.SetIsShowExt(obj);
            if (ExtChanage != null)
                ExtChanage(obj);
            if (LoadExtImageEvent != null && mZoomPanControl.GetIsShowExt())
                LoadExtImageEvent(this);
            if (obj == true)
            { imgBack.Visibility = Visibility.Visible; }
            else
            { imgBack.Visibility = Visibility.Hidden; }
        }

        /// <summary>
        /// Only the image source changes here. Whether it is visible depends on IsExt.
        /// </summary>
        public void ExtImage(BitmapImage mapImage)
        {
            imgBack.Source = mapImage;
        }

        /// <summary>
        /// This does nothing while the canvas has a SelectAreaPoint. Otherwise it zooms to
        /// zoomScale about the current mouse position in gridCanvas coordinates.
        /// </summary>
        public void Zoom(double zoomScale, double zoomDelta)
        {
            if (mMapCanvas.SelectAreaPoint == null)
            {
                System.Windows.Point mousePosition = Mouse.GetPosition(gridCanvas);

                double scrollWidth = gridCanvas.ActualWidth - mMapCanvas.ActualWidth;
                double scrollHeight = gridCanvas.ActualHeight - mMapCanvas.ActualHeight;

                double percentX = mousePosition.X / gridCanvas.ActualWidth;
                double percentY = mousePosition.Y / gridCanvas.ActualHeight;
                mZoomPanControl.ZoomAboutPoint(zoomScale, mousePosition);
                mousePosition.X -= (scrollWidth * zoomDelta * percentX);
                mousePosition.Y -= (scrollHeight * zoomDelta * percentY);
            }
        }

        /// <summary>
        /// This fits the view to the bounds of the canvas items. When there are none, it uses a
        /// rectangle from the origin the size of the scroller's visible area.
        /// </summary>
        public void AutoSize()
        {
            System.Windows.Rect rect = mMapCanvas.Bounds;
            if (rect.IsEmpty)
            {
                rect = new System.Windows.Rect(0, 0, mCanvasScroller.ActualWidth, mCanvasScroller.ActualHeight);
            }
            mZoomPanControl.AnimatedZoomTo(rect, this);
        }
    }
}
