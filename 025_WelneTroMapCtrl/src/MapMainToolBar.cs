/*
 * Shows a map tool panel as a WPF user control. A center toggle shows or hides the pan arrows and
 * the zoom and option buttons. Hovering over the zoom or option toggle checks it, and its Checked
 * and Unchecked handlers show or hide the matching bar. On Loaded the control finds its host
 * MapCtrl as the parent of its parent Grid, binds the zoom slider to the pan control's
 * ContentScale and copies the map's settings into the option bar. Unchecking the option toggle
 * writes the text color and text visibility back to the map.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelneTro.MapCtrl
{
    public partial class MapMainToolBar : UserControl
    {
        /// <summary>
        /// Set once hover has checked the zoom toggle, so repeated enter events do nothing and a
        /// leave clears the toggle only once; the Unchecked handler also resets it.
        /// </summary>
        private bool m_bOverInZoomBtn = false;
        private bool m_bOverInOptionBtn = false;

        /// <summary>
        /// Stays null until OnLoaded finds a MapCtrl directly above the parent Grid; while null,
        /// the four arrow handlers do nothing.
        /// </summary>
        protected MapCtrl m_MapCtrl;

        public MapZoomBar ZoomBar
        {
            get { return mZoomBar; }
        }

        public MapOptionBar OptionBar
        {
            get { return mOptionBar; }
        }
        public MapMainToolBar()
        {
            InitializeComponent();
            // The panel starts collapsed, and every part hidden here appears only after the center
            // toggle is used.
            mToolBorder.Visibility = Visibility.Hidden;
            mDownBtn.Visibility = Visibility.Hidden;
            mUpBtn.Visibility = Visibility.Hidden;
            mRightBtn.Visibility = Visibility.Hidden;
            mLeftBtn.Visibility = Visibility.Hidden;
            mZoomBtn.Visibility = Visibility.Hidden;
            mZoomBtn.Visibility = Visibility.Hidden; ;
            mZoomBar.Visibility = Visibility.Hidden;
            mOptionBtn.Visibility = Visibility.Hidden;
            mOptionBar.Visibility = Visibility.Hidden;
        }

        public MapCtrl MapCtrl
        {
            get { return m_MapCtrl; }
        }


        public void OnZoomBtnMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (mZoomBar != null && !m_bOverInZoomBtn)
            {
                mZoomBtn.IsChecked = true;
                m_bOverInZoomBtn = true;
            }
        }


        public void OnZoomBtnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Moving the pointer from the button onto the zoom bar keeps the bar open, because the
            // bar's IsMouseOver is then true.
            if (mZoomBar != null && m_bOverInZoomBtn && !mZoomBar.IsMouseOver)
            {
                mZoomBtn.IsChecked = false;
                m_bOverInZoomBtn = false;
            }
        }

        private void OnZoomBtnChecked(object sender, RoutedEventArgs e)
        {
            mZoomBar.IsEnabled = true;
            mZoomBar.Visibility = Visibility.Visible;
        }

        private void OnZoomBtnUnchecked(object sender, RoutedEventArgs e)
        {
            mZoomBar.IsEnabled = false;
            mZoomBar.Visibility = Visibility.Hidden;
            // Clearing the flag here lets the next hover open the bar again after the toggle was
            // unchecked by a click.
            m_bOverInZoomBtn = false;
        }


        public void OnOptionBtnMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (mOptionBar != null && !m_bOverInOptionBtn)
            {
                mOptionBtn.IsChecked = true;
                m_bOverInOptionBtn = true;
            }
        }


        public void OnOptionBtnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (mOptionBar != null && m_bOverInOptionBtn && !mOptionBar.IsMouseOver)
            {
                mOptionBtn.IsChecked = false;
                m_bOverInOptionBtn = false;
            }
        }

        private void OnOptionBtnChecked(object sender, RoutedEventArgs e)
        {
            mOptionBar.IsEnabled = true;
            mOptionBar.Visibility = Visibility.Visible;
        }

        private void OnOptionBtnUnchecked(object sender, RoutedEventArgs e)
        {

            // Finds the host again on each uncheck, so the option bar's text color and text
            // visibility go to the MapCtrl that holds the panel now.
            Grid grid = this.Parent as Grid;
            if (grid != null)
            {
                m_MapCtrl = grid.Parent as MapCtrl;
                if (m_MapCtrl != null)
                {
                    m_MapCtrl.MapItemTextColor = mOptionBar.MapTextColor;
                    m_MapCtrl.IsVisableText = mOptionBar.IsVisableText;
                }
            }

            //设置存在悬浮鼠标 但是子控件失去焦点事件
            object obj = Mouse.DirectlyOver;
            // If nothing is under the pointer, or the element under it has the runtime type name
            // PopupRoot (the root of a WPF popup), the toggle is unchecked but the option bar
            // stays visible and enabled. Only when the pointer is over another element does the
            // bar close.
            if (obj != null)
            {
                if (obj.GetType().Name != "PopupRoot")
                {
                    mOptionBar.IsEnabled = false;
                    mOptionBar.Visibility = Visibility.Hidden;
                    m_bOverInOptionBtn = false;
                }
            }

        }

        private void OnCenterBtnChecked(object sender, RoutedEventArgs e)
        {
            if (mToolBorder != null)
            {
                // A Collapsed border matches neither branch, so the panel stays as it is.
                if (mToolBorder.Visibility == System.Windows.Visibility.Visible)
                {
                    mToolBorder.Visibility = System.Windows.Visibility.Hidden;
                    mDownBtn.Visibility = Visibility.Hidden;
                    mUpBtn.Visibility = Visibility.Hidden;
                    mRightBtn.Visibility = Visibility.Hidden;
                    mLeftBtn.Visibility = Visibility.Hidden;
                    mZoomBtn.Visibility = Visibility.Hidden;
                    mZoomBtn.Visibility = Visibility.Hidden;
                    // Hiding the panel also hides both bars but leaves their toggles checked. The
                    // show branch below does not make the bars visible again.
                    mZoomBar.Visibility = Visibility.Hidden;
                    mOptionBtn.Visibility = Visibility.Hidden;
                    mOptionBar.Visibility = Visibility.Hidden;
                }
                else if (mToolBorder.Visibility == System.Windows.Visibility.Hidden)
                {
                    mToolBorder.Visibility = System.Windows.Visibility.Visible;
                    mDownBtn.Visibility = Visibility.Visible;
                    mUpBtn.Visibility =Visibility.Visible ;
                    mRightBtn.Visibility = Visibility.Visible;
                    mLeftBtn.Visibility = Visibility.Visible;
                    mZoomBtn.Visibility = Visibility.Visible;
                    mZoomBtn.Visibility = Visibility.Visible;
                    mOptionBtn.Visibility = Visibility.Visible;
                }
            }
        }

        private void OnUpBtnChecked(object sender, RoutedEventArgs e)
        {
            if (m_MapCtrl != null)
            {
                // Scrolls the host's zoom-pan control by one line step. The other three arrows do
                // the same in their own directions.
                m_MapCtrl.mZoomPanControl.LineUp();
            }
        }

        private void OnDownBtnChecked(object sender, RoutedEventArgs e)
        {
            if (m_MapCtrl != null)
            {
                m_MapCtrl.mZoomPanControl.LineDown();
            }
        }

        private void OnLeftBtnChecked(object sender, RoutedEventArgs e)
        {
            if (m_MapCtrl != null)
            {
                m_MapCtrl.mZoomPanControl.LineLeft();
            }
        }

        private void OnRightBtnChecked(object sender, RoutedEventArgs e)
        {
            if (m_MapCtrl != null)
            {
                m_MapCtrl.mZoomPanControl.LineRight();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Grid grid = this.Parent as Grid;
            if (grid != null)
            {
                m_MapCtrl = grid.Parent as MapCtrl;
                if (m_MapCtrl != null)
                {
                    // Slider.Value binds two-way by default. Dragging the zoom slider therefore
                    // changes ContentScale, and zooming the map moves the slider.
                    System.Windows.Data.Binding binding = new System.Windows.Data.Binding("ContentScale");
                    binding.Source = m_MapCtrl.mZoomPanControl;
                    mZoomBar.ZoomSlider.SetBinding(Slider.ValueProperty, binding);

                    mOptionBar.MapTextColor = m_MapCtrl.MapItemTextColor;
                    mOptionBar.IsVisableText = m_MapCtrl.IsVisableText;
                    mOptionBar.IsCellJump = m_MapCtrl.IsJump;
                    mOptionBar.chkIsExtBack.IsChecked = m_MapCtrl.IsExt;
                    // Calls the option bar's click handler with null sender and args, so the IsExt
                    // value set on the line above takes effect as it would after a click.
                    mOptionBar.chkIsExtBack_Click(null, null);//初始化
                }

            }
        }
    }
}
