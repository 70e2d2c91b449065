/*
 * Popup dialog for a map table's row count, column count, border thickness, border colour and
 * background colour. The constructor seeds the inputs from the given MapTable, or with 1, 1, 1,
 * black and transparent when it is null. The OK handler validates the masked text boxes before
 * setting DialogResult to OK. The properties read the inputs directly, parsing the text on each
 * get.
 */
using System.Windows;
using VCom.Windows;
using WelneTro.Utility.MultiLanguage;
using System.Windows.Media;
using System.Windows.Controls;
using WelneTro.MapCtrl;

namespace SyvoRo.MapControl
{
    public partial class UiMapTableSetingDiaglog : BasePopupDialog
    {
        #region 变量

        #endregion

        #region 属性

        /// <summary>
        /// 行数
        /// </summary>
        public int RowCount
        {
            // int.Parse throws on empty, non-numeric or out-of-range text. btnOk_Click only
            // accepts input when GetMaskValue succeeds.
            get { return int.Parse(txtRowCount.Text); }
            set { txtRowCount.Text = value.ToString(); }
        }

        /// <summary>
        /// 列数
        /// </summary>
        public int ColumnCount
        {
            // ColumnCount parses txtColumnCount on every read in the same way as RowCount.
            get { return int.Parse(txtColumnCount.Text); }
            set { txtColumnCount.Text = value.ToString(); }
        }

        /// <summary>
        /// 边框厚度
        /// </summary>
        public int BorderThickness
        {
            get { return int.Parse(txtBorder.Text); }
            set { txtBorder.Text = value.ToString(); }
        }

        /// <summary>
        /// 边框颜色
        /// </summary>
        public SolidColorBrush BorderBrush
        {
            // The border colour is held by the colSeleteFill picker, not by the background picker.
            get { return colSeleteFill.CurrentColor; }
            set { colSeleteFill.CurrentColor = value; }
        }

        /// <summary>
        /// 背景颜色
        /// </summary>
        public SolidColorBrush BackGroundBrush
        {
            // The background colour is held by the colSeleteBackGroundFill picker.
            get { return colSeleteBackGroundFill.CurrentColor; }
            set { colSeleteBackGroundFill.CurrentColor = value; }
        }

        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="mapTable"></param>
        public UiMapTableSetingDiaglog(MapTable mapTable)
        {
            InitializeComponent();
            Init(mapTable);
        }
        #endregion

        #region 方法
        /// <summary>
        /// 初始化信息
        /// </summary>
        /// <param name="mapTable"></param>
        private void Init(MapTable mapTable)
        {
            // A null table means a new table, so every field starts with a fixed default.
            if (mapTable == null)
            {
                txtColumnCount.Text = "1";
                txtRowCount.Text = "1";
                txtBorder.Text = "1";
                colSeleteFill.CurrentColor = Brushes.Black;
                colSeleteBackGroundFill.CurrentColor = Brushes.Transparent;
            }
            else
            {
                txtColumnCount.Text = mapTable.ColumnCount.ToString();
                txtRowCount.Text = mapTable.RowCount.ToString();
                txtBorder.Text = mapTable.BorderThickness.ToString();
                // Both casts throw InvalidCastException if the table holds a brush that is not a
                // SolidColorBrush, such as a gradient.
                colSeleteFill.CurrentColor = (SolidColorBrush)mapTable.BorderBrush;
                colSeleteBackGroundFill.CurrentColor = (SolidColorBrush)mapTable.BackGroundBrush;
            }
        }


        /// <summary>
        /// 确定按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            long tmpValue;

            // The same tmpValue is reused for each check. A row count of "0" shows a message and
            // leaves the dialog open.
            if (!txtRowCount.GetMaskValue(out tmpValue) || tmpValue == 0)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiMapTableSetingDiaglog.EffectiveRowCount", this), null);
                return;
            }
            if (!txtColumnCount.GetMaskValue(out tmpValue) || tmpValue == 0)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiMapTableSetingDiaglog.EffectiveColumnCount", this), null);
                return;
            }
            // The border only has to parse, so a thickness of 0 is accepted while zero rows or
            // columns are not.
            if (!txtBorder.GetMaskValue(out tmpValue))
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiMapTableSetingDiaglog.ThinknessWidth", this), null);
                return;
            }

            // DialogResult becomes OK only after all three inputs pass their checks.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCannel_Click(object sender, RoutedEventArgs e)
        {
            {
                // Cancel sets the result without any validation.
                DialogResult = DialogResult.Cancel;
            }
        }
        #endregion
    }
}
