/*
 * Hosts one converter settings control, created by reflection, as a wizard page and moves device
 * data in and out of it. The constructor builds the control from the configured class name. Once
 * the control has loaded, a button in its template fills the server address box with an IPv4
 * address of this machine. EnterPage hands the incoming network setting data to the control once,
 * and ExitPage collects the control's output bytes into the outgoing settings object. Both steps
 * do nothing when the control could not be created.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using VCom.Windows;
using System.Reflection;
using System.Net;
using System.Net.Sockets;
using WelneTro;
using System.Windows.Markup;

namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// 转换器设置界面
    /// </summary>
    public class ConverterDeviceInfoSettingPage : UserControl,IWizardContent
    {
        #region 成员变量
        /// <summary>
        /// 转换器设置控件
        /// </summary>
        private BaseConverterDeviceSettingControl m_Control;

        /// <summary>
        /// 是否已经加载过数据
        /// </summary>
        private bool m_IsLoadData;

        /// <summary>
        /// 设备配置信息
        /// </summary>
        private DeviceSettingConfigInfo m_DeviceConfigInfo;

        #endregion

        #region 公共函数

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="configInfo">设备配置信息</param>
        public ConverterDeviceInfoSettingPage(DeviceSettingConfigInfo configInfo)
        {
            // Init works from the parameter, so it can run before the field is stored. EnterPage
            // and ExitPage later read the field for the read and write field file paths.
            Init(configInfo);
            m_DeviceConfigInfo  =configInfo;
        }

        #endregion

        #region 私有函数

        /// <summary>
        /// 初始化设备设置控件
        /// </summary>
        /// <param name="configInfo">设备配置信息</param>
        private void Init(DeviceSettingConfigInfo configInfo)
        {
            // Any failure here, such as a null config or a control constructor that throws, is
            // only logged. m_Control then stays null and the page stays empty.
            try
            {
                Assembly ass = Assembly.GetAssembly(this.GetType());
                if (ass != null)
                {
                    // The class name must be a full type name defined in the same assembly as this
                    // page. An unknown name, or a type not deriving from
                    // BaseConverterDeviceSettingControl, yields null and no control is shown.
                    m_Control = ass.CreateInstance(configInfo.NetWorkConfigInfo.ClassName) as BaseConverterDeviceSettingControl;
                    if (m_Control != null)
                    {
                        m_Control.Init(configInfo.ModelId, configInfo.NetWorkConfigInfo.StyleFile, configInfo.NetWorkConfigInfo.StyleKey);
                        this.Content = m_Control;
                        // The handler looks up named parts of the control's template, so it is
                        // attached after the control becomes this page's content.
                        m_Control.Loaded += new RoutedEventHandler(m_Control_Loaded);
                    }
                }
            }
            catch (Exception exp)
            {
                TestHelper.OutputMsg("设备信息设置页面初始化出错，原因：" + exp.Message, true);
            }
        }

        /// <summary>
        /// 设置控件加载事件处理函数，挂接获取本机ip地址按钮事件
        /// </summary>
        /// <param name="sender">事件发送对象</param>
        /// <param name="e">事件参数</param>
        private void m_Control_Loaded(object sender, RoutedEventArgs e)
        {
            // If the template or the button is missing, the handler stays subscribed, so the
            // lookup is tried again on the next Loaded event.
            if (m_Control.Template != null)
            {
                //查找界面单元
                Button btnLocalIP = m_Control.Template.FindName("btnLocalIP", m_Control) as Button;
                if (btnLocalIP != null)
                {
                    // The Loaded handler is removed only after the button is found, so the hookup
                    // succeeds once. Removing Click before adding it keeps exactly one Click
                    // subscription if this code runs again.
                    m_Control.Loaded -= new RoutedEventHandler(m_Control_Loaded);
                    btnLocalIP.Click -= new RoutedEventHandler(btnLocalIP_Click);
                    btnLocalIP.Click += new RoutedEventHandler(btnLocalIP_Click);
                }
            }
        }

        /// <summary>
        /// 自动获取本机ip地址
        /// </summary>
        /// <param name="sender">事件发送对象</param>
        /// <param name="e">事件参数</param>
        private void btnLocalIP_Click(object sender, RoutedEventArgs e)
        {
            TextBox txtServerAddress = m_Control.Template.FindName("txtServerAddress", m_Control) as TextBox;
            if (txtServerAddress != null)
            {
                try
                {
                    IPAddress[] ips = System.Net.Dns.GetHostAddresses(Dns.GetHostName());
                    if (ips != null && ips.Length > 0)
                    {
                        foreach (IPAddress ip in ips)
                        {
                            if (ip.AddressFamily == AddressFamily.InterNetwork)
                            {
                                txtServerAddress.Text = ip.ToString();
                                break;
                            }
                        }
                    }
                }
                catch
                { }
            }
        }
        #endregion

        #region 公共属性
        /// <summary>
        /// 显示标题
        /// </summary>
        public string WizardContentTitle
        {
            get;
            set;
        }
        #endregion

        #region IWizardContent 成员

        /// <summary>
        /// 进页面函数
        /// </summary>
        /// <param name="initiator">输入参数</param>
        /// <returns>是否允许进页面</returns>
        public bool EnterPage(object initiator)
        {
            // The flag is set even when the control or the data is missing. Data is therefore
            // offered to the control at most once per page instance, and later entries skip
            // loading.
            if (!m_IsLoadData)
            {
                //处理进入界面参数
                DeviceSettingInfo dataItems = initiator as DeviceSettingInfo;
                if (m_Control != null && dataItems != null)
                {
                    // The call is queued on the dispatcher instead of run inline, so SetDeviceData
                    // runs after EnterPage has already returned.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        m_Control.SetDeviceData(dataItems.NetWorkSettingData, m_DeviceConfigInfo.NetWorkConfigInfo.ReadFieldConfigFile);
                    }));
                }
                m_IsLoadData = true;
            }
            // Entering is never refused.
            return true;
        }

        /// <summary>
        /// 离开页面函数
        /// </summary>
        /// <param name="dataAccepter">设备对象</param>
        /// <returns>是否成功离开页面</returns>
        public bool ExitPage(object dataAccepter)
        {
            bool ret = true;

            DeviceSettingInfo dataObj = dataAccepter as DeviceSettingInfo;

            // With no control, or with an argument that is not a DeviceSettingInfo, the page
            // reports success without touching the argument.
            if (m_Control != null && dataObj != null)
            {
                List<byte[]> settingReturnTotalData = new List<byte[]>();
                // GetDeviceData fills the fresh list. The list is stored only when the call
                // reports success, so a failed read leaves the previous NetWorkSettingReturnData
                // in place and passes false back to the caller.
                ret = m_Control.GetDeviceData(m_DeviceConfigInfo.NetWorkConfigInfo.WriteFieldConfigFile, settingReturnTotalData);
                if (ret)
                {
                    dataObj.NetWorkSettingReturnData = settingReturnTotalData;
                }
            }

            return ret;
        }
        #endregion
    }
}
