/*
 * Shows the protocol configuration details read from one networked device, and lets the user open
 * the download dialog for that device. The constructor only stores the model id, MAC and IP. The
 * first Loaded event runs one query: it opens a device handle and a UDP connection handle, sends
 * command 0xff07, and decodes the reply into the read-only fields. The download button then passes
 * the stored identifiers, plus the version shown in txtDeviceSupportVersion, to
 * DownloadParamDialog.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using WelneTro;
using VCom.DeviceAPI;
using VCom.Windows;
using WelneTro.UiMessage;

namespace SyvoRo.Common.DeviceSettingAbout
{
    public partial class ConverterDeviceDownloadDialog : BasePopupDialog
    {
        /// <summary>
        /// Identifiers captured by the constructor and reused unchanged by both the device query
        /// and the download dialog.
        /// </summary>
        int m_ModelId = 0;
        string m_MAC = "";
        string m_IP = "";
        public ConverterDeviceDownloadDialog(int modelId, string mac,string ip)
        {
            InitializeComponent();
            this.Width = 450;
            this.Height = 350;
            this.Header = "协议配置参数信息";
            m_ModelId = modelId;
            m_MAC = mac;
            m_IP = ip;
            this.Loaded += new RoutedEventHandler(ConverterDeviceDownloadDialog_Loaded);
        }

        void ConverterDeviceDownloadDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first makes the query run only once, even if WPF raises Loaded again
            // when the dialog re-enters the visual tree.
            this.Loaded -= ConverterDeviceDownloadDialog_Loaded;
            InitData();
        }

        private void InitData()
        {
            try
            {
                //创建设备句柄
                IntPtr deviceHandle = KonNaDAPI.CreateNetworkDeviceW(m_ModelId, IntPtr.Zero, m_MAC);
                if (KonNaDAPI.DravaZoHandleIsTrue(deviceHandle))
                {
                    //创建通讯句柄
                    IntPtr connectHandle = KonNaDAPI.CreateUdpConnectW(8000, 9000, null, null, 0);
                    // When the connection handle is invalid, the device handle is still released
                    // in the else branch, so both outcomes free what was opened.
                    if (KonNaDAPI.DravaZoHandleIsTrue(connectHandle))
                    {
                        byte[] sendData = null;
                        // Fixed 100-byte reply buffer; comResultSize is passed by ref alongside
                        // it. The full parse below reads at most 36 bytes of it.
                        byte[] comResult = new byte[100];
                        int comResultSize = 100;
                        TestHelper.OutputMsg("开始发送0xff07命令", true);
                        int result = KonNaDAPI.DoC2000ProtocolFunction(
                            connectHandle,
                            deviceHandle,
                            0xff07,
                            sendData,
                            0,
                            0xff08,
                            comResult,
                            ref comResultSize,
                            2000);
                        // A nonzero result is only logged and the fields stay empty, so the
                        // download button later falls back to version 0.
                        if (result == 0)
                        {
                            TestHelper.OutputMsg("开始发送0xff07成功", true);
                            // readCursor walks the reply in order: Int32 supported version, Int32
                            // flag, then, only when the flag is nonzero, 16 bytes of GB2312 id,
                            // Int32 parse version, 4 version bytes and Int32 total length.
                            int readCursor = 0;

                            this.txtDeviceSupportVersion.Text = ParseUtility.ReadInt32(comResult, ref readCursor).ToString();
                            // Convert.ToBoolean maps any nonzero Int32 to true, so a flag value of
                            // 2 also unlocks the detail fields.
                            this.cbIsExistsParam.IsChecked = Convert.ToBoolean(ParseUtility.ReadInt32(comResult, ref readCursor));

                            if (this.cbIsExistsParam.IsChecked.Value)
                            {
                                this.txtProtocolParamID.Text = Encoding.GetEncoding("GB2312").GetString(ParseUtility.ReadByteArray(comResult, ref readCursor, 16));
                                this.txtProtocolParseVersion.Text = ParseUtility.ReadInt32(comResult, ref readCursor).ToString();
                                byte[] verArray = ParseUtility.ReadByteArray(comResult, ref readCursor, 4);
                                this.txtProtocolBusinessVersion.Text = string.Format("{0}.{1}.{2}.{3}", verArray[0], verArray[1], verArray[2], verArray[3]);
                                this.txtTotalProtocolLength.Text = ParseUtility.ReadInt32(comResult, ref readCursor).ToString();
                            }
                        }
                        else
                        {
                            TestHelper.OutputMsg("发送0xff07命令失败，错误码：" + result, true);
                        }

                        KonNaDAPI.CloseKndHandle(connectHandle);
                        KonNaDAPI.CloseKndHandle(deviceHandle);
                    }
                    else
                    {
                        KonNaDAPI.CloseKndHandle(deviceHandle);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; the dialog stays open showing whatever fields were set
                // before the failure.
                WelneTro.TestHelper.OutputMsg("读取协议配置参数信息出错，原因：" + ex.Message, true);
            }
        }

        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            int protocolConfigVersion = 0;
            // Empty or non-numeric text, for example after a failed query, gives version 0 to the
            // download dialog.
            if (!int.TryParse(this.txtDeviceSupportVersion.Text.Trim(), out protocolConfigVersion))
            {
                protocolConfigVersion = 0;
            }

            DownloadParamDialog dialog = new DownloadParamDialog(m_ModelId, m_MAC, protocolConfigVersion, m_IP);
            dialog.ShowDialog(null);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = VCom.Windows.DialogResult.Cancel;
        }
    }
}
