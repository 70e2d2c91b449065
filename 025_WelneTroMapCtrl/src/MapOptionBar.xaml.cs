/*
 * An options panel for the map control whose check boxes and colour picker push text, jump and
 * tooltip settings onto the map canvas. OnLoaded climbs three parents to find the owning
 * MapMainToolBar; the handlers then reach the canvas through its MapCtrl and return early while
 * the zoom control or scroller is missing. The ext-background and effect boxes are reported only
 * through the ExtChange and EffectChange events. Whenever the panel becomes invisible, the current
 * settings are written to Config\MapConfig.xml under the application base directory. Mouse enter
 * and leave keep the toolbar's option button checked while the pointer is over the panel.
 */
using SyvoRo.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using WelneTro.MapCtrl;

namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 地图控件STYLE容器
    /// </summary>
    public partial class MapOptionBar : UserControl
    {
        /// <summary>
        /// The toolbar's option button, taken in OnLoaded; stays null if no toolbar was found.
        /// </summary>
        private System.Windows.Controls.Primitives.ToggleButton m_RelevanceBtn;
        /// <summary>
        /// Set only in OnLoaded; the click handlers dereference it, so they depend on the panel
        /// having loaded inside a MapMainToolBar.
        /// </summary>
        private MapMainToolBar m_MainToolBar;

        #region event

        /// <summary>
        /// Raised with the new state of the ext-background check box.
        /// </summary>
        public event Action<bool> ExtChange;
        private void OnExtChange(bool value)
        {
            if (null != ExtChange)
                ExtChange(value);
        }

        public event Action<bool> EffectChange;
        private void OnEffectChange(bool value)
        {
            if (null != EffectChange)
                EffectChange(value);
        }
        #endregion
        /// <summary>
        /// The metadata default is Collapsed, but the constructor sets both switch-button
        /// visibilities to Visible as local values.
        /// </summary>
        public static readonly DependencyProperty SwitchToMap3DButtonVisibilityProperty =
                DependencyProperty.Register("SwitchToMap3DButtonVisibility", typeof(Visibility), typeof(MapOptionBar), new UIPropertyMetadata(Visibility.Collapsed));

        public Visibility SwitchToMap3DButtonVisibility
        {
            get { return (Visibility)GetValue(SwitchToMap3DButtonVisibilityProperty); }
            set { SetValue(SwitchToMap3DButtonVisibilityProperty, value); }
        }


        public static readonly DependencyProperty SwitchToGISMapButtonVisibilityProperty =
                DependencyProperty.Register("SwitchToGISMapButtonVisibility", typeof(Visibility), typeof(MapOptionBar), new UIPropertyMetadata(Visibility.Collapsed));

        public Visibility SwitchToGISMapButtonVisibility
        {
            get { return (Visibility)GetValue(SwitchToGISMapButtonVisibilityProperty); }
            set { SetValue(SwitchToGISMapButtonVisibilityProperty, value); }
        }

        /// <summary>
        /// Reads and writes the colour picker's current brush, so the value is the picker's
        /// selection rather than the canvas's font colour.
        /// </summary>
        public System.Windows.Media.Color MapTextColor
        {
            get
            {
                return FontColors.CurrentColor.Color;
            }
            set
            {
                FontColors.CurrentColor = new System.Windows.Media.SolidColorBrush(value);
            }
        }

        public bool IsVisableText
        {
            get
            {
                // IsChecked.Value needs the box to be checked or unchecked; an indeterminate null
                // state would throw here and in the other flag properties.
                return IsVisableName.IsChecked.Value;
            }
            set
            {
                IsVisableName.IsChecked = value;
            }
        }
        public bool IsCellJump
        {
            get
            {
                return chkIsJump.IsChecked.Value;
            }
            set
            {
                chkIsJump.IsChecked = value;
            }
        }

        /// <summary>
        /// 是否显示弹出框
        /// </summary>
        public bool IsShowToolTips
        {
            get
            {
                return chkIsShowToolTips.IsChecked.Value;
            }
            set
            {
                chkIsShowToolTips.IsChecked = value;
            }
        }


        public MapOptionBar()
        {
            InitializeComponent();
            this.FontColors.SelectedColorChanged += new EventHandler<DialogEventArgs>(FontColors_SelectedColorChanged);
            this.IsVisableName.Click += new RoutedEventHandler(IsVisableName_Checked);
            this.chkIsJump.Click += new RoutedEventHandler(chkIsJump_Click);
            this.chkIsExtBack.Click += new RoutedEventHandler(chkIsExtBack_Click);
            // Hooked so that hiding the panel saves the configuration.
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(MapOptionBar_IsVisibleChanged);
            this.chkEffect.Click += new RoutedEventHandler(chkEffect_Click);
            this.SwitchToMap3DButtonVisibility = Visibility.Visible;
            this.SwitchToGISMapButtonVisibility = Visibility.Visible;
        }

        void chkEffect_Click(object sender, RoutedEventArgs e)
        {
            OnEffectChange(chkEffect.IsChecked.Value);
        }

        public void AddControl(FrameworkElement element)
        {
            // Inserted at index 0, so each added element comes before the panel's existing
            // children.
            this.panel.Children.Insert(0, element);
        }


        public void chkIsExtBack_Click(object sender, RoutedEventArgs e)
        {
            OnExtChange(chkIsExtBack.IsChecked.Value);
        }
        /// <summary>
        /// 调用jumo跳转
        /// </summary>
        private void chkIsJump_Click(object sender, RoutedEventArgs e)
        {
            if (m_MainToolBar.MapCtrl == null || m_MainToolBar.MapCtrl.mZoomPanControl == null || m_MainToolBar.MapCtrl.mCanvasScroller == null)
            {
                return;
            }
            m_MainToolBar.MapCtrl.mMapCanvas.IsJump = chkIsJump.IsChecked.Value;
        }

        private void SwitchTo3D_Click(object sender, RoutedEventArgs e)
        {
            if (m_MainToolBar.MapCtrl != null && m_MainToolBar.MapCtrl.SwitchToMap3DAction != null)
            {
                m_MainToolBar.MapCtrl.SwitchToMap3DAction();
            }
        }

        private void MapOptionBar_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the change to invisible saves; becoming visible does nothing.
            if (e.NewValue is Boolean && (Boolean)e.NewValue == false)
            {
                try
                {
                    XmlDocument xDoc = new XmlDocument();
                    XmlElement xRoot = xDoc.CreateElement("Config");
                    XmlElement xConfig = xDoc.CreateElement("MapText");
                    XmlAttribute xAttrColor = xDoc.CreateAttribute("FontColor");
                    XmlAttribute xAttrIsVisable = xDoc.CreateAttribute("IsVisable");
                    XmlAttribute xAttrIsJump = xDoc.CreateAttribute("IsJump");
                    XmlAttribute xAttrIsExt = xDoc.CreateAttribute("IsExt");
                    XmlAttribute xAttrIsEffect = xDoc.CreateAttribute("IsEffect");
                    XmlAttribute xIsShowToolTips = xDoc.CreateAttribute("IsShowToolTips");
                    // The colour is stored as decimal "R,G,B" text, for example "255,128,0", and
                    // each flag as 1 or 0 through Convert.ToInt32.
                    xAttrColor.Value = MapTextColor.R + "," + MapTextColor.G + "," + MapTextColor.B;
                    xAttrIsVisable.Value = Convert.ToInt32(this.IsVisableText).ToString();
                    xAttrIsJump.Value = Convert.ToInt32(this.IsCellJump).ToString();
                    xAttrIsExt.Value = Convert.ToInt32(chkIsExtBack.IsChecked.Value).ToString();
                    xAttrIsEffect.Value = Convert.ToInt32(chkEffect.IsChecked.Value).ToString();
                    xIsShowToolTips.Value = Convert.ToInt32(chkIsShowToolTips.IsChecked.Value).ToString();
                    xConfig.Attributes.Append(xAttrIsJump);
                    xConfig.Attributes.Append(xAttrIsExt);
                    xConfig.Attributes.Append(xAttrColor);
                    xConfig.Attributes.Append(xAttrIsVisable);
                    xConfig.Attributes.Append(xAttrIsEffect);
                    xConfig.Attributes.Append(xIsShowToolTips);
                    xRoot.AppendChild(xConfig);
                    xDoc.AppendChild(xRoot);
                    // A new document replaces the file on each save; any exception, such as a
                    // missing Config folder, is swallowed so it does not escape the visibility
                    // change.
                    xDoc.Save(AppDomain.CurrentDomain.BaseDirectory + @"\Config\MapConfig.xml");
                }
                catch
                {
                }
            }

        }
        /// <summary>
        /// 关联是否显示名字
        /// </summary>
        private void IsVisableName_Checked(object sender, RoutedEventArgs e)
        {
            if (m_MainToolBar.MapCtrl == null || m_MainToolBar.MapCtrl.mZoomPanControl == null || m_MainToolBar.MapCtrl.mCanvasScroller == null)
            {
                return;
            }
            m_MainToolBar.MapCtrl.mMapCanvas.IsVisablText = this.IsVisableName.IsChecked.Value;
        }
        /// <summary>
        /// 关联字体颜色
        /// </summary>
        private void FontColors_SelectedColorChanged(object sender, DialogEventArgs e)
        {
            if (m_MainToolBar.MapCtrl == null || m_MainToolBar.MapCtrl.mZoomPanControl == null || m_MainToolBar.MapCtrl.mCanvasScroller == null)
            {
                return;
            }
            // The canvas font colour comes from the event args rather than from MapTextColor.
            m_MainToolBar.MapCtrl.mMapCanvas.FontColor = e.SelectedColor.Color;
            // Both assignments leave the panel Hidden, so picking a colour closes the panel and,
            // through IsVisibleChanged, saves the configuration.
            Visibility v = this.Visibility = Visibility.Hidden;
            this.Visibility = v;
        }

        public void OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (this.m_RelevanceBtn != null)
            {
                this.m_RelevanceBtn.IsChecked = true;
            }
        }

        public void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Unchecks only if the pointer has not moved onto the button itself, so going from the
            // panel back to the button keeps it checked.
            if (this.m_RelevanceBtn != null && !this.m_RelevanceBtn.IsMouseOver)
            {
                this.m_RelevanceBtn.IsChecked = false;
            }
        }

        private void OnFitClick(object sender, RoutedEventArgs e)
        {
            if (m_MainToolBar.MapCtrl == null || m_MainToolBar.MapCtrl.mZoomPanControl == null || m_MainToolBar.MapCtrl.mCanvasScroller == null)
            {
                return;
            }
            // Zooms to the canvas bounds; when they are empty, a rectangle at the origin with the
            // scroller's actual size is used instead.
            Rect CanvasRect = m_MainToolBar.MapCtrl.mMapCanvas.Bounds;
            if (CanvasRect.IsEmpty)
            {
                CanvasRect = new Rect(0, 0, m_MainToolBar.MapCtrl.mCanvasScroller.ActualWidth, m_MainToolBar.MapCtrl.mCanvasScroller.ActualHeight);
            }
            m_MainToolBar.MapCtrl.mZoomPanControl.AnimatedZoomTo(CanvasRect);
        }

        /// <summary>
        /// 工具条加载完，寻找父窗口
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement asElement = this;
            // Walks up exactly three logical parents and stops climbing at the first null; the
            // panel must sit at that depth under a MapMainToolBar for the cast below to succeed.
            for (int i = 0; i < 3; i++)
            {
                if (asElement != null)
                {
                    asElement = asElement.Parent as FrameworkElement;
                }
            }
            m_MainToolBar = asElement as MapMainToolBar;
            if (m_MainToolBar != null)
            {
                m_RelevanceBtn = m_MainToolBar.mOptionBtn;
            }
        }

        private void btnSwitchToGisMap_Click(object sender, RoutedEventArgs e)
        {
            // Calls the GIS switch delegate only when both the map control and the delegate are
            // set, matching SwitchTo3D_Click.
            if (m_MainToolBar.MapCtrl != null && m_MainToolBar.MapCtrl.SwitchToGisMap != null)
            {
                m_MainToolBar.MapCtrl.SwitchToGisMap();
            }
        }
    }
}
