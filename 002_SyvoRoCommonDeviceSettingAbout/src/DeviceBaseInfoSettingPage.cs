/*
 * A wizard page that shows a network device's identity and edits its network settings. All values
 * live in dependency properties that a loaded style template binds to. The constructor fills the
 * read-only identity fields and applies the style. The Loaded handler then finds the template
 * parts and binds the IP editors. EnterPage copies a DeviceParam's DeviceStruct into the
 * properties. ExitPage validates them in order and writes them back only when every check passes.
 * DeviceSettingInfo is the byte-level state object that the converter dialog shares with its
 * pages.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using VCom.Windows.Controls.Editor;

namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// Shared state between a settings dialog and its pages. It holds the raw bytes read at start
    /// and the blocks that come back for saving.
    /// </summary>
    internal class DeviceSettingInfo
    {
        /// <summary>
        /// The serialized search struct followed by the full raw setting bytes.
        /// </summary>
        public byte[] NetWorkSettingData { get; set; }

        /// <summary>
        /// Block 0 leads the output array and block 1, when present, closes it.
        /// </summary>
        public List<byte[]> NetWorkSettingReturnData { get; set; }

        /// <summary>
        /// The original sub-device slice, used when no edited slice is returned.
        /// </summary>
        public byte[] SubDeviceSettingData { get; set; }

        /// <summary>
        /// When non-empty, this takes the place of SubDeviceSettingData in the output.
        /// </summary>
        public byte[] SubDeviceSettingReturnData { get; set; }
    }

    public class DeviceBaseInfoSettingPage : UserControl, VCom.Windows.IWizardContent
    {
        #region 属性

        /// <summary>
        /// Each property in this region is a dependency property, so the template's bindings follow
        /// changes. String ones default to empty unless no metadata is given.
        /// </summary>
        public static readonly DependencyProperty DeviceModelProperty =
            DependencyProperty.Register("DeviceModel", typeof(string), typeof(DeviceBaseInfoSettingPage),
            new UIPropertyMetadata(""));

        public string DeviceModel
        {
            get
            {
                return (string)GetValue(DeviceModelProperty);
            }

            set
            {
                SetValue(DeviceModelProperty, value);
            }
        }

        public static readonly DependencyProperty MACProperty =
            DependencyProperty.Register("MAC", typeof(string), typeof(DeviceBaseInfoSettingPage),
            new UIPropertyMetadata(""));

        public string MAC
        {
            get
            {
                return (string)GetValue(MACProperty);
            }

            set
            {
                SetValue(MACProperty, value);
            }
        }

        public static readonly DependencyProperty MainVersionProperty =
            DependencyProperty.Register("MainVersion", typeof(string), typeof(DeviceBaseInfoSettingPage),
            new UIPropertyMetadata(""));

        public string MainVersion
        {
            get
            {
                return (string)GetValue(MainVersionProperty);
            }

            set
            {
                SetValue(MainVersionProperty, value);
            }
        }

        public static readonly DependencyProperty SubVersionProperty =
            DependencyProperty.Register("SubVersion", typeof(string), typeof(DeviceBaseInfoSettingPage),
            new UIPropertyMetadata(""));

        public string SubVersion
        {
            get
            {
                return (string)GetValue(SubVersionProperty);
            }

            set
            {
                SetValue(SubVersionProperty, value);
            }
        }

        public static readonly DependencyProperty IPAddressProperty =
            DependencyProperty.Register("IPAddress", typeof(string), typeof(DeviceBaseInfoSettingPage),
            new UIPropertyMetadata(""));

        public string IPAddress
        {
            get
            {
                return (string)GetValue(IPAddressProperty);
            }

            set
            {
                SetValue(IPAddressProperty, value);
            }
        }

        /// <summary>
        /// No default metadata, so the value is null until EnterPage or a binding sets it. ExitPage
        /// trims it, so it needs a value by then.
        /// </summary>
        public static readonly DependencyProperty ListenPortProperty =
            DependencyProperty.Register("ListenPort", typeof(string), typeof(DeviceBaseInfoSettingPage));

        public string ListenPort
        {
            get
            {
                return (string)GetValue(ListenPortProperty);
            }

            set
            {
                SetValue(ListenPortProperty, value);
            }
        }

        public static readonly DependencyProperty MaskProperty =
            DependencyProperty.Register("Mask", typeof(string), typeof(DeviceBaseInfoSettingPage),
            new UIPropertyMetadata(""));

        public string Mask
        {
            get
            {
                return (string)GetValue(MaskProperty);
            }

            set
            {
                SetValue(MaskProperty, value);
            }
        }

        public static readonly DependencyProperty GateWayProperty =
            DependencyProperty.Register("GateWay", typeof(string), typeof(DeviceBaseInfoSettingPage),
            new UIPropertyMetadata(""));

        public string GateWay
        {
            get
            {
                return (string)GetValue(GateWayProperty);
            }

            set
            {
                SetValue(GateWayProperty, value);
            }
        }

        /// <summary>
        /// Written back as int 0 or 1. EnterPage treats any nonzero stored value as true.
        /// </summary>
        public static readonly DependencyProperty IsAutoIPProperty =
            DependencyProperty.Register("IsAutoIP", typeof(bool), typeof(DeviceBaseInfoSettingPage),
            new UIPropertyMetadata(false));

        public bool IsAutoIP
        {
            get
            {
                return (bool)GetValue(IsAutoIPProperty);
            }

            set
            {
                SetValue(IsAutoIPProperty, value);
            }
        }

        /// <summary>
        /// Has a fixed non-empty default. The local-IP button or EnterPage replaces it.
        /// </summary>
        public static readonly DependencyProperty ServerNameProperty =
            DependencyProperty.Register("ServerName", typeof(string), typeof(DeviceBaseInfoSettingPage),
            new UIPropertyMetadata("10.1.2.132"));

        public string ServerName
        {
            get
            {
                return (string)GetValue(ServerNameProperty);
            }

            set
            {
                SetValue(ServerNameProperty, value);
            }
        }

        public static readonly DependencyProperty ServerPortProperty =
            DependencyProperty.Register("ServerPort", typeof(string), typeof(DeviceBaseInfoSettingPage));

        public string ServerPort
        {
            get
            {
                return (string)GetValue(ServerPortProperty);
            }

            set
            {
                SetValue(ServerPortProperty, value);
            }
        }

        public static readonly DependencyProperty DnsServerProperty =
            DependencyProperty.Register("DnsServer", typeof(string), typeof(DeviceBaseInfoSettingPage),
            new UIPropertyMetadata(""));

        public string DnsServer
        {
            get
            {
                return (string)GetValue(DnsServerProperty);
            }

            set
            {
                SetValue(DnsServerProperty, value);
            }
        }

        /// <summary>
        /// 0 or 1, matching the keys in WorkTypeList. ExitPage requires a listen port for 0 and a
        /// server port for 1.
        /// </summary>
        public static readonly DependencyProperty WorkTypeProperty =
            DependencyProperty.Register("WorkType", typeof(int), typeof(DeviceBaseInfoSettingPage),
            new UIPropertyMetadata(0));

        public int WorkType
        {
            get
            {
                return (int)GetValue(WorkTypeProperty);
            }

            set
            {
                SetValue(WorkTypeProperty, value);
            }
        }

        /// <summary>
        /// Written back as ushort 0 or 1.
        /// </summary>
        public static readonly DependencyProperty IsAutoUploadDataProperty =
         DependencyProperty.Register("IsAutoUploadData", typeof(bool), typeof(DeviceBaseInfoSettingPage),
         new UIPropertyMetadata(false));

        public bool IsAutoUploadData
        {
            get
            {
                return (bool)GetValue(IsAutoUploadDataProperty);
            }

            set
            {
                SetValue(IsAutoUploadDataProperty, value);
            }
        }

        /// <summary>
        /// No default metadata, so it is null until set. ExitPage trims it and requires a value
        /// from 1 to 255.
        /// </summary>
        public static readonly DependencyProperty DeviceIDProperty =
            DependencyProperty.Register("DeviceID", typeof(string), typeof(DeviceBaseInfoSettingPage));

        public string DeviceID
        {
            get
            {
                return (string)GetValue(DeviceIDProperty);
            }

            set
            {
                SetValue(DeviceIDProperty, value);
            }
        }

        public static readonly DependencyProperty DeviceNameProperty =
            DependencyProperty.Register("DeviceName", typeof(string), typeof(DeviceBaseInfoSettingPage),
            new UIPropertyMetadata(""));

        public string DeviceName
        {
            get
            {
                return (string)GetValue(DeviceNameProperty);
            }

            set
            {
                SetValue(DeviceNameProperty, value);
            }
        }

        /// <summary>
        /// Filled with the two work-type entries in Init.
        /// </summary>
        public static readonly DependencyProperty WorkTypeListProperty =
            DependencyProperty.Register("WorkTypeList", typeof(List<KeyValuePair<int, string>>), typeof(DeviceBaseInfoSettingPage), new UIPropertyMetadata(null));

        public List<KeyValuePair<int, string>> WorkTypeList
        {
            get
            {
                return (List<KeyValuePair<int, string>>)GetValue(WorkTypeListProperty);
            }

            set
            {
                SetValue(WorkTypeListProperty, value);
            }
        }

        /// <summary>
        /// Read and written only while CustomDataVisibility is Visible. EnterPage also skips it for
        /// the Z5_1_DW model string.
        /// </summary>
        public static readonly DependencyProperty CustomDataProperty =
            DependencyProperty.Register("CustomData", typeof(string), typeof(DeviceBaseInfoSettingPage),
            new UIPropertyMetadata(""));

        public string CustomData
        {
            get
            {
                return (string)GetValue(CustomDataProperty);
            }

            set
            {
                SetValue(CustomDataProperty, value);
            }
        }

        /// <summary>
        /// Defaults to Collapsed; the constructor decides the real value from the device model.
        /// </summary>
        public static readonly DependencyProperty CustomDataVisibilityProperty =
            DependencyProperty.Register("CustomDataVisibility", typeof(Visibility), typeof(DeviceBaseInfoSettingPage),
            new UIPropertyMetadata(Visibility.Collapsed));

        public Visibility CustomDataVisibility
        {
            get
            {
                return (Visibility)GetValue(CustomDataVisibilityProperty);
            }

            set
            {
                SetValue(CustomDataVisibilityProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Identity fields come from the search result and never from DeviceStruct. Init runs here
        /// so the style and its template are in place before Loaded fires.
        /// </summary>
        public DeviceBaseInfoSettingPage(DeviceSettingConfigInfo configInfo, VCom.DeviceAPI.SearchNetworkDeviceInfo deviceInfo)
        {
            this.DeviceModel = VCom.Windows.Common.DeviceModelManager.Single.GetDeviceModelString((int)deviceInfo.dwModel);
            this.MAC = VCom.Windows.Common.DeviceDataParse.BytesToMACString(deviceInfo.byMac);
            this.MainVersion = VCom.Windows.Common.DeviceDataParse.UShortToVersionString(deviceInfo.wVersion1);
            this.SubVersion = VCom.Windows.Common.DeviceDataParse.UShortToVersionString(deviceInfo.wVersion2);

            this.Init(configInfo.NetWorkConfigInfo.StyleFile, configInfo.NetWorkConfigInfo.StyleKey);

            // Only the two model codes 0x0267 and 0x0268 show the custom-data field.
            if (deviceInfo.dwModel == 0x0267 ||
                deviceInfo.dwModel == 0x0268)
            {
                this.CustomDataVisibility = Visibility.Visible;
            }
            else
            {
                this.CustomDataVisibility = Visibility.Collapsed;
            }

            this.Loaded += new RoutedEventHandler(DeviceBaseInfoSettingPage_Loaded);
        }

        /// <summary>
        /// Null until the Loaded handler finds the template's password box. ExitPage treats null as
        /// an empty password and writes 0.
        /// </summary>
        private PasswordBox m_PasswordBox = null;

        /// <summary>
        /// The template may not be applied on the first Loaded event. The handler detaches only
        /// after it finds the password box, so it retries on later Loaded events until it does.
        /// </summary>
        private void DeviceBaseInfoSettingPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Template != null)
            {
                // FindName on a template needs the templated parent, which is this page.
                FrameworkElement control = this.Template.FindName("txtPassword", this) as FrameworkElement;
                PasswordBox pw = control as PasswordBox;
                if (pw != null)
                {
                    this.Loaded -= new RoutedEventHandler(DeviceBaseInfoSettingPage_Loaded);
                    m_PasswordBox = pw;

                    Button btnLocalIP = this.Template.FindName("btnLocalIP", this) as Button;
                    if (btnLocalIP != null)
                    {
                        btnLocalIP.Click += new RoutedEventHandler(btnLocalIP_Click);
                    }

                    // Each IP editor is bound to its matching property, so EnterPage's values show
                    // and edits flow back.
                    SetIPControlBinding("txtIPAddress", "IPAddress");
                    SetIPControlBinding("txtMask", "Mask");
                    SetIPControlBinding("txtGateway", "GateWay");
                    SetIPControlBinding("txtDnsServerIP", "DnsServer");
                }
            }
        }

        /// <summary>
        /// 使用本机IP作为服务器地址
        /// </summary>
        private void btnLocalIP_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Net.IPAddress[] addresses = Dns.GetHostAddresses(Dns.GetHostName());
                if (addresses != null && addresses.Length > 0)
                {
                    foreach (System.Net.IPAddress address in addresses)
                    {
                        if (address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            this.ServerName = address.ToString();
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
        /// Binds the named IP editor's Value to a property of this page. It does nothing if the
        /// template or the control is missing.
        /// </summary>
        private void SetIPControlBinding(string ctrlName, string propertyName)
        {
            if (this.Template != null)
            {
                IPEditor ipeditor = this.Template.FindName(ctrlName, this) as IPEditor;
                if (ipeditor != null)
                {
                    Binding binding = new Binding(propertyName);
                    binding.Source = this;
                    ipeditor.SetBinding(IPEditor.ValueProperty, binding);
                }
            }
        }

        /// <summary>
        /// The style is applied only when the file exists; otherwise Style stays as it was and the
        /// named template parts may not be found.
        /// </summary>
        private void Init(string styleFile, string styleKey)
        {
            if (File.Exists(styleFile))
            {
                this.Style = DeviceFieldValueParse.Single.LoadStyle(styleFile, styleKey);
            }
            List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
            list.Add(new KeyValuePair<int, string>(0, "服务器模式"));
            list.Add(new KeyValuePair<int, string>(1, "客户端模式"));
            this.WorkTypeList = list;
        }

        /// <summary>
        /// A null initiator leaves every property untouched and still returns true. Any other value
        /// must be a DeviceParam, or the cast throws.
        /// </summary>
        public bool EnterPage(object initiator)
        {
            if (initiator != null)
            {
                DeviceParam param = (DeviceParam)initiator;
                int nCount = 0;
                // nCount is passed by ref to each conversion and reset between calls.
                this.IPAddress = VCom.Windows.Common.DeviceDataParse.BytesToIPString(param.DeviceStruct.IPAddr, ref nCount);
                nCount = 0;
                this.ListenPort = ((int)param.DeviceStruct.ListenPort).ToString();
                this.Mask = VCom.Windows.Common.DeviceDataParse.BytesToIPString(param.DeviceStruct.Mask, ref nCount);
                nCount = 0;
                this.GateWay = VCom.Windows.Common.DeviceDataParse.BytesToIPString(param.DeviceStruct.GateWay, ref nCount);
                nCount = 0;
                // The password is not loaded here; the box starts empty, and an empty box means 0
                // on exit.
                this.IsAutoIP = Convert.ToBoolean(param.DeviceStruct.AutoIPAddress);
                this.ServerName = param.DeviceStruct.ServerName;
                this.ServerPort = ((int)param.DeviceStruct.ServerPort).ToString();
                this.DnsServer = VCom.Windows.Common.DeviceDataParse.BytesToIPString(param.DeviceStruct.DnsServer, ref nCount);
                this.WorkType = param.DeviceStruct.WorkType;
                this.IsAutoUploadData = Convert.ToBoolean(param.DeviceStruct.AutoUploadData);
                this.DeviceID = param.DeviceStruct.DeviceId.ToString();
                this.DeviceName = param.DeviceStruct.Name;
                if (this.DeviceModel != VCom.Windows.Common.DeviceModelManager.Single.GetDeviceModelString((int)VCom.Windows.Common.DeviceModel.Z5_1_DW))
                {
                    if (this.CustomDataVisibility == Visibility.Visible)
                    {
                        this.CustomData = param.FourGIODeviceStruct.RegisterData;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure shows its message and returns false.
        /// Because every write to DeviceStruct comes after all checks, a rejected page leaves the
        /// parameters unchanged.
        /// </summary>
        public bool ExitPage(object dataAccepter)
        {
            if (dataAccepter != null)
            {
                DeviceParam param = (DeviceParam)dataAccepter;

                uint dwPasswordSetting = 0;
                // An empty password keeps 0. Otherwise it must parse as uint: "123456" gives
                // 123456, while "12a" is rejected.
                if (m_PasswordBox != null && !string.IsNullOrEmpty(m_PasswordBox.Password))
                {
                    if (!uint.TryParse(m_PasswordBox.Password, out dwPasswordSetting))
                    {
                        VCom.Windows.UiMessageBox.ShowDialog("设置密码输入不正确!", null);
                        return false;
                    }
                }

                // Each address is rejected when the conversion throws and GetIPAddressBytes
                // returns null.
                byte[] btIPAddress = this.GetIPAddressBytes(this.IPAddress);
                if (btIPAddress == null)
                {
                    VCom.Windows.UiMessageBox.ShowDialog("IP地址输入不正确!", null);
                    return false;
                }
                byte[] btMask = this.GetIPAddressBytes(this.Mask);
                if (btMask == null)
                {
                    VCom.Windows.UiMessageBox.ShowDialog("子网掩码输入不正确!", null);
                    return false;
                }
                byte[] btGateway = this.GetIPAddressBytes(this.GateWay);
                if (btGateway == null)
                {
                    VCom.Windows.UiMessageBox.ShowDialog("网关地址输入不正确!", null);
                    return false;
                }
                byte[] btDnsServer = this.GetIPAddressBytes(this.DnsServer);
                if (btDnsServer == null)
                {
                    VCom.Windows.UiMessageBox.ShowDialog("DNS服务器输入不正确!", null);
                    return false;
                }

                uint dwListenPort = 0;
                uint dwServerPort = 0;
                ushort wDeviceId = 0;
                // A listen port is mandatory only in work type 0. A blank one in type 1 is written
                // as 0.
                if (this.WorkType == 0 && string.IsNullOrEmpty(this.ListenPort.Trim()))
                {
                    VCom.Windows.UiMessageBox.ShowDialog("请输入监听端口!", null);
                    return false;
                }
                if (!string.IsNullOrEmpty(this.ListenPort.Trim()))
                {
                    // A non-numeric entry becomes 0 so the range check below rejects it. For
                    // example, "abc" and "70000" both fail.
                    if (!uint.TryParse(this.ListenPort.Trim(), out dwListenPort))
                    {
                        dwListenPort = 0;
                    }
                    if (dwListenPort < 1 || dwListenPort > 65535)
                    {
                        VCom.Windows.UiMessageBox.ShowDialog("监听端口不正确，范围是：1~65535!", null);
                        return false;
                    }
                }
                if (this.WorkType == 1 && string.IsNullOrEmpty(this.ServerPort.Trim()))
                {
                    VCom.Windows.UiMessageBox.ShowDialog("请输入服务器端口!", null);
                    return false;
                }
                if (!string.IsNullOrEmpty(this.ServerPort.Trim()))
                {
                    if (!uint.TryParse(this.ServerPort.Trim(), out dwServerPort))
                    {
                        dwServerPort = 0;
                    }
                    // In work type 0 a bad server port does not block saving; it falls back to the
                    // stored DeviceStruct value. In type 1 it is an error.
                    if (dwServerPort < 1 || dwServerPort > 65535)
                    {
                        if (this.WorkType == 0)
                        {
                            dwServerPort = param.DeviceStruct.ServerPort;
                        }
                        else
                        {
                            VCom.Windows.UiMessageBox.ShowDialog("服务器端口不正确，范围是：1~65535!", null);
                            return false;
                        }
                    }
                }

                if (!string.IsNullOrWhiteSpace(this.DeviceName))
                {
                    // Length is counted in GBK bytes, not characters. Nine Chinese characters (18
                    // bytes) pass, while ten (20 bytes) fail.
                    int length = Encoding.GetEncoding("GBK").GetBytes(this.DeviceName).Length;
                    if (length > 19)
                    {
                        VCom.Windows.UiMessageBox.ShowDialog("设备名称长度不能超过19字节!", null);
                        return false;
                    }
                }

                if (!string.IsNullOrEmpty(this.DeviceID.Trim()))
                {
                    // Parsing as ushort also rejects values that overflow 65535. "0" and "256"
                    // fail the range check.
                    if (!ushort.TryParse(this.DeviceID.Trim(), out wDeviceId) || wDeviceId < 1 || wDeviceId > 255)
                    {
                        VCom.Windows.UiMessageBox.ShowDialog("设备ID不正确，范围是：1~255!", null);
                        return false;
                    }
                }
                else
                {
                    VCom.Windows.UiMessageBox.ShowDialog("设备ID不能为空!", null);
                    return false;
                }

                param.DeviceStruct.Password = dwPasswordSetting;
                param.DeviceStruct.IPAddr = btIPAddress;
                param.DeviceStruct.ListenPort = dwListenPort;
                param.DeviceStruct.Mask = btMask;
                param.DeviceStruct.GateWay = btGateway;
                param.DeviceStruct.AutoIPAddress = Convert.ToInt32(this.IsAutoIP);
                param.DeviceStruct.ServerName = this.ServerName;
                param.DeviceStruct.ServerPort = dwServerPort;
                param.DeviceStruct.DnsServer = btDnsServer;
                param.DeviceStruct.WorkType = this.WorkType;
                param.DeviceStruct.AutoUploadData = Convert.ToUInt16(this.IsAutoUploadData);
                param.DeviceStruct.DeviceId = wDeviceId;
                param.DeviceStruct.Name = this.DeviceName;
                // Custom data is written back only while its field is visible.
                if (this.CustomDataVisibility == Visibility.Visible)
                {
                    param.FourGIODeviceStruct.RegisterData = this.CustomData;
                }
                dataAccepter = param;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Turns an address string into bytes. Any exception from the conversion becomes null,
        /// which ExitPage reports as invalid input.
        /// </summary>
        private byte[] GetIPAddressBytes(string ip)
        {
            byte[] ipBytes = null;
            try
            {
                ipBytes = VCom.Windows.Common.DeviceDataParse.IPStringToBytes(ip);
            }
            catch
            {
                ipBytes = null;
            }
            return ipBytes;
        }
        /// <summary>
        /// 页标题
        /// </summary>
        public string WizardContentTitle
        {
            get;
            set;
        }
    }
}
