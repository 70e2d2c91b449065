using System.Windows;
using VCom.Windows;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// Asks for the device password that is written into the settings sent to the device; closes
    /// with OK once it is a valid unsigned 32-bit number.
    /// </summary>
    public partial class VerifyPasswordDialog : BasePopupDialog
    {
        public VerifyPasswordDialog()
        {
            InitializeComponent();
            this.Width = 280;
            this.Height = 170;
            this.Header = "设备密码";
        }

        /// <summary>
        /// The password entered, valid after OK.
        /// </summary>
        public uint Password { get; private set; }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            uint password;
            if (!uint.TryParse(pbPassword.Password, out password))
            {
                UiMessageBox.ShowDialog(string.Format("设备密码输入不正确，范围是：{0}~{1}", 0, uint.MaxValue));
                return;
            }
            Password = password;
            this.DialogResult = VCom.Windows.DialogResult.OK;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = VCom.Windows.DialogResult.Cancel;
        }
    }
}
