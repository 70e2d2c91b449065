/*
 * Shows a network device's identity and edits its network and server settings as one page of a WPF
 * wizard. The constructor fills the identity fields from a device search result and applies a
 * style. After the page loads, it finds named template parts: two password boxes, a button, and IP
 * editors bound to this page's properties. EnterPage copies a DeviceParam's CustomAStruct into the
 * dependency properties as text. ExitPage checks each field, stops at the first bad one with a
 * message box, then writes converted values, a timestamp, a local MAC and an AES-encrypted numeric
 * password back into that struct.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using VCom.Windows;
using VCom.DeviceAPI;
using System.Net;
using VCom.Windows.Common;
using WelneTro;
using VCom.Windows.Controls.Editor;
using WelneTro.Utility.MultiLanguage;
using System.Net.Sockets;
using System.IO;
using System.Security.Cryptography;

namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// The page keeps no copy of the DeviceParam between EnterPage and ExitPage. Edits live only in
    /// the dependency properties below and in the two password boxes captured when the page loads.
    /// </summary>
    public class CustomABaseInfoSettingPage : UserControl, IWizardContent
    {
        /// <summary>
        /// 设备型号
        /// </summary>
        public static readonly DependencyProperty DeviceModelProperty = System.Windows.DependencyProperty.Register("DeviceModel", typeof(string), typeof(CustomABaseInfoSettingPage), new System.Windows.UIPropertyMetadata(""));
        /// <summary>
        /// Mac地址
        /// </summary>
        public static readonly DependencyProperty MACProperty = System.Windows.DependencyProperty.Register("MAC", typeof(string), typeof(CustomABaseInfoSettingPage), new System.Windows.UIPropertyMetadata(""));
        /// <summary>
        /// 软件主版本
        /// </summary>
        public static readonly DependencyProperty MainVersionProperty = System.Windows.DependencyProperty.Register("MainVersion", typeof(string), typeof(CustomABaseInfoSettingPage), new System.Windows.UIPropertyMetadata(""));
        /// <summary>
        /// 软件子版本
        /// </summary>
        public static readonly DependencyProperty SubVersionProperty = System.Windows.DependencyProperty.Register("SubVersion", typeof(string), typeof(CustomABaseInfoSettingPage), new System.Windows.UIPropertyMetadata(""));
        /// <summary>
        /// 设备IP地址
        /// </summary>
        public static readonly DependencyProperty IPAddressProperty = System.Windows.DependencyProperty.Register("IPAddress", typeof(string), typeof(CustomABaseInfoSettingPage), new System.Windows.UIPropertyMetadata(""));
        /// <summary>
        /// 监听端口
        /// </summary>
        public static readonly DependencyProperty ListenPortProperty = System.Windows.DependencyProperty.Register("ListenPort", typeof(string), typeof(CustomABaseInfoSettingPage));
        /// <summary>
        /// 网络掩码
        /// </summary>
        public static readonly DependencyProperty MaskProperty = System.Windows.DependencyProperty.Register("Mask", typeof(string), typeof(CustomABaseInfoSettingPage), new System.Windows.UIPropertyMetadata(""));
        /// <summary>
        /// 网关IP地址
        /// </summary>
        public static readonly DependencyProperty GateWayProperty = System.Windows.DependencyProperty.Register("GateWay", typeof(string), typeof(CustomABaseInfoSettingPage), new System.Windows.UIPropertyMetadata(""));
        /// <summary>
        /// 是否自动获取IP
        /// </summary>
        public static readonly DependencyProperty IsAutoIPProperty = System.Windows.DependencyProperty.Register("IsAutoIP", typeof(bool), typeof(CustomABaseInfoSettingPage), new System.Windows.UIPropertyMetadata(false));
        /// <summary>
        /// 服务器名称
        /// </summary>
        public static readonly DependencyProperty ServerNameProperty = System.Windows.DependencyProperty.Register("ServerName", typeof(string), typeof(CustomABaseInfoSettingPage), new System.Windows.UIPropertyMetadata("10.1.2.132"));
        /// <summary>
        /// 服务器端口
        /// </summary>
        public static readonly DependencyProperty ServerPortProperty = System.Windows.DependencyProperty.Register("ServerPort", typeof(string), typeof(CustomABaseInfoSettingPage));
        /// <summary>
        /// DNS服务器
        /// </summary>
        public static readonly DependencyProperty DnsServerProperty = System.Windows.DependencyProperty.Register("DnsServer", typeof(string), typeof(CustomABaseInfoSettingPage), new System.Windows.UIPropertyMetadata(""));
        /// <summary>
        /// 服务器工作类型
        /// </summary>
        public static readonly DependencyProperty WorkTypeProperty = System.Windows.DependencyProperty.Register("WorkType", typeof(int), typeof(CustomABaseInfoSettingPage), new System.Windows.UIPropertyMetadata(0));
        /// <summary>
        /// 是否自动上传数据
        /// </summary>
        public static readonly DependencyProperty IsAutoUploadDataProperty = System.Windows.DependencyProperty.Register("IsAutoUploadData", typeof(bool), typeof(CustomABaseInfoSettingPage), new System.Windows.UIPropertyMetadata(false));
        /// <summary>
        /// 设备ID
        /// </summary>
        public static readonly DependencyProperty DeviceIDProperty = System.Windows.DependencyProperty.Register("DeviceID", typeof(string), typeof(CustomABaseInfoSettingPage));
        /// <summary>
        /// 设备名称
        /// </summary>
        public static readonly DependencyProperty DeviceNameProperty = System.Windows.DependencyProperty.Register("DeviceName", typeof(string), typeof(CustomABaseInfoSettingPage), new System.Windows.UIPropertyMetadata(""));
        /// <summary>
        /// 工作模式列表
        /// </summary>
        public static readonly DependencyProperty WorkTypeListProperty =  System.Windows.DependencyProperty.Register("WorkTypeList", typeof(List<KeyValuePair<int, string>>), typeof(CustomABaseInfoSettingPage), new System.Windows.UIPropertyMetadata(null));

        /// <summary>
        /// Set in the Loaded handler from the template part "txtPassword". It stays null if the
        /// template has no such part, and ExitPage then uses 0 as the password.
        /// </summary>
        private PasswordBox m_PasswordBox;
        /// <summary>
        /// Set in the Loaded handler from "txtEncryptPassword", whether or not "txtPassword" was
        /// found. When it is set, ExitPage requires a non-empty key from it.
        /// </summary>
        private PasswordBox m_EncryptPassword;

        /// <summary>
        /// 设备型号
        /// </summary>
        public string DeviceModel
        {
            get
            {
                return (string)this.GetValue(DeviceModelProperty);
            }
            set
            {
                this.SetValue(DeviceModelProperty, value);
            }
        }
        /// <summary>
        /// Mac地址
        /// </summary>
        public string MAC
        {
            get
            {
                return (string)this.GetValue(MACProperty);
            }
            set
            {
                this.SetValue(MACProperty, value);
            }
        }
        /// <summary>
        /// 软件主版本
        /// </summary>
        public string MainVersion
        {
            get
            {
                return (string)this.GetValue(MainVersionProperty);
            }
            set
            {
                this.SetValue(MainVersionProperty, value);
            }
        }
        /// <summary>
        /// 软件子版本
        /// </summary>
        public string SubVersion
        {
            get
            {
                return (string)this.GetValue(SubVersionProperty);
            }
            set
            {
                this.SetValue(SubVersionProperty, value);
            }
        }
        /// <summary>
        /// 设备IP地址
        /// </summary>
        public string IPAddress
        {
            get
            {
                return (string)this.GetValue(IPAddressProperty);
            }
            set
            {
                this.SetValue(IPAddressProperty, value);
            }
        }
        /// <summary>
        /// 监听端口
        /// </summary>
        public string ListenPort
        {
            // ListenPort is registered without metadata, so this returns null until EnterPage
            // assigns it.
            get
            {
                return (string)this.GetValue(ListenPortProperty);
            }
            set
            {
                this.SetValue(ListenPortProperty, value);
            }
        }
        /// <summary>
        /// 网络掩码
        /// </summary>
        public string Mask
        {
            get
            {
                return (string)this.GetValue(MaskProperty);
            }
            set
            {
                this.SetValue(MaskProperty, value);
            }
        }
        /// <summary>
        /// 网关IP地址
        /// </summary>
        public string GateWay
        {
            get
            {
                return (string)this.GetValue(GateWayProperty);
            }
            set
            {
                this.SetValue(GateWayProperty, value);
            }
        }
        /// <summary>
        /// 是否自动获取IP
        /// </summary>
        public bool IsAutoIP
        {
            get
            {
                return (bool)this.GetValue(IsAutoIPProperty);
            }
            set
            {
                this.SetValue(IsAutoIPProperty, value);
            }
        }
        /// <summary>
        /// 服务器名称
        /// </summary>
        public string ServerName
        {
            get
            {
                return (string)this.GetValue(ServerNameProperty);
            }
            set
            {
                this.SetValue(ServerNameProperty, value);
            }
        }
        /// <summary>
        /// 服务器端口
        /// </summary>
        public string ServerPort
        {
            get
            {
                // ServerPort is registered without metadata, so this returns null until EnterPage
                // assigns it.
                return (string)this.GetValue(ServerPortProperty);
            }
            set
            {
                this.SetValue(ServerPortProperty, value);
            }
        }
        /// <summary>
        /// DNS服务器
        /// </summary>
        public string DnsServer
        {
            get
            {
                return (string)this.GetValue(DnsServerProperty);
            }
            set
            {
                this.SetValue(DnsServerProperty, value);
            }
        }
        /// <summary>
        /// 服务器工作类型
        /// </summary>
        public int WorkType
        {
            get
            {
                return (int)this.GetValue(WorkTypeProperty);
            }
            set
            {
                this.SetValue(WorkTypeProperty, value);
            }
        }
        /// <summary>
        /// 是否自动上传数据
        /// </summary>
        public bool IsAutoUploadData
        {
            get
            {
                return (bool)this.GetValue(IsAutoUploadDataProperty);
            }
            set
            {
                this.SetValue(IsAutoUploadDataProperty, value);
            }
        }
        /// <summary>
        /// 设备ID
        /// </summary>
        public string DeviceID
        {
            get
            {
                // DeviceID is registered without metadata, so this returns null until EnterPage
                // assigns it.
                return (string)this.GetValue(DeviceIDProperty);
            }
            set
            {
                this.SetValue(DeviceIDProperty, value);
            }
        }
        /// <summary>
        /// 设备名称
        /// </summary>
        public string DeviceName
        {
            get
            {
                return (string)this.GetValue(DeviceNameProperty);
            }
            set
            {
                this.SetValue(DeviceNameProperty, value);
            }
        }
        /// <summary>
        /// 工作模式列表
        /// </summary>
        public List<KeyValuePair<int, string>> WorkTypeList
        {
            get
            {
                // Holds the pairs built in Init, where 0 and 1 are the WorkType values that
                // ExitPage tests.
                return (List<KeyValuePair<int, string>>)this.GetValue(WorkTypeListProperty);
            }
            set
            {
                this.SetValue(WorkTypeListProperty, value);
            }
        }

        /// <summary>
        /// The deviceInfo fields feed only the display properties (model, MAC, versions). The
        /// network fields come later, from the DeviceParam passed to EnterPage.
        /// </summary>
        public CustomABaseInfoSettingPage(DeviceSettingConfigInfo configInfo, SearchNetworkDeviceInfo deviceInfo)
        {
            //设置设备信息
            DeviceModel = DeviceModelManager.Single.GetDeviceModelString((int)deviceInfo.dwModel);
            // The raw MAC bytes and the two ushort version words are turned into display strings
            // by DeviceDataParse.
            MAC = DeviceDataParse.BytesToMACString(deviceInfo.byMac);
            MainVersion = DeviceDataParse.UShortToVersionString(deviceInfo.wVersion1);
            SubVersion = DeviceDataParse.UShortToVersionString(deviceInfo.wVersion2);

            // The style is applied here so that its template exists by the time the Loaded handler
            // searches it for named parts.
            Init(configInfo.NetWorkConfigInfo.StyleFile, configInfo.NetWorkConfigInfo.StyleKey);

            // Template parts can only be found after the template is applied, so wiring them waits
            // for Loaded.
            this.Loaded += new RoutedEventHandler(CustomABaseInfoSettingPage_Loaded);
        }

        /// <summary>
        /// 页面加载完成之后
        /// </summary>
        void CustomABaseInfoSettingPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Template.FindName looks parts up within this control's applied template, so a page
            // without a template wires nothing.
            if (this.Template != null)
            {
                PasswordBox passwordBox = this.Template.FindName("txtPassword", this) as PasswordBox;
                if (passwordBox != null)
                {
                    // The handler detaches only when "txtPassword" is found. With a template that
                    // lacks it, the handler runs again on every later Loaded event.
                    this.Loaded -= new RoutedEventHandler(CustomABaseInfoSettingPage_Loaded);

                    m_PasswordBox = passwordBox;

                    Button btnLocalIP = this.Template.FindName("btnLocalIP", this) as Button;
                    if (btnLocalIP != null)
                    {
                        // The button fills ServerName with this machine's IPv4 address (see
                        // btnLocalIP_Click).
                        btnLocalIP.Click += new RoutedEventHandler(btnLocalIP_Click);
                    }
                    // Each IP editor's Value is bound to the named page property. EnterPage sets
                    // these properties, and ExitPage reads them back through GetIPAddressBytes.
                    SetIPControlBinding("txtIPAddress", "IPAddress");
                    SetIPControlBinding("txtMask", "Mask");
                    SetIPControlBinding("txtGateway", "GateWay");
                    SetIPControlBinding("txtDnsServerIP", "DnsServer");
                }

                // This lookup sits outside the txtPassword check, so the key box can be captured
                // even when the password box is absent.
                PasswordBox encryptPassword = this.Template.FindName("txtEncryptPassword", this) as PasswordBox;
                if (encryptPassword != null)
                {
                    m_EncryptPassword = encryptPassword;
                }
            }
        }

        /// <summary>
        /// Puts the first IPv4 address of the local host into ServerName.
        /// </summary>
        void btnLocalIP_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Resolves this computer's own name to its list of addresses, which may mix IPv4
                // and IPv6.
                System.Net.IPAddress[] addresslist = System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName());
                if (null != addresslist && addresslist.Length > 0)
                {
                    foreach (System.Net.IPAddress ip in addresslist)
                    {
                        // IPv6 entries are skipped. For example, with the list [an IPv6 address,
                        // an IPv4 address], the second one is taken.
                        if (ip.AddressFamily == AddressFamily.InterNetwork)
                        {
                            this.ServerName = ip.ToString();
                            // Only the first IPv4 match is used. If none exists, or resolution
                            // throws (the catch swallows it), ServerName keeps its previous value.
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
        /// 设置IP控件的绑定
        /// </summary>
        private void SetIPControlBinding(string ctrlName, string propertyName)
        {
            // Called only from the Loaded handler. A missing or differently typed part is skipped
            // silently, leaving that editor unbound.
            if (this.Template != null)
            {
                IPEditor ipControl = this.Template.FindName(ctrlName, this) as IPEditor;
                if (ipControl != null)
                {
                    Binding binding = new Binding(propertyName);
                    // The source is the page itself, so the path names one of its dependency
                    // properties rather than a DataContext member.
                    binding.Source = this;
                    ipControl.SetBinding(IPEditor.ValueProperty, binding);
                }
            }
        }

        /// <summary>
        /// 初始化业务流程界面数据
        /// </summary>
        /// <param name="styleFile">界面模板样式</param>
        /// <param name="styleKey">界面模板样式的关键字</param>
        private void Init(string styleFile, string styleKey)
        {
            // When the style file does not exist, the page keeps its default style, and the named
            // parts used in Loaded may not be there.
            if (System.IO.File.Exists(styleFile))
            {
                this.Style = DeviceFieldValueParse.Single.LoadStyle(styleFile, styleKey);
            }

            // The keys are the WorkType codes. In ExitPage, 0 requires a listen port and 1
            // requires a server port.
            List<KeyValuePair<int, string>> workTypeList = new List<KeyValuePair<int, string>>();
            workTypeList.Add(new KeyValuePair<int, string>(0, "服务器模式"));
            workTypeList.Add(new KeyValuePair<int, string>(1, "客户端模式"));

            WorkTypeList = workTypeList;
        }

        #region IWizardContent 成员

        public string WizardContentTitle
        {
            get;
            set;
        }

        /// <summary>
        /// 进入该页面时,加载创建该界面的数据状态
        /// </summary>
        /// <param name="initiator">导航发起者</param>
        /// <returns>是否允许进入该页面</returns>
        public bool EnterPage(object initiator)
        {
            // A null initiator leaves every field at its current value, and the page still opens.
            if (initiator != null)
            {
                // A direct cast, so a non-null initiator of any other type throws
                // InvalidCastException.
                DeviceParam param = (DeviceParam)initiator;

                // index is passed by ref, so it is set back to 0 before each BytesToIPString call
                // and each conversion starts from the same value.
                int index = 0;
                IPAddress = DeviceDataParse.BytesToIPString(param.CustomAStruct.IPAddr, ref index);

                index = 0;
                ListenPort = param.CustomAStruct.ListenPort.ToString();
                Mask = DeviceDataParse.BytesToIPString(param.CustomAStruct.Mask, ref index);

                index = 0;
                GateWay = DeviceDataParse.BytesToIPString(param.CustomAStruct.GateWay, ref index);

                index = 0;
                // Convert.ToBoolean maps any non-zero number to true and 0 to false.
                IsAutoIP = Convert.ToBoolean(param.CustomAStruct.AutoIPAddress);
                ServerName = param.CustomAStruct.ServerName;
                ServerPort = param.CustomAStruct.ServerPort.ToString();
                DnsServer = DeviceDataParse.BytesToIPString(param.CustomAStruct.DnsServer, ref index);
                WorkType = param.CustomAStruct.WorkType;
                IsAutoUploadData = Convert.ToBoolean(param.CustomAStruct.AutoUploadData);
                // DeviceId becomes text here, and ExitPage parses it back and accepts only 1 to
                // 255.
                DeviceID = param.CustomAStruct.DeviceId.ToString();
                DeviceName = param.CustomAStruct.Name;
            }

            // EnterPage never blocks navigation. It returns true even when the initiator is null.
            return true;
        }

        /// <summary>
        /// 退出该页面时,将该界面的数据提供给调度模块,以便下一步流程使用该数据
        /// </summary>
        /// <param name="dataAccepter">界面数据的接受者</param>
        /// <returns>是否允许退出该页面</returns>
        public bool ExitPage(object dataAccepter)
        {
            // With a null accepter, nothing is checked or written and leaving the page is refused.
            if (dataAccepter != null)
            {
                DeviceParam param = (DeviceParam)dataAccepter;

                #region 检查输入

                // An empty password box keeps 0, so "0" is what gets encrypted. Text such as "12a"
                // or "-1" fails uint.TryParse and is rejected.
                uint password = 0;
                if (m_PasswordBox != null)
                {
                    if (!string.IsNullOrEmpty(m_PasswordBox.Password) && !uint.TryParse(m_PasswordBox.Password, out password))
                    {
                        UiMessageBox.ShowDialog("设置密码输入不正确!");
                        return false;
                    }
                }

                string encryptPassword = "";
                if (m_EncryptPassword != null)
                {
                    // Only an empty key is refused here. Its length is handled later in Encrypt by
                    // cutting or padding it to 16 bytes.
                    if (m_EncryptPassword.Password == "")
                    {
                        UiMessageBox.ShowDialog("加密密钥不能为空!");
                        return false;
                    }
                    encryptPassword = m_EncryptPassword.Password;
                }


                // Each address goes through GetIPAddressBytes, where a null result means the text
                // could not be converted. The first failure ends the check with its own message.
                byte[] ipAddress = GetIPAddressBytes(IPAddress);
                if (ipAddress == null)
                {
                    UiMessageBox.ShowDialog("IP地址输入不正确!");
                    return false;
                }

                byte[] mask = GetIPAddressBytes(Mask);
                if (mask == null)
                {
                    UiMessageBox.ShowDialog("子网掩码输入不正确!");
                    return false;
                }

                byte[] gateway = GetIPAddressBytes(GateWay);
                if (gateway == null)
                {
                    UiMessageBox.ShowDialog("网关地址输入不正确!");
                    return false;
                }

                byte[] dns = GetIPAddressBytes(DnsServer);
                if (dns == null)
                {
                    UiMessageBox.ShowDialog("DNS服务器输入不正确!");
                    return false;
                }

                // These stay 0 when their text is empty and that is allowed. For example, in
                // client mode (1) a blank listen port is written as 0.
                uint listenPort = 0;
                uint serverPort = 0;
                ushort deviceId = 0;

                // In server mode (0) a listen port is required.
                if (WorkType == 0 && string.IsNullOrEmpty(ListenPort.Trim()))
                {
                    UiMessageBox.ShowDialog("请输入监听端口!");
                    return false;
                }

                if (!string.IsNullOrEmpty(ListenPort.Trim()))
                {
                    // Text that does not parse falls to 0 so the range check below rejects it. For
                    // example, "abc" gives 0, which shows the range message.
                    if (!uint.TryParse(ListenPort.Trim(), out listenPort))
                    {
                        listenPort = 0;
                    }

                    // For example, "70000" parses but is above 65535 and is rejected, while "502"
                    // passes.
                    if (listenPort < 1 || listenPort > 65535)
                    {
                        UiMessageBox.ShowDialog("监听端口不正确，范围是：1~65535!");
                        return false;
                    }
                }

                // In client mode (1) a server port is required.
                if (WorkType == 1 && string.IsNullOrEmpty(ServerPort.Trim()))
                {
                    UiMessageBox.ShowDialog("请输入服务器端口!");
                    return false;
                }

                if (!string.IsNullOrEmpty(ServerPort.Trim()))
                {
                    if (!uint.TryParse(ServerPort.Trim(), out serverPort))
                    {
                        serverPort = 0;
                    }

                    // An out-of-range server port is only an error in client mode.
                    if (serverPort < 1 || serverPort > 65535)
                    {
                        if(WorkType == 0)
                        {
                            // In server mode a bad server port does not block. It silently keeps
                            // the port already in the struct. For example, "0" with WorkType 0
                            // leaves the existing ServerPort unchanged.
                            serverPort = param.CustomAStruct.ServerPort;
                        }
                        else
                        {
                            UiMessageBox.ShowDialog("服务器端口不正确，范围是：1~65535!");
                            return false;
                        }
                    }
                }

                int codeCount;
                // Names that are null, empty or only whitespace skip the length check and are
                // still written as they are.
                if (!string.IsNullOrWhiteSpace(this.DeviceName))
                {
                    // The limit is in GBK bytes, not characters. An ASCII letter takes 1 byte and
                    // a common Chinese character takes 2, so 10 Chinese characters (20 bytes) are
                    // rejected while "Gate1" (5 bytes) passes.
                    codeCount = Encoding.GetEncoding("GBK").GetBytes(this.DeviceName).Length;
                    if (codeCount > 19)
                    {
                        UiMessageBox.ShowDialog("设备名称长度不能超过19字节!");
                        return false;
                    }
                }

                if (!string.IsNullOrEmpty(DeviceID.Trim()))
                {
                    // Parsed as ushort, then limited to 1 to 255. "0", "256" and "x" all fail, and
                    // "12" passes.
                    if (!ushort.TryParse(DeviceID.Trim(), out deviceId) || deviceId < 1 || deviceId > 255)
                    {
                        UiMessageBox.ShowDialog("设备ID不正确，范围是：1~255!");
                        return false;
                    }
                }
                else
                {
                    // Unlike the ports, the device ID is required in every work type.
                    UiMessageBox.ShowDialog("设备ID不能为空!");
                    return false;
                }
                #endregion

                // Whole seconds from 1970-01-01 00:00:00 to the local time given by DateTime.Now,
                // cast to uint.
                param.CustomAStruct.Time = (uint)(DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
                // The MAC of the first local network interface with a 12-digit physical address,
                // not the target device's MAC.
                param.CustomAStruct.MAC = GetPCMAC();

                // Time and MAC are already written to the struct at this point, so an encryption
                // failure returns false after those two fields have changed.
                byte[] pwdData = Encrypt(password.ToString(), encryptPassword);
                if(pwdData == null)
                {
                    return false;
                }
                // Every check passed by now, so the remaining fields are written together.
                param.CustomAStruct.Password = pwdData;
                param.CustomAStruct.IPAddr = ipAddress;
                param.CustomAStruct.ListenPort = listenPort;
                param.CustomAStruct.Mask = mask;
                param.CustomAStruct.GateWay = gateway;
                // The booleans go back as numbers: true becomes 1 and false becomes 0.
                param.CustomAStruct.AutoIPAddress = Convert.ToInt32(IsAutoIP);
                param.CustomAStruct.ServerName = ServerName;
                param.CustomAStruct.ServerPort = serverPort;
                param.CustomAStruct.DnsServer = dns;
                param.CustomAStruct.WorkType = WorkType;
                param.CustomAStruct.AutoUploadData = Convert.ToUInt16(IsAutoUploadData);
                param.CustomAStruct.DeviceId = deviceId;
                param.CustomAStruct.Name = DeviceName;

                // The return value alone tells the wizard whether it may leave the page. The data
                // goes back through the DeviceParam object that was passed in.
                dataAccepter = param;
                return true;
            }

            return false;
        }

        /// <summary>
        /// 获取本地网卡的物理地址
        /// </summary>
        /// <returns>本地网卡的物理地址</returns>
        public static byte[] GetPCMAC()
        {
            // Six bytes, filled from the first interface whose address string has exactly 12 hex
            // digits. If no interface matches, the array is returned as created.
            byte[] macByte = new byte[6];

            System.Net.NetworkInformation.NetworkInterface[] cards = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
            foreach (System.Net.NetworkInformation.NetworkInterface card in cards)
            {
                // PhysicalAddress.ToString gives upper-case hex with no separators, so 12
                // characters stand for 6 bytes. Interfaces with empty or other-length addresses
                // are skipped.
                string strMac = card.GetPhysicalAddress().ToString();
                if (!string.IsNullOrWhiteSpace(strMac) && strMac.Length == 12)
                {
                    int macIndex = 0;
                    // Reads two hex characters per step. For example, "00A1B2C3D4E5" gives 0x00,
                    // 0xA1, 0xB2, 0xC3, 0xD4, 0xE5.
                    for (int i = 0; i < strMac.Length; i = i + 2)
                    {
                        char char1 = strMac[i];
                        string byteString = char1.ToString() + strMac[i + 1].ToString();

                        byte macItemByte = Convert.ToByte(byteString, 16);
                        macByte[macIndex] = macItemByte;
                        macIndex++;
                    }
                    // Stops after the first matching interface. The order of interfaces is
                    // whatever GetAllNetworkInterfaces returns.
                    break;
                }
            }

            return macByte;
        }

        /// <summary>
        /// AES加密明文
        /// </summary>
        /// <param name="password">明文秘钥</param>
        /// <param name="key">加密密钥</param>
        /// <returns>加密后的密文</returns>
        public static byte[] Encrypt(string password, string key)
        {
            // Returns the ciphertext, or null after logging when any step throws. ExitPage treats
            // null as a refusal to leave the page.
            try
            {
                RijndaelManaged rDel = new RijndaelManaged();
                // ECB with PKCS7 padding needs no IV, so the output depends only on the key and
                // the plaintext. The receiving side must use the same mode, padding and 128-bit
                // key and block size.
                rDel.Mode = CipherMode.ECB;
                rDel.Padding = PaddingMode.PKCS7;
                rDel.KeySize = 128;
                rDel.BlockSize = 128;
                
                // The key text is taken as ASCII, so any non-ASCII character becomes a single
                // replacement byte.
                byte[] keyArray = Encoding.ASCII.GetBytes(key);
                byte[] encryKey = new byte[16];
                // The 16-byte key is formed from the first up to 16 key bytes. For example,
                // "abcdefghijklmnopqr" keeps its first 16 bytes, and "abc" fills bytes 0 to 2
                // while bytes 3 to 15 stay 0.
                int copyLen = encryKey.Length;
                if (keyArray.Length < copyLen)
                {
                    copyLen = keyArray.Length;
                }

                Array.Copy(keyArray, 0, encryKey, 0, copyLen);

                rDel.Key = encryKey;
                ICryptoTransform cTransform = rDel.CreateEncryptor();
                // The plaintext is the decimal text of the password. For example, "1234" is 4
                // bytes, which PKCS7 pads to one 16-byte block, so 16 bytes are returned.
                byte[] toEncryptArray = Encoding.ASCII.GetBytes(password);
                return cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            }
            catch(Exception exp)
            {
                // The error is logged through TestHelper, and the caller receives null instead of
                // an exception.
                TestHelper.OutputMsg(string.Format("AEC加密出错：{0}", exp.ToString()), true);
                return null;
            }
        }

        /// <summary>
        /// 将IPv4的字符串格式转换为对应的字节数组
        /// </summary>
        /// <param name="ip">IPv4的字符串格式</param>
        /// <returns>对应的字节数组</returns>
        private byte[] GetIPAddressBytes(string ip)
        {
            // Returns null for any text that DeviceDataParse.IPStringToBytes cannot convert (it
            // throws). ExitPage turns that null into a field-specific message.
            byte[] buffer = null;

            try
            {
                buffer = DeviceDataParse.IPStringToBytes(ip);
            }
            catch
            {
                buffer = null;
            }

            return buffer;
        }
        #endregion
    }
}
