/*
 * A zoom bar whose slider and a ZoomPanControl's scale follow each other in both directions.
 * Moving the slider zooms the control about its centre, and a scale change from the control moves
 * the slider. A flag set around the control-driven slider update stops that update from zooming
 * the control back. The up and down buttons step the slider by LargeChange. When the bar sits
 * inside a MapMainToolBar, that toolbar's zoom toggle is checked while the pointer is over the
 * bar.
 */
using System.Windows.Controls;
using System.Windows.Input;
using WelneTro.FlashControl;
using System.Windows.Controls.Primitives;

namespace WelneTro.MapCtrl
{
	/// <summary>
	/// MapZoomBar.xaml 的交互逻辑
	/// </summary>
	public partial class MapZoomBar : UserControl
	{
        ToggleButton m_RelevanceBtn;
        MapMainToolBar m_MainToolBar;
        ZoomPanControl m_zommPanCon;

        public ZoomPanControl ZommPanCon
        {
            get { return m_zommPanCon; }
            set 
            {
            	 m_zommPanCon = value;
                 // From this assignment on, the control's scale changes are pushed into the
                 // slider. Assigning null throws here.
                 m_zommPanCon.ScaleChange += new System.Action<double>(m_zommPanCon_ScaleChange);
            }
        }
       
       
		public MapZoomBar()
		{
			this.InitializeComponent();
            this.mZoomSlider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(mZoomSlider_ValueChanged);
		}

        bool m_isChangageValue = false;
        void m_zommPanCon_ScaleChange(double obj)
        {
            // The flag is raised only while the slider is written, so the ValueChanged call this
            // triggers skips ZoomAboutPointCenter.
            m_isChangageValue = true;
            this.mZoomSlider.Value = obj;
            m_isChangageValue = false;
        }

        void mZoomSlider_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            if (!m_isChangageValue && m_zommPanCon != null)
                m_zommPanCon.ZoomAboutPointCenter(e.NewValue);
            // The flag is also reset here, so it never stays set after a ValueChanged call.
            m_isChangageValue = false;
        }

        public System.Windows.Controls.Slider ZoomSlider { get { return mZoomSlider; } }

        public void OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (m_RelevanceBtn != null)
            {
                m_RelevanceBtn.IsChecked = true;
            }
        }
        public void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (m_RelevanceBtn != null)
            {
                // Moving from the bar onto the toggle button itself keeps the toggle checked.
                if(!m_RelevanceBtn.IsMouseOver)
                    m_RelevanceBtn.IsChecked =false; 
            }
        }
        private void OnZoomUpChick(object sender, System.Windows.RoutedEventArgs e)
        {
           // Steps by LargeChange only while the value is below Maximum; the slider's own coercion
           // pulls an overshoot back to Maximum.
           if (mZoomUpBtn != null && mZoomSlider.Value < mZoomSlider.Maximum)
                mZoomSlider.Value += mZoomSlider.LargeChange;
        }

        private void OnZoomDownChick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (mZoomUpBtn != null && mZoomSlider.Value > mZoomSlider.Minimum)
                mZoomSlider.Value -= mZoomSlider.LargeChange;
        }

        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.FrameworkElement fr = this;
            // Walks up at most three Parent levels. A null level stops the walk, and the cast
            // below then yields null, leaving the toggle link unset.
            for (int i = 0; i < 3; i++)
            {
                if (fr != null)
                    fr = fr.Parent as System.Windows.FrameworkElement;
            }
            m_MainToolBar = fr as MapMainToolBar;
            if (m_MainToolBar != null)
            {
                m_RelevanceBtn = m_MainToolBar.mZoomBtn;
            }
        }

        public void ScanlMinValueAndMacValue(double minValue, double maxValue)
        {
            mZoomSlider.Minimum = minValue;
            mZoomSlider.Maximum = maxValue;
            // Clamps the current value into the new range: with a range of 0.5 to 4, a value of 6
            // becomes 4. If the value changes and a control is attached, ValueChanged zooms the
            // control to match.
            double tempValue = mZoomSlider.Value;
            if (tempValue > maxValue)
                tempValue = maxValue;
            if (tempValue < minValue)
                tempValue = minValue;
            mZoomSlider.Value = tempValue;
        }
	}
}
