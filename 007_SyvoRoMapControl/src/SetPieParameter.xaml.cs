/*
 * Dialog that edits a pie map item's line colour, arc width and value range. The constructor
 * copies the item's current values into the controls. OK checks the width, maximum, minimum, their
 * order and the width limit in turn, stopping at the first failure with a localised message. All
 * four values are written only after every check passes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VCom.Windows.Controls.Editor;
using VCom.Windows;
using WelneTro.UiMessage;
using WelneTro.MapCtrl;
using SyvoRo.Windows.Controls;
using WelneTro.Utility.MultiLanguage;
using VCom.Windows.Controls;
namespace SyvoRo.MapControl
{
    /// <summary>
    /// SetPieParameter.xaml 的交互逻辑
    /// </summary>
    public partial class SetPieParameter : BasePopupDialog
    {
        MapItemPie m_MapItemPie;
        public SetPieParameter(MapItemPie mapItemPie)
        {
            InitializeComponent();
            m_MapItemPie = mapItemPie;
            // LineBrush must be a SolidColorBrush or null for this cast.
            cv_LineColor.CurrentColor = (SolidColorBrush)mapItemPie.LineBrush;
            txtLineWidth.Text = mapItemPie.ArceWidth.ToString();
            txtMaxValue.Text = mapItemPie.MaxValue.ToString();
            txtMinValue.Text = mapItemPie.MinValue.ToString();
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            double width;
            // Width must parse and be at least 1, e.g. "0.5" or "abc" is rejected.
            if (!double.TryParse(txtLineWidth.Text, out width) || width < 1)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("SetPieParameter.LineWidthError", this));
                return;
            }
            double maxvalue;
            if (!double.TryParse(txtMaxValue.Text, out maxvalue))
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("SetPieParameter.MaxValueError", this));
                return;
            }
            double minvalue;
            if (!double.TryParse(txtMinValue.Text, out minvalue))
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("SetPieParameter.MinValueError", this));
                return;
            }
            // A maximum below the minimum is rejected, and equal values pass only when both are
            // zero. For example, 5 and 5 fail because their sum is 10, while 0 and 0 pass.
            if (maxvalue < minvalue || (maxvalue == minvalue && maxvalue + minvalue != 0))
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("SetPieParameter.ValueError", this));
                return;
            }
            // The width may not exceed the item's MaxLine. The message appends MaxLine truncated
            // to an integer, e.g. 20.7 shows as 20.
            if (m_MapItemPie.MaxLine < width)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("SetPieParameter.MaxValueError", this) + (int)m_MapItemPie.MaxLine);
                return;
            }
            m_MapItemPie.LineBrush = cv_LineColor.CurrentColor;
            m_MapItemPie.ArceWidth = width;
            m_MapItemPie.MinValue = minvalue;
            m_MapItemPie.MaxValue = maxvalue;
            this.DialogResult = DialogResult.OK;   
        }
        private void btnCanel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
