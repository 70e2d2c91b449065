/*
 * Clears the password of one network device identified by type, MAC and IP. Typing is limited to
 * digits, and OK parses the entry as an unsigned 32-bit value, opens a UDP connection and a device
 * handle, sends the clear command and closes both handles. Success closes with OK once the message
 * is acknowledged; failure only shows an error.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VCom.Windows;
using VCom.Windows.Controls;
using VCom.DeviceAPI;
using WelneTro.Common;
using System.Windows.Input;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// 清除设备密码的对话框
    /// </summary>
    public partial class ClearDevicePasswordDialog : BasePopupDialog
    {
        private int m_DeviceType;

        private string m_MAC = "";

        private string m_IP = "";

        /// <summary>
        /// 构造函数
        /// </summary>
        public ClearDevicePasswordDialog(int deviceType, string mac, string ip)
        {
            InitializeComponent();
            this.Width = 280;
            this.Height = 170;

            this.Header = "清除设备密码";
            m_DeviceType = deviceType;
            m_MAC = mac;
            m_IP = ip;
        }

        private void passowrd_TextInput(object sender, TextCompositionEventArgs e)
        {
            uint result = 0;
            // Each typed chunk must parse as a uint by itself, so a digit such as 7 passes and a
            // letter or minus sign is blocked; length is not limited here.
            if (!uint.TryParse(e.Text, out result))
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

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(pbDevicePassowrd.Password))
            {
                UiMessageBox.ShowDialog("设备密码不能为空!");
                return;
            }

            uint devicePassword = 0;
            // Digits alone can still overflow, for example 4294967296 is one above uint.MaxValue,
            // so the whole value is parsed again and rejected with the allowed range.
            if (!uint.TryParse(pbDevicePassowrd.Password, out devicePassword))
            {
                UiMessageBox.ShowDialog(string.Format("设备密码输入不正确，范围是：{0}~{1}", 0, uint.MaxValue));
                return;
            }

            bool result = false;

            try
            {
                IntPtr connectHandle = KonNaDAPI.CreateUdpConnectW(
                    21677,
                    21678,
                    null,
                    m_IP,
                    0);

                if (KonNaDAPI.KanNaDHandleIsTrue(connectHandle))
                {
                    IntPtr AccessHandle = KonNaDAPI.CreateNetworkDeviceW(m_DeviceType, IntPtr.Zero, m_MAC);
                    if (KonNaDAPI.KanNaDHandleIsTrue(AccessHandle))
                    {
                        // A return code of 0 counts as success; any other code leaves result
                        // false.
                        int errorCode = KonNaDAPI.C2000_ClearDevicePassword(connectHandle, AccessHandle, devicePassword);
                        if (errorCode == 0)
                        {
                            result = true;
                        }
                    }
                    // The device handle is released whether or not the clear succeeded, before the
                    // connection handle it was used with.
                    KonNaDAPI.CloseKndHandle(AccessHandle);
                }

                KonNaDAPI.CloseKndHandle(connectHandle);
            }
            catch { }

            // result is false when either handle is invalid, the command returns nonzero or any
            // call throws, since the exception is swallowed.
            if (result)
            {
                string msg = "清除设备密码成功!";
                UiMessageBox.ShowDialog(msg,
                    delegate(DialogResult dialogResult)
                    {
                        // The dialog closes only from the message box callback, after the success
                        // message is dismissed.
                        this.DialogResult = DialogResult.OK;
                    }
                );
            }
            else
            {
                UiMessageBox.ShowDialog("清除设备密码失败!");
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
