/*
 * Builds a two-page settings dialog for one network converter device and writes the edited
 * settings back to that device. Init serializes the search result, stores it together with the raw
 * setting bytes, and cuts out a fixed 68-byte sub-device slice. Both pages share one
 * DeviceSettingInfo object, which they reach through GetWizardParameters. The save-default button
 * and Finished both join the pages' returned byte blocks into one array. Save-default files that
 * array under the device model. Finished sends it to the device, addressed by model, MAC and IP.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using VCom.Windows;

namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// Wizard dialog for a converter device. Init must run before the dialog is used, because it
    /// fills the shared state and adds the pages and buttons.
    /// </summary>
    public class ConverterDeviceSettingDialog : BaseSettingDialog
    {
        /// <summary>
        /// Kept as a field because the save-default handler calls ExitPage on it; the sub-device
        /// page is only held by the dialog's content list.
        /// </summary>
        private ConverterDeviceInfoSettingPage m_DeviceInfoPage = null;

        /// <summary>
        /// Shared state handed to every page. Its data fields stay null when Init gets setting data
        /// that is null or too short.
        /// </summary>
        private DeviceSettingInfo m_DeviceSettingInfo = new DeviceSettingInfo();

        /// <summary>
        /// Replaced in Init by the search result. Its model is the key for default settings, and
        /// its model, MAC and IP address the device in Finished.
        /// </summary>
        private VCom.DeviceAPI.SearchNetworkDeviceInfo m_SearchDeviceInfo = new VCom.DeviceAPI.SearchNetworkDeviceInfo();

        public ConverterDeviceSettingDialog()
        { }

        /// <summary>
        /// Fills the shared state first so the pages can read it. It then sizes the dialog, adds
        /// the two pages and adds the save-default button.
        /// </summary>
        public override void Init(DeviceSettingConfigInfo configInfo, VCom.DeviceAPI.SearchNetworkDeviceInfo deviceInfo, byte[] settingData)
        {
            m_SearchDeviceInfo = deviceInfo;
            // The serialized search struct becomes the prefix of NetWorkSettingData.
            var arrSearchDeviceInfo = VCom.Windows.Common.DeviceDataParse.StructToBytes(deviceInfo);

            // The sub-device slice starts at byte 124 and is 68 bytes long, so settingData needs
            // at least 192 bytes. For example, a 200-byte array yields bytes 124..191, while a
            // 191-byte array stores nothing.
            int start = 24 + 100; int subSize = 68;
            if (settingData != null && settingData.Length >= start + subSize)
            {
                List<byte> list = new List<byte>();
                list.AddRange(arrSearchDeviceInfo);
                list.AddRange(settingData);
                // NetWorkSettingData is the struct bytes followed by all of settingData, not just
                // the part before the slice.
                m_DeviceSettingInfo.NetWorkSettingData = list.ToArray();

                byte[] data = new byte[subSize];
                // Copies the slice rather than referencing it, so edits to SubDeviceSettingData do
                // not touch settingData.
                Array.Copy(settingData, start, data, 0, data.Length);
                m_DeviceSettingInfo.SubDeviceSettingData = data;
            }

            this.Width = 650;
            this.Height = 590;

            m_DeviceInfoPage = new ConverterDeviceInfoSettingPage(configInfo);
            m_DeviceInfoPage.WizardContentTitle = "设备参数";

            ConverterSubDeviceSettingPage subDevicePage = new ConverterSubDeviceSettingPage(configInfo);
            subDevicePage.WizardContentTitle = "级联设备参数";

            // The pages are added in this order: device parameters, then cascaded-device
            // parameters.
            this.AddContentControl(m_DeviceInfoPage);
            this.AddContentControl(subDevicePage);

            System.Windows.Controls.Button btnSave = new System.Windows.Controls.Button();
            btnSave.Content = "保存默认";
            btnSave.Click += new System.Windows.RoutedEventHandler(btnSaveDefault_Click);
            btnSave.Margin = new System.Windows.Thickness(0d, 0d, 10d, 0d);
            this.AddOperateControl(btnSave);
        }

        /// <summary>
        /// 保存默认设置
        /// </summary>
        private void btnSaveDefault_Click(object sender, RoutedEventArgs e)
        {
            // Stays false on any failed check or exception, so every path ends in the failure
            // message.
            bool bOK = false;

            // ExitPage runs first and validates the device page's input. The returned network data
            // is read only after that succeeds, thanks to && short-circuiting.
            if (m_DeviceInfoPage != null &&
                m_DeviceInfoPage.ExitPage(this.GetWizardParameters(0)) &&
                m_DeviceSettingInfo.NetWorkSettingReturnData != null &&
                m_DeviceSettingInfo.NetWorkSettingReturnData.Count > 0)
            {
                List<byte> listOut = new List<byte>();
                // Output layout: returned block 0, then the sub-device bytes, then returned block
                // 1 if there is one.
                listOut.AddRange(m_DeviceSettingInfo.NetWorkSettingReturnData[0]);

                // The edited sub-device bytes win when they are non-empty; otherwise the original
                // 68-byte slice from Init is reused; if both are absent, nothing goes in the
                // middle.
                if (m_DeviceSettingInfo.SubDeviceSettingReturnData != null && m_DeviceSettingInfo.SubDeviceSettingReturnData.Length > 0)
                {
                    listOut.AddRange(m_DeviceSettingInfo.SubDeviceSettingReturnData);

                }
                else if (m_DeviceSettingInfo.SubDeviceSettingData != null)
                {
                    listOut.AddRange(m_DeviceSettingInfo.SubDeviceSettingData);
                }

                if (m_DeviceSettingInfo.NetWorkSettingReturnData.Count > 1)
                {
                    listOut.AddRange(m_DeviceSettingInfo.NetWorkSettingReturnData[1]);
                }

                // Any exception from the default-setting store is swallowed, leaving bOK false and
                // showing the failure message.
                try
                {
                    bOK = DefaultSettingManager.Single.SaveDefaultSetting(
                        m_SearchDeviceInfo.dwModel, listOut.ToArray());
                }
                catch
                {
                }
            }
            if (bOK)
            {
                VCom.Windows.UiMessageBox.ShowDialog("保存默认设置成功!", null);
            }
            else
            {
                VCom.Windows.UiMessageBox.ShowDialog("保存默认设置失败!", null);
            }
        }

        /// <summary>
        /// Ignores index: every page gets the same DeviceSettingInfo instance, which is how the
        /// pages and this dialog share data.
        /// </summary>
        public override object GetWizardParameters(int index)
        {
            return m_DeviceSettingInfo;
        }

        /// <summary>
        /// Joins the bytes the same way as the save-default handler, without calling ExitPage
        /// first. If there is no returned network data, it shows an error, and action is never
        /// called.
        /// </summary>
        public override void Finished(Action<bool> action)
        {
            VCom.Windows.UiMessageBox.OKAndCanelEvenTreatment eventTreatment = null;
            bool bOK = false;

            List<byte> listOut = new List<byte>();
            if (m_DeviceSettingInfo.NetWorkSettingReturnData != null && m_DeviceSettingInfo.NetWorkSettingReturnData.Count > 0)
            {
                listOut.AddRange(m_DeviceSettingInfo.NetWorkSettingReturnData[0]);

                if (m_DeviceSettingInfo.SubDeviceSettingReturnData != null && m_DeviceSettingInfo.SubDeviceSettingReturnData.Length > 0)
                {
                    listOut.AddRange(m_DeviceSettingInfo.SubDeviceSettingReturnData);

                }
                else if (m_DeviceSettingInfo.SubDeviceSettingData != null)
                {
                    listOut.AddRange(m_DeviceSettingInfo.SubDeviceSettingData);
                }

                if (m_DeviceSettingInfo.NetWorkSettingReturnData.Count > 1)
                {
                    listOut.AddRange(m_DeviceSettingInfo.NetWorkSettingReturnData[1]);
                }

                // Sends the joined bytes to the device, addressed by its model plus the MAC and IP
                // strings built from the search result.
                bOK = DeviceSettingManager.Single.SetNetWorkDeviceData((int)m_SearchDeviceInfo.dwModel,
                    VCom.Windows.Common.DeviceDataParse.BytesToMACString(m_SearchDeviceInfo.byMac),
                    VCom.Windows.Common.DeviceDataParse.UIntToIPString(m_SearchDeviceInfo.dwIP),
                    listOut.ToArray());
                // On failure the method returns without calling action.
                if (!bOK)
                {
                    VCom.Windows.UiMessageBox.ShowDialog("设置失败!", null);
                    return;
                }
                string strMsg = "设置成功!";
                // The callback runs when the success dialog closes, whichever button is used, and
                // reports true to the caller.
                eventTreatment = new VCom.Windows.UiMessageBox.OKAndCanelEvenTreatment(
                    (dialogResult) =>
                    {
                        if (action != null)
                        {
                            action(bOK);
                        }
                    });
                UiMessageBox.ShowDialog(strMsg, eventTreatment);
                return;
            }
            VCom.Windows.UiMessageBox.ShowDialog("设置参数不正确!", null);
        }
    }
}
