/*
 * A dialog that reads a device's stored setting log and shows it as text. When the dialog loads,
 * or Refresh is clicked, LoadLog opens a UDP connection and a device handle on a thread-pool
 * thread. It then calls OnLoadLog repeatedly, reading one entry per call and appending it to
 * LogText on the UI thread, until OnLoadLog reports the end. The handles are closed back on the UI
 * thread, and Export writes the gathered LogText to a chosen text file.
 */
using System;
using System.Linq;
using System.Text;
using VCom.Windows;
using System.Windows.Controls;
using System.Windows;
using System.Threading;

namespace SyvoRo.Common.NameObjectViewAbout
{
    /// <summary>
    /// LogViewDialog.xaml 的交互逻辑
    /// </summary>
    public partial class LogViewDialog : BasePopupDialog
    {
        /// <summary>
        /// Backs the bound log text. The default of "" means the view starts empty and Export's
        /// blank check applies before any load.
        /// </summary>
        public static readonly DependencyProperty LogTextProperty = DependencyProperty.Register("LogText", typeof(string), typeof(LogViewDialog), new UIPropertyMetadata(""));


        public string LogText
        {
            get { return (string)GetValue(LogTextProperty); }
            set { SetValue(LogTextProperty, value); }
        }
        private NetWorkDeviceInfo m_DeviceInfo;
        /// <summary>
        /// Scratch receive buffer; OnLoadLog replaces it with a fresh array before every read.
        /// </summary>
        private byte[] m_logData = new byte[512];
        public LogViewDialog(NetWorkDeviceInfo deviceInfo)
        {
            InitializeComponent();
            m_DeviceInfo = deviceInfo;
            Init();
        }

        private void Init()
        {
            Header = "查看日志";
            Width = 800;
            Height = 600;
            Loaded += LogViewDialog_Loaded;
            Closing += LogViewDialog_Closing;
        }

        /// <summary>
        /// Detaches itself so the handler runs once per dialog instance.
        /// </summary>
        void LogViewDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Closing -= LogViewDialog_Closing;
            m_logData = null;
        }

