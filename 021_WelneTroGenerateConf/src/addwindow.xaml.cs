/*
 * A dialog that collects a configuration name and a model as text. In update mode the name field
 * is hidden and only the model is required. OK checks the required fields and shows a message for
 * a blank one; only when both are filled does it set an OK dialog result, after which the caller
 * reads ConfName and Mode.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelneTro.GenerateConf
{
    using VCom.Windows;
    using VCom.Windows.Controls.Editor;



    /// <summary>
    /// AddWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddWindow : BaseWindow
    {
        bool m_isUpdate;
        public string ConfName
        {
            get
            {
                return txtName.Text;
            }
        }

        /// <summary>
        /// Returns the raw text; nothing here checks that it is numeric, although the config stores
        /// Model as an integer.
        /// </summary>
        public string Mode
        {
            get
            {
                return txtMode.Text;
            }
        }

        public AddWindow(bool isUpdate)
        {
            InitializeComponent();
            m_isUpdate = isUpdate;
            if (isUpdate)
            {
                // Hiding the name row lets the window shrink from 190 to 150.
                tbkName.Visibility = txtName.Visibility = Visibility.Collapsed;
                Height = 150;
            }
            else
            {
                tbkName.Visibility = txtName.Visibility = Visibility.Visible;
                Height = 190;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // A name is required only when adding; whitespace alone counts as blank.
            if (!m_isUpdate && string.IsNullOrWhiteSpace(txtName.Text))
            {
                UiMessageBox.ShowDialog("请输入名称");
                return;
            }
            if (string.IsNullOrWhiteSpace(txtMode.Text))
            {
                UiMessageBox.ShowDialog("请输入型号");
                return;
            }

            DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
