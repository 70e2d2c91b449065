/*
 * Builds a four-page settings wizard for a networked 4G IO device from a raw settings byte block.
 * It writes the edited settings back either as the default for the device model or to the device
 * itself. Init parses the bytes into a struct and keeps it in one shared DeviceParam. Each page
 * writes into that DeviceParam through ExitPage, and GetWizardParameters hands it out. Both save
 * paths first run ExitPage on every page in order and stop at the first page that refuses.
 * Finished sends MQTT settings first, and only when that succeeds does it send the device data and
 * then call the caller's callback.
 */
using System;
using System.Collections.Generic;
using System.Text;
using VCom.Windows;
using VCom.DeviceAPI;
using VCom.Windows.Common;
using System.Windows.Controls;
using System.Windows;
using WelneTro;

namespace SyvoRo.Common.DeviceSettingAbout
{
    public class FourGIODeviceSettingDialog : BaseSettingDialog
    {
        /// <summary>
        /// Holds the same pages in the same order they are added to the dialog, so ExitPage
        /// validation runs in page order and the first page that rejects its input stops the save.
        /// </summary>
        private List<IWizardContent> m_DeviceControlList = new List<IWizardContent>();
        private SearchNetworkDeviceInfo m_SearchDeviceInfo;
        private Device4GIOSettingStruct m_DeviceComSetting;
        /// <summary>
        /// Stays null when Init's inputs are null, which makes Finished do nothing.
        /// </summary>
        private DeviceParam m_CurrentParameters;
        private ProtocolInfoSettingPage m_ProtocolInfoSettingPage;

        public FourGIODeviceSettingDialog()
            : base()
        {
        }

        /// <summary>
        /// Does nothing at all, adding no pages and no button, when configInfo or settingData is
        /// null.
        /// </summary>
        public override void Init(DeviceSettingConfigInfo configInfo, SearchNetworkDeviceInfo deviceInfo, byte[] settingData)
        {
            if (configInfo != null && settingData != null)
            {
                Device4GIOSettingStruct setting = (Device4GIOSettingStruct)DeviceDataParse.BytesToStruct(settingData, typeof(Device4GIOSettingStruct));

                m_DeviceComSetting = setting;
                m_SearchDeviceInfo = deviceInfo;
                m_CurrentParameters = new DeviceParam();
                m_CurrentParameters.FourGIODeviceStruct = setting;
                // The base sub-struct is kept separately in DeviceStruct for the pages to edit, so
                // both save paths copy it back into BaseSettingStruct before serialising.
                m_CurrentParameters.DeviceStruct = setting.BaseSettingStruct;

                this.Width = 650;
                this.Height = 635;

                DeviceBaseInfoSettingPage deviceBaseInfoSettingPage = new DeviceBaseInfoSettingPage(configInfo, deviceInfo);
                deviceBaseInfoSettingPage.WizardContentTitle = "设备参数";

                DeviceComInfoSettingPage deviceComInfoSettingPage = new DeviceComInfoSettingPage(configInfo, deviceInfo);
                deviceComInfoSettingPage.WizardContentTitle = "串口参数";

                Device4GIOWIFIInfoSettingPage device4GIOWIFIInfoSettingPage = new Device4GIOWIFIInfoSettingPage();
                device4GIOWIFIInfoSettingPage.WizardContentTitle = "WIFI参数";

                // Kept in a field because SetMQTTData later reads the protocol page's MQTT inputs
                // and flags.
                m_ProtocolInfoSettingPage = new ProtocolInfoSettingPage(DeviceDataParse.UIntToIPString(m_SearchDeviceInfo.dwIP), DeviceDataParse.BytesToMACString(m_SearchDeviceInfo.byMac), m_SearchDeviceInfo.dwModel);
                m_ProtocolInfoSettingPage.WizardContentTitle = "协议参数";

                this.AddContentControl(deviceBaseInfoSettingPage);
                this.AddContentControl(deviceComInfoSettingPage);
                this.AddContentControl(device4GIOWIFIInfoSettingPage);
                this.AddContentControl(m_ProtocolInfoSettingPage);

                m_DeviceControlList.Add(deviceBaseInfoSettingPage);
                m_DeviceControlList.Add(deviceComInfoSettingPage);
                m_DeviceControlList.Add(device4GIOWIFIInfoSettingPage);
                m_DeviceControlList.Add(m_ProtocolInfoSettingPage);

                Button btnSaveDefault = new Button();
                btnSaveDefault.Content = "保存默认";
                btnSaveDefault.Click += new RoutedEventHandler(btnSaveDefault_Click);
                btnSaveDefault.Margin = new Thickness(0, 0, 10, 0);
                this.AddOperateControl(btnSaveDefault);
            }
        }

