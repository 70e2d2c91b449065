/*
 * Lets the user pick an XML parameter file and download it to a networked device in 512-byte
 * chunks, then confirm the download with a 16-bit checksum. The OK handler checks the input and
 * opens a device handle and a UDP connection through KonNaDAPI. A native converter turns the XML
 * into a point table and config data, which are joined into one payload. ReadBytes slices that
 * payload, SendData sends each slice with up to three attempts, and GetCrcCCITT computes the
 * checksum sent last. Only a zero reply to that final command counts as success.
 */
namespace SyvoRo.Common.DeviceSettingAbout
{
    using System;
    using System.CodeDom.Compiler;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using Microsoft.Win32;
    using WelneTro;
    using WelneTro.UiMessage;
    using VCom.DeviceAPI;
    using VCom.Windows;
    using VCom.Windows.Controls.Editor;

    public partial class DownloadParamDialog : BasePopupDialog, IComponentConnector
    {
        /// <summary>
        /// Defaults to 8 when unset, but the constructor always overwrites it with the caller's
        /// value. It is passed to the XML converter and written as the first field of every data
        /// and checksum packet.
        /// </summary>
        public static readonly DependencyProperty ProtocolVersionProperty = DependencyProperty.Register("ProtocolVersion", typeof(int), typeof(DownloadParamDialog), new UIPropertyMetadata(8));
        /// <summary>
        /// Full path of the chosen XML file. It stays empty until the user picks a file, and
        /// btnOK_Click rejects an empty path.
        /// </summary>
        public static readonly DependencyProperty ParamConfigFileProperty = DependencyProperty.Register("ParamConfigFile", typeof(string), typeof(DownloadParamDialog), new UIPropertyMetadata(""));
        public int ProtocolVersion
        {
            get { return (int)GetValue(ProtocolVersionProperty); }
            set { SetValue(ProtocolVersionProperty, value); }
        }

        public string ParamConfigFile
        {
            get { return (string)GetValue(ParamConfigFileProperty); }
            set { SetValue(ParamConfigFileProperty, value); }
        }

        private int m_DeviceModelId = 0;
        private string m_DeviceMAC = "";
        private string m_IP = "";

        /// <summary>
        /// The model id and MAC identify the device to KonNaDAPI when the handle is created, and
        /// the IP is the UDP target. Nothing here contacts the device; that happens only when OK is
        /// pressed.
        /// </summary>
        public DownloadParamDialog(int modelId, string mac, int protocolVersion, string ip)
        {
            this.InitializeComponent();
            this.Width = 380;
            this.Height = 220;
            this.Header = "下载参数";
            m_DeviceModelId = modelId;
            m_DeviceMAC = mac;
            this.ProtocolVersion = protocolVersion;

            this.m_IP = ip;
        }

        /// <summary>
        /// 选择文件按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            // Only .xml files are offered. Cancelling the picker leaves the previous path
            // unchanged.
            ofd.Filter = "*.xml|*.xml";
            if (ofd.ShowDialog() == true)
            {
                this.ParamConfigFile = ofd.FileName;
            }
        }

        /// <summary>
        /// 确定下载参数按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            UiMessageBox.OKAndCanelEvenTreatment callback = null;
            // Checks the bound text box rather than ProtocolVersion, because the int property
            // itself cannot be empty.
            if (string.IsNullOrWhiteSpace(this.txtProtocolVersion.Text))
            {
                UiMessageBox.ShowDialog("设备参数协议版本不能为空!");
                return;
            }

            if (string.IsNullOrWhiteSpace(this.ParamConfigFile))
            {
                UiMessageBox.ShowDialog("请选择参数配置文件!");
                return;
            }

            if (!System.IO.File.Exists(ParamConfigFile))
            {
                UiMessageBox.ShowDialog("参数配置文件不存在!");
                return;
            }

