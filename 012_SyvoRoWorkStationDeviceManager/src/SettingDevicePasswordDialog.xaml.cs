/*
 * Modal dialog that changes the password of one network device, addressed by IP and MAC. On OK it
 * checks the entered fields and parses the passwords as UInt32. It then opens a UDP connection
 * handle and a device handle and calls one of two native setters, chosen by device type, before
 * closing both handles and reporting the outcome. For device type 0x1451 the dialog also shows key
 * fields, and each password is encrypted together with its key into a byte array. A text-input
 * handler blocks typed text that does not parse as UInt32.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VCom.Windows;
using WelneTro.UiMessage;
using System.Media;
using VCom.DeviceAPI;
using WelneTro;
using SyvoRo.Common.DeviceSettingAbout;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// SettingDevicePasswordDialog.xaml 的交互逻辑
    /// </summary>
    public partial class SettingDevicePasswordDialog : BasePopupDialog
    {
        /// <summary>
        /// Set once in the constructor; it decides the dialog size, whether keys are validated and
        /// which native setter is called.
        /// </summary>
        private int m_DeviceType = 0;
        public SettingDevicePasswordDialog(int deviceType, string mac, string ip)
		{
            this.InitializeComponent();
            this.Width = 280;
            this.Height = 240;
            this.Header = "设置设备密码";
            m_DeviceType = deviceType;
            m_MAC = mac;
            m_IP = ip;
            // Only this type reveals the key fields and enlarges the window to 300x370 to fit
            // them.
            if (deviceType == 0x1451)
            {
                this.KeyVisibility = System.Windows.Visibility.Visible;
                this.Width = 300;
                this.Height = 370;
            }
        }
        /// <summary>
        /// Defaults to Collapsed, so the key fields stay hidden unless the constructor takes the
        /// 0x1451 path.
        /// </summary>
        public static readonly DependencyProperty KeyVisibilityProperty = DependencyProperty.Register("KeyVisibility", typeof(Visibility), typeof(SettingDevicePasswordDialog),
                                                                                         new UIPropertyMetadata(System.Windows.Visibility.Collapsed));
        public Visibility KeyVisibility
        {
            get { return (Visibility)GetValue(KeyVisibilityProperty); }
            set { SetValue(KeyVisibilityProperty, value); }
        }
        private string m_MAC = "";
        private string m_IP = "";
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in this order: new password empty, confirmation mismatch, then key
            // checks, and only then numeric parsing; the first failure shows a message and
            // returns.
            if (string.IsNullOrEmpty(this.pbNewPassword.Password))
            {
                UiMessageBox.ShowDialog("新密码不能为空!");
                return;
            }
            else if (this.pbNewPassword.Password != this.pbConfirmPassword.Password)
            {
                UiMessageBox.ShowDialog("两次输入的新密码不相同!");
                return;
            }
            if (m_DeviceType == 0x1451)
            {
                if (string.IsNullOrEmpty(this.pbNewKey.Password))
                {
                    UiMessageBox.ShowDialog("新密钥不能为空!");
                    return;
                }
                else if (this.pbNewKey.Password != this.pbConfirmKey.Password)
                {
                    UiMessageBox.ShowDialog("两次输入的新密钥不相同!");
                    return;
                }
            }
            // A blank old password is allowed and stays 0. For example, a blank old password with
            // a new password of "0" gives 0 == 0 and is rejected below as unchanged.
            uint oldPassword = 0;
            if (!string.IsNullOrEmpty(this.pbOldPassowrd.Password)
                && !UInt32.TryParse(this.pbOldPassowrd.Password, out oldPassword))
            {
                UiMessageBox.ShowDialog(string.Format("旧密码输入不正确，范围是：{0}~{1}", 0, UInt32.MaxValue));
                return;
            }
            uint newPassowrd = 0;
            // Valid range is 0 to 4294967295; "4294967296" or any non-digit text fails here.
            if (!UInt32.TryParse(this.pbNewPassword.Password, out newPassowrd))
            {
                UiMessageBox.ShowDialog(string.Format("新密码输入不正确，范围是：{0}~{1}", 0, UInt32.MaxValue));
                return;
            }
            // Compares parsed values, so "007" and "7" count as the same password.
            if (oldPassword == newPassowrd)
            {
                UiMessageBox.ShowDialog("旧密码与新密码相同!");
                return;
            }
            //保存成功
            bool isSuccess = false;
            // Any exception from the native calls is logged and leaves isSuccess false, so the
            // user sees the failure message.
            try
            {
                // Opens a UDP link to the device IP using ports 21677 and 21678. Each handle must
                // pass DravaZoHandleIsTrue before it is used.
                System.IntPtr communicatorHandle = KonNaDAPI.CreateUdpConnectW(21677, 21678, null, this.m_IP, 0);
                // The device handle is only created after the connection handle passes this check.
                if (KonNaDAPI.DravaZoHandleIsTrue(communicatorHandle))
                {
                    System.IntPtr deviceHandle = KonNaDAPI.CreateNetworkDeviceW(m_DeviceType, IntPtr.Zero,
                                                                                m_MAC);
                    if (KonNaDAPI.DravaZoHandleIsTrue(deviceHandle))
                    {
                        int nRet = 0;
                        if (m_DeviceType == 0x1451)
                        {
                            // The decimal form of the parsed value is encrypted, so an entry of
                            // "007" is sent as "7" combined with the old key text.
                            Byte[] oldKey = CustomABaseInfoSettingPage.Encrypt(oldPassword.ToString(), this.pbOldKey.Password);
                            Byte[] newKey = CustomABaseInfoSettingPage.Encrypt(newPassowrd.ToString(), 
                                                this.pbNewKey.Password);
                            nRet = KonNaDAPI.C2000_SetDevicePassword16(communicatorHandle, deviceHandle,
                                                                oldKey, newKey);
                        }
                        else
                        {
                            nRet = KonNaDAPI.C2000_SetDevicePassword(communicatorHandle, deviceHandle,
                                                                    oldPassword, newPassowrd);
                        }
                        // A return of 0 means success; any other code is logged and counts as
                        // failure.
                        if (nRet == 0)
                        {
                            isSuccess = true;
                        }
                        else
                        {
                            TestHelper.OutputMsg("设置密码失败，返回结果：" + nRet, true);
                        }
                    }
                    else
                    {
                        // The failing handle value is logged in hex.
                        TestHelper.OutputMsg("设置密码创建设备对象失败，返回结果：" + deviceHandle.ToInt32().ToString("X"), true);
                    }
                    // The device handle is closed before the connection handle, and in both the
                    // success and failure branches.
                    KonNaDAPI.CloseKndHandle(deviceHandle);
                }
                else
                {
                    TestHelper.OutputMsg("设置密码创建通讯对象失败，返回结果：" + communicatorHandle.ToInt32().ToString("X"), true);
                }
                KonNaDAPI.CloseKndHandle(communicatorHandle);
            }
            catch (Exception error)
            {
                TestHelper.OutputMsg("设置密码出错，原因：" + error.Message, true);
            }
            // The outcome is shown only after both handles are closed, outside the try block.
            if (isSuccess)
            {
                // Only the success message carries a callback that sets DialogResult OK. After a
                // failure the dialog stays open so the user can retry.
                UiMessageBox.ShowDialog("设置成功!", new UiMessageBox.OKAndCanelEvenTreatment(OnClickOK));
            }
            else
            {
                UiMessageBox.ShowDialog("设置失败!");
            }
        }
        /// <summary>
        /// Invoked by the success message box; it ignores which button was clicked.
        /// </summary>
        void OnClickOK(VCom.Windows.DialogResult dialogResult)
        {
            this.DialogResult = VCom.Windows.DialogResult.OK;
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel sets DialogResult directly without touching the device.
            this.DialogResult = VCom.Windows.DialogResult.Cancel;
        }
        /// <summary>
        /// Marking the event handled blocks the composed text, so only text that parses as UInt32
        /// reaches the box.
        /// </summary>
        private void passowrd_TextInput(object sender, TextCompositionEventArgs e)
        {
            uint val = 0;
            if (!UInt32.TryParse(e.Text, out val))
            {
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }
        private void passowrd_Pasting(object sender, DataObjectPastingEventArgs e)
        {
        }
    }
}
