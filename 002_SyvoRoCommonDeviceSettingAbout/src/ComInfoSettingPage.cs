/*
 * Provides a wizard page that edits the sub-device data block carried in a DeviceSettingInfo. The
 * constructor uses reflection to create the control class named in the sub-device config from this
 * assembly, falling back to the plain BaseDeviceSettingControl. EnterPage loads
 * SubDeviceSettingData into the control once. ExitPage writes the joined edited fields to
 * SubDeviceSettingReturnData and leaves SubDeviceSettingData untouched.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Controls;
using VCom.Windows;

namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// 串口参数设置页: 按配置的级联(串口)部分建立设置控件, 读写设备数据中的级联设备数据块
    /// </summary>
    public class ComInfoSettingPage : UserControl, IWizardContent
    {
        private DeviceSettingConfigInfo m_DeviceConfigInfo;
        private BaseDeviceSettingControl m_Control;
        private bool m_IsLoadData = false;

        public ComInfoSettingPage(DeviceSettingConfigInfo configInfo)
        {
            m_DeviceConfigInfo = configInfo;
            try
            {
                // CreateInstance needs the full type name and a public parameterless constructor.
                // It returns null for an unknown name. A type not derived from
                // BaseDeviceSettingControl also ends as null through the as cast, and both cases
                // fall back to the base control.
                m_Control = Assembly.GetAssembly(this.GetType()).CreateInstance(configInfo.SubDeviceConfigInfo.ClassName) as BaseDeviceSettingControl;
                if (m_Control == null)
                {
                    m_Control = new BaseDeviceSettingControl();
                }
                m_Control.Init(configInfo.ModelId, configInfo.SubDeviceConfigInfo.StyleFile, configInfo.SubDeviceConfigInfo.StyleKey);
                this.Content = m_Control;
            }
            catch (Exception ex)
            {
                WelneTro.TestHelper.OutputMsg("串口参数设置页面初始化出错，原因：" + ex.Message, true);
            }
        }

        public string WizardContentTitle { get; set; }

        public bool EnterPage(object initiator)
        {
            if (!m_IsLoadData)
            {
                DeviceSettingInfo info = initiator as DeviceSettingInfo;
                if (m_Control != null && info != null && info.SubDeviceSettingData != null)
                {
                    // Filling is queued on the dispatcher, so it runs after this call returns. The
                    // flag below is set at once, so a second EnterPage before the queued load runs
                    // does not queue another.
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        m_Control.SetDeviceData(info.SubDeviceSettingData, m_DeviceConfigInfo.SubDeviceConfigInfo.ReadFieldConfigFile);
                    }));
                }
                m_IsLoadData = true;
            }
            return true;
        }

        public bool ExitPage(object dataAccepter)
        {
            // Starts true, so a page without a control, or one given something other than a
            // DeviceSettingInfo, still lets the wizard move on.
            bool result = true;
            DeviceSettingInfo info = dataAccepter as DeviceSettingInfo;
            if (m_Control != null && info != null)
            {
                List<byte[]> datas = new List<byte[]>();
                result = m_Control.GetDeviceData(m_DeviceConfigInfo.SubDeviceConfigInfo.WriteFieldConfigFile, datas);
                if (result)
                {
                    List<byte> data = new List<byte>();
                    foreach (byte[] item in datas)
                    {
                        data.AddRange(item);
                    }
                    info.SubDeviceSettingReturnData = data.ToArray();
                }
            }
            return result;
        }
    }
}
