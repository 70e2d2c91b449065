using System;
using System.Collections.Generic;
using VCom.Windows;
using VCom.DeviceAPI;
using System.Windows;
using System.Windows.Controls;
using VCom.Windows.Common;
using WelneTro.Utility;

namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// Modbus网关Ⅰ型设备设置窗口
    /// </summary>
    public class ModbusGatewayDeviceSettingDialog : BaseSettingDialog
    {
        /// <summary>
        /// 设备
        /// </summary>
        private SearchNetworkDeviceInfo m_SearchDeviceInfo;

        /// <summary>
        /// Modbus网关Ⅰ型设备数据
        /// </summary>
        private ModbusGatewaySettingStruct m_DeviceComSetting;

        /// <summary>
        /// 返回参数
        /// </summary>
        private ModbusGatewayDeviceParam m_Param;

        /// <summary>
        /// 设备控件列表
        /// </summary>
        private List<IWizardContent> m_DeviceControlList = new List<IWizardContent>();

        /// <summary>
        /// 构造
        /// </summary>
        public ModbusGatewayDeviceSettingDialog()
            : base()
        {

        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="configInfo"></param>
        /// <param name="deviceInfo"></param>
        public override void Init(DeviceSettingConfigInfo configInfo, SearchNetworkDeviceInfo deviceInfo, byte[] settingData)
        {
            // Without both inputs the dialog stays empty and m_Param remains null, which both
            // Finished and save-default check.
            if (configInfo != null
                && settingData != null)
            {
                //获取主体数据
                ModbusGatewaySettingStruct comSetting = (ModbusGatewaySettingStruct)DeviceDataParse.BytesToStruct(settingData, typeof(ModbusGatewaySettingStruct));

                this.m_DeviceComSetting = comSetting;
                this.m_SearchDeviceInfo = deviceInfo;
                this.m_Param = new ModbusGatewayDeviceParam();
                // The pages receive this param object, and DeviceStruct is read back from it when
                // saving or writing.
                this.m_Param.DeviceStruct = comSetting;

                this.Width = 650;
                this.Height = 590;

                //参数的设置UI
                ModbusGatewayBaseInfoSettingPage deviceInfoPage = new ModbusGatewayBaseInfoSettingPage(configInfo, deviceInfo);
                deviceInfoPage.WizardContentTitle = "设备参数";

                //串口的设置UI
                ModbusGatewayComInfoSettingPage comInfo = new ModbusGatewayComInfoSettingPage(configInfo, deviceInfo);
                comInfo.WizardContentTitle = "串口参数";

                base.AddContentControl(deviceInfoPage);
                base.AddContentControl(comInfo);

                // Kept in display order so ExitPage runs on each page in the same order on save
                // and on finish.
                this.m_DeviceControlList.Add(deviceInfoPage);
                this.m_DeviceControlList.Add(comInfo);


                Button btnSaveDefault = new Button();
                btnSaveDefault.Content = "保存默认";
                btnSaveDefault.Click += new RoutedEventHandler(btnSaveDefault_Click);
                btnSaveDefault.Margin = new Thickness(0, 0, 10, 0);
                base.AddOperateControl(btnSaveDefault);
            }
        }

        /// <summary>
        /// 保存默认设备
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnSaveDefault_Click(object sender, RoutedEventArgs e)
        {
            // The first page that rejects its inputs ends the save without any message.
            foreach (IWizardContent deviceControl in this.m_DeviceControlList)
            {
                if (!deviceControl.ExitPage(this.m_Param))
                {
                    return;
                }
            }

            bool isSuccess = false;
            // m_Param is null when Init skipped its setup, and then only the failure message is
            // shown.
            if (this.m_Param != null)
            {
                byte[] data;
                try
                {
                    // Any exception from serializing or saving is swallowed and reported as a
                    // failure.
                    data = DeviceDataParse.StructToBytes(this.m_Param.DeviceStruct);

                    isSuccess = DefaultSettingManager.Single.SaveDefaultSetting(this.m_SearchDeviceInfo.dwModel, data);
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
        /// The index is ignored, so both pages share one parameter object.
        /// </summary>
        public override object GetWizardParameters(int index)
        {
            return m_Param;
        }

        public override void Finished(Action<bool> action)
        {
            // Returns without calling action when Init did not build the dialog.
            if (this.m_Param == null)
            {
                return;
            }

            foreach (IWizardContent deviceControl in this.m_DeviceControlList)
            { 
                // A page that rejects its inputs stops the finish with no message and no callback.
                if (!deviceControl.ExitPage(this.m_Param))
                    return;
            }

            {
                bool isSuccess = false;
                ModbusGatewaySettingStruct wr = this.m_Param.DeviceStruct;
                // DeviceStruct is converted straight back to bytes and sent as the complete
                // setting data.
                byte[] data = DeviceDataParse.StructToBytes(wr);

                // The device is addressed by its model, a MAC string and an IP string from the
                // search record.
                isSuccess = DeviceSettingManager.Single.SetNetWorkDeviceData((int)this.m_SearchDeviceInfo.dwModel,
                    DeviceDataParse.BytesToMACString(this.m_SearchDeviceInfo.byMac),
                    DeviceDataParse.UIntToIPString(this.m_SearchDeviceInfo.dwIP),
                    data);

                if (!isSuccess)
                {
                    VCom.Windows.UiMessageBox.ShowDialog("设置失败!");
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
        }
 
    }

    /// <summary>
    /// Modbus网关Ⅰ型设备设置参数
    /// </summary>
    public class ModbusGatewayDeviceParam
    {
        /// <summary>
        /// 设备结构
        /// </summary>
        public ModbusGatewaySettingStruct DeviceStruct;
    }
}
