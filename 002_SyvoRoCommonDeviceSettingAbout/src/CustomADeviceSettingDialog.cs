/*
 * Builds a two-page settings wizard for a network device from a raw settings byte block and writes
 * the edited block back. Init decodes the bytes into a CustomASettingStruct held in one shared
 * DeviceParam, then adds a device-parameter page, a serial-port page and a save-default button.
 * The save-default handler and Finished both first let every page write its values into that
 * shared DeviceParam through ExitPage, and they stop if a page refuses. They then serialize the
 * struct back to bytes. Save-default stores the bytes under the device model; Finished sends them
 * to the device identified by model, MAC and IP. Init must run first, because it creates the
 * DeviceParam that the other members read.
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
    public class CustomADeviceSettingDialog : BaseSettingDialog
    {
        /// <summary>
        /// Search record of the target device; its model, MAC and IP select where Finished writes
        /// and under which key defaults are saved.
        /// </summary>
        private SearchNetworkDeviceInfo m_SearchDeviceInfo;
        private CustomASettingStruct m_DeviceComSetting;
        /// <summary>
        /// 当前设置参数
        /// </summary>
        private DeviceParam m_CurrentParameters;
        /// <summary>
        /// Pages in the order they were added; the ExitPage loops visit them in this order.
        /// </summary>
        private List<IWizardContent> m_DeviceControlList = new List<IWizardContent>();

        public CustomADeviceSettingDialog()
        {
        }

        /// <summary>
        /// 初始化窗体
        /// </summary>
        /// <param name="configInfo"></param>
        /// <param name="deviceInfo"></param>
        /// <param name="settingData"></param>
        public override void Init(DeviceSettingConfigInfo configInfo, SearchNetworkDeviceInfo deviceInfo, byte[] settingData)
        {
            // With either argument null, the dialog stays empty and m_CurrentParameters stays
            // null, so Finished does nothing and save-default reports failure.
            if (configInfo != null && settingData != null)
            {
                CustomASettingStruct comSettingInfo = (CustomASettingStruct)DeviceDataParse.BytesToStruct(settingData, typeof(CustomASettingStruct));
                m_DeviceComSetting = comSettingInfo;
                m_SearchDeviceInfo = deviceInfo;
                // This one DeviceParam is passed to every page's ExitPage, so the pages edit the
                // same struct instead of separate copies.
                m_CurrentParameters = new DeviceParam();
                m_CurrentParameters.CustomAStruct = comSettingInfo;
                this.Width = 650;
                this.Height = 620;
                //设备参数界面
                CustomABaseInfoSettingPage deviceSetting = new CustomABaseInfoSettingPage(configInfo, deviceInfo);
                deviceSetting.WizardContentTitle = "设备参数";
                //串口参数界面
                CustomAComInfoSettingPage comSetting = new CustomAComInfoSettingPage(configInfo, deviceInfo);
                comSetting.WizardContentTitle = "串口参数";
                this.AddContentControl(deviceSetting);
                this.AddContentControl(comSetting);
                // Both pages are also kept here because the dialog base only receives them for
                // display, while the save paths must call ExitPage on each one.
                m_DeviceControlList.Add(deviceSetting);
                m_DeviceControlList.Add(comSetting);
                Button btnAdd = new Button();
                btnAdd.Content = "保存默认";
                btnAdd.Click += new RoutedEventHandler(btnSaveDefault_Click);
                btnAdd.Margin = new Thickness(0, 0, 10, 0);
                this.AddOperateControl(btnAdd);
            }
        }

        private void btnSaveDefault_Click(object sender, RoutedEventArgs e)
        {
            bool result = false;
            foreach (IWizardContent content in m_DeviceControlList)
            {
                // A page that returns false, for example on invalid input, cancels the save
                // without any message from this method.
                if (!content.ExitPage(m_CurrentParameters))
                {
                    return;
                }
            }
            //保存默认
            if (m_CurrentParameters != null)
            {
                try
                {
                    // A serialization or storage exception is swallowed and leaves result false,
                    // so the user sees the failure message.
                    byte[] defaultData = DeviceDataParse.StructToBytes(m_CurrentParameters.CustomAStruct);
                    //保存默认设置时，以网络设备的设备型号为主键
                    result = DefaultSettingManager.Single.SaveDefaultSetting(m_SearchDeviceInfo.dwModel, defaultData);
                }
                catch { }
            }
            if (result)
            {
                UiMessageBox.ShowDialog("保存默认设置成功!", null);
            }
            else
            {
                UiMessageBox.ShowDialog("保存默认设置失败!", null);
            }
        }

        public override object GetWizardParameters(int index)
        {
            return m_CurrentParameters;
        }

        /// <summary>
        /// action receives true only after a successful write and after the success dialog is
        /// closed; on a failed write or a refused page it is never called.
        /// </summary>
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
            bool result = false;
            CustomASettingStruct setting = m_CurrentParameters.CustomAStruct;
            byte[] bytes = DeviceDataParse.StructToBytes(setting);
            // The model is cast to int, and the MAC bytes and numeric IP are turned into strings
            // before the device call.
            result = DeviceSettingManager.Single.SetNetWorkDeviceData((int)m_SearchDeviceInfo.dwModel,DeviceDataParse.BytesToMACString(m_SearchDeviceInfo.byMac), DeviceDataParse.UIntToIPString(m_SearchDeviceInfo.dwIP), bytes);
            if (!result)
            {
                UiMessageBox.ShowDialog("设置失败!", null);
                return;
            }
            string alarmMsg = "设置成功!";
            UiMessageBox.ShowDialog(alarmMsg, new UiMessageBox.OKAndCanelEvenTreatment(delegate(DialogResult dialogResult)
            {
                if (action != null)
                {
                    action(result);
                }
            }));
        }
    }
}
