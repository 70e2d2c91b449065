/*
 * Provides settings dialogs for two device kinds, a helper that reads and writes MQTT settings
 * through a device command call, and three WPF converters that turn a flag or a work-type number
 * into a bool. Both dialogs follow the same flow. Init parses the raw setting bytes and adds
 * wizard pages plus a save-default button. Pages write their fields into a shared parameter object
 * through ExitPage. Finished serializes the result and sends it to the device addressed by model,
 * MAC and IP, handing the caller's action to the success message box as its callback.
 * MQTTSettingHelper routes every exchange through ExecCommand, which opens and closes its handles
 * per call and passes the reply bytes, or null on failure, to a callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using WelneTro;
using VCom.DeviceAPI;
using VCom.Windows;
using VCom.Windows.Common;

namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// Wizard dialog for a device with ten serial ports: one base-parameter page and ten per-port
    /// pages all edit the single DeviceParam held in m_CurrentParameters.
    /// </summary>
    public class MultiComServerDeviceSettingDialog : BaseSettingDialog
    {
        /// <summary>
        /// Search result for the target device; its model, MAC and IP address the set and
        /// save-default calls.
        /// </summary>
        SearchNetworkDeviceInfo m_SearchDeviceInfo;

        /// <summary>
        /// Struct parsed from the incoming setting bytes in Init; the same value is also placed in
        /// m_CurrentParameters.
        /// </summary>
        DeviceMultiComSettingStruct m_DeviceComSetting;

        /// <summary>
        /// Every page added in Init, in display order; both Finished and the save-default handler
        /// walk this list to call ExitPage on each page.
        /// </summary>
        List<IWizardContent> m_DeviceControlList = new List<IWizardContent>();

        /// <summary>
        /// Shared parameter object returned by GetWizardParameters; it stays null when Init skips
        /// setup, which makes Finished return without doing anything.
        /// </summary>
        DeviceParam m_CurrentParameters = null;

        public MultiComServerDeviceSettingDialog()
        {
        }

        /// <summary>
        /// Builds the pages only when both configInfo and settingData are non-null; otherwise the
        /// dialog is left with no pages and no parameters.
        /// </summary>
        public override void Init(DeviceSettingConfigInfo configInfo, SearchNetworkDeviceInfo deviceInfo, byte[] settingData)
        {
            if (configInfo != null && settingData != null)
            {
                // The raw bytes are mapped straight onto DeviceMultiComSettingStruct, so
                // settingData must match that struct's binary layout.
                DeviceMultiComSettingStruct deviceComSetting = (DeviceMultiComSettingStruct)DeviceDataParse.BytesToStruct(settingData, typeof(DeviceMultiComSettingStruct));
                m_DeviceComSetting = deviceComSetting;
                m_SearchDeviceInfo = deviceInfo;

                m_CurrentParameters = new DeviceParam();
                m_CurrentParameters.DeviceMultiComStruct = deviceComSetting;

                this.Width = 650;
                this.Height = 590;

                // The base page comes first, so it is index 0 in m_DeviceControlList, ahead of the
                // ten port pages.
                DeviceMultiComBaseInfoSettingPage baseInfoPage = new DeviceMultiComBaseInfoSettingPage(configInfo, deviceInfo);
                baseInfoPage.WizardContentTitle = "设备参数";
                base.AddContentControl(baseInfoPage);
                m_DeviceControlList.Add(baseInfoPage);

                // Titles use 1-based port numbers while ComIndex is 0-based; for example, i = 3
                // gives a title with port 3 and ComIndex 2.
                for (int i = 1; i <= 10; i++)
                {
                    DeviceMultiComInfoSettingPage comInfoPage = new DeviceMultiComInfoSettingPage(configInfo, deviceInfo);
                    comInfoPage.WizardContentTitle = string.Format("串口{0}参数", i);
                    comInfoPage.ComIndex = i - 1;
                    base.AddContentControl(comInfoPage);
                    m_DeviceControlList.Add(comInfoPage);
                }

                // Extra operate button that saves the edited settings as the default for this
                // device model instead of sending them to the device.
                Button btnSaveDefault = new Button();
                btnSaveDefault.Content = "保存默认";
                btnSaveDefault.Click += new RoutedEventHandler(btnSaveDefault_Click);
                btnSaveDefault.Margin = new Thickness(0, 0, 10, 0);

                base.AddOperateControl(btnSaveDefault);
            }
        }

        /// <summary>
        /// Stops silently as soon as any page's ExitPage returns false; otherwise it serializes the
        /// parameters and stores them through DefaultSettingManager, keyed by model.
        /// </summary>
        void btnSaveDefault_Click(object sender, RoutedEventArgs e)
        {
            bool bRet = false;
            foreach (IWizardContent control in m_DeviceControlList)
            {
                // Each page writes its fields into the shared m_CurrentParameters, so later pages
                // see earlier pages' changes.
                if (!control.ExitPage(m_CurrentParameters))
                {
                    return;
                }
            }

            {
                byte[] bDataByte;
                if(m_CurrentParameters != null)
                {
                    try
                    {
                        // Any exception from serializing or saving is swallowed, which leaves bRet
                        // false and leads to the failure message below.
                        bDataByte = DeviceDataParse.StructToBytes(m_CurrentParameters.DeviceStruct);
                        bRet = DefaultSettingManager.Single.SaveDefaultSetting(m_SearchDeviceInfo.dwModel, bDataByte);
                    }
                    catch
                    {

                    }
                }
                if (bRet)
                {
                    UiMessageBox.ShowDialog("保存默认设置成功!", null);
                }
                else
                    UiMessageBox.ShowDialog("保存默认设置失败!", null);

            }
        }

        /// <summary>
        /// Returns the same object for every index, which is how all pages share one parameter set.
        /// </summary>
        public override object GetWizardParameters(int index)
        {
            return m_CurrentParameters;
        }

        /// <summary>
        /// Collects every page's values, sends the serialized struct to the device, and reports the
        /// outcome; action is called only on success, from the message box callback.
        /// </summary>
        public override void Finished(Action<bool> action)
        {
                DeviceMultiComSettingStruct deviceComSetting;
                byte[] bDataByte;

            UiMessageBox.OKAndCanelEvenTreatment ToDo;
            string message;
            {
                // A null value here means Init did not build the dialog, so there is nothing to
                // send and no message is shown.
                if (m_CurrentParameters == null) return;
                // Any page that rejects its input stops the whole commit, so nothing is sent to
                // the device.
                foreach(IWizardContent control in m_DeviceControlList)
                {
                    if (!control.ExitPage(m_CurrentParameters))
                    {
                        return;
                    }
                }

                bool bRet = false;
                // The struct read back here is the one the pages filled through ExitPage, not the
                // m_DeviceComSetting copy taken in Init.
                deviceComSetting = m_CurrentParameters.DeviceMultiComStruct;
                bDataByte = DeviceDataParse.StructToBytes(deviceComSetting);

                // The device is addressed by model number plus its MAC and IP converted to strings
                // from the search record.
                bRet = DeviceSettingManager.Single.SetNetWorkDeviceData((int)m_SearchDeviceInfo.dwModel, DeviceDataParse.BytesToMACString(m_SearchDeviceInfo.byMac), DeviceDataParse.UIntToIPString(m_SearchDeviceInfo.dwIP), bDataByte);

                // On failure the caller's action is never invoked; only the failure message is
                // shown.
                if (!bRet)
                {
                    UiMessageBox.ShowDialog("设置失败!", null);
                    return ;
                }

                message = "设置成功!";

                // The callback ignores dialogResult and always passes bRet, which is true at this
                // point.
                ToDo = new UiMessageBox.OKAndCanelEvenTreatment(dialogResult =>
                {
                    if (action != null)
                    {
                        action(bRet);
                    }
                });

            }

            UiMessageBox.ShowDialog(message, ToDo);
        }
    }

    /// <summary>
    /// Singleton that reads and writes a device's MQTT settings with command pairs sent through
    /// ExecCommand.
    /// </summary>
    public class MQTTSettingHelper
    {
        static MQTTSettingHelper s_Single;
        /// <summary>
        /// Creates the instance on first access and returns that same instance on every later
        /// access.
        /// </summary>
        public static MQTTSettingHelper Single
        {
            get
            {
                if(s_Single == null)
                {
                    s_Single = new MQTTSettingHelper();
                }

                return s_Single;
            }
        }

        private MQTTSettingHelper()
        {

        }

        /// <summary>
        /// Sends an empty request with command 0xFF23, expecting reply command 0xFF24, and parses
        /// the reply into MQTTGetStruct.
        /// </summary>
        public void GetMQTTSetting(string ip, string mac, int modelId, Action<MQTTGetStruct> action)
        {
            ExecCommand(ip, mac, modelId
                , new byte[0]
                , 0xFF23
                , 0xFF24
                , (byte[] data) => 
                    {
                        // A null reply means the command or its connection failed; the caller then
                        // receives a default MQTTGetStruct rather than null.
                        if (data != null)
                        {
                            try
                            {
                                // Parsing fails with an exception when the reply bytes do not fit
                                // the struct layout; that case is logged and also yields a default
                                // struct.
                                MQTTGetStruct mqttGetStruct = (MQTTGetStruct)VCom.Windows.Common.DeviceDataParse.BytesToStruct(data, typeof(MQTTGetStruct));
                                if(action!= null)
                                {
                                    action(mqttGetStruct);
                                }
                            }
                            catch(Exception ex)
                            {
                                TestHelper.OutputMsg("获取MQTT配置失败：" + ex.ToString(), true);

                                if (action != null)
                                {
                                    action(new MQTTGetStruct());
                                }
                            }
                        }
                        else
                        {
                            if (action != null)
                            {
                                action(new MQTTGetStruct());
                            }
                        }
                    });
        }

        /// <summary>
        /// Serializes the settings and sends them in packets via OnSetMQTTSetting; action gets true
        /// only if every packet is acknowledged.
        /// </summary>
        public void SetMQTTSetting(string ip, string mac, int modelId, MQTTSetStruct mqtt, Action<bool> action)
        {
            byte[] sendData;
            sendData = VCom.Windows.Common.DeviceDataParse.StructToBytes(mqtt);
            // When SSL is 0, only the first 196 bytes of the serialized struct are sent, so this
            // path assumes the struct serializes to at least 196 bytes.
            if (mqtt.SSL == 0)
            {
                byte[] oldData = new byte[196];
                Array.Copy(sendData, oldData, oldData.Length);
                sendData = oldData;
            }

            TestHelper.OutputMsg("开始设置MQTT参数，长度：" + sendData.Length, true);

            // Starts the packet chain at offset 0; each later packet is started from the previous
            // packet's reply callback.
            OnSetMQTTSetting(ip, mac, modelId, sendData, 0, (result)=>
            {
                TestHelper.OutputMsg("设置MQTT参数返回，结果：" + result, true);
                if (action != null)
                {
                    action(result);
                }
            });
        }

        /// <summary>
        /// Sends the packet that begins at index and then calls itself with the next offset, until
        /// the whole buffer is sent or a packet fails.
        /// </summary>
        private void OnSetMQTTSetting(string ip, string mac, int modelId,byte[] sendData,int index, Action<bool> action)
        {
            // Reaching or passing the end means every packet succeeded; an empty sendData reports
            // success without sending anything.
            if (index >= sendData.Length)
            {
                if (action != null)
                {
                    action(true);
                }                
                return;
            }
            // Packets carry at most 512 bytes; for example, a 700-byte buffer goes out as 512
            // bytes at offset 0 and then 188 bytes at offset 512.
            int dataLength = 512;
            if (sendData.Length < index + dataLength)
            {
                dataLength = sendData.Length - index;
            }
            byte[] updatePackageData = new byte[dataLength];

            Array.Copy(sendData, index, updatePackageData, 0, updatePackageData.Length);
            // The last-packet flag is set when this packet reaches the end of the buffer; in the
            // 700-byte example, only the 188-byte packet at offset 512 sets it.
            bool bIsLast = false;
            if (index + updatePackageData.Length >= sendData.Length)
            {
                bIsLast = true;
            }
            MemoryStream ms = new MemoryStream();

            // Packet header is the offset, the payload length and the last flag as 0 or 1, written
            // in that order ahead of the payload bytes.
            WelneTro.UiMessage.ParseUtility.WriteObject(ms, index);
            WelneTro.UiMessage.ParseUtility.WriteObject(ms, updatePackageData.Length);
            WelneTro.UiMessage.ParseUtility.WriteObject(ms, Convert.ToInt32(bIsLast));
            WelneTro.UiMessage.ParseUtility.WriteObject(ms, updatePackageData);
            // index is advanced before ExecCommand so the reply callback captures the offset of
            // the next packet.
            index += dataLength;
            TestHelper.OutputMsg(string.Format("开始发送设置MQTT参数命令，内容数据长度：{0}", updatePackageData.Length),true);
            ExecCommand(ip, mac, modelId
                , ms.ToArray()
                , 0xFF21
                , 0xFF22
                , (data) =>
                    {
                        bool bRet = false;
                        // A reply counts as success only when it has at least 4 bytes and its
                        // first Int32 is non-zero; a null or shorter reply is a failure.
                        if(data != null && data.Length >=4)
                        {
                            int nret = BitConverter.ToInt32(data, 0);
                            if (nret != 0)
                            {
                                bRet = true;
                            }
                        }
                        TestHelper.OutputMsg("设置MQTT参数命令返回，结果："+bRet, true);
                        if (bRet)
                        {
                            // ExecCommand calls this callback before it returns, so each packet's
                            // send nests one level deeper in the call stack.
                            OnSetMQTTSetting(ip, mac, modelId, sendData, index, action);
                        }
                        else
                        {
                            if (action != null)
                            {
                                action(bRet);
                            }
                        }
                    });

        }

        /// <summary>
        /// Performs one command exchange and then calls action once with a copy of the reply bytes,
        /// or with null if the connection, the device handle or the command fails.
        /// </summary>
        private void ExecCommand(string ip, string mac, int modelId,byte[] sendData, int sCmd,int rCmd, Action<byte[]> action)
        {
            // Opens a UDP connection on ports 21677 and 21678 to the given IP; a fresh connection
            // is made for every command.
            IntPtr hUdp = KonNaDAPI.CreateUdpConnectW(21677, 21678, null, ip, 0);
            if (KonNaDAPI.DravaZoHandleIsTrue(hUdp))
            {
                IntPtr hDeviceHandle = KonNaDAPI.CreateNetworkDeviceW(modelId, IntPtr.Zero, mac);
                if (KonNaDAPI.DravaZoHandleIsTrue(hDeviceHandle))
                {
                    // Replies are received into a 500-byte buffer; bRecDataLength goes in as the
                    // buffer size and comes back as the number of bytes received.
                    byte[] bRecData = new byte[500];
                    int bRecDataLength = bRecData.Length;
                    bool bIsSuccess = false;
                    // A return value of 0 means success; the final argument, 2000, is passed as
                    // the call's timeout value.
                    if (KonNaDAPI.DoC2000ProtocolFunction(hUdp, hDeviceHandle, sCmd, sendData, sendData.Length, rCmd, bRecData, ref bRecDataLength, 2000) == 0)
                    {
                        bIsSuccess = true;
                    }
                    else
                    {
                        TestHelper.OutputMsg(string.Format("执行MQTT命令[{0}]失败", sCmd.ToString("X")), true);
                    }

                    // Both handles are closed before the callback runs, so the callback may start
                    // another exchange without two connections being open at once.
                    KonNaDAPI.CloseKndHandle(hDeviceHandle);
                    KonNaDAPI.CloseKndHandle(hUdp);

                    if (bIsSuccess)
                    {
                        if (action != null)
                        {
                            // Only the received bytes are copied out, so callers see the reply's
                            // real length rather than the full 500-byte buffer.
                            byte[] newdata = new byte[bRecDataLength];
                            Array.Copy(bRecData, newdata, bRecDataLength);
                            action(newdata);
                        }
                    }
                    else
                    {
                        if (action != null)
                        {
                            action(null);
                        }
                    }

                }
                else
                {
                    // The UDP handle is closed here because the device handle could not be
                    // created.
                    KonNaDAPI.CloseKndHandle(hUdp);
                    if (action != null)
                    {
                        action(null);
                    }
                }
            }
            else
            {
                if (action != null)
                {
                    action(null);
                }
            }
        }
    }

    /// <summary>
    /// Settings dialog with a single device-info page; the data sent back to the device is rebuilt
    /// from the return data that the page leaves in m_DeviceSettingInfo.
    /// </summary>
    public class ZGBDeviceSettingDialog : BaseSettingDialog
    {
        DeviceInfoSettingPage m_DeviceInfoPage = null;
        DeviceSettingConfigInfo m_ConfigInfo = null;
        DeviceSettingConfigInfo m_RtuConfigInfo = null;

        /// <summary>
        /// Replaced in Init by the deviceInfo argument; its model, MAC and IP address the set and
        /// save calls.
        /// </summary>
        SearchNetworkDeviceInfo m_SearchDeviceInfo = new SearchNetworkDeviceInfo();

        int m_DataLength = 0;

        /// <summary>
        /// Shared settings object returned by GetWizardParameters; Init fills its source data and
        /// the page supplies its return data.
        /// </summary>
        private DeviceSettingInfo m_DeviceSettingInfo = new DeviceSettingInfo();

        bool m_UseSubDevice = true;

        public ZGBDeviceSettingDialog()
        {
        }

        /// <summary>
        /// The settings data is split only when it holds at least 0x7c + 0x284 = 768 bytes;
        /// otherwise the shared object keeps its default data.
        /// </summary>
        public override void Init(DeviceSettingConfigInfo configInfo, SearchNetworkDeviceInfo deviceInfo, byte[] settingData)
        {
            m_ConfigInfo = configInfo;
            m_SearchDeviceInfo = deviceInfo;
            // The serialized search record is placed in front of the settings bytes in
            // NetWorkSettingData.
            byte[] deviceData = DeviceDataParse.StructToBytes(deviceInfo);
            int subDevicePackageLen = 0x7c;
            int netPackageLen = 0x284;
            if (settingData!=null && settingData.Length >= (subDevicePackageLen + netPackageLen))
            {
                m_DataLength = settingData.Length;

                List<byte> buffers = new List<byte>();
                buffers.AddRange(deviceData);
                buffers.AddRange(settingData);

                m_DeviceSettingInfo.NetWorkSettingData = buffers.ToArray();

                // Copies 0x284 (644) bytes starting at offset 0x7c (124), that is, bytes 124
                // through 767 of settingData.
                byte[] subDeviceSettingData = new byte[netPackageLen];
                Array.Copy(settingData, subDevicePackageLen, subDeviceSettingData, 0, subDeviceSettingData.Length);
                m_DeviceSettingInfo.SubDeviceSettingData = subDeviceSettingData;
            }



            this.Width = 650;
            this.Height = 590;

            
            m_DeviceInfoPage = new DeviceInfoSettingPage(configInfo);
            m_DeviceInfoPage.WizardContentTitle = "设备参数";
            base.AddContentControl(m_DeviceInfoPage);

            // For models that support the RTU master station, the work-type combo box is hooked
            // once the page's setting control has loaded.
            if (RTUMasterStationHelper.IsSupportRTUMasterStation(configInfo.ModelId))
            {
                if(m_DeviceInfoPage.SettingControl!=null)
                    this.m_DeviceInfoPage.SettingControl.Loaded += SettingControl_Loaded;
            }

            Button btnSaveDefault = new Button();
            btnSaveDefault.Content = "保存默认";
            btnSaveDefault.Click += new RoutedEventHandler(btnSaveDefault_Click);
            btnSaveDefault.Margin = new Thickness(0, 0, 10, 0);

            base.AddOperateControl(btnSaveDefault);
        }

        /// <summary>
        /// Finds cmbWorkType in the setting control's template and subscribes to its selection
        /// changes; the Loaded handler is removed only once the combo box is found, so a failed
        /// lookup is retried on the next Loaded event.
        /// </summary>
        void SettingControl_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox comWorkType = m_DeviceInfoPage.SettingControl.Template.FindName("cmbWorkType", m_DeviceInfoPage.SettingControl) as ComboBox;
            if (comWorkType != null)
            {
                this.m_DeviceInfoPage.SettingControl.Loaded -= SettingControl_Loaded;
                // Removing the handler before adding it keeps exactly one subscription even if
                // this method runs more than once.
                comWorkType.SelectionChanged -= cmbWorkType_SelectionChanged;
                comWorkType.SelectionChanged += cmbWorkType_SelectionChanged;
            }
        }

        void cmbWorkType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Saves the same byte layout that Finished sends: return block 0, then the sub-device
        /// data, then return block 1 if one exists.
        /// </summary>
        void btnSaveDefault_Click(object sender, RoutedEventArgs e)
        {
            bool bRet = false;
            // The page must accept its input through ExitPage and at least one return block must
            // exist; otherwise nothing is saved and the failure message is shown.
            if (m_DeviceInfoPage != null && m_DeviceInfoPage.ExitPage(GetWizardParameters(0)) && m_DeviceSettingInfo.NetWorkSettingReturnData!=null && m_DeviceSettingInfo.NetWorkSettingReturnData.Count > 0)
            {
                List<byte> buffers = new List<byte>();
                buffers.AddRange(m_DeviceSettingInfo.NetWorkSettingReturnData[0]);

                // Sub-device return data takes priority; the unchanged sub-device bytes copied in
                // Init are the fallback.
                if (m_DeviceSettingInfo.SubDeviceSettingReturnData != null && m_DeviceSettingInfo.SubDeviceSettingReturnData.Length > 0)
                {
                    buffers.AddRange(m_DeviceSettingInfo.SubDeviceSettingReturnData);
                }
                else if (m_DeviceSettingInfo.SubDeviceSettingData != null)
                {
                    buffers.AddRange(m_DeviceSettingInfo.SubDeviceSettingData);
                }

                if (m_DeviceSettingInfo.NetWorkSettingReturnData.Count > 1)
                {
                    buffers.AddRange(m_DeviceSettingInfo.NetWorkSettingReturnData[1]);
                }

                // An exception from the save leaves bRet false, so it shows up as the failure
                // message.
                try
                {
                    bRet = DefaultSettingManager.Single.SaveDefaultSetting(m_SearchDeviceInfo.dwModel, buffers.ToArray());
                }
                catch
                {

                }
            }

            if (bRet)
            {
                UiMessageBox.ShowDialog("保存默认设置成功!", null);
            }
            else
                UiMessageBox.ShowDialog("保存默认设置失败!", null);
        }

        /// <summary>
        /// The index is ignored; every page receives the same DeviceSettingInfo.
        /// </summary>
        public override object GetWizardParameters(int index)
        {
            return m_DeviceSettingInfo;
        }

        /// <summary>
        /// Unlike the save-default handler, this does not call ExitPage; it sends whatever return
        /// data is already in m_DeviceSettingInfo.
        /// </summary>
        public override void Finished(Action<bool> action)
        {
            UiMessageBox.OKAndCanelEvenTreatment ToDo;

            bool bRet = false;

            List<byte> buffers;
            {
                buffers = new List<byte>();
                // With no return block, nothing is sent and the invalid-parameters message at the
                // end is shown.
                if (m_DeviceSettingInfo.NetWorkSettingReturnData != null
                    && m_DeviceSettingInfo.NetWorkSettingReturnData.Count > 0)
                {
                    // Assembly order is return block 0, then the sub-device bytes, then return
                    // block 1, matching btnSaveDefault_Click.
                    buffers.AddRange(m_DeviceSettingInfo.NetWorkSettingReturnData[0]);

                    if (m_DeviceSettingInfo.SubDeviceSettingReturnData != null
                        && m_DeviceSettingInfo.SubDeviceSettingReturnData.Length > 0)
                    {
                        buffers.AddRange(m_DeviceSettingInfo.SubDeviceSettingReturnData);
                    }
                    else if (m_DeviceSettingInfo.SubDeviceSettingData != null)
                    {
                        buffers.AddRange(m_DeviceSettingInfo.SubDeviceSettingData);
                    }

                    if (m_DeviceSettingInfo.NetWorkSettingReturnData.Count > 1)
                    {
                        buffers.AddRange(m_DeviceSettingInfo.NetWorkSettingReturnData[1]);
                    }

                    // On failure only the failure message is shown and action is never invoked.
                    bRet = DeviceSettingManager.Single.SetNetWorkDeviceData((int)m_SearchDeviceInfo.dwModel, DeviceDataParse.BytesToMACString(m_SearchDeviceInfo.byMac), DeviceDataParse.UIntToIPString(m_SearchDeviceInfo.dwIP), buffers.ToArray());
                    if (!bRet)
                    {
                        UiMessageBox.ShowDialog("设置失败!", null);
                        return;
                    }
                    string message = "设置成功!";

                    // The callback passes bRet, which is true here, regardless of which button
                    // closed the message box.
                    ToDo = new UiMessageBox.OKAndCanelEvenTreatment(dialogResult =>
                    {
                        if (action != null)
                        {
                            action(bRet);
                        }
                    });

                    UiMessageBox.ShowDialog(message, ToDo);
                    return;
                }
            }
            // Reached only when no return data exists, because both the success and failure paths
            // return earlier.
            UiMessageBox.ShowDialog("设置参数不正确!", null);
        }
    }

    /// <summary>
    /// One-way converter that outputs the logical negation of a boolean value; ConvertBack always
    /// returns null.
    /// </summary>
    public class AutoIPValueConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// A null value or text that is not a bool gives true; for example, "True" gives false and
        /// "abc" gives true.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object retValue = true;
            if (value != null)
            {
                bool b = true;
                if (bool.TryParse(value.ToString(), out b))
                {
                    retValue = !b;
                }
            }

            return retValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// One-way converter that gives true for work type 0 and false for any other integer;
    /// WorkTypeList pairs key 0 with the server-mode label.
    /// </summary>
    public class ServerWorkTypeValueConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Null or non-integer input falls through to true, the same result as 0; for example, "1"
        /// gives false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object retValue = true;
            if (value != null)
            {
                int type = 0;
                if (Int32.TryParse(value.ToString(), out type))
                {
                    if (type == 0)
                    {
                        retValue = true;
                    }
                    else
                    {
                        retValue = false;
                    }
                }
            }
            return retValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// One-way converter that is the reverse of ServerWorkTypeValueConverter for integers: 0 gives
    /// false and any other integer gives true.
    /// </summary>
    public class ClientWorkTypeValueConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Null or non-integer input still gives true, so both this converter and the server
        /// converter give true for such input.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object retValue = true;
            if (value != null)
            {
                int type = 0;
                if (Int32.TryParse(value.ToString(), out type))
                {
                    if (type == 0)
                    {
                        retValue = false;
                    }
                    else
                    {
                        retValue = true;
                    }
                }
            }
            return retValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