            IntPtr deviceHandle = IntPtr.Zero;
            IntPtr udpHandle = IntPtr.Zero;
            try
            {
                // The device handle is created first because the UDP failure branch below must
                // close it.
                deviceHandle = VCom.DeviceAPI.KonNaDAPI.CreateNetworkDeviceW(this.m_DeviceModelId, IntPtr.Zero, this.m_DeviceMAC);//创建 对象
                if (!VCom.DeviceAPI.KonNaDAPI.DravaZoHandleIsTrue(deviceHandle))
                {
                    UiMessageBox.ShowDialog("下载参数失败!");
                    TestHelper.OutputMsg("下载参数失败，原因：创建设备对象失败，返回句柄为：" + deviceHandle);
                    return;
                }

                // On failure the device handle is closed here, because the return skips the
                // cleanup at the end of the try block.
                udpHandle = VCom.DeviceAPI.KonNaDAPI.CreateUdpConnectW(21677, 21678, null, m_IP, 0);
                if (!VCom.DeviceAPI.KonNaDAPI.DravaZoHandleIsTrue(udpHandle))
                {
                    VCom.DeviceAPI.KonNaDAPI.CloseFenretecHandle(deviceHandle);
                    UiMessageBox.ShowDialog("下载参数失败!");
                    TestHelper.OutputMsg("下载参数失败，原因：创建通讯对象失败，返回句柄为：" + udpHandle);
                    return;
                }

                byte[] configFile = System.IO.File.ReadAllBytes(ParamConfigFile);
                VCom.DeviceAPI.CovtConfigData covtData = new VCom.DeviceAPI.CovtConfigData();
                // Each of the three native output buffers gets 1 MiB (1,048,576 bytes). The used
                // lengths are then read back from m_nPointTableSize and m_nConfigDataSize.
                uint buffLen = 1024 * 1024;
                covtData.m_nConfigDataBufferSize = buffLen;
                covtData.m_pConfigData = Marshal.AllocHGlobal((int)buffLen);
                covtData.m_nPointTableBufferSize = buffLen;
                covtData.m_pPointTable = Marshal.AllocHGlobal((int)buffLen);
                covtData.m_nMuxBaseTableBufferSize = buffLen;
                covtData.m_pMuxBaseTable = Marshal.AllocHGlobal((int)buffLen);

                Boolean result = false;
                // Data is sent only if the call returns true and m_dwError is zero.
                result = KonNaDAPI.MakeCovtConfigDataFromXml_Version(configFile, configFile.Length, this.ProtocolVersion, ref covtData);
                if (result && covtData.m_dwError == 0)
                {
                    // Reset so that only a zero reply to the final checksum command can mark the
                    // download as successful.
                    result = false;

                    // The payload is the point table followed directly by the config data; only
                    // these two parts are sent.
                    byte[] buffer = new byte[covtData.m_nPointTableSize + covtData.m_nConfigDataSize];
                    Marshal.Copy(covtData.m_pPointTable, buffer, 0, (int)covtData.m_nPointTableSize);
                    Marshal.Copy(covtData.m_pConfigData, buffer, (int)covtData.m_nPointTableSize, (int)covtData.m_nConfigDataSize);

                    // Example: a 1300-byte payload gives count = ceil(1300 / 512) = 3, sent as 512
                    // bytes at offset 0, 512 at 512 and 276 at 1024. An empty payload gives count
                    // 0, so no chunk is sent, bRet stays true and the checksum is still sent.
                    int count = (int)Math.Ceiling(buffer.Length / 512.0);
                    int offset = 0;
                    bool bRet = true;
                    for (int i = 0; i < count; i++)
                    {
                        // Captured before ReadBytes advances offset, so each packet carries the
                        // start position of its own chunk.
                        var readOffset = offset;
                        byte[] data = ReadBytes(buffer, 512, ref offset);
                        if (data == null || data.Length <= 0)
                        {
                            continue;
                        }

                        // Each packet holds, in this order, the protocol version, total payload
                        // length, chunk offset, chunk length and the chunk bytes, serialized by
                        // ParseUtility.
                        MemoryStream ms = new MemoryStream();
                        ParseUtility.WriteObject(ms, this.ProtocolVersion);
                        ParseUtility.WriteObject(ms, buffer.Length);
                        ParseUtility.WriteObject(ms, readOffset);
                        ParseUtility.WriteObject(ms, data.Length);
                        ParseUtility.WriteObject(ms, data);
                        byte[] writeData = ms.ToArray();
                        ms.Close();
                        ms.Dispose();
                        // A false result, returned after SendData's own retries, stops the loop
                        // and skips the checksum step.
                        bRet = this.SendData(udpHandle, deviceHandle, writeData, 0);
                        if (!bRet)
                        {
                            break;
                        }
                    }
                    // The native buffers are freed only after the payload has been copied out and
                    // sent. The failure branch below frees them itself.
                    Marshal.FreeHGlobal(covtData.m_pConfigData);
                    Marshal.FreeHGlobal(covtData.m_pPointTable);
                    Marshal.FreeHGlobal(covtData.m_pMuxBaseTable);
                    if (bRet)
                    {
                        //发送CRC校验
                        var crc = GetCrcCCITT(buffer);
                        // The checksum packet holds the protocol version, the total length and the
                        // checksum of the same payload the chunks were cut from.
                        MemoryStream ms = new MemoryStream();
                        ParseUtility.WriteObject(ms, this.ProtocolVersion);
                        ParseUtility.WriteObject(ms, buffer.Length);
                        ParseUtility.WriteObject(ms, crc);
                        var crcData = ms.ToArray();
                        ms.Close();
                        ms.Dispose();
                        byte[] recvData = new byte[100];
                        int len = recvData.Length;
                        // The reply is read into a 100-byte buffer with a timeout argument of
                        // 2000. A nonzero return means the exchange failed, so result stays false.
                        var ret = KonNaDAPI.DoC2000ProtocolFunction(udpHandle, deviceHandle,
                            (int)KonNaDAPI.DeviceProtocolCommandType.c_SetProtocolConfigData,
                            crcData, crcData.Length,
                            (int)KonNaDAPI.DeviceProtocolCommandType.c_SetProtocolConfigDataReturn,
                            recvData, ref len, 2000);
                        if (ret == 0)
                        {
                            int offSet = 0;
                            // The first 32-bit value of the reply is the device's verdict: zero is
                            // success, and any other value is logged as the error code.
                            int downloadResult = ParseUtility.ReadInt32(recvData, ref offSet);
                            if (downloadResult == 0)
                            {
                                result = true;
                            }
                            else
                            {
                                TestHelper.OutputMsg("数据参数校验失败，返回错误码：" + downloadResult);
                            }
                        }
                        else
                        {
                            TestHelper.OutputMsg("数据参数校验失败!");
                        }
                    }
                }
                else
                {
                    TestHelper.OutputMsg(string.Format("下载参数失败，返回结果：{0} 错误码：{1}", result, covtData.m_dwError));
                    result = false;
                    Marshal.FreeHGlobal(covtData.m_pConfigData);
                    Marshal.FreeHGlobal(covtData.m_pPointTable);
                    Marshal.FreeHGlobal(covtData.m_pMuxBaseTable);
                }

                if (result)
                {
                    string msg = "下载参数成功!";
                    // The dialog closes with OK only through this callback on the success message.
                    // On failure the dialog stays open so the user can try again.
                    UiMessageBox.ShowDialog(msg, callback ?? (callback = (dialogResult) =>
                        {
                            this.DialogResult = DialogResult.OK;
                            return;
                        }));
                }
                else
                {
                    UiMessageBox.ShowDialog("下载参数失败!");
                }

                // Reached on both success and failure. The early returns above close what they
                // opened themselves.
                VCom.DeviceAPI.KonNaDAPI.CloseFenretecHandle(udpHandle);
                VCom.DeviceAPI.KonNaDAPI.CloseFenretecHandle(deviceHandle);
            }
            catch (Exception ex)
            {
                // Each handle is checked first because the exception may occur before that handle
                // was created, while it is still IntPtr.Zero.
                if (VCom.DeviceAPI.KonNaDAPI.DravaZoHandleIsTrue(udpHandle))
                {
                    VCom.DeviceAPI.KonNaDAPI.CloseFenretecHandle(udpHandle);
                }
                if (VCom.DeviceAPI.KonNaDAPI.DravaZoHandleIsTrue(deviceHandle))
                {
                    VCom.DeviceAPI.KonNaDAPI.CloseFenretecHandle(deviceHandle);
                }
                TestHelper.OutputMsg("下载参数失败，原因：" + ex.Message);
                UiMessageBox.ShowDialog("下载参数失败!");
                return;
            }
        }


        /// <summary>
        /// Sends one packet with c_PenetrateWriteParamData and reads a 32-bit status from the
        /// reply. index counts the attempts already made: status 2 resends the same packet
        /// recursively with index + 1, and at index 3 it gives up, so at most three sends occur.
        /// Statuses 0 and 1 return true. Status 3, any other status, or a nonzero call result
        /// return false without a retry.
        /// </summary>
        private bool SendData(IntPtr udpHandle, IntPtr deviceHandle, byte[] sendData, int index)
        {
            if (index >= 3)
            {
                WelneTro.TestHelper.OutputMsg("下载失败，超过了重试的次数!", true);
                return false;
            }

            var recvData = new byte[100];
            var recvLen = recvData.Length;
            WelneTro.TestHelper.OutputMsg("开始发送0xff09命令，数据长度：" + sendData.Length, true);
            var ret = KonNaDAPI.DoC2000ProtocolFunction(udpHandle, deviceHandle,
                (int)KonNaDAPI.DeviceProtocolCommandType.c_PenetrateWriteParamData,
                sendData, sendData.Length,
                (int)KonNaDAPI.DeviceProtocolCommandType.c_PenetrateWriteParamDataReturn,
                recvData, ref recvLen, 2000);
            if (ret == 0)
            {
                int offset = 0;
                var downloadResult = ParseUtility.ReadInt32(recvData, ref offset);
                WelneTro.TestHelper.OutputMsg("发送0xff09命令返回，结果码：" + downloadResult, true);
                switch (downloadResult)
                {
                    case 0://开始或继续
                        return true;
                    case 1://完成
                        return true;
                    case 2://重新下载本包（网络不稳定）
                        index++;
                        WelneTro.TestHelper.OutputMsg("下载失败，重新下载本包!", true);
                        return SendData(udpHandle, deviceHandle, sendData, index);
                    case 3://强制退出（核心软件不启动）
                        WelneTro.TestHelper.OutputMsg("下载出错，停止或从头下载!", true);
                        return false;
                    default:
                        return false;
                }
            }
            else
            {
                WelneTro.TestHelper.OutputMsg("发送0xff09命令失败，返回结果：" + ret, true);
            }
            return false;
        }

        /// <summary>
        /// 读取数据
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="readLength"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        private byte[] ReadBytes(byte[] buffer, int readLength, ref int offset)
        {
            // Returns readLength bytes from offset and advances offset. If fewer bytes are left it
            // returns the remaining tail, and if offset is at or past the end it returns null.
            // Example: with a 1300-byte buffer, offset 1024 and readLength 512, it returns 276
            // bytes and offset becomes 1300.
            byte[] readData = null;
            if ((buffer.Length) >= readLength + offset)
            {
                readData = new byte[readLength];
                Array.Copy(buffer, offset, readData, 0, readData.Length);
                offset += readLength;
            }
            else
            {
                int length = buffer.Length - offset;
                if (length > 0)
                {
                    readData = new byte[length];
                    Array.Copy(buffer, offset, readData, 0, readData.Length);
                    offset += length;
                }
            }
            return readData;
        }

        /// <summary>
        /// Runs a 16-bit register starting at 0 over every byte, most significant bit first. For
        /// each bit the register shifts left and is XORed with 4129 if the bit shifted out was set;
        /// it is then XORed with 4129 again if the current data bit is set. An empty array returns
        /// 0, and the ushort result widens to an int in 0..65535.
        /// </summary>
        private int GetCrcCCITT(byte[] pData)
        {
            var wCRCin = (ushort)0;
            for (int index = 0; index != pData.Length; index++)
            {
                for (var bitMask = 128; bitMask != 0; bitMask >>= 1)
                {
                    if ((wCRCin & 32768u) != 0)
                    {
                        wCRCin <<= 1;
                        wCRCin ^= 4129;
                    }
                    else
                    {
                        wCRCin <<= 1;
                    }
                    if ((pData[index] & bitMask) != 0)
                    {
                        wCRCin ^= 4129;
                    }
                }
            }
            return wCRCin;
        }

        /// <summary>
        /// Closes the dialog without contacting the device.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
