/*
 * Runs a one-page settings wizard for a device whose read data is the search record followed by
 * the settings bytes. Init builds that combined buffer in a DeviceSettingInfo, which
 * GetWizardParameters hands to the page for every index. The page's ExitPage fills
 * NetWorkSettingReturnData with byte blocks, and GetSettingData joins them in order. Finished and
 * Save Default send or store those joined bytes. CreateDeviceInfoPage is the hook a subclass
 * overrides to use another page.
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
    /// 新RS485接口140协议设备的设置向导: 只有设备参数一页, 没有级联设备
    /// </summary>
    public class DeviceCom140SettingDialog : BaseSettingDialog
    {
        private UserControl m_DeviceInfoPage = null;

        /// <summary>
        /// Created up front, so GetWizardParameters never returns null, even when Init got no data.
        /// </summary>
        private DeviceSettingInfo m_DeviceSettingInfo = new DeviceSettingInfo();

        private SearchNetworkDeviceInfo m_SearchDeviceInfo = new SearchNetworkDeviceInfo();

        public DeviceCom140SettingDialog()
            : base()
        {
        }

        public override void Init(DeviceSettingConfigInfo configInfo, SearchNetworkDeviceInfo deviceInfo, byte[] settingData)
        {
            m_SearchDeviceInfo = deviceInfo;
            if (settingData != null)
            {
                // 设备信息放在设置数据前面, 读取字段配置从设备信息开始
                List<byte> buffers = new List<byte>();
                // A search record of S bytes followed by N settings bytes gives a buffer of S + N
                // bytes, so read-field offsets count from the start of the record.
                buffers.AddRange(DeviceDataParse.StructToBytes(deviceInfo));
                buffers.AddRange(settingData);
                m_DeviceSettingInfo.NetWorkSettingData = buffers.ToArray();
            }

            this.Width = 650;
            this.Height = 590;

            // The virtual call lets a subclass supply its own page. The returned control must also
            // implement IWizardContent, because Save Default casts it.
            m_DeviceInfoPage = CreateDeviceInfoPage(configInfo);
            base.AddContentControl(m_DeviceInfoPage);

            Button btnSaveDefault = new Button();
            btnSaveDefault.Content = "保存默认";
            btnSaveDefault.Click += new RoutedEventHandler(btnSaveDefault_Click);
            btnSaveDefault.Margin = new Thickness(0, 0, 10, 0);
            base.AddOperateControl(btnSaveDefault);
        }

        /// <summary>
        /// 设备参数页, LORA设备的向导换成LORA参数页
        /// </summary>
        protected virtual UserControl CreateDeviceInfoPage(DeviceSettingConfigInfo configInfo)
        {
            DeviceInfoSettingPage page = new DeviceInfoSettingPage(configInfo);
            page.WizardContentTitle = "设备参数";
            return page;
        }

        /// <summary>
        /// 设备参数页返回的数据依次连接
        /// </summary>
        private byte[] GetSettingData()
        {
            List<byte> buffers = new List<byte>();
            // Throws if NetWorkSettingReturnData is null, so both callers check that it is
            // non-null and non-empty first.
            foreach (byte[] data in m_DeviceSettingInfo.NetWorkSettingReturnData)
            {
                buffers.AddRange(data);
            }
            return buffers.ToArray();
        }

        void btnSaveDefault_Click(object sender, RoutedEventArgs e)
        {
            bool bRet = false;
            // The short-circuit order matters here. ExitPage has to run before the next two
            // checks, because it fills the return data they read. A refused page or an empty
            // result is reported as failure.
            if (m_DeviceInfoPage != null && ((IWizardContent)m_DeviceInfoPage).ExitPage(GetWizardParameters(0)) && m_DeviceSettingInfo.NetWorkSettingReturnData != null && m_DeviceSettingInfo.NetWorkSettingReturnData.Count > 0)
            {
                try
                {
                    bRet = DefaultSettingManager.Single.SaveDefaultSetting(m_SearchDeviceInfo.dwModel, GetSettingData());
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

        public override object GetWizardParameters(int index)
        {
            return m_DeviceSettingInfo;
        }

        public override void Finished(Action<bool> action)
        {
            // Finished does not call ExitPage itself; it uses whatever the page last stored. If
            // nothing was stored, or the list is empty, the user sees the wrong-parameters message
            // instead.
            if (m_DeviceSettingInfo.NetWorkSettingReturnData != null && m_DeviceSettingInfo.NetWorkSettingReturnData.Count > 0)
            {
                bool bRet = DeviceSettingManager.Single.SetNetWorkDeviceData((int)m_SearchDeviceInfo.dwModel, DeviceDataParse.BytesToMACString(m_SearchDeviceInfo.byMac), DeviceDataParse.UIntToIPString(m_SearchDeviceInfo.dwIP), GetSettingData());
                if (!bRet)
                {
                    UiMessageBox.ShowDialog("设置失败!", null);
                    return;
                }
                // action receives the result only after the success message closes.
                UiMessageBox.ShowDialog("设置成功!", new UiMessageBox.OKAndCanelEvenTreatment(dialogResult =>
                {
                    if (action != null)
                    {
                        action(bRet);
                    }
                }));
                return;
            }
            UiMessageBox.ShowDialog("设置参数不正确!", null);
        }
    }
}
