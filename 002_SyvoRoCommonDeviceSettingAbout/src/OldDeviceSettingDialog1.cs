/*
 * Edits the settings of an older network device with one network port, using a fixed two-page
 * wizard. Init puts the serialized search record in front of the raw setting bytes and copies out
 * a 640-byte cascaded-device slice that follows 40 network bytes. The device page and
 * OldSubDeviceSettingPage1 are both always shown, with no per-model switching. Save-default and
 * Finished rebuild the byte stream in the same order as the newer dialog.
 * BaseOldDeviceSettingControl1 is a settings control: it loads its style from a file, offers two
 * work types, passes field reads and writes to DeviceFieldValueParse, and keeps the last data it
 * received as the base for writes.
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
    /// 旧设备(网络协议，非双网络口)设置窗口
    /// </summary>
    public class OldDeviceSettingDialog1 : BaseSettingDialog
    {
        /// <summary>
        /// 设备参数界面
        /// </summary>
        private DeviceInfoSettingPage m_DeviceInfoPage = null;
        /// <summary>
        /// 设备设置结果
        /// </summary>
        private DeviceSettingInfo m_DeviceSettingInfo = new DeviceSettingInfo();
        /// <summary>
        /// 设备信息
        /// </summary>
        private SearchNetworkDeviceInfo m_SearchDeviceInfo = new SearchNetworkDeviceInfo();

        public OldDeviceSettingDialog1()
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
            // The search record supplies the model, MAC and IP used later by Finished and
            // save-default.
            this.m_SearchDeviceInfo = deviceInfo;

            // These serialized search-record bytes become the head of NetWorkSettingData.
            byte[] deviveInfoData = DeviceDataParse.StructToBytes(deviceInfo);

            // Expected layout: 40 network bytes followed by 640 cascaded-device bytes, so at least
            // 680 bytes are needed. Shorter or null data leaves both setting fields unset.
            int netWorkDataLen = 40;
            int subDeviceDataLen = 640;
            if (settingData != null && settingData.Length >= netWorkDataLen + subDeviceDataLen)
            {
                List<byte> totalSettingData = new List<byte>();
                totalSettingData.AddRange(deviveInfoData);
                totalSettingData.AddRange(settingData);
                // The full settingData array follows the device info. With an N-byte record and
                // 680 setting bytes, the result is N + 680 bytes.
                this.m_DeviceSettingInfo.NetWorkSettingData = totalSettingData.ToArray();

                byte[] subDeviceData = new byte[subDeviceDataLen];
                // Copies bytes 40 through 679. Any bytes past 680 stay only in NetWorkSettingData.
                Array.Copy(settingData, netWorkDataLen, subDeviceData, 0, subDeviceData.Length);

                this.m_DeviceSettingInfo.SubDeviceSettingData = subDeviceData;
            }

            this.Width = 650;
            this.Height = 590;

            //参数的设置UI
            this.m_DeviceInfoPage = new DeviceInfoSettingPage(configInfo);
            this.m_DeviceInfoPage.WizardContentTitle = "设备参数";

            //级联设备的设置UI
            OldSubDeviceSettingPage1 subDeviceSettingPage = new OldSubDeviceSettingPage1(configInfo);
            subDeviceSettingPage.WizardContentTitle = "级联设备参数";

            // Both pages are added for every model.
            base.AddContentControl(this.m_DeviceInfoPage);
            base.AddContentControl(subDeviceSettingPage);

            // Adds a button that stores the current settings as the model's default.
            Button btnSaveDefault = new Button();
            btnSaveDefault.Content = "保存默认";
            btnSaveDefault.Click += new RoutedEventHandler(btnSaveDefault_Click);
            btnSaveDefault.Margin = new Thickness(0, 0, 10, 0);
            base.AddOperateControl(btnSaveDefault);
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

                // Edited cascaded bytes are used first, with the original 640-byte slice as the
                // fallback. For blocks [A, B] with no edits, the result is A, then 640 bytes, then
                // B.
                if (this.m_DeviceSettingInfo.SubDeviceSettingReturnData != null && this.m_DeviceSettingInfo.SubDeviceSettingReturnData.Length > 0)
                {
                    data.AddRange(this.m_DeviceSettingInfo.SubDeviceSettingReturnData);
                }
                else if (this.m_DeviceSettingInfo.SubDeviceSettingData != null)
                {
                    data.AddRange(this.m_DeviceSettingInfo.SubDeviceSettingData);
                }

                // A second network return block, if there is one, goes after the cascaded bytes.
                if (this.m_DeviceSettingInfo.NetWorkSettingReturnData.Count > 1)
                {
                    data.AddRange(this.m_DeviceSettingInfo.NetWorkSettingReturnData[1]);
                }

                try
                {
                    // Any exception from the save is swallowed and reported as a failure.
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
        /// The index is ignored, so every page shares one DeviceSettingInfo.
        /// </summary>
        public override object GetWizardParameters(int index)
        {
            return m_DeviceSettingInfo;
        }

        public override void Finished(Action<bool> action)
        {

            // Uses the same assembly order as the save-default handler.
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
                // action gets true once the success message box callback runs, whatever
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
 
 
    /// <summary>
    /// 基础控件
    /// </summary>
    public class BaseOldDeviceSettingControl1 : BaseDeviceSettingControl
    {
        /// <summary>
        /// 工作模式(服务器模式，客户端模式)
        /// </summary>
        public List<KeyValuePair<int, string>> WorkTypeList
        {
            // The stored value is cast back to the list type it was registered with. It is null
            // until Init or a caller sets it.
            get { return (List<KeyValuePair<int, string>>)GetValue(WorkTypeListProperty); }
            set { SetValue(WorkTypeListProperty, value); }
        }

        // Using a DependencyProperty as the backing store for WorkTypeList.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty WorkTypeListProperty =
            DependencyProperty.Register("WorkTypeList", typeof(List<KeyValuePair<int, string>>), typeof(BaseOldDeviceSettingControl1), new UIPropertyMetadata(null));

        /// <summary>
        /// 构造函数
        /// </summary>
        public BaseOldDeviceSettingControl1()
            : base()
        {

        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        public override void Init(int modelId,string styleFile,string styleKey)
        {
            // If the style file is missing, the control keeps its current Style.
            if (File.Exists(styleFile))
            {
                this.Style = DeviceFieldValueParse.Single.LoadStyle(styleFile, styleKey);
            }

            // The list is rebuilt on each Init with two entries: key 0 for server mode and key 1
            // for client mode.
            List<KeyValuePair<int, string>> workTypeList = new List<KeyValuePair<int, string>>();
            workTypeList.Add(new KeyValuePair<int, string>(0, "服务器模式"));
            workTypeList.Add(new KeyValuePair<int, string>(1, "客户端模式"));
            this.WorkTypeList = workTypeList;
        }

        
        /// <summary>
        /// 设置设备数据
        /// </summary>
        /// <param name="data">数据</param>
        /// <param name="readFieldConfigFile">设备数据读取字段配置文件</param>
        /// <returns>是否成功</returns>
        public override bool SetDeviceData(byte[] data, string readFieldConfigFile)
        {
            // The incoming data is stored as OldSettingData so that GetDeviceData can later pass
            // it to the parser as the base for the written output.
            this.OldSettingData = data;
            return DeviceFieldValueParse.Single.SetDeviceData(this, data, readFieldConfigFile);
        }

        /// <summary>
        /// 获取设置数据
        /// </summary>
        /// <param name="writeFieldConfigFile">设备数据写入字段配置文件</param>
        /// <param name="data">数据</param>
        /// <returns>是否成功</returns>
        public override bool GetDeviceData(string writeFieldConfigFile, List<byte[]> data)
        {
            // Results are added to the list the caller passes in. The returned flag comes straight
            // from the parser.
            return DeviceFieldValueParse.Single.GetDeviceData(this, writeFieldConfigFile, this.OldSettingData, data);
        }

        /// <summary>
        /// 获取设备数据同步前的字段值
        /// </summary>
        /// <param name="writeFieldConfigFile">设备数据写入字段配置文件</param>
        /// <param name="fieldKey">字段
        /// 当(网关-Ⅰ，Ⅱ型)需要界面处理特殊的设置UI
        /// </param>
        /// <returns></returns>
        public override string GetDeviceFieldText(string writeFieldConfigFile, string fieldKey)
        {
            // Passes this control and the write-field configuration to the parser to get the text
            // of a single field.
            return DeviceFieldValueParse.Single.GetDeviceFieldText(this, writeFieldConfigFile, fieldKey);
        }


    }
}