        /// <summary>
        /// Validates every page, then serialises the combined struct and stores it as the default
        /// for this device model; a page that returns false ends the click with no message from
        /// here.
        /// </summary>
        private void btnSaveDefault_Click(object sender, RoutedEventArgs e)
        {
            bool result = false;

            foreach (IWizardContent content in m_DeviceControlList)
            {
                if (!content.ExitPage(m_CurrentParameters))
                {
                    return;
                }
            }

            if (m_CurrentParameters != null)
            {
                try
                {
                    // Puts the edited base settings back into the 4G IO struct so they are part of
                    // the serialised bytes.
                    m_CurrentParameters.FourGIODeviceStruct.BaseSettingStruct = m_CurrentParameters.DeviceStruct;
                    byte[] setting = DeviceDataParse.StructToBytes(m_CurrentParameters.FourGIODeviceStruct);
                    result = DefaultSettingManager.Single.SaveDefaultSetting(m_SearchDeviceInfo.dwModel, setting);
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

        /// <summary>
        /// Returns the same shared parameter object whatever the page index.
        /// </summary>
        public override object GetWizardParameters(int index)
        {
            return m_CurrentParameters;
        }

        /// <summary>
        /// The caller's action is called only after a successful device write, once the success
        /// dialog is closed, and always with true; on a rejected page, an MQTT failure or a write
        /// failure it is never called.
        /// </summary>
        public override void Finished(Action<bool> action)
        {
            if (m_CurrentParameters != null)
            {
                foreach (IWizardContent content in m_DeviceControlList)
                {
                    if (!content.ExitPage(m_CurrentParameters))
                    {
                        return;
                    }
                }

                // MQTT settings are sent before the device data, and the device data is sent only
                // if the MQTT step reports true.
                SetMQTTData((bool setMQTTResult) =>
                    {
                        if (setMQTTResult)
                        {
                            bool result = false;
                            Device4GIOSettingStruct settingStruct = m_CurrentParameters.FourGIODeviceStruct;
                            settingStruct.BaseSettingStruct = m_CurrentParameters.DeviceStruct;
                            byte[] settingData = DeviceDataParse.StructToBytes(settingStruct);
                            // The device is addressed by model, MAC string and IP string from the
                            // search result.
                            result = DeviceSettingManager.Single.SetNetWorkDeviceData((int)m_SearchDeviceInfo.dwModel, DeviceDataParse.BytesToMACString(m_SearchDeviceInfo.byMac),
                                                                                                                    DeviceDataParse.UIntToIPString(m_SearchDeviceInfo.dwIP), settingData);
                            if (!result)
                            {
                                UiMessageBox.ShowDialog("设置失败!");
                                return;
                            }
                            else
                            {
                                UiMessageBox.ShowDialog("设置成功!", (dialogResult) =>
                                {
                                    if (action != null)
                                    {
                                        action(result);
                                    }
                                });
                            }
                        }
                        else
                        {
                            UiMessageBox.ShowDialog("协议参数设置失败!");
                        }
                    });
            }
        }

        /// <summary>
        /// Reports true without sending anything unless the model is N7821 or N7822, the protocol
        /// page has loaded its data and socket mode is not chosen; otherwise it passes on the
        /// result of the MQTT send.
        /// </summary>
        private void SetMQTTData(Action<bool> action)
        {
            TestHelper.OutputMsg($"Set mqtt, model id:{m_SearchDeviceInfo.dwModel} isloaddata:{m_ProtocolInfoSettingPage.IsLoadedData} issocket:{ m_ProtocolInfoSettingPage.IsSocket}");
            // 非N7821等支持MQTT的设备，则跳过设置
            if (m_ProtocolInfoSettingPage == null || ((m_SearchDeviceInfo.dwModel != ConstValue.DeviceModelID.N7821) && (m_SearchDeviceInfo.dwModel != ConstValue.DeviceModelID.N7822)))
            {
                TestHelper.OutputMsg($"MQTT not set, ModelId:{m_SearchDeviceInfo.dwModel} ");
                if (action != null)
                {
                    action(true);
                }
                return;
            }

            // 未加载过MQTT参数和选择socket通讯时不设置MQTT参数
            if (!m_ProtocolInfoSettingPage.IsLoadedData || m_ProtocolInfoSettingPage.IsSocket)
            {
                TestHelper.OutputMsg($"MQTT not set, IsLoadedData:{m_ProtocolInfoSettingPage.IsLoadedData} IsSocket:{m_ProtocolInfoSettingPage.IsSocket}");
                if (action != null)
                {
                    action(true);
                }
                return;
            }

            // 设置MQTT参数
            MQTTSetStruct mqttStruct = new MQTTSetStruct();
            mqttStruct.User = m_ProtocolInfoSettingPage.UserName;
            mqttStruct.Password = m_ProtocolInfoSettingPage.txtPassword.Password;
            mqttStruct.URL = m_ProtocolInfoSettingPage.URL;
            mqttStruct.SSL = Convert.ToInt32(m_ProtocolInfoSettingPage.IsEnabledSSL);
            // Each certificate file is read as ASCII only if it exists, so a missing file leaves
            // that field unset instead of failing.
            if (m_ProtocolInfoSettingPage.IsEnabledSSL)
            {
                // 加载CA证书
                if (System.IO.File.Exists(m_ProtocolInfoSettingPage.CAFileName))
                {
                    mqttStruct.CA = System.IO.File.ReadAllText(m_ProtocolInfoSettingPage.CAFileName, Encoding.ASCII);
                }

                // 加载客户端证书
                if (System.IO.File.Exists(m_ProtocolInfoSettingPage.ClientFileName))
                {
                    mqttStruct.CERT = System.IO.File.ReadAllText(m_ProtocolInfoSettingPage.ClientFileName, Encoding.ASCII);
                }

                // 加载私钥证书
                if (System.IO.File.Exists(m_ProtocolInfoSettingPage.KeyFileName))
                {
                    mqttStruct.KEY = System.IO.File.ReadAllText(m_ProtocolInfoSettingPage.KeyFileName, Encoding.ASCII);
                }
            }

            TestHelper.OutputMsg("SetMQTTSetting");
            // The outcome reaches the caller only through this callback.
            MQTTSettingHelper.Single.SetMQTTSetting(DeviceDataParse.UIntToIPString(m_SearchDeviceInfo.dwIP), DeviceDataParse.BytesToMACString(m_SearchDeviceInfo.byMac), m_SearchDeviceInfo.dwModel, mqttStruct,
                                (result) =>
                                {
                                    if (action != null)
                                    {
                                        action(result);
                                    }
                                });
        }
    }
}
