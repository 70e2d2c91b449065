/*
 * Wizard dialog for a WIFI module's settings. Init decodes the raw setting bytes into a WIFI
 * settings struct and keeps it, with its embedded base struct, in one DeviceParam shared by both
 * wizard pages. Finished and the Save Default button first run ExitPage on every page and stop if
 * one refuses. They then fold the base struct back into the WIFI struct and serialize it. Finished
 * writes the bytes to the device addressed by the search result's model, MAC and IP; the button
 * stores them as that model's default.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using VCom.Windows;
using VCom.DeviceAPI;
using VCom.Windows.Common;

namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// 新WIFI通讯模块的设置向导: 设备参数页和串口参数页编辑同一个设备参数
    /// </summary>
    public class WIFIDeviceSettingDialog : BaseSettingDialog
    {
        /// <summary>
        /// Pages in the order they were added; ExitPage is run on them in this order before any
        /// save.
        /// </summary>
        private List<IWizardContent> m_DeviceControlList = new List<IWizardContent>();
        private SearchNetworkDeviceInfo m_SearchDeviceInfo;
        private DeviceParam m_CurrentParameters;

        public WIFIDeviceSettingDialog()
            : base()
        {
        }

        public override void Init(DeviceSettingConfigInfo configInfo, SearchNetworkDeviceInfo deviceInfo, byte[] settingData)
        {
            // With a null config or null data nothing is built, m_CurrentParameters stays null and
            // Finished returns at once.
            if (configInfo != null && settingData != null)
            {
                DeviceWIFISettingStruct setting = (DeviceWIFISettingStruct)DeviceDataParse.BytesToStruct(settingData, typeof(DeviceWIFISettingStruct));

                m_SearchDeviceInfo = deviceInfo;
                m_CurrentParameters = new DeviceParam();
                m_CurrentParameters.WIFIDeviceStruct = setting;
                // The base struct is held on its own because the pages edit it; GetSettingData
                // puts it back into the WIFI struct before serializing.
                m_CurrentParameters.DeviceStruct = setting.BaseSettingStruct;

                this.Width = 650;
                this.Height = 590;

                DeviceBaseInfoSettingPage deviceBaseInfoSettingPage = new DeviceBaseInfoSettingPage(configInfo, deviceInfo);
                deviceBaseInfoSettingPage.WizardContentTitle = "设备参数";

                DeviceComInfoSettingPage deviceComInfoSettingPage = new DeviceComInfoSettingPage(configInfo, deviceInfo);
                deviceComInfoSettingPage.WizardContentTitle = "串口参数";

                this.AddContentControl(deviceBaseInfoSettingPage);
                this.AddContentControl(deviceComInfoSettingPage);

                m_DeviceControlList.Add(deviceBaseInfoSettingPage);
                m_DeviceControlList.Add(deviceComInfoSettingPage);

                Button btnSaveDefault = new Button();
                btnSaveDefault.Content = "保存默认";
                btnSaveDefault.Click += new RoutedEventHandler(btnSaveDefault_Click);
                btnSaveDefault.Margin = new Thickness(0, 0, 10, 0);
                this.AddOperateControl(btnSaveDefault);
            }
        }

        /// <summary>
        /// 设备参数页改的是基本参数, 写入前放回整个WIFI设置结构
        /// </summary>
        private byte[] GetSettingData()
        {
            DeviceWIFISettingStruct setting = m_CurrentParameters.WIFIDeviceStruct;
            setting.BaseSettingStruct = m_CurrentParameters.DeviceStruct;
            return DeviceDataParse.StructToBytes(setting);
        }

        private void btnSaveDefault_Click(object sender, RoutedEventArgs e)
        {
            bool result = false;
            foreach (IWizardContent content in m_DeviceControlList)
            {
                // A page that rejects its input stops the save without any message.
                if (!content.ExitPage(m_CurrentParameters))
                {
                    return;
                }
            }
            if (m_CurrentParameters != null)
            {
                // Any exception from the save is swallowed, and the failure message below is
                // shown.
                try
                {
                    result = DefaultSettingManager.Single.SaveDefaultSetting(m_SearchDeviceInfo.dwModel, GetSettingData());
                }
                catch { }
            }
            if (result)
            {
                UiMessageBox.ShowDialog("保存默认设置成功!");
            }
            else
            {
                UiMessageBox.ShowDialog("保存默认设置失败!");
            }
        }

        public override object GetWizardParameters(int index)
        {
            // Every page, whatever its index, gets the same DeviceParam, so edits made on one page
            // are seen by the other.
            return m_CurrentParameters;
        }

        public override void Finished(Action<bool> action)
        {
            if (m_CurrentParameters == null)
            {
                return;
            }
            foreach (IWizardContent content in m_DeviceControlList)
            {
                if (!content.ExitPage(m_CurrentParameters))
                {
                    return;
                }
            }
            // The device is addressed by its model plus MAC and IP strings converted from the
            // search reply.
            bool result = DeviceSettingManager.Single.SetNetWorkDeviceData((int)m_SearchDeviceInfo.dwModel, DeviceDataParse.BytesToMACString(m_SearchDeviceInfo.byMac),
                                                                            DeviceDataParse.UIntToIPString(m_SearchDeviceInfo.dwIP), GetSettingData());
            if (!result)
            {
                UiMessageBox.ShowDialog("设置失败!");
                return;
            }
            // Reached only on success, so action always receives true, and only after the success
            // message is closed.
            UiMessageBox.ShowDialog("设置成功!", (dialogResult) =>
            {
                if (action != null)
                {
                    action(result);
                }
            });
        }
    }
}
