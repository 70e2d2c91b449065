/*
 * Hosts a device settings control that is created by reflection from the configured class name,
 * and serves as one wizard page. The constructor builds the control and hooks its Loaded event.
 * Once the control is loaded, the page finds named parts in the control's template, wires the
 * local-IP button and keeps the name and ID boxes. EnterPage pushes the incoming network data into
 * the control once. ExitPage checks the name and ID, then collects the control's bytes into the
 * outgoing DeviceSettingInfo.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using VCom.Windows;
using System.Xml.Serialization;
using System.Reflection;
using System.Windows.Threading;
using VCom.Windows.Controls.Editor;

namespace SyvoRo.Common.DeviceSettingAbout {
    /// <summary>
    /// 设备信息设置页
    /// </summary>
    public class DeviceInfoSettingPage : UserControl, IWizardContent {

       
        #region Data Member

        /// <summary>
        /// 设备信息设置控件
        /// </summary>
        private BaseDeviceSettingControl m_Control;

        /// <summary>
        /// 是否加载数据
        /// </summary>
        private bool m_IsLoadData = false;

        /// <summary>
        /// 设备配置信息
        /// </summary>
        private DeviceSettingConfigInfo m_DeviceConfigInfo;

        /// <summary>
        /// 设备ID输入框
        /// </summary>
        private ValueEditor txtDeviceID;

        /// <summary>
        /// 设备名称输入框
        /// </summary>
        private TextBox txtDeviceName;

        #endregion

        #region Property

        /// <summary>
        /// 参数设置控件
        /// </summary>
        public BaseDeviceSettingControl SettingControl {
            get { return m_Control; }
            private set { m_Control = value; }
        }

        #endregion

        #region Contruct Function

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="configInfo"></param>
        public DeviceInfoSettingPage(DeviceSettingConfigInfo configInfo) {
            // Init runs before m_DeviceConfigInfo is assigned, so it must use its parameter;
            // m_Control_Loaded reads the field, which works because Loaded cannot fire before the
            // constructor returns.
            Init(configInfo);
            m_DeviceConfigInfo = configInfo;
        }

        #endregion

        #region Private Member

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="configInfo"></param>
        private void Init(DeviceSettingConfigInfo configInfo) {
            try {
                Assembly aInstance = Assembly.GetAssembly(this.GetType());
                if (aInstance != null) {
                    // The class name must resolve to a type in this page's own assembly that
                    // derives from BaseDeviceSettingControl; otherwise CreateInstance gives null
                    // or the cast does, and the page gets no content.
                    m_Control = aInstance.CreateInstance(configInfo.NetWorkConfigInfo.ClassName) as BaseDeviceSettingControl;
                    if (m_Control != null) {
                        m_Control.Init(configInfo.ModelId, configInfo.NetWorkConfigInfo.StyleFile, configInfo.NetWorkConfigInfo.StyleKey);
                        this.Content = m_Control;
                        m_Control.Loaded += new RoutedEventHandler(m_Control_Loaded);  
                    }
                }
            } catch (Exception ex) {
                // A failure here is only logged; Content is not set, and later methods check
                // m_Control for null before using it.
                WelneTro.TestHelper.OutputMsg("设备信息设置页面初始化出错，原因：" + ex.Message, true);
            }
        }

        /// <summary>
        /// 控件加载完毕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_Control_Loaded(object sender, RoutedEventArgs e) {

            // Lookups happen here rather than in Init because template parts are only reachable
            // after the template has been applied.
            if (m_Control.Template != null) {
                Button button = m_Control.Template.FindName("btnLocalIP", m_Control) as Button;
                if (button != null) {
                    // The Loaded handler is detached only when btnLocalIP is found, so without
                    // that button these lookups repeat on every Loaded. Removing Click before
                    // adding it keeps a single subscription, since delegates for the same method
                    // and target compare equal.
                    m_Control.Loaded -= new RoutedEventHandler(m_Control_Loaded);
                    button.Click -= new RoutedEventHandler(btnLocalIP_Click);
                    button.Click += new RoutedEventHandler(btnLocalIP_Click);
                }
                txtDeviceName = m_Control.Template.FindName("txtDeviceName", m_Control) as TextBox;
                txtDeviceID = m_Control.Template.FindName("txtDeviceId", m_Control) as ValueEditor;
                // For model 864 the auto-upload checkbox is hidden; other models keep it.
                if (m_DeviceConfigInfo.ModelId == 864) {
                    CheckBox checkBox = m_Control.Template.FindName("cbAutoUpload", m_Control) as CheckBox;
                    if (checkBox != null) {
                        checkBox.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// 获取本机IP地址
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLocalIP_Click(object sender, RoutedEventArgs e) {

            TextBox txt = m_Control.Template.FindName("txtServerAddress", m_Control) as TextBox;
            if (txt != null) {
                try {
                    // The first InterNetwork (IPv4) address of the host fills the box and IPv6
                    // entries are skipped; if none exists or DNS throws, the text stays as it was.
                    System.Net.IPAddress[] IPAddressArr = System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName());
                    if (IPAddressArr != null && IPAddressArr.Length > 0) {
                        foreach (System.Net.IPAddress ip in IPAddressArr) {
                            if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) {
                                txt.Text = ip.ToString();
                                break;
                            }
                        }
                    }
                } catch {
                }
            }
        }

        #endregion

        #region IWizardContent 成员

        public string WizardContentTitle {
            get;
            set;
        }

        /// <summary>
        /// 进入页
        /// </summary>
        /// <param name="initiator"></param>
        /// <returns></returns>
        public bool EnterPage(object initiator) {

            // Data loads only on the first entry; the flag is set even when initiator is not a
            // DeviceSettingInfo, so later entries never load.
            if (!m_IsLoadData) {
                DeviceSettingInfo info = initiator as DeviceSettingInfo;
                if (m_Control != null && info!=null) {

                    // SetDeviceData is queued on the dispatcher, so it runs after EnterPage has
                    // already returned true.
                    this.Dispatcher.BeginInvoke(((Action)(() => {
                        m_Control.SetDeviceData(info.NetWorkSettingData, m_DeviceConfigInfo.NetWorkConfigInfo.ReadFieldConfigFile);
                    })));
                    
                }
                m_IsLoadData = true;
            }
            return true;
        }

        /// <summary>
        /// 退出页
        /// </summary>
        /// <param name="dataAccepter"></param>
        /// <returns></returns>
        public bool ExitPage(object dataAccepter) {
            if (txtDeviceName != null && !string.IsNullOrWhiteSpace(txtDeviceName.Text))
            {
                // The limit counts GBK bytes, not characters: 19 ASCII letters pass, but 10
                // Chinese characters take 20 bytes and are rejected.
                int len = System.Text.Encoding.GetEncoding("GBK").GetBytes(txtDeviceName.Text).Length;
                if (len > 19)
                {
                    UiMessageBox.ShowDialog("设备名称长度不能超过19字节!");
                    return false;
                }
            }

            // ID checks run only when the template had a txtDeviceId editor; text is trimmed, so
            // whitespace counts as empty, and "0", "256" or non-numeric text fail the 1 to 255
            // range.
            if (txtDeviceID != null)
            {
                ushort id = 0;
                if (!string.IsNullOrEmpty(txtDeviceID.Text.Trim()))
                {
                    if (!ushort.TryParse(txtDeviceID.Text.Trim(), out id) || id < 1 || id > 255)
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

            bool result = true;
            DeviceSettingInfo info = dataAccepter as DeviceSettingInfo;
            // NetWorkSettingReturnData is assigned only when GetDeviceData succeeds; a false
            // result is returned to the wizard as is.
            if (m_Control != null && info != null) {
                List<byte[]> m_Datas = new List<byte[]>();
                result = m_Control.GetDeviceData(m_DeviceConfigInfo.NetWorkConfigInfo.WriteFieldConfigFile, m_Datas);
                if (result) {
                    info.NetWorkSettingReturnData = m_Datas;
                }
            }
            return result;
        }

        #endregion

    }
}
