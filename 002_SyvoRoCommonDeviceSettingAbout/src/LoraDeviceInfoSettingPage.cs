/*
 * Hosts a device settings control inside a wizard page and moves network settings data between
 * that control and a DeviceSettingInfo object. The constructor creates the control by reflection
 * from a class name in the configuration and waits for its Loaded event. When the control has
 * loaded, the page finds the local IP button and the device ID editor in the control's template.
 * EnterPage fills the control with read data the first time it runs, deferred through the
 * dispatcher. ExitPage checks the device ID and then collects the control's written data into the
 * accepter.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using VCom.Windows;
using System.Windows;
using VCom.Windows.Controls.Editor;
using WelneTro;
using System.Reflection;
using System.Windows.Threading;
using System.Net;
using System.Net.Sockets;

namespace SyvoRo.Common.DeviceSettingAbout
{
    public class LoraDeviceInfoSettingPage : UserControl, IWizardContent
    {
        /// <summary>
        /// LORA配置控件
        /// </summary>
        private BaseLoraDeviceSettingControl m_Control;
        /// <summary>
        /// 是否加载数据
        /// </summary>
        private bool m_IsLoadData = false;
        /// <summary>
        /// 设备配置信息对象
        /// </summary>
        private DeviceSettingConfigInfo m_DeviceConfigInfo;
        /// <summary>
        /// 设备ID控件
        /// </summary>
        private ValueEditor txtDeviceID;
        /// <summary>
        /// 设备配置控件
        /// </summary>
        public BaseLoraDeviceSettingControl SettingControl
        {
            get { return m_Control; }
            private set { m_Control = value; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="configInfo"></param>
        public LoraDeviceInfoSettingPage(DeviceSettingConfigInfo configInfo)
        {
            // Init uses only its parameter, so running it before this assignment is harmless, but
            // EnterPage and ExitPage both read m_DeviceConfigInfo.
            Init(configInfo);
            m_DeviceConfigInfo = configInfo;
        }
        /// <summary>
        /// LORA设备设置窗体对象
        /// </summary>
        /// <param name="configInfo"></param>
        private void Init(DeviceSettingConfigInfo configInfo)
        {
            try
            {
                Assembly asy = Assembly.GetAssembly(this.GetType());
                if (asy != null)
                {
                    // The type name is resolved only in this page's own assembly; an unknown name
                    // gives null and the page is left empty, while a null configuration or a
                    // constructor error is caught and logged below.
                    m_Control = asy.CreateInstance(configInfo.NetWorkConfigInfo.ClassName) as BaseLoraDeviceSettingControl;
                    if (m_Control != null)
                    {
                        m_Control.Init(configInfo.ModelId, configInfo.NetWorkConfigInfo.StyleFile, configInfo.NetWorkConfigInfo.StyleKey);
                        this.Content = m_Control;
                        // Template parts can only be found after the control has loaded, so the
                        // lookups wait for this event.
                        m_Control.Loaded += new RoutedEventHandler(m_Control_Loaded);
                    }
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg("设备信息设置页面初始化出错，原因：" + ex.Message, true);
            }
        }

        /// <summary>
        ///  在控件完全加载完后才执行的方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void m_Control_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_Control.Template != null)
            {
                //本机IP地址获取按钮
                Button btnLocalIP = m_Control.Template.FindName("btnLocalIP", m_Control) as Button;
                if (btnLocalIP != null)
                {
                    // The handler unsubscribes only when the button exists; otherwise it runs
                    // again on every later Loaded event.
                    m_Control.Loaded -= new RoutedEventHandler(m_Control_Loaded);
                    // Removing before adding keeps a single Click handler even if this code runs
                    // more than once.
                    btnLocalIP.Click -= new RoutedEventHandler(btnLocalIP_Click);
                    btnLocalIP.Click += new RoutedEventHandler(btnLocalIP_Click);
                }
                //获取设备ID控件
                this.txtDeviceID = m_Control.Template.FindName("txtDeviceId", m_Control) as ValueEditor;
            }        
        }

        /// <summary>
        /// 查找本机IP地址
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnLocalIP_Click(object sender, RoutedEventArgs e)
        {
            // The text box is looked up on each click, so a missing box makes the click do
            // nothing.
            TextBox txtServerAddress = m_Control.Template.FindName("txtServerAddress", m_Control) as TextBox;
            if (txtServerAddress != null)
            {
                try
                {
                    // Only the first IPv4 address is written. If there is none, or the lookup
                    // throws, the text box keeps its old value.
                    IPAddress[] ips = Dns.GetHostAddresses(Dns.GetHostName());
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
                {

                }
            }

        }

        #region IWizardContent 成员

        /// <summary>
        /// 显示在向导步骤条中的设置项标题
        /// </summary>
        public string WizardContentTitle
        {
            get;
            set;
        }

        /// <summary>
        /// 从模块中加载数据到界面上
        /// </summary>
        /// <param name="initiator"></param>
        /// <returns></returns>
        public bool EnterPage(object initiator)
        {
            // The flag is set even when the cast fails or the control is null, so data is loaded
            // at most once per page instance and later visits keep the user's edits.
            if (!m_IsLoadData)
            {
                DeviceSettingInfo dsSetting = initiator as DeviceSettingInfo;
                if (m_Control != null && dsSetting != null)
                {
                    //将数据返回给界面
                    Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // BeginInvoke queues this work, so EnterPage returns before the data
                            // appears in the control.
                            m_Control.SetDeviceData(dsSetting.NetWorkSettingData, m_DeviceConfigInfo.NetWorkConfigInfo.ReadFieldConfigFile);
                        }));                   
                }
                m_IsLoadData = true;
            }
            // Entering this page never fails.
            return true;
        }
        /// <summary>
        /// 退出设置界面
        /// </summary>
        /// <param name="dataAccepter"></param>
        /// <returns></returns>
        public bool ExitPage(object dataAccepter)
        {
            //判断设备ID是否正确
            if (txtDeviceID != null)
            {
                ushort deviceId = 0;
                if (!string.IsNullOrEmpty(txtDeviceID.Text.Trim()))
                {
                    // For example, "12" passes, "0" and "300" fail the range check, and "abc" or
                    // "-5" fail TryParse.
                    if (!ushort.TryParse(txtDeviceID.Text.Trim(), out deviceId) || deviceId<1 || deviceId>255)
                    {
                        UiMessageBox.ShowDialog("设备ID不正确，范围是：1~255!");
                        return false;
                    }
                }
                else
                {
                    UiMessageBox.ShowDialog("设备ID不能为空!");
                    return false;
                }
            }

            // If the control or the accepter is missing, the page exits successfully without
            // writing any data.
            bool bl = true;
            DeviceSettingInfo dsSetting = dataAccepter as DeviceSettingInfo;
            //获取控件上的数据
            if (m_Control != null && dsSetting != null)
            {
                List<byte[]> settingValue = new List<byte[]>();
                // GetDeviceData fills settingValue. The list is stored only on success, and a
                // false result is returned to the caller of ExitPage.
                bl = m_Control.GetDeviceData(m_DeviceConfigInfo.NetWorkConfigInfo.WriteFieldConfigFile, settingValue);
                if (bl)
                {
                    dsSetting.NetWorkSettingReturnData = settingValue;
                }
            }            
            return bl;
        }

        #endregion
    }
}
