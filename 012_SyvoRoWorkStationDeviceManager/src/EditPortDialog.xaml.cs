using System;
using System.Windows;
using VCom.Windows;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// Asks for one listen port (1..65535); CheckValue, when set, rejects a port the list already
    /// holds.
    /// </summary>
    public partial class EditPortDialog : BasePopupDialog
    {
        public EditPortDialog()
        {
            InitializeComponent();
        }

        public Func<int, bool> CheckValue { get; set; }

        public int Port
        {
            get
            {
                int port;
                return Int32.TryParse(txtPort.Text.Trim(), out port) ? port : 0;
            }
            set { txtPort.Text = value.ToString(); }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            int port = Port;
            if (port < 1 || port > 65535)
            {
                UiMessageBox.ShowDialog("端口号必须在1到65535之间!", null);
                return;
            }
            if (CheckValue != null && !CheckValue(port))
            {
                UiMessageBox.ShowDialog("端口号已存在!", null);
                return;
            }
            DialogResult = VCom.Windows.DialogResult.OK;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = VCom.Windows.DialogResult.Cancel;
        }
    }
}
