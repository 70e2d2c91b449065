/*
 * Dialog that edits the row count, column count and maximum shown count of a MapPersonArea,
 * pre-filling the text boxes from the area. The OK handler checks all three fields and writes them
 * back only after every check passes. The area is therefore either updated in full or left
 * untouched, and Cancel writes nothing.
 */
using System.Windows;
using System.Windows.Controls;
using VCom.Windows;
using WelneTro.MapCtrl;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using VCom.Windows.Dialog;

namespace SyvoRo.MapControl
{
    public partial class SetMapPersonItemWin:BasePopupDialog
    {
        private MapPersonArea m_personitem;
        public SetMapPersonItemWin(MapPersonArea personitem)
        {
            this.InitializeComponent();
            m_personitem = personitem;
            txtRowCount.Text = personitem.RowCount.ToString();
            txtColumnCount.Text = personitem.ColumnCount.ToString();
            txtMaxCount.Text = personitem.MaxShowCount.ToString();
        }

        /// <summary>
        /// OK handler. Each failed check shows its message and returns with the dialog still open
        /// and DialogResult unset.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Empty text or a literal "0" is refused before parsing. Any other text that is not a
            // whole number is refused by int.TryParse below.
            if (txtRowCount.Text == "" || txtRowCount.Text == "0")
            {
                UiMessageBox.ShowDialog(WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("SysMsgBox.RowCountError", this) , null);
                return;
            }
            if (txtColumnCount.Text == "" || txtColumnCount.Text == "0")
            {
                UiMessageBox.ShowDialog(WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("SysMsgBox.ColumnCountError", this), null);
                return;
            }
            if (txtMaxCount.Text == "" || txtMaxCount.Text == "0")
            {
                UiMessageBox.ShowDialog("请输入显示的总数", null);
                return;
            }
            int maxcount, rowcount, columncount;
            if (!int.TryParse(txtRowCount.Text, out rowcount))
            {
                UiMessageBox.ShowDialog(WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("SysMsgBox.RowCountError", this), null);
                return;
            }
            if (!int.TryParse(txtColumnCount.Text, out columncount))
            {
                UiMessageBox.ShowDialog(WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("SysMsgBox.ColumnCountError", this), null);
                return;
            }
            if (!int.TryParse(txtMaxCount.Text, out maxcount))
            {
                UiMessageBox.ShowDialog("请输入显示的总数", null);
                return;
            }
            // The maximum may not exceed the grid's cell count. With 3 rows and 4 columns, 12 is
            // accepted and 13 is refused.
            if (maxcount > rowcount*columncount)
            {
                UiMessageBox.ShowDialog(WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("SysMsgBox.RowColumnProductError", this), null);
                return;
            }
            // Reached only after every check has passed, so the three values are written together.
            m_personitem.RowCount = rowcount;
            m_personitem.ColumnCount = columncount;
            m_personitem.MaxShowCount = maxcount;
            // Default marks acceptance here, while Button_Click_1 sets Cancel without touching the
            // area.
            this.DialogResult = VCom.Windows.DialogResult.Default;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.DialogResult = VCom.Windows.DialogResult.Cancel;
        }

    }
}
