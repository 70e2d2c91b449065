/*
 * Shows a wizard page that displays and edits a networked device's communication settings: its
 * identity, read from a network search result, and its IP, ports, server, DNS, work type and ID,
 * held in a DeviceParam. The constructor fills the model, MAC and version fields and applies an
 * optional style. The Loaded handler then finds the templated password box, the local-IP button
 * and the IP editor controls, and binds the editors to this page's dependency properties.
 * EnterPage copies the device structure into those properties. ExitPage checks them in turn, stops
 * with a message at the first bad value, and writes them all back into the structure only after
 * every check passes.
 */
using VCom.Windows;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System;
using VCom.DeviceAPI;
namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// Serves as one step of a wizard through IWizardContent. The password box, button and IP
    /// editors are found by name in the template that the loaded style supplies, and any that are
    /// missing are simply not wired.
    /// </summary>
    public class DeviceMultiComBaseInfoSettingPage : UserControl, IWizardContent
    {
        public string WizardContentTitle { get; set; }
        /// <summary>
        /// Set once by the Loaded handler when the template holds a password box named txtPassword;
        /// while it stays null, ExitPage writes a password of 0.
        /// </summary>
        PasswordBox m_PasswordBox = null;

        //设备类型
        public string DeviceModel
        {
            get { return (string)GetValue(DeviceModelProperty); }
            set { SetValue(DeviceModelProperty, value); }
        }
        /// <summary>
        /// Each value below is a dependency property so that controls in the style's template can
        /// bind to it. Most are strings, and ExitPage parses them into the device's numeric and
        /// byte forms.
        /// </summary>
        public readonly static DependencyProperty DeviceModelProperty =
            DependencyProperty.Register("DeviceModel", typeof(string), typeof(DeviceMultiComBaseInfoSettingPage), new UIPropertyMetadata(""));

        //MAC地址
        public string MAC
        {
            get { return (string)GetValue(MACProperty); }
            set { SetValue(MACProperty, value); }
        }
        public readonly static DependencyProperty MACProperty =
            DependencyProperty.Register("MAC", typeof(string), typeof(DeviceMultiComBaseInfoSettingPage), new UIPropertyMetadata(""));

        //主板版本
        public string MainVersion
        {
            get { return (string)GetValue(MainVersionProperty); }
            set { SetValue(MainVersionProperty, value); }
        }
        public readonly static DependencyProperty MainVersionProperty =
            DependencyProperty.Register("MainVersion", typeof(string), typeof(DeviceMultiComBaseInfoSettingPage), new UIPropertyMetadata(""));

        //次版本
        public string SubVersion
        {
            get { return (string)GetValue(SubVersionProperty); }
            set { SetValue(SubVersionProperty, value); }
        }
        public readonly static DependencyProperty SubVersionProperty =
            DependencyProperty.Register("SubVersion", typeof(string), typeof(DeviceMultiComBaseInfoSettingPage), new UIPropertyMetadata(""));

        //IP地址
        public string IPAddress
        {
            get { return (string)GetValue(IPAddressProperty); }
            set { SetValue(IPAddressProperty, value); }
        }
        public readonly static DependencyProperty IPAddressProperty =
            DependencyProperty.Register("IPAddress", typeof(string), typeof(DeviceMultiComBaseInfoSettingPage), new UIPropertyMetadata(""));

        //监听端口
        public string ListenPort
        {
            get { return (string)GetValue(ListenPortProperty); }
            set { SetValue(ListenPortProperty, value); }
        }
        /// <summary>
        /// Registered without metadata, so unlike most string fields here its default is null
        /// rather than empty until EnterPage assigns it.
        /// </summary>
        public readonly static DependencyProperty ListenPortProperty =
            DependencyProperty.Register("ListenPort", typeof(string), typeof(DeviceMultiComBaseInfoSettingPage));

        //子网掩码
        public string Mask
        {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }
        public readonly static DependencyProperty MaskProperty =
            DependencyProperty.Register("Mask", typeof(string), typeof(DeviceMultiComBaseInfoSettingPage), new UIPropertyMetadata(""));

        //网关
        public string GateWay
        {
            get { return (string)GetValue(GateWayProperty); }
            set { SetValue(GateWayProperty, value); }
        }
        public readonly static DependencyProperty GateWayProperty =
            DependencyProperty.Register("GateWay", typeof(string), typeof(DeviceMultiComBaseInfoSettingPage), new UIPropertyMetadata(""));

        //是否自动获取IP 是 为dhcp模式
        public bool IsAutoIP
        {
            get { return (bool)GetValue(IsAutoIPProperty); }
            set { SetValue(IsAutoIPProperty, value); }
        }
        public readonly static DependencyProperty IsAutoIPProperty =
            DependencyProperty.Register("IsAutoIP", typeof(bool), typeof(DeviceMultiComBaseInfoSettingPage), new UIPropertyMetadata(false));

        public string ServerName
        {
            get { return (string)GetValue(ServerNameProperty); }
            set { SetValue(ServerNameProperty, value); }
        }
        /// <summary>
        /// This default server name is used until EnterPage or the local-IP button replaces it.
        /// </summary>
        public readonly static DependencyProperty ServerNameProperty =
            DependencyProperty.Register("ServerName", typeof(string), typeof(DeviceMultiComBaseInfoSettingPage), new UIPropertyMetadata("10.1.2.132"));

        public string ServerPort
        {
            get { return (string)GetValue(ServerPortProperty); }
            set { SetValue(ServerPortProperty, value); }
        }
        public readonly static DependencyProperty ServerPortProperty =
            DependencyProperty.Register("ServerPort", typeof(string), typeof(DeviceMultiComBaseInfoSettingPage));

        public string DnsServer
        {
            get { return (string)GetValue(DnsServerProperty); }
            set { SetValue(DnsServerProperty, value); }
        }
        public readonly static DependencyProperty DnsServerProperty =
            DependencyProperty.Register("DnsServer", typeof(string), typeof(DeviceMultiComBaseInfoSettingPage), new UIPropertyMetadata(""));

        /// <summary>
        /// Holds the selected work type, 0 or 1, matching the keys offered by WorkTypeList;
        /// ExitPage requires a listen port for 0 and a server port for 1.
        /// </summary>
        public int WorkType
        {
            get { return (int)GetValue(WorkTypeProperty); }
            set { SetValue(WorkTypeProperty, value); }
        }
        public readonly static DependencyProperty WorkTypeProperty =
            DependencyProperty.Register("WorkType", typeof(int), typeof(DeviceMultiComBaseInfoSettingPage), new UIPropertyMetadata(0));

        /// <summary>
        /// Stored in the device structure as a UInt16 of 1 or 0.
        /// </summary>
        public bool IsAutoUploadData
        {
            get { return (bool)GetValue(IsAutoUploadDataProperty); }
            set { SetValue(IsAutoUploadDataProperty, value); }
        }
        public readonly static DependencyProperty IsAutoUploadDataProperty =
            DependencyProperty.Register("IsAutoUploadData", typeof(bool), typeof(DeviceMultiComBaseInfoSettingPage), new UIPropertyMetadata(false));

        /// <summary>
        /// Kept as text for editing; ExitPage accepts only whole numbers from 1 to 255.
        /// </summary>
        public string DeviceID
        {
            get { return (string)GetValue(DeviceIDProperty); }
            set { SetValue(DeviceIDProperty, value); }
        }
        public readonly static DependencyProperty DeviceIDProperty =
            DependencyProperty.Register("DeviceID", typeof(string), typeof(DeviceMultiComBaseInfoSettingPage));

        public string DeviceName
        {
            get { return (string)GetValue(DeviceNameProperty); }
            set { SetValue(DeviceNameProperty, value); }
        }
        public readonly static DependencyProperty DeviceNameProperty =
            DependencyProperty.Register("DeviceName", typeof(string), typeof(DeviceMultiComBaseInfoSettingPage), new UIPropertyMetadata(""));

        //工作模式 0-社区服务器    1-智能机
        public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, string>> WorkTypeList
        {
            get { return (System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, string>>)GetValue(WorkTypeListProperty); }
            set { SetValue(WorkTypeListProperty, value); }
        }
        /// <summary>
        /// Init fills this with the two work-type choices, keys 0 and 1, for the template to show
        /// as a selection list.
        /// </summary>
        public readonly static DependencyProperty WorkTypeListProperty =
            DependencyProperty.Register("WorkTypeList", typeof(System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, string>>), typeof(DeviceMultiComBaseInfoSettingPage), new UIPropertyMetadata(null));


        /// <summary>
        /// Fills the read-only identity fields from the search result: the numeric model becomes
        /// its display string, the MAC bytes become text and each version number becomes a version
        /// string. It then applies the style and leaves control wiring to Loaded, because the
        /// template's parts do not exist yet at this point.
        /// </summary>
        public DeviceMultiComBaseInfoSettingPage(DeviceSettingConfigInfo configInfo, SearchNetworkDeviceInfo deviceInfo)
        {
            DeviceModel = VCom.Windows.Common.DeviceModelManager.Single.GetDeviceModelString((int)deviceInfo.dwModel);

            MAC = VCom.Windows.Common.DeviceDataParse.BytesToMACString(deviceInfo.byMac);
            MainVersion = VCom.Windows.Common.DeviceDataParse.UShortToVersionString(deviceInfo.wVersion1);
            SubVersion = VCom.Windows.Common.DeviceDataParse.UShortToVersionString(deviceInfo.wVersion2);

            // Applying the style here sets the template that the Loaded handler searches by name.
            Init(configInfo.NetWorkConfigInfo.StyleFile, configInfo.NetWorkConfigInfo.StyleKey);

            this.Loaded += new RoutedEventHandler(DeviceMultiComBaseInfoSettingPage_Loaded);
        }

        /// <summary>
        /// Runs on each Loaded until the template has been applied and contains txtPassword, and
        /// only then unsubscribes, so an early Loaded without a template is retried later. If the
        /// password box is never found, the button and the IP editor bindings are never set up
        /// either.
        /// </summary>
        void DeviceMultiComBaseInfoSettingPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Template == null)
                return;

            PasswordBox pwdBx = this.Template.FindName("txtPassword", this) as PasswordBox;
            if (pwdBx == null)
                return;

            // Unsubscribing before wiring stops a later Loaded, such as when the page is shown
            // again, from adding a second Click handler.
            this.Loaded -= DeviceMultiComBaseInfoSettingPage_Loaded;
            m_PasswordBox = pwdBx;
            Button btn = this.Template.FindName("btnLocalIP", this) as Button;
            if (btn != null)
            {
                btn.Click += new RoutedEventHandler(btnLocalIP_Click);
            }

            // Links each IP editor in the template to the matching property, so values set by
            // EnterPage appear in the editor and edits flow back for ExitPage to check.
            SetIPControlBinding("txtIPAddress", "IPAddress");
            SetIPControlBinding("txtMask", "Mask");
            SetIPControlBinding("txtGateway", "GateWay");
            SetIPControlBinding("txtDnsServerIP", "DnsServer");
        }

        /// <summary>
        /// Puts the first IPv4 address among this host's addresses into ServerName, skipping IPv6
        /// ones. If there is none or the lookup throws, ServerName keeps its value and nothing is
        /// shown to the user.
        /// </summary>
        void btnLocalIP_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Net.IPAddress[] ipaddrs = System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName());
                if (ipaddrs != null && ipaddrs.Length > 0)
                {
                    foreach (System.Net.IPAddress ipaddr in ipaddrs)
                    {
                        if (ipaddr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            ServerName = ipaddr.ToString();
                            break;
                        }
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Binds the Value of the named IPEditor in the template to the property called
        /// propertyName on this page. The source is set to this page directly, so the binding does
        /// not depend on the DataContext. Does nothing if there is no template or the control is
        /// absent or of another type.
        /// </summary>
        void SetIPControlBinding(string ctrlName, string propertyName)
        {
            if (this.Template == null)
                return;

            VCom.Windows.Controls.Editor.IPEditor ip = this.Template.FindName(ctrlName, this) as VCom.Windows.Controls.Editor.IPEditor;
            if (ip != null)
            {
                Binding bind = new Binding(propertyName);
                bind.Source = this;
                ip.SetBinding(VCom.Windows.Controls.Editor.IPEditor.ValueProperty, bind);
            }
        }


        /// <summary>
        /// Loads the style only when the file exists, so a missing file leaves the default look and
        /// none of the template controls. Then builds the work-type list shown to the user.
        /// </summary>
        void Init(string styleFile, string styleKey)
        {
            if (System.IO.File.Exists(styleFile))
            {
                this.Style = DeviceFieldValueParse.Single.LoadStyle(styleFile, styleKey);
            }

            System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, string>> list = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, string>>();
            list.Add(new System.Collections.Generic.KeyValuePair<int, string>(0, "服务器模式"));
            list.Add(new System.Collections.Generic.KeyValuePair<int, string>(1, "客户端模式"));
            this.WorkTypeList = list;
        }

        #region IWizardContent 成员
        /// <summary>
        /// Copies the device's communication structure into the page properties. The initiator must
        /// be a DeviceParam, because the cast throws for any other type, and a null initiator
        /// leaves the fields unchanged. Always returns true, so entering never blocks the wizard.
        /// </summary>
        public bool EnterPage(object initiator)
        {
            if (initiator != null)
            {
                DeviceParam param = (DeviceParam)initiator;

                //显示通讯配置信息
                int ipOffset = 0;
                // The offset is passed by ref and reset to 0 before each conversion, so every
                // address is read from the start of its own byte array.
                this.IPAddress = VCom.Windows.Common.DeviceDataParse.BytesToIPString(param.DeviceMultiComStruct.IPAddr, ref ipOffset);
                ipOffset = 0;
                this.ListenPort = param.DeviceMultiComStruct.ListenPort.ToString();
                this.Mask = VCom.Windows.Common.DeviceDataParse.BytesToIPString(param.DeviceMultiComStruct.Mask, ref ipOffset);
                ipOffset = 0;
                this.GateWay = VCom.Windows.Common.DeviceDataParse.BytesToIPString(param.DeviceMultiComStruct.GateWay, ref ipOffset);
                ipOffset = 0;
                // A nonzero integer becomes true and zero becomes false.
                this.IsAutoIP = Convert.ToBoolean(param.DeviceMultiComStruct.AutoIPAddress);
                this.ServerName = param.DeviceMultiComStruct.ServerName;
                this.ServerPort = param.DeviceMultiComStruct.ServerPort.ToString();
                this.DnsServer = VCom.Windows.Common.DeviceDataParse.BytesToIPString(param.DeviceMultiComStruct.DnsServer, ref ipOffset);
                this.WorkType = param.DeviceMultiComStruct.WorkType;
                this.IsAutoUploadData = Convert.ToBoolean(param.DeviceMultiComStruct.AutoUploadData);
                this.DeviceID = param.DeviceMultiComStruct.DeviceId.ToString();
                this.DeviceName = param.DeviceMultiComStruct.Name;
            }
            return true;
        }

        /// <summary>
        /// Checks every field and, only when all pass, writes them into the DeviceParam's structure
        /// and returns true. A failed check shows a message and returns false with the structure
        /// untouched. A null dataAccepter returns false without any check.
        /// </summary>
        public bool ExitPage(object dataAccepter)
        {
            if (dataAccepter != null)
            {
                #region verify
                DeviceParam param = (DeviceParam)dataAccepter;

                // An empty password box, or no password box at all, gives a password of 0. Any
                // text must parse as an unsigned 32-bit number, so 1234 is accepted while abc or
                // -1 is rejected.
                UInt32 devicePassword = 0;
                if (m_PasswordBox != null)
                {
                    if (!string.IsNullOrEmpty(m_PasswordBox.Password))
                    {
                        if (UInt32.TryParse(m_PasswordBox.Password, out devicePassword) == false)
                        {
                            UiMessageBox.ShowDialog("设置密码输入不正确!");
                            return false;
                        }
                    }
                }

                // Each address is converted to bytes now so that a bad one stops the exit before
                // anything is written; null from GetIPAddressBytes marks the input as invalid.
                byte[] ip = this.GetIPAddressBytes(this.IPAddress);
                if (ip == null)
                {
                    UiMessageBox.ShowDialog("IP地址输入不正确!");
                    return false;
                }

                byte[] mask = this.GetIPAddressBytes(this.Mask);
                if (mask == null)
                {
                    UiMessageBox.ShowDialog("子网掩码输入不正确!");
                    return false;
                }

                byte[] gateWay = this.GetIPAddressBytes(this.GateWay);
                if (gateWay == null)
                {
                    UiMessageBox.ShowDialog("网关地址输入不正确!");
                    return false;
                }

                byte[] dnsServer = this.GetIPAddressBytes(this.DnsServer);
                if (dnsServer == null)
                {
                    UiMessageBox.ShowDialog("DNS服务器输入不正确!");
                    return false;
                }

                UInt32 listenPort = 0;
                UInt32 serverPort = 0;
                UInt16 deviceID = 0;
                #region 输入检验
                // The listen port is required for work type 0. For type 1 it is optional but still
                // range-checked when filled in. Text that does not parse becomes 0 and so fails
                // the 1 to 65535 check: 'abc' gives 0 and a message, while '8080' passes.
                if (WorkType == 0 && String.IsNullOrEmpty(this.ListenPort.Trim()))//社区服务器
                {
                    VCom.Windows.UiMessageBox.ShowDialog("请输入监听端口!");
                    return false;
                }
                if (!String.IsNullOrEmpty(this.ListenPort.Trim()))
                {
                    if (UInt32.TryParse(this.ListenPort.Trim(), out listenPort) == false)
                    {
                        listenPort = 0;
                    }
                    if (listenPort < 1 || listenPort > 65535)
                    {
                        VCom.Windows.UiMessageBox.ShowDialog("监听端口不正确，范围是：1~65535!");
                        return false;
                    }
                }

                // The server port is required for work type 1 and must be 1 to 65535. Under type 0
                // an out-of-range or non-numeric value is not an error and the port already in the
                // structure is kept, so '70000' leaves the old port. An empty server port is
                // written as 0.
                if (WorkType == 1 && String.IsNullOrEmpty(this.ServerPort.Trim()))//智能机
                {
                    VCom.Windows.UiMessageBox.ShowDialog("请输入服务器端口!");
                    return false;
                }
                if (!String.IsNullOrEmpty(this.ServerPort.Trim()))
                {
                    if (UInt32.TryParse(this.ServerPort.Trim(), out serverPort) == false)
                    {
                        serverPort = 0;
                    }
                    if (serverPort < 1 || serverPort > 65535)
                    {
                        if (WorkType == 0)//服务器端口不正确，取原来值
                        {
                            serverPort = param.DeviceMultiComStruct.ServerPort;
                        }
                        else
                        {
                            VCom.Windows.UiMessageBox.ShowDialog("服务器端口不正确，范围是：1~65535!");
                            return false;
                        }
                    }
                }
                #endregion

                // The ID is parsed as UInt16 but limited to 1 to 255. '300' parses yet fails the
                // range check, '70000' fails parsing, and both show the same message; an empty ID
                // is refused with its own message.
                if (!String.IsNullOrEmpty(this.DeviceID.Trim()))
                {
                    if (UInt16.TryParse(this.DeviceID.Trim(), out deviceID) == false)
                    {
                        VCom.Windows.UiMessageBox.ShowDialog("设备ID不正确，范围是：1~255!");
                        return false;
                    }
                    if (deviceID < 1 || deviceID > 255)
                    {
                        VCom.Windows.UiMessageBox.ShowDialog("设备ID不正确，范围是：1~255!");
                        return false;
                    }
                }
                else
                {
                    VCom.Windows.UiMessageBox.ShowDialog("设备ID不能为空!");
                    return false;
                }
                #endregion
                // All writes come after the checks, so a rejected exit never leaves the structure
                // partly updated. The two flags are stored as 1 or 0.
                param.DeviceMultiComStruct.Password = devicePassword;
                param.DeviceMultiComStruct.IPAddr = ip;
                param.DeviceMultiComStruct.ListenPort = listenPort;
                param.DeviceMultiComStruct.Mask = mask;
                param.DeviceMultiComStruct.GateWay = gateWay;
                param.DeviceMultiComStruct.AutoIPAddress = Convert.ToInt32(this.IsAutoIP);
                param.DeviceMultiComStruct.ServerName = this.ServerName;
                param.DeviceMultiComStruct.ServerPort = serverPort;
                param.DeviceMultiComStruct.DnsServer = dnsServer;
                param.DeviceMultiComStruct.WorkType = this.WorkType;
                param.DeviceMultiComStruct.AutoUploadData = Convert.ToUInt16(this.IsAutoUploadData);
                param.DeviceMultiComStruct.DeviceId = deviceID;
                param.DeviceMultiComStruct.Name = this.DeviceName;

                dataAccepter = param;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the converter's byte array for the text, or null if the conversion throws, which
        /// callers treat as invalid input.
        /// </summary>
        private byte[] GetIPAddressBytes(string ip)
        {
            byte[] data = null;
            try
            {
                data = VCom.Windows.Common.DeviceDataParse.IPStringToBytes(ip);
            }
            catch
            {
                data = null;
            }
            return data;
        }

        #endregion
    }
}
