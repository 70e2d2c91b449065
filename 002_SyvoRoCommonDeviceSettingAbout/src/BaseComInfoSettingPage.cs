/*
 * Provides an abstract wizard page that edits one serial-port settings block through a
 * style-driven BaseDeviceSettingControl. The constructor builds the control from the sub-device
 * style in the config. EnterPage loads the bytes that the subclass's GetComData returns, and does
 * this once. ExitPage reads the edited fields back, joins them and hands them to SetComData.
 * Subclasses decide where in the shared wizard parameter object the port bytes live, so pages that
 * edit the same object see each other's changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using VCom.DeviceAPI;
using VCom.Windows;

namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// 串口参数设置页的基类: 按配置的级联(串口)部分的样式建立设置控件, 串口参数取自/写回向导各页共用的设备参数
    /// </summary>
    public abstract class BaseComInfoSettingPage : UserControl, IWizardContent
    {
        protected DeviceSettingConfigInfo m_DeviceConfigInfo;
        protected SearchNetworkDeviceInfo m_SearchDeviceInfo;
        private BaseDeviceSettingControl m_Control;
        /// <summary>
        /// Set after the first load so that re-entering the page keeps the user's edits instead of
        /// reloading the device values.
        /// </summary>
        private bool m_IsLoadData = false;

        protected BaseComInfoSettingPage(DeviceSettingConfigInfo configInfo, SearchNetworkDeviceInfo deviceInfo)
        {
            m_DeviceConfigInfo = configInfo;
            m_SearchDeviceInfo = deviceInfo;
            // A failure is reported and swallowed, so the page is still created. If the control
            // constructor itself threw, m_Control stays null, loading is skipped and ExitPage
            // returns false.
            try
            {
                m_Control = new BaseDeviceSettingControl();
                m_Control.Init(configInfo.ModelId, configInfo.SubDeviceConfigInfo.StyleFile, configInfo.SubDeviceConfigInfo.StyleKey);
                this.Content = m_Control;
            }
            catch (Exception ex)
            {
                WelneTro.TestHelper.OutputMsg("串口参数设置页面初始化出错，原因：" + ex.Message, true);
            }
        }

        public string WizardContentTitle { get; set; }

        /// <summary>
        /// 设备参数中本页的串口参数数据
        /// </summary>
        protected abstract byte[] GetComData(object param);

        /// <summary>
        /// 把本页的串口参数数据写回设备参数
        /// </summary>
        protected abstract void SetComData(object param, byte[] data);

        public bool EnterPage(object initiator)
        {
            // A null initiator leaves the flag unset, so a later call with real parameters can
            // still load.
            if (!m_IsLoadData && m_Control != null && initiator != null)
            {
                byte[] data = GetComData(initiator);
                if (data != null)
                {
                    m_Control.SetDeviceData(data, m_DeviceConfigInfo.SubDeviceConfigInfo.ReadFieldConfigFile);
                }
                // The flag is set even when GetComData returned null, so an empty load is not
                // retried.
                m_IsLoadData = true;
            }
            return true;
        }

        public bool ExitPage(object dataAccepter)
        {
            if (m_Control == null || dataAccepter == null)
            {
                return false;
            }
            // 保存默认时本页可能还没进入过
            EnterPage(dataAccepter);
            // 未在本页出现的字节取设备参数的当前值(前面的页可能已改过)
            byte[] current = GetComData(dataAccepter);
            if (current != null)
            {
                // This replaces the snapshot that SetDeviceData took in EnterPage, so
                // GetDeviceData overlays the fields on current shared bytes rather than on the
                // values read when the page was first entered.
                m_Control.OldSettingData = current;
            }
            List<byte[]> datas = new List<byte[]>();
            bool result = m_Control.GetDeviceData(m_DeviceConfigInfo.SubDeviceConfigInfo.WriteFieldConfigFile, datas);
            if (result)
            {
                // The field blocks are joined in the order GetDeviceData returned them. If the
                // read fails, SetComData is skipped and the shared parameters stay as they were.
                List<byte> data = new List<byte>();
                foreach (byte[] item in datas)
                {
                    data.AddRange(item);
                }
                SetComData(dataAccepter, data.ToArray());
            }
            return result;
        }
    }
}
