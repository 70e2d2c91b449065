using System.Windows;
using System.Windows.Controls;
using VCom.Windows;
using WelneTro.MapCtrl;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// 选择人员项标签绑定的属性（属性来自 MapProConfig.xml）
    /// </summary>
    public class MapPersonItemTextWin : BasePopupDialog
    {
        private ComboBox m_cmbPro = new ComboBox();

        public MapPersonItemTextWin(MapCustomizeText text)
        {
            this.Width = 300;
            this.Height = 150;
            m_cmbPro.DisplayMemberPath = "ProName";
            m_cmbPro.Margin = new Thickness(10);
            foreach (ProObject pro in MapBindingProConfig.GetSingleObj().ListProObjects)
            {
                m_cmbPro.Items.Add(pro);
                if (text != null && pro.ProName == text.Text)
                {
                    m_cmbPro.SelectedItem = pro;
                }
            }

            Button btnOk = new Button() { Content = MultiLanguageHelper.GetMultiLanguage("Common.OK"), Width = 75, Margin = new Thickness(5) };
            btnOk.Click += btnOk_Click;
            Button btnCancel = new Button() { Content = MultiLanguageHelper.GetMultiLanguage("Common.Cancel"), Width = 75, Margin = new Thickness(5) };
            btnCancel.Click += (sender, e) => { this.DialogResult = DialogResult.Cancel; };
            StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(btnOk);
            buttons.Children.Add(btnCancel);
            StackPanel panel = new StackPanel();
            panel.Children.Add(m_cmbPro);
            panel.Children.Add(buttons);
            this.Content = panel;
        }

        /// <summary>
        /// 选中的属性
        /// </summary>
        public ProObject SelectProObject
        {
            get { return m_cmbPro.SelectedItem as ProObject; }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (SelectProObject == null)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("EditeMapControl.PlsSelectBindingObject"));
                return;
            }
            this.DialogResult = DialogResult.OK;
        }
    }
}
