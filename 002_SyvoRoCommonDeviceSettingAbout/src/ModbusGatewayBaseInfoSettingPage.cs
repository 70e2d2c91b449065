/*
 * WPF page for a Modbus gateway's network settings, with dependency properties that a style
 * template binds to. The constructor fills the read-only identity fields from the search result
 * and loads the style. A LayoutUpdated handler then waits until the template is applied, keeps its
 * password box, wires the local IP button and binds the IP editors in code. EnterPage copies a
 * ModbusGatewayDeviceParam's DeviceStruct into string properties. ExitPage checks the fields in a
 * fixed order, shows a message and returns false at the first bad one, and writes back to the
 * struct only when every check passes. WorkType 0 is server mode and 1 is client mode; it decides
 * which port is required and whether the server fields are shown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using VCom.Windows.Controls.Editor;
using System.Net.NetworkInformation;
using System.Net;
using VCom.Windows.Common;
using VCom.Windows;
using System.Net.Sockets;

namespace SyvoRo.Common.DeviceSettingAbout
{
    public class ModbusGatewayBaseInfoSettingPage : UserControl, IWizardContent
    {
        /// <summary>
        /// Null until the template has been found; while null, ExitPage treats the password as
        /// empty and writes 0.
        /// </summary>
        private PasswordBox m_PasswordBox;

        public ModbusGatewayBaseInfoSettingPage(DeviceSettingConfigInfo configInfo, VCom.DeviceAPI.SearchNetworkDeviceInfo deviceInfo)
        {
            // Model, MAC and both versions come from the search result and are only shown, never
            // written back by ExitPage.
            DeviceModel = VCom.Windows.Common.DeviceModelManager.Single.GetDeviceModelString((int)deviceInfo.dwModel);
            MAC = VCom.Windows.Common.DeviceDataParse.BytesToMACString(deviceInfo.byMac);
            MainVersion = VCom.Windows.Common.DeviceDataParse.UShortToVersionString(deviceInfo.wVersion1);
            SubVersion = VCom.Windows.Common.DeviceDataParse.UShortToVersionString(deviceInfo.wVersion2);
            Init(configInfo.NetWorkConfigInfo.StyleFile, configInfo.NetWorkConfigInfo.StyleKey);
            // LayoutUpdated fires on every layout pass, so the handler removes itself once the
            // template parts are found and the wiring happens once.
            this.LayoutUpdated += new EventHandler(ModbusGatewayBaseInfoSettingPage_LayoutUpdated);
        }

        void ModbusGatewayBaseInfoSettingPage_LayoutUpdated(object sender, EventArgs e)
        {
            if (Template != null)
            {
                // If the template has no txtPassword box, the handler stays subscribed and
                // searches again on every layout pass.
                PasswordBox pb = Template.FindName("txtPassword", this) as PasswordBox;
                if (pb != null)
                {
                    // Removing with a new delegate instance works because delegates compare equal
                    // when target and method match.
                    LayoutUpdated -= new EventHandler(ModbusGatewayBaseInfoSettingPage_LayoutUpdated);
                    m_PasswordBox = pb;
                    Button localIPButton = Template.FindName("btnLocalIP", this) as Button;
                    if (localIPButton != null)
                    {
                        localIPButton.Click += new RoutedEventHandler(btnLocalIP_Click);
                    }
                    // The path names must match the registered property names exactly, for example
                    // "GateWay" with a capital W.
                    SetIPControlBinding("txtIPAddress", "IPAddress");
                    SetIPControlBinding("txtMask", "Mask");
                    SetIPControlBinding("txtGateway", "GateWay");
                    SetIPControlBinding("txtDnsServerIP", "DnsServer");
                }
            }
        }

        /// <summary>
        /// Fills ServerName with the first IPv4 address of the local host, skipping IPv6 entries;
        /// if there is none, or the lookup throws, ServerName is left unchanged.
        /// </summary>
        void btnLocalIP_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 获取本地的IP地址
                IPAddress[] addressList = Dns.GetHostAddresses(Dns.GetHostName());
                if (addressList != null && addressList.Length > 0)
                {
                    foreach (IPAddress vCurIP in addressList)
                    {
                        if (vCurIP.AddressFamily == AddressFamily.InterNetwork)
                        {
                            ServerName = vCurIP.ToString();
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Binds an IPEditor's Value two ways to one of this page's properties; it silently does
        /// nothing if the template has no control of that name or it is not an IPEditor.
        /// </summary>
        private void SetIPControlBinding(string ctrlName, string propertyName)
        {
            if (Template != null)
            {
                IPEditor ipEditor = Template.FindName(ctrlName, this) as IPEditor;
                if (ipEditor != null)
                {
                    Binding ipBinding = new Binding(propertyName);
                    ipBinding.Source = this;
                    ipEditor.SetBinding(IPEditor.ValueProperty, ipBinding);
                }
            }
        }

        /// <summary>
        /// The style is applied only if the file exists, but the work type list is set either way
        /// so the selector always offers 0 and 1.
        /// </summary>
        private void Init(string styleFile, string styleKey)
        {
            if (System.IO.File.Exists(styleFile))
            {
                this.Style = DeviceFieldValueParse.Single.LoadStyle(styleFile, styleKey);
            }

            List<KeyValuePair<int, string>> workTypeList = new List<KeyValuePair<int, string>>();
            workTypeList.Add(new KeyValuePair<int, string>(0, "服务器模式"));
            workTypeList.Add(new KeyValuePair<int, string>(1, "客户端模式"));
            this.WorkTypeList = workTypeList;
        }

        /// <summary>
        /// The cast throws if initiator is not a ModbusGatewayDeviceParam; a null initiator leaves
        /// all fields as they are, and the method always returns true.
        /// </summary>
        public bool EnterPage(object initiator)
        {
            if (initiator != null)
            {
                ModbusGatewayDeviceParam param = (ModbusGatewayDeviceParam)initiator;

                // pos is passed by ref, so it is reset to 0 before each address conversion to read
                // every array from its start.
                int pos = 0;
                this.IPAddress = DeviceDataParse.BytesToIPString(param.DeviceStruct.IPAddr, ref pos);
                pos = 0;
                this.ListenPort = param.DeviceStruct.ListenPort.ToString();
                this.Mask = DeviceDataParse.BytesToIPString(param.DeviceStruct.Mask, ref pos);
                pos = 0;
                this.GateWay = DeviceDataParse.BytesToIPString(param.DeviceStruct.GateWay, ref pos);
                pos = 0;
                // Any nonzero AutoIPAddress value becomes true.
                this.IsAutoIP = Convert.ToBoolean(param.DeviceStruct.AutoIPAddress);
                this.ServerName = param.DeviceStruct.ServerName;
                this.ServerPort = param.DeviceStruct.ServerPort.ToString();
                this.DnsServer = DeviceDataParse.BytesToIPString(param.DeviceStruct.DnsServer, ref pos);

                this.WorkType = param.DeviceStruct.WorkType;
                this.DeviceID = param.DeviceStruct.DeviceId.ToString();
                this.DeviceName = param.DeviceStruct.Name;
            }

            return true;
        }

        /// <summary>
        /// Checks password, IP, mask, gateway, DNS, listen port, server port and device ID in that
        /// order; a null dataAccepter returns false without a message.
        /// </summary>
        public bool ExitPage(object dataAccepter)
        {
            if (dataAccepter != null)
            {
                ModbusGatewayDeviceParam param = (ModbusGatewayDeviceParam)dataAccepter;
                uint password = 0;

                // An empty password is allowed and stored as 0, but text that is not a uint, such
                // as "abc" or "-1", is rejected.
                if (m_PasswordBox != null && !string.IsNullOrEmpty(m_PasswordBox.Password)
                    && !uint.TryParse(m_PasswordBox.Password, out password))
                {
                    UiMessageBox.ShowDialog("设置密码输入不正确!");
                    return false;
                }

                // Each address goes through GetIPAddressBytes, whose null result marks text that
                // could not be converted.
                byte[] ipBytes = GetIPAddressBytes(this.IPAddress);

                if (ipBytes == null)
                {
                    UiMessageBox.ShowDialog("IP地址输入不正确!");
                    return false;
                }

                byte[] maskBytes = GetIPAddressBytes(this.Mask);

                if (maskBytes == null)
                {
                    UiMessageBox.ShowDialog("子网掩码输入不正确!");
                    return false;
                }

                byte[] gateWayBytes = GetIPAddressBytes(this.GateWay);

                if (gateWayBytes == null)
                {
                    UiMessageBox.ShowDialog("网关地址输入不正确!");
                    return false;
                }

                byte[] dnsServerBytes = GetIPAddressBytes(this.DnsServer);
                if (dnsServerBytes == null)
                {
                    UiMessageBox.ShowDialog("DNS服务器输入不正确!");
                    return false;
                }

                uint listenPort = 0;
                uint serverPort = 0;
                ushort deviceId = 0;

                // A listen port is required in server mode (WorkType 0); in client mode it may be
                // empty and is then stored as 0.
                if (this.WorkType == 0 && string.IsNullOrEmpty(this.ListenPort.Trim()))
                {
                    UiMessageBox.ShowDialog("请输入监听端口!");
                    return false;
                }

                // A listen port that is given must be 1 to 65535: "abc" becomes 0 and "70000"
                // parses but is out of range, so both are rejected.
                if (!string.IsNullOrEmpty(this.ListenPort.Trim()))
                {
                    if (!uint.TryParse(this.ListenPort.Trim(), out listenPort))
                    {
                        listenPort = 0;
                    }

                    if (listenPort < 1 || listenPort > 65535)
                    {
                        UiMessageBox.ShowDialog("监听端口不正确，范围是：1~65535!");
                        return false;
                    }
                }

                // A server port is required in client mode (WorkType 1).
                if (this.WorkType == 1 && string.IsNullOrEmpty(this.ServerPort.Trim()))
                {
                    UiMessageBox.ShowDialog("请输入服务器端口!");
                    return false;
                }

                if (!string.IsNullOrEmpty(this.ServerPort.Trim()))
                {
                    if (!uint.TryParse(this.ServerPort.Trim(), out serverPort))
                    {
                        serverPort = 0;
                    }

                    // In server mode a bad server port is quietly replaced by the value already in
                    // the struct, so "0" keeps the old port; in client mode it is rejected.
                    if (serverPort < 1 || serverPort > 65535)
                    {
                        if (this.WorkType == 0)
                        {
                            serverPort = param.DeviceStruct.ServerPort;
                        }
                        else
                        {
                            UiMessageBox.ShowDialog("服务器端口不正确，范围是：1~65535!");
                            return false;
                        }
                    }
                }

                // The device ID is required and must be 1 to 255 even though it is parsed as a
                // ushort, so "300" parses but is rejected.
                if (!string.IsNullOrEmpty(this.DeviceID.Trim()))
                {
                    if (!ushort.TryParse(this.DeviceID.Trim(), out deviceId) || deviceId < 1 || deviceId > 255)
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

                // Reached only after every check has passed, so a rejected page leaves the struct
                // exactly as it was.
                param.DeviceStruct.Password = password;
                param.DeviceStruct.IPAddr = ipBytes;
                param.DeviceStruct.ListenPort = listenPort;
                param.DeviceStruct.Mask = maskBytes;
                param.DeviceStruct.GateWay = gateWayBytes;
                param.DeviceStruct.AutoIPAddress = Convert.ToInt32(this.IsAutoIP);
                param.DeviceStruct.ServerName = this.ServerName;
                param.DeviceStruct.ServerPort = serverPort;
                param.DeviceStruct.DnsServer = dnsServerBytes;
                param.DeviceStruct.WorkType = this.WorkType;
                param.DeviceStruct.DeviceId = deviceId;
                param.DeviceStruct.Name = this.DeviceName;

                dataAccepter = param;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Turns any exception from the conversion into null, so callers treat bad text as invalid
        /// input instead of crashing.
        /// </summary>
        private byte[] GetIPAddressBytes(string ip)
        {
            byte[] ipBytes = null;

            try
            {
                ipBytes = DeviceDataParse.IPStringToBytes(ip);
            }
            catch
            {
                ipBytes = null;
            }

            return ipBytes;
        }


        #region 属性

        /// <summary>
        /// These wrappers read and write the dependency properties below, so the code and the
        /// template bindings share the same values.
        /// </summary>
        public string DeviceModel
        {
            get { return (string)GetValue(ModbusGatewayBaseInfoSettingPage.DeviceModelProperty); }
            set { SetValue(ModbusGatewayBaseInfoSettingPage.DeviceModelProperty, value); }
        }

        public string MAC
        {
            get { return (string)GetValue(ModbusGatewayBaseInfoSettingPage.MACProperty); }
            set { SetValue(ModbusGatewayBaseInfoSettingPage.MACProperty, value); }
        }

        public string MainVersion
        {
            get { return (string)GetValue(ModbusGatewayBaseInfoSettingPage.MainVersionProperty); }
            set { SetValue(ModbusGatewayBaseInfoSettingPage.MainVersionProperty, value); }
        }

        public string SubVersion
        {
            get { return (string)GetValue(ModbusGatewayBaseInfoSettingPage.SubVersionProperty); }
            set { SetValue(ModbusGatewayBaseInfoSettingPage.SubVersionProperty, value); }
        }

        public string IPAddress
        {
            get { return (string)GetValue(ModbusGatewayBaseInfoSettingPage.IPAddressProperty); }
            set { SetValue(ModbusGatewayBaseInfoSettingPage.IPAddressProperty, value); }
        }

        public string ListenPort
        {
            get { return (string)GetValue(ModbusGatewayBaseInfoSettingPage.ListenPortProperty); }
            set { SetValue(ModbusGatewayBaseInfoSettingPage.ListenPortProperty, value); }
        }

        public string Mask
        {
            get { return (string)GetValue(ModbusGatewayBaseInfoSettingPage.MaskProperty); }
            set { SetValue(ModbusGatewayBaseInfoSettingPage.MaskProperty, value); }
        }

        public string GateWay
        {
            get { return (string)GetValue(ModbusGatewayBaseInfoSettingPage.GateWayProperty); }
            set { SetValue(ModbusGatewayBaseInfoSettingPage.GateWayProperty, value); }
        }

        /// <summary>
        /// Written to the struct as 1 for true and 0 for false.
        /// </summary>
        public bool IsAutoIP
        {
            get { return (bool)GetValue(ModbusGatewayBaseInfoSettingPage.IsAutoIPProperty); }
            set { SetValue(ModbusGatewayBaseInfoSettingPage.IsAutoIPProperty, value); }
        }

        public string ServerName
        {
            get { return (string)GetValue(ModbusGatewayBaseInfoSettingPage.ServerNameProperty); }
            set { SetValue(ModbusGatewayBaseInfoSettingPage.ServerNameProperty, value); }
        }

        public string ServerPort
        {
            get { return (string)GetValue(ModbusGatewayBaseInfoSettingPage.ServerPortProperty); }
            set { SetValue(ModbusGatewayBaseInfoSettingPage.ServerPortProperty, value); }
        }

        public string DnsServer
        {
            get { return (string)GetValue(ModbusGatewayBaseInfoSettingPage.DnsServerProperty); }
            set { SetValue(ModbusGatewayBaseInfoSettingPage.DnsServerProperty, value); }
        }

        /// <summary>
        /// 0 means server mode and 1 means client mode, as listed in WorkTypeList; setting a new
        /// value runs the visibility callback.
        /// </summary>
        public int WorkType
        {
            get { return (int)GetValue(ModbusGatewayBaseInfoSettingPage.WorkTypeProperty); }
            set { SetValue(ModbusGatewayBaseInfoSettingPage.WorkTypeProperty, value); }
        }

        public string DeviceID
        {
            get { return (string)GetValue(ModbusGatewayBaseInfoSettingPage.DeviceIDProperty); }
            set { SetValue(ModbusGatewayBaseInfoSettingPage.DeviceIDProperty, value); }
        }

        public string DeviceName
        {
            get { return (string)GetValue(ModbusGatewayBaseInfoSettingPage.DeviceNameProperty); }
            set { SetValue(ModbusGatewayBaseInfoSettingPage.DeviceNameProperty, value); }
        }

        public List<KeyValuePair<int, string>> WorkTypeList
        {
            get { return (List<KeyValuePair<int, string>>)GetValue(ModbusGatewayBaseInfoSettingPage.WorkTypeListProperty); }
            set { SetValue(ModbusGatewayBaseInfoSettingPage.WorkTypeListProperty, value); }
        }

        /// <summary>
        /// Starts as Visible and is recomputed only by the WorkType change callback.
        /// </summary>
        public Visibility ServerArgsVisibility
        {
            get { return (Visibility)GetValue(ModbusGatewayBaseInfoSettingPage.ServerArgsVisibilityProperty); }
            set { SetValue(ModbusGatewayBaseInfoSettingPage.ServerArgsVisibilityProperty, value); }
        }

        /// <summary>
        /// A plain property, not a dependency property, so bindings are not notified when it
        /// changes.
        /// </summary>
        public string WizardContentTitle { get; set; }

        #endregion

        #region DependencyProperty

        /// <summary>
        /// Most string properties default to "", but ListenPort, ServerPort and DeviceID have no
        /// default and start as null.
        /// </summary>
        public static readonly DependencyProperty DeviceModelProperty = DependencyProperty.Register("DeviceModel", typeof(string), typeof(ModbusGatewayBaseInfoSettingPage), new UIPropertyMetadata(""));
        public static readonly DependencyProperty MACProperty = DependencyProperty.Register("MAC", typeof(string), typeof(ModbusGatewayBaseInfoSettingPage), new UIPropertyMetadata(""));
        public static readonly DependencyProperty MainVersionProperty = DependencyProperty.Register("MainVersion", typeof(string), typeof(ModbusGatewayBaseInfoSettingPage), new UIPropertyMetadata(""));
        public static readonly DependencyProperty SubVersionProperty = DependencyProperty.Register("SubVersion", typeof(string), typeof(ModbusGatewayBaseInfoSettingPage), new UIPropertyMetadata(""));
        public static readonly DependencyProperty IPAddressProperty = DependencyProperty.Register("IPAddress", typeof(string), typeof(ModbusGatewayBaseInfoSettingPage), new UIPropertyMetadata(""));
        public static readonly DependencyProperty ListenPortProperty = DependencyProperty.Register("ListenPort", typeof(string), typeof(ModbusGatewayBaseInfoSettingPage));
        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register("Mask", typeof(string), typeof(ModbusGatewayBaseInfoSettingPage), new UIPropertyMetadata(""));
        public static readonly DependencyProperty GateWayProperty = DependencyProperty.Register("GateWay", typeof(string), typeof(ModbusGatewayBaseInfoSettingPage), new UIPropertyMetadata(""));
        public static readonly DependencyProperty IsAutoIPProperty = DependencyProperty.Register("IsAutoIP", typeof(bool), typeof(ModbusGatewayBaseInfoSettingPage), new UIPropertyMetadata(false));
        public static readonly DependencyProperty ServerNameProperty = DependencyProperty.Register("ServerName", typeof(string), typeof(ModbusGatewayBaseInfoSettingPage), new UIPropertyMetadata(""));
        public static readonly DependencyProperty ServerPortProperty = DependencyProperty.Register("ServerPort", typeof(string), typeof(ModbusGatewayBaseInfoSettingPage));
        public static readonly DependencyProperty DnsServerProperty = DependencyProperty.Register("DnsServer", typeof(string), typeof(ModbusGatewayBaseInfoSettingPage), new UIPropertyMetadata(""));
        /// <summary>
        /// Runs only when WorkType actually changes: 1 shows the server fields and any other value,
        /// such as 0, collapses them.
        /// </summary>
        public static readonly DependencyProperty WorkTypeProperty = DependencyProperty.Register("WorkType", typeof(int), typeof(ModbusGatewayBaseInfoSettingPage), new UIPropertyMetadata(0, new PropertyChangedCallback((obj, args) =>
        {
            ModbusGatewayBaseInfoSettingPage gatewayPage = obj as ModbusGatewayBaseInfoSettingPage;

            if (gatewayPage != null)
            {
                if (gatewayPage.WorkType == 1)
                {
                    gatewayPage.ServerArgsVisibility = Visibility.Visible;
                }
                else
                {
                    gatewayPage.ServerArgsVisibility = Visibility.Collapsed;
                }
            }
        })));
        public static readonly DependencyProperty DeviceIDProperty = DependencyProperty.Register("DeviceID", typeof(string), typeof(ModbusGatewayBaseInfoSettingPage));
        public static readonly DependencyProperty DeviceNameProperty = DependencyProperty.Register("DeviceName", typeof(string), typeof(ModbusGatewayBaseInfoSettingPage), new UIPropertyMetadata(""));
        /// <summary>
        /// Null until Init fills in the two work types.
        /// </summary>
        public static readonly DependencyProperty WorkTypeListProperty = DependencyProperty.Register("WorkTypeList", typeof(List<KeyValuePair<int, string>>), typeof(ModbusGatewayBaseInfoSettingPage), new UIPropertyMetadata(null));
        public static readonly DependencyProperty ServerArgsVisibilityProperty = DependencyProperty.Register("ServerArgsVisibility", typeof(Visibility), typeof(ModbusGatewayBaseInfoSettingPage), new UIPropertyMetadata(Visibility.Visible));

        #endregion
    }
}