        /// <summary>
        /// Detaches itself so the automatic load runs only on the first Loaded event, even if
        /// Loaded is raised again later.
        /// </summary>
        void LogViewDialog_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= LogViewDialog_Loaded;
            LoadLog();
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            LoadLog();
        }

        /// <summary>
        /// Runs on the UI thread. It clears the old text and disables Refresh so a second load
        /// cannot start while one is running. Each of the three completion branches re-enables
        /// Refresh through the Dispatcher.
        /// </summary>
        private void LoadLog()
        {
            btnRefresh.IsEnabled = false;
            LogText = "";
            ThreadPool.QueueUserWorkItem(new WaitCallback((obj) =>
            {
                // Blocking device calls happen here on the pool thread so the dialog stays
                // responsive.
                IntPtr udpHandler = VCom.DeviceAPI.KonNaDAPI.CreateUdpConnectW(21677, 21678, null, m_DeviceInfo.IP, 0);
                if (VCom.DeviceAPI.KonNaDAPI.DravaZoHandleIsTrue(udpHandler))
                {
                    IntPtr deviceHandler = VCom.DeviceAPI.KonNaDAPI.CreateNetworkDeviceW(m_DeviceInfo.ModelId, IntPtr.Zero, m_DeviceInfo.MAC);
                    if (VCom.DeviceAPI.KonNaDAPI.DravaZoHandleIsTrue(deviceHandler))
                    {
                        // Read position shared with OnLoadLog by ref. OnLoadLog advances it to the
                        // index after the entry it just read.
                        int getIndex = 0;
                        // OnLoadLog returns true to stop, so the loop keeps reading while it
                        // returns false, pausing 50 ms between reads.
                        while (!OnLoadLog(m_DeviceInfo.MAC, udpHandler, deviceHandler, ref getIndex))
                        {
                            System.Threading.Thread.Sleep(50);
                        }
                        // Handles are closed only after the read loop finishes, and on the UI
                        // thread together with the button re-enable.
                        Dispatcher.BeginInvoke(new Action(() =>
                            {
                                btnRefresh.IsEnabled = true;
                                VCom.DeviceAPI.KonNaDAPI.CloseKndHandle(udpHandler);
                                VCom.DeviceAPI.KonNaDAPI.CloseKndHandle(deviceHandler);
                            }));
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                            {
                                btnRefresh.IsEnabled = true;
                                VCom.DeviceAPI.KonNaDAPI.CloseKndHandle(udpHandler);
                                UiMessageBox.ShowDialog("连接设备失败!");
                            }));
                    }
                }
                else
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                        {
                            btnRefresh.IsEnabled = true;
                            VCom.DeviceAPI.KonNaDAPI.CloseKndHandle(udpHandler);
                            UiMessageBox.ShowDialog("连接设备失败!");
                        }));
                }
            }));
        }


        /// <summary>
        /// Reads and formats one log entry and returns true when reading should stop. isLoadEnd
        /// starts true, so a nonzero return code, a zero length, a nonzero error field or any
        /// exception all end the loop. Only a successful entry that is not the last sets it to
        /// false.
        /// </summary>
        private bool OnLoadLog(string deviceMac, IntPtr udpHandler, IntPtr deviceHandler, ref int getIndex)
        {
            bool isLoadEnd = true;
            try
            {
                m_logData = new byte[512];
                // In/out length. The call receives this value and updates it to the number of
                // bytes returned, and only that many bytes are copied out.
                int len = 286;
                WelneTro.TestHelper.OutputMsg(String.Format("开始读取日志：索引：{0}", getIndex), true);
                int iRet = VCom.DeviceAPI.KonNaDAPI.C2000_ReadLog(udpHandler, deviceHandler, getIndex, m_logData, ref len);
                WelneTro.TestHelper.OutputMsg(String.Format("读取日志返回结果：{0} 索引：{1} 数据长度：{2}", iRet, getIndex, len), true);
                if (iRet == 0 && len > 0)
                {
                    byte[] buffer = new byte[len];
                    Array.Copy(m_logData, buffer, buffer.Length);
                    int readIndex = 0;
                    // The reply is read sequentially: a 16-bit error code, then the total count,
                    // this entry's index, an IP address and 276 setting bytes. readIndex advances
                    // past each field.
                    short Error = WelneTro.UiMessage.ParseUtility.ReadInt16(buffer, ref readIndex);
                    if (Error == 0)
                    {
                        short totalLogCount = WelneTro.UiMessage.ParseUtility.ReadInt16(buffer, ref readIndex);
                        short thisLogIndex = WelneTro.UiMessage.ParseUtility.ReadInt16(buffer, ref readIndex);
                        // Resumes after the entry the device actually returned rather than simply
                        // incrementing the requested index.
                        getIndex = thisLogIndex + 1;
                        string socketDeviceIP = VCom.Windows.Common.DeviceDataParse.BytesToIPString(buffer, ref readIndex);

                        WelneTro.TestHelper.OutputMsg(String.Format("获取日志成功，count：{0} index:{1}, 设置电脑的ip:{2}",
                            totalLogCount, thisLogIndex, socketDeviceIP), true);

                        byte[] settingData = WelneTro.UiMessage.ParseUtility.ReadByteArray(buffer, ref readIndex, 276);

                        WelneTro.TestHelper.OutputMsg(String.Concat("设置数据：", BitConverter.ToString(settingData)), true);

                        // Maps the raw setting bytes onto the struct; its field values feed the
                        // text below.
                        VCom.DeviceAPI.CustomASettingStruct setting = (VCom.DeviceAPI.CustomASettingStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(settingData, typeof(VCom.DeviceAPI.CustomASettingStruct));
                        DateTime OrignTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                        // Time is seconds since 1970-01-01 00:00:00, added without any time-zone
                        // conversion.
                        DateTime nowTime = OrignTime.AddSeconds(setting.Time);
                        // Entry numbers are shown one-based, so device index 0 prints as entry 1.
                        string entryHeader = String.Format("第{0}条：操作时间：{1} 操作主机MAC：{2} 操作主机IP：{3} 结果：设置成功\r\n", thisLogIndex + 1,
                            nowTime.ToString("yyyy-MM-dd HH:mm:ss"), VCom.Windows.Common.DeviceDataParse.BytesToMACString(setting.MAC), socketDeviceIP);
                        readIndex = 0;
                        string settingText = String.Format("设备MAC：{0} IP：{1} 设备ID：{2} socket工作模式：{3} 监听端口：{4} 远端IP：{5} 远端端口：{6} 是否主动上传：{7}\r\n" +
                            "串口socket模式：{8} 串口端口：{9} 串口对端IP：{10} 串口对端端口：{11} 是否启用控件协议：{12}\r\n" + "波特率：{13} 数据位：{14} 检验位：{15} 停止位：{16} 串口工作模式：485 流控方式：无 字节间隔超时时间：{17} 最大帧长度：{18}\r\n",
                            deviceMac, BytesToIPString(setting.IPAddr), setting.DeviceId, setting.WorkType == 0 ? "服务器" : "客户端",
                            setting.ListenPort, setting.ServerName, setting.ServerPort, setting.AutoUploadData == 1 ? "是" : "否",
                            GetSocketWorkTypeString(setting.SocketSetting.WorkType), setting.SocketSetting.Port, setting.SocketSetting.ServerName, 
                            setting.SocketSetting.ServerPort, setting.SocketSetting.IsUseVCom == 0 ? "是" : "否", setting.ComSetting.Baudrate, setting.ComSetting.Databit,
                            GetParityString(setting.ComSetting.Parity), setting.ComSetting.Stopbit, setting.ComSetting.BytesIntervalTimeOut, setting.ComSetting.MaxFrameLength);
                        // Invoke is synchronous, so this entry is appended before the next read
                        // begins and entries stay in device order.
                        Dispatcher.Invoke(new Action(() =>
                            {
                                LogText += entryHeader + settingText + "\r\n";
                            }));
                        // Continues only while entries remain. For example, with a total of 3,
                        // index 1 gives 3 > 2 and reading continues; index 2 gives 3 > 3, which is
                        // false, so loading ends.
                        if (totalLogCount > thisLogIndex + 1)
                        {
                            isLoadEnd = false;
                        }
                    }
                    else
                    {
                        WelneTro.TestHelper.OutputMsg("获取日志失败：" + Error, true);
                    }
                }
            }
            catch (Exception ex)
            {
                WelneTro.TestHelper.OutputMsg("解析日志数据出错，原因：" + ex.Message, true);
            }
            return isLoadEnd;
        }


        /// <summary>
        /// Maps the serial socket mode codes 0 to 3 to labels; any other value is shown as its
        /// number.
        /// </summary>
        private string GetSocketWorkTypeString(int workType)
        {
            string str = workType.ToString();
            switch (workType)
            {
                case 0:
                    str = "TCP客户端";
                    break;
                case 1:
                    str = "TCP服务器";
                    break;
                case 2:
                    str = "UDP normal";
                    break;
                case 3:
                    str = "UDP appointed";
                    break;
                default:
                    break;
            }
            return str;
        }


        /// <summary>
        /// Maps parity codes 0 to 4 to names; any other value is shown as its number.
        /// </summary>
        private string GetParityString(int parity)
        {
            string str = parity.ToString();
            switch (parity)
            {
                case 0:
                    str = "None";
                    break;
                case 1:
                    str = "Odd";
                    break;
                case 2:
                    str = "Even";
                    break;
                case 3:
                    str = "Mark";
                    break;
                case 4:
                    str = "Space";
                    break;
                default:
                    break;
            }
            return str;
        }


        /// <summary>
        /// Convenience overload for a standalone address array; the parse always starts at offset
        /// 0.
        /// </summary>
        private string BytesToIPString(byte[] data)
        {
            int i = 0;
            return VCom.Windows.Common.DeviceDataParse.BytesToIPString(data, ref i);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Refuses to export when the text is null, empty or whitespace only.
        /// </summary>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(LogText))
            {
                UiMessageBox.ShowDialog("没有日志数据可导出!");
                return;
            }
            try
            {
                Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                saveFileDialog.Filter = "*.txt|*.txt";
                if (saveFileDialog.ShowDialog() == true)
                {
                    // FileMode.Create overwrites an existing file of the same name.
                    using (System.IO.FileStream fileStream = new System.IO.FileStream(saveFileDialog.FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                    {
                        // Text is written with Encoding.Default, so the bytes depend on the
                        // runtime's default encoding.
                        using (System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(fileStream, Encoding.Default))
                        {
                            streamWriter.Write(LogText);
                        }
                    }
                    UiMessageBox.ShowDialog("导出日志成功!");
                }

            }
            catch (Exception ex)
            {
                // Any failure while opening or writing the file is logged in full and reported to
                // the user with a message box.
                WelneTro.TestHelper.OutputMsg("导出日志失败：" + ex.ToString(), true);
                UiMessageBox.ShowDialog("导出日志失败!");
            }
        }
    }
}
