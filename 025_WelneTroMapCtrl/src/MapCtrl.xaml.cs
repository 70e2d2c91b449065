/*
 * Code-behind for the map user control, wiring touch and mouse-wheel input on the scroll viewer to
 * pan and zoom the ZoomPanControl. It also exposes the toolbar, canvas and option settings to the
 * host. Touch uses a one-finger pan and a two-finger pinch, with tmeplength carrying the pinch
 * baseline between delta events until ManipulationCompleted resets it. Toggling the background
 * option updates the zoom control and notifies the host, which may supply the image through
 * ExtImage. Most properties forward straight to toolbar or option-bar controls, so they work only
 * after InitializeComponent has run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Linq;

namespace WelneTro.MapCtrl
{
    /// <summary>
    /// MapCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class MapCtrl : UserControl
    {

        /// <summary>
        /// Raised when the background is switched on and no background image is loaded yet. A
        /// handler is expected to load the image and pass it to ExtImage.
        /// </summary>
        public event Action<MapCtrl> LoadExtImageEvent;

        /// <summary>
        /// Raised with the new state each time the background option is toggled.
        /// </summary>
        public event Action<bool> ExtChanage;
        
        /// <summary>
        /// Holds the cumulative Scale.Length seen at the previous pinch delta. Null means no pinch is in progress,
        /// so the next delta only records a baseline.
        /// </summary>
        private double? tmeplength =null; //缩放 用来记录上次触发的值

        public MapCtrl()
        {
            InitializeComponent();
            // Toggling the option bar's background checkbox drives mOptionBar_ExtChange.
            mMapToolBar.mOptionBar.ExtChange += new Action<bool>(mOptionBar_ExtChange);
            mCanvasScroller.PreviewMouseWheel += new MouseWheelEventHandler(mCanvasScroller_PreviewMouseWheel); 
            
            // 实现触屏操作
            mCanvasScroller.ManipulationDelta += mCanvasScroller_ManipulationDelta;
            mCanvasScroller.ManipulationCompleted += mCanvasScroller_ManipulationCompleted;
            // Without this flag the scroll viewer raises no manipulation events, so touch panning
            // and pinching would not work.
            mCanvasScroller.IsManipulationEnabled = true;
        }

        void mCanvasScroller_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // Clearing the baseline makes the next pinch start by recording a fresh value instead
            // of diffing against the last gesture.
            tmeplength = null; //当触点松开时复位默认值
        }
 
        // 实现ManipulationDelta方法

        private void mCanvasScroller_ManipulationDelta(object sender,ManipulationDeltaEventArgs e)
        {
            var delta = e.DeltaManipulation;
                          
            // One touch point pans by scrolling opposite to the finger's translation. Execution
            // then continues into the scale step below. Any count other than one or two returns
            // here.
            if (e.Manipulators.Count() == 1)
            //移动
            {
               // For example, a finger moving 30 right lowers the horizontal offset by 30, so the
               // content follows the finger.
               mCanvasScroller.ScrollToHorizontalOffset(mCanvasScroller.HorizontalOffset + (delta.Translation.X * -1.0)); // 水平滚动 
               mCanvasScroller.ScrollToVerticalOffset(mCanvasScroller.VerticalOffset + (delta.Translation.Y * -1.0)); // 垂直滚动
           
            }       
            else if (e.Manipulators.Count() != 2)
            {
                return;
            }

            //缩放
            FrameworkElement element = e.Source as FrameworkElement;
                
            if (element != null)
            {

                try
                  {
                    // The first delta of a gesture only stores the baseline, because a scale step
                    // needs two readings to diff.
                    if (!tmeplength.HasValue)
                    {
                      tmeplength = e.CumulativeManipulation.Scale.Length;
                     return; //此处reurn是为等待下次触发，为获得两次触发间的差值
                    }

                       Point originPoint = e.ManipulationOrigin;

                         e.Handled = true;

                      // The zoom step is the change in the length of the cumulative scale vector.
                      // For example, a baseline of 1.414 and a current reading of 1.556 give
                      // 0.142, so a ContentScale of 1.0 becomes 1.142.
                      double diff = e.CumulativeManipulation.Scale.Length - tmeplength.Value;

                    double value = mZoomPanControl.ContentScale;
               
                     value += diff;
                    
                      double hide = gridCanvas.ActualWidth - mMapCanvas.ActualWidth;
                      
                      double wide = gridCanvas.ActualHeight - mMapCanvas.ActualHeight;
                                                             
                      double dlength = originPoint.X / gridCanvas.ActualWidth;
       
                      double hlength = originPoint.Y / gridCanvas.ActualHeight;

                      // The new scale and the touch origin are passed to ZoomAboutPoint.
                      mZoomPanControl.ZoomAboutPoint(value, originPoint);
                   
                      originPoint.X -= hide * diff * dlength;
                     
                      originPoint.Y -= wide * diff * hlength;

                       // Updating the baseline makes the next delta add only its own increment,
                       // not the whole gesture's growth again.
                       tmeplength = e.CumulativeManipulation.Scale.Length;
                     }
               
                    catch
                      {
                        // Any exception during the zoom step is swallowed, so touch input never
                        // propagates an error out of the handler.
                        ;
                      }   
            }                  
        }



        /// <summary>
        /// CLR wrapper for the ToolBarVisibility dependency property, which defaults to Visible.
        /// </summary>
        public Visibility ToolBarVisibility
        {
            get { return (Visibility)this.GetValue(ToolBarVisibilityProperty); }
            set { this.SetValue(ToolBarVisibilityProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ToolBarVisibility.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ToolBarVisibilityProperty =
            DependencyProperty.Register("ToolBarVisibility", typeof(Visibility), typeof(MapCtrl), new UIPropertyMetadata(Visibility.Visible));

     
        private void mCanvasScroller_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                // Wheel zoom runs only when the canvas has no SelectAreaPoint.
                if (mMapCanvas.SelectAreaPoint == null)
                {
                    System.Windows.Point originPoint = e.GetPosition(this.gridCanvas);
                    // A standard wheel notch of 120 gives 0.12, so each notch raises or lowers
                    // ContentScale by 0.12 around the pointer.
                    double value = (e.Delta) / 1000.0;
                    double contentZoom = mZoomPanControl.ContentScale;
                    contentZoom += value;
                    double hide = gridCanvas.ActualWidth - mMapCanvas.ActualWidth;
                    double wide = gridCanvas.ActualHeight - mMapCanvas.ActualHeight;              
                    double dlength = originPoint.X / gridCanvas.ActualWidth;
                    double hlength = originPoint.Y / gridCanvas.ActualHeight;                  
                    // Zooms about the pointer position measured in gridCanvas coordinates.
                    mZoomPanControl.ZoomAboutPoint(contentZoom, originPoint);
                    originPoint.X -= hide * value * dlength;
                    originPoint.Y -= wide * value * hlength;
                }
            }
            catch (Exception)
            {
            }
        }
       
        /// <summary>
        /// 加载地图背景事件
        /// </summary>
        /// <param name="obj"></param>
        public void mOptionBar_ExtChange(bool obj)
        {             
            // The zoom control's flag is set first, so the GetIsShowExt check below reads the new
            // state.
            mZoomPanControl.SetIsShowExt(obj);
            if (ExtChanage!=null)
            {
                ExtChanage(obj);
            }
            // The load request fires only when no image has been set yet, a handler exists and the
            // background is on, so repeated toggles do not reload.
            if(imgBack.Source == null && LoadExtImageEvent != null && mZoomPanControl.GetIsShowExt())//图片为空进入加载地图图片服务
            {
                LoadExtImageEvent(this);//加载外部图片资源（地图图片与区域）
            }         
            // Visibility is applied last, after any synchronous load through LoadExtImageEvent has
            // had a chance to set the image.
            Displayimg(obj);   // 加载地图     
        }
        /// <summary>
        /// 加载地图图片
        /// </summary>
        public void Displayimg(bool obj)
        {
             if (obj)
            {
                this.imgBack.Visibility = Visibility.Visible;        
            }
            else
            {
                this.imgBack.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 获取画布控件
        /// </summary>
        public MapCanvas UiMapCanvas
        {
            get { return mMapCanvas; }
        }

        private System.Windows.Media.Color m_MapItemTextColor;

        /// <summary>
        /// 获取或设置地图元素文字颜色
        /// </summary>
        public System.Windows.Media.Color MapItemTextColor
        {
            get { return m_MapItemTextColor; }
            set { m_MapItemTextColor = value; }
        }

        /// <summary>
        /// 显示名称
        /// </summary>
        public bool IsVisableText { get; set; }

        /// <summary>
        /// 是否当实例切换到该地图时，自动定位
        /// </summary>
        public bool IsJump { get; set; }

        /// <summary>
        /// 获取或设置是否显示工具提示。
        /// </summary>
        public bool IsShowToolTip
        {
            get { return mMapToolBar.OptionBar.IsShowToolTips; }
            set { mMapToolBar.OptionBar.IsShowToolTips = value; }
        }

        /// <summary>
        /// 获取菜单控件,可在此控件进行操作菜单行为。
        /// </summary>
        public MapMainToolBar MapOptionBarControl
        {
            get { return mMapToolBar; }
        }

        /// <summary>
        /// 获取或者设置是否加载背景图片
        /// </summary>
        public bool IsExt
        {
            // IsChecked is a nullable bool, so reading Value throws if the checkbox is ever
            // indeterminate; the same holds for IsEffect.
            get { return mMapToolBar.mOptionBar.chkIsExtBack.IsChecked.Value; }
            set { mMapToolBar.mOptionBar.chkIsExtBack.IsChecked = value; }
        }    

        /// <summary>
        /// 获取或者设置启动地图效果
        /// </summary>
        public bool IsEffect
        {
            get { return mMapToolBar.mOptionBar.chkEffect.IsChecked.Value; }
            set { mMapToolBar.mOptionBar.chkEffect.IsChecked = value; }
        }

        /// <summary>
        /// 获取或设置回调切换到3D事件
        /// </summary>
        public Action SwitchToMap3DAction { get; set; }

        /// <summary>
        /// 获取或设置回调切换到Gis事件
        /// </summary>
        public Action SwitchToGisMap { get; set; }

        /// <summary>
        /// 获取地图组件控件。
        /// </summary>
        public ZoomPanControl ZoomPanel
        {
            get { return mZoomPanControl; }
        }

        /// <summary>
        /// 工具栏，包含放大，缩小等功能。
        /// </summary>
        public MapMainToolBar ToolBar
        {
            get { return mMapToolBar; }
        }

        ///<summary>
        ///加载地图背景
        ///</summary> 
        ///<param name="mapImage">地图图片</param>
        public void ExtImage(System.Windows.Media.Imaging.BitmapImage mapImage)
        {
            // Setting the source here is what stops mOptionBar_ExtChange from raising
            // LoadExtImageEvent again.
            this.imgBack.Source = mapImage;
        }
    }
}
