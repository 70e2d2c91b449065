/*
 * Edits a network device's settings as a wizard dialog. Init serializes the device search record
 * and puts it in front of the raw setting bytes to form the network block, and copies out the
 * cascaded-device slice. It then adds the device page and, depending on the model id, the
 * cascaded-device page, a serial-port page or no second page. Every page gets the same
 * DeviceSettingInfo through GetWizardParameters and ExitPage. Save-default and Finished both
 * rebuild one byte stream from its return fields: first network block, cascaded bytes, then an
 * optional second network block. For models the RTU helper accepts, choosing work type key 2 swaps
 * the cascaded page for a serial-port page at run time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VCom.Windows;
using System.Windows;
using System.Windows.Controls;
using VCom.Windows.Common;
using System.IO;
using VCom.DeviceAPI;
using WelneTro.Utility;

namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// 设备设置窗口
    /// </summary>
    public class DeviceSettingDialog : BaseSettingDialog
    {
        /// <summary>
        /// 设备参数界面
        /// </summary>
        private DeviceInfoSettingPage m_DeviceInfoPage = null;
        /// <summary>
        /// 级联设备参数
        /// </summary>
        private SubDeviceSettingPage m_SubDeviceSettingPage = null;

        /// <summary>
        /// 设备设置结果
        /// </summary>
        private DeviceSettingInfo m_DeviceSettingInfo = new DeviceSettingInfo();
        /// <summary>
        /// 设备信息
        /// </summary>
        private SearchNetworkDeviceInfo m_SearchDeviceInfo = new SearchNetworkDeviceInfo();

        /// <summary>
        /// Serial-port page. Init creates it for models 602 and 605; otherwise it is created on the
        /// first master-station selection. Once created it is reused, so it keeps its inputs across
        /// work-type switches.
        /// </summary>
        private ComInfoSettingPage m_ComInfoSettingPage;

        /// <summary>
        /// Kept so the work-type handler can look up the RTU configuration by the same ModelId
        /// after Init has returned.
        /// </summary>
        private DeviceSettingConfigInfo m_ConfigInfo;
        /// <summary>
        /// Configuration fetched for master-station mode, with its sub-device style and write-field
        /// files pointed at the M2SHE0101CB1 template files.
        /// </summary>
        private DeviceSettingConfigInfo m_RtuConfigInfo;

        /// <summary>
        /// 是否使用级联设备
        /// </summary>
        private bool m_UseSubDevice = true;
        /// <summary>
        /// 设备数据长度
        /// </summary>
        private int m_DataLength = 0;

        public DeviceSettingDialog()
            : base()
        {
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="configInfo">设备设置配置信息</param>
        /// <param name="deviceInfo">设备信息</param>
        public override void Init(DeviceSettingConfigInfo configInfo, SearchNetworkDeviceInfo deviceInfo,byte[] settingData)
        {
            // Stored before any page is built because cmbWorkType_SelectionChanged reads ModelId
            // from it later.
            this.m_ConfigInfo = configInfo;
            this.m_SearchDeviceInfo = deviceInfo;

            // These serialized search-record bytes become the head of NetWorkSettingData.
            byte[] deviveInfoData = DeviceDataParse.StructToBytes(deviceInfo);

            // Expected layout: 124 bytes of network parameters followed by 580 cascaded-device
            // bytes, so at least 704 bytes are needed. Null or shorter data skips this block and
            // leaves both setting fields unset.
            int netWorkDataLen = 124;
            int subDeviceDataLen = 580;
            if (settingData != null && settingData.Length >= netWorkDataLen + subDeviceDataLen)
            {
                // Recorded only when the data passes the length check. Otherwise it stays 0, and
                // that 0 is the length later passed to the RTU configuration lookup.
                this.m_DataLength = settingData.Length;

                List<byte> totalSettingData = new List<byte>();
                totalSettingData.AddRange(deviveInfoData);
                totalSettingData.AddRange(settingData);
                // The whole settingData array follows the device info, not just its first 124
                // bytes. With an N-byte record and 704 setting bytes, the result is N + 704 bytes.
                this.m_DeviceSettingInfo.NetWorkSettingData = totalSettingData.ToArray();

                byte[] subDeviceData = new byte[subDeviceDataLen];
                // Copies bytes 124 through 703 of settingData. Any bytes past 704 stay only in
                // NetWorkSettingData.
                Array.Copy(settingData, netWorkDataLen, subDeviceData, 0, subDeviceData.Length);

                this.m_DeviceSettingInfo.SubDeviceSettingData = subDeviceData;
            }

            this.Width = 650;
            this.Height = 590;

            //参数的设置UI
            this.m_DeviceInfoPage = new DeviceInfoSettingPage(configInfo);
            this.m_DeviceInfoPage.WizardContentTitle = "设备参数";
            // The device page is always added first, whatever the model.
            base.AddContentControl(this.m_DeviceInfoPage);

            //级联设备的设置UI
            this.m_SubDeviceSettingPage = new SubDeviceSettingPage(configInfo);
            this.m_SubDeviceSettingPage.WizardContentTitle = "级联设备参数";

            // The cascaded page was built above for every model, so the work-type handler can add
            // it back later. Models 602 and 605 get the serial page instead, model 5904 gets no
            // second page, and all other models get the cascaded page.
            if (configInfo.ModelId == 602 || configInfo.ModelId == 605)
            {
                this.m_UseSubDevice = false;

                if (this.m_ComInfoSettingPage == null)
                {
                    this.m_ComInfoSettingPage = new ComInfoSettingPage(configInfo);
                    this.m_ComInfoSettingPage.WizardContentTitle = "串口参数设置";
                }

                if (this.m_ComInfoSettingPage != null)
                {
                    base.AddContentControl(this.m_ComInfoSettingPage);
                }
            }
            
            //ConfigA系列的无级联设备功能
            else if (configInfo.ModelId == 5904)
            {

            }
            else
            {
                base.AddContentControl(this.m_SubDeviceSettingPage);
            }


            // The hook waits for Loaded because cmbWorkType is a template part, and it can only be
            // found once the control's template has been applied.
            if (RTUMasterStationHelper.IsSupportRTUMasterStation(configInfo.ModelId)
                && this.m_DeviceInfoPage.SettingControl != null)
            {
                this.m_DeviceInfoPage.SettingControl.Loaded += new RoutedEventHandler(SettingControl_Loaded);
            }

            Button btnSaveDefault = new Button();
            btnSaveDefault.Content = "保存默认";
            btnSaveDefault.Click += new RoutedEventHandler(btnSaveDefault_Click);
            btnSaveDefault.Margin = new Thickness(0, 0, 10, 0);
            base.AddOperateControl(btnSaveDefault);
        }

        /// <summary>
        /// 当工作模式为主站时,加载RTU设备
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SettingControl_Loaded(object sender, RoutedEventArgs e)
        {
            //工作模式下拉菜单
            ComboBox cmbWorkType = this.m_DeviceInfoPage.SettingControl.Template.FindName("cmbWorkType", this.m_DeviceInfoPage.SettingControl) as ComboBox;
            // If the combo box is not found, the handler stays attached and tries again on the
            // next Loaded event.
            if (cmbWorkType != null)
            {
                // Detached once the combo box is found so that later Loaded events do not repeat
                // the work. Removing the handler before adding it again keeps it from being
                // attached twice.
                this.m_DeviceInfoPage.SettingControl.Loaded -= new RoutedEventHandler(SettingControl_Loaded);
                cmbWorkType.SelectionChanged -= new SelectionChangedEventHandler(cmbWorkType_SelectionChanged);
                cmbWorkType.SelectionChanged += new SelectionChangedEventHandler(cmbWorkType_SelectionChanged);
            }
        }

        void cmbWorkType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmbWorkType = sender as ComboBox;
            // Only KeyValuePair<int, string> items are handled. A selection of any other type
            // leaves the pages unchanged.
            if (cmbWorkType != null
                && cmbWorkType.SelectedItem != null
                && cmbWorkType.SelectedItem is KeyValuePair<int, string>)
            {
                //主站设备
                if (((KeyValuePair<int, string>)cmbWorkType.SelectedItem).Key == 2)
                {
                    // Key 2 is master-station mode. The cascaded page is replaced by the serial
                    // page.
                    base.RemoveContentControl(this.m_SubDeviceSettingPage);
                    this.m_UseSubDevice = false;

                    if (this.m_ComInfoSettingPage == null)
                    {
                        // The RTU configuration is fetched by model id and by the data length
                        // saved in Init.
                        this.m_RtuConfigInfo = DeviceSettingConfigManager.Single.GetDeviceSettingConfigInfo(this.m_ConfigInfo.ModelId, this.m_DataLength);

                        // Template files are resolved under the application base directory, in
                        // Config/DeviceSettingTemplate/SettingTemplate.
                        string readPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "DeviceSettingTemplate", "SettingTemplate");

                        m_RtuConfigInfo.SubDeviceConfigInfo.StyleFile = Path.Combine(readPath, "M2SHE0101CB1SubDeviceSetting.xaml");
                        m_RtuConfigInfo.SubDeviceConfigInfo.WriteFieldConfigFile = Path.Combine(readPath, "M2SHE0101CB1WriteNewSubDeviceSetting.xml");
                        this.m_ComInfoSettingPage = new ComInfoSettingPage(m_RtuConfigInfo);
                        this.m_ComInfoSettingPage.WizardContentTitle = "串口参数设置";
                    }

                    if (this.m_ComInfoSettingPage != null)
                    {
                        base.AddContentControl(this.m_ComInfoSettingPage);
                    }
                }
                else
                {
                    // Any key other than 2 restores the cascaded page in place of the serial page.
                    base.RemoveContentControl(this.m_ComInfoSettingPage);
                    this.m_UseSubDevice = true;
                    base.AddContentControl(this.m_SubDeviceSettingPage);
                }
            }
        }

        /// <summary>
        /// 保存默认设备
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnSaveDefault_Click(object sender, RoutedEventArgs e)
        {
            bool isSuccess = false;
            // Saving needs the device page to accept its inputs and at least one network return
            // block to exist. Otherwise the failure message is shown.
            if (this.m_DeviceInfoPage != null
                && this.m_DeviceInfoPage.ExitPage(this.GetWizardParameters(0))
                && this.m_DeviceSettingInfo.NetWorkSettingReturnData != null
                && this.m_DeviceSettingInfo.NetWorkSettingReturnData.Count > 0)
            {
                List<byte> data = new List<byte>();
                data.AddRange(this.m_DeviceSettingInfo.NetWorkSettingReturnData[0]);

                // Edited cascaded bytes are used first, with the original 580-byte slice as the
                // fallback. For blocks [A, B] with no edited data, the result is A, then 580
                // bytes, then B.
                if (this.m_DeviceSettingInfo.SubDeviceSettingReturnData != null && this.m_DeviceSettingInfo.SubDeviceSettingReturnData.Length > 0)
                {
                    data.AddRange(this.m_DeviceSettingInfo.SubDeviceSettingReturnData);
                }
                else if (this.m_DeviceSettingInfo.SubDeviceSettingData != null)
                {
                    data.AddRange(this.m_DeviceSettingInfo.SubDeviceSettingData);
                }

                if (this.m_DeviceSettingInfo.NetWorkSettingReturnData.Count > 1)
                {
                    data.AddRange(this.m_DeviceSettingInfo.NetWorkSettingReturnData[1]);
                }

                try
                {
                    // Any exception thrown here is swallowed and reported as a failure.
                    isSuccess = DefaultSettingManager.Single.SaveDefaultSetting(this.m_SearchDeviceInfo.dwModel, data.ToArray());
                }
                catch { }
            }

            if (isSuccess)
            {
                UiMessageBox.ShowDialog("保存默认设置成功!");
            }
            else
            {
                UiMessageBox.ShowDialog("保存默认设置失败!");
            }
        }

        /// <summary>
        /// The index is ignored, so every page shares the same DeviceSettingInfo object.
        /// </summary>
        public override object GetWizardParameters(int index)
        {
            return m_DeviceSettingInfo;
        }

        public override void Finished(Action<bool> action)
        {

            // The stream is assembled in the same order as in btnSaveDefault_Click, so the saved
            // default and the written settings match.
            List<byte> settingData = new List<byte>();
            if (this.m_DeviceSettingInfo.NetWorkSettingReturnData != null
                 && this.m_DeviceSettingInfo.NetWorkSettingReturnData.Count > 0)
            {
                settingData.AddRange(this.m_DeviceSettingInfo.NetWorkSettingReturnData[0]);

                if (this.m_DeviceSettingInfo.SubDeviceSettingReturnData != null && this.m_DeviceSettingInfo.SubDeviceSettingReturnData.Length > 0)
                {
                    settingData.AddRange(this.m_DeviceSettingInfo.SubDeviceSettingReturnData);
                }
                else if (this.m_DeviceSettingInfo.SubDeviceSettingData != null)
                {
                    settingData.AddRange(this.m_DeviceSettingInfo.SubDeviceSettingData);
                }

                if (this.m_DeviceSettingInfo.NetWorkSettingReturnData.Count > 1)
                {
                    settingData.AddRange(this.m_DeviceSettingInfo.NetWorkSettingReturnData[1]);
                }

                //设置数据
                bool isSuccess = DeviceSettingManager.Single.SetNetWorkDeviceData((int)m_SearchDeviceInfo.dwModel,
                    DeviceDataParse.BytesToMACString(m_SearchDeviceInfo.byMac),
                    DeviceDataParse.UIntToIPString(m_SearchDeviceInfo.dwIP),
                    settingData.ToArray());

                // On failure, action is never invoked.
                if (!isSuccess)
                {
                    UiMessageBox.ShowDialog("设置失败!");
                    return;
                }

                string message = "设置成功!";
                // On success, action gets true when the message box callback runs, whatever
                // dialogResult is.
                VCom.Windows.UiMessageBox.OKAndCanelEvenTreatment messageEvent = new UiMessageBox.OKAndCanelEvenTreatment((dialogResult) =>
                {
                    if (action != null)
                    {
                        action(isSuccess);
                    }
                });

                UiMessageBox.ShowDialog(message, messageEvent);
            }
            else
            {
                // With no network return data nothing is sent and action is not called.
                UiMessageBox.ShowDialog("设置参数不正确!");
            }
        }
    }
}
