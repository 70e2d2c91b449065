/*
 * A wizard page that lets the user choose the Socket or MQTT protocol for a device and edit its
 * MQTT broker settings and certificate files. EnterPage reads the protocol choice from a
 * DeviceParam. On the first visit only, it also asks MQTTSettingHelper for the device's current
 * MQTT settings and applies them on the UI thread. ExitPage checks the MQTT fields when MQTT is
 * chosen and writes the protocol choice back into the DeviceParam. The upload buttons keep full
 * certificate paths privately, while the bound properties show only file names.
 */
namespace SyvoRo.Common.DeviceSettingAbout
{
    using System;
    using System.CodeDom.Compiler;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using Microsoft.Win32;
    using WelneTro;
    using VCom.Windows;
    using VCom.Windows.Controls.Editor;

    public partial class ProtocolInfoSettingPage : UserControl, IWizardContent, IComponentConnector
    {
        /// <summary>
        /// EnterPage keeps IsSocket and IsMQTT opposite to each other, and the defaults start on
        /// Socket. The string properties below hold the text the bound fields display.
        /// </summary>
        public static readonly DependencyProperty IsSocketProperty = DependencyProperty.Register("IsSocket", typeof(bool), typeof(ProtocolInfoSettingPage), new UIPropertyMetadata(true));
        public static readonly DependencyProperty IsMQTTProperty = DependencyProperty.Register("IsMQTT", typeof(bool), typeof(ProtocolInfoSettingPage), new UIPropertyMetadata(false));
        public static readonly DependencyProperty URLProperty = DependencyProperty.Register("URL", typeof(string), typeof(ProtocolInfoSettingPage), new UIPropertyMetadata(""));
        public static readonly DependencyProperty UserNameProperty = DependencyProperty.Register("UserName", typeof(string), typeof(ProtocolInfoSettingPage), new UIPropertyMetadata(""));
        /// <summary>
        /// Defaults to true, so the certificate checks in ExitPage apply unless the loaded settings
        /// or the user turn SSL off.
        /// </summary>
        public static readonly DependencyProperty IsEnabledSSLProperty = DependencyProperty.Register("IsEnabledSSL", typeof(bool), typeof(ProtocolInfoSettingPage), new UIPropertyMetadata(true));
        public static readonly DependencyProperty CaCRTProperty = DependencyProperty.Register("CaCRT", typeof(string), typeof(ProtocolInfoSettingPage), new UIPropertyMetadata(""));
        public static readonly DependencyProperty ClientCRTProperty = DependencyProperty.Register("ClientCRT", typeof(string), typeof(ProtocolInfoSettingPage), new UIPropertyMetadata(""));
        public static readonly DependencyProperty ClientKeyProperty = DependencyProperty.Register("ClientKey", typeof(string), typeof(ProtocolInfoSettingPage), new UIPropertyMetadata(""));
        public bool IsSocket
        {
            get { return (bool)GetValue(IsSocketProperty); }
            set { SetValue(IsSocketProperty, value); }
        }

        public bool IsMQTT
        {
            get { return (bool)GetValue(IsMQTTProperty); }
            set { SetValue(IsMQTTProperty, value); }
        }

        public string URL
        {
            get { return (string)GetValue(URLProperty); }
            set { SetValue(URLProperty, value); }
        }

        public string UserName
        {
            get { return (string)GetValue(UserNameProperty); }
            set { SetValue(UserNameProperty, value); }
        }

        public bool IsEnabledSSL
        {
            get { return (bool)GetValue(IsEnabledSSLProperty); }
            set { SetValue(IsEnabledSSLProperty, value); }
        }

        public string CaCRT
        {
            get { return (string)GetValue(CaCRTProperty); }
            set { SetValue(CaCRTProperty, value); }
        }

        public string ClientCRT
        {
            get { return (string)GetValue(ClientCRTProperty); }
            set { SetValue(ClientCRTProperty, value); }
        }

        public string ClientKey
        {
            get { return (string)GetValue(ClientKeyProperty); }
            set { SetValue(ClientKeyProperty, value); }
        }

        /// <summary>
        /// Set on the first EnterPage with a non-null initiator, before the settings arrive. This
        /// stops a second visit from requesting them again, and ExitPage checks validation only
        /// when it is set.
        /// </summary>
        private bool m_IsLoadedData = false;
        public bool IsLoadedData
        {
            get { return m_IsLoadedData; }
        }

        /// <summary>
        /// Full paths of the chosen certificate files. Only the upload buttons fill them, never the
        /// loaded settings. So with SSL enabled, the user must pick all three files in this session
        /// even if the device reports them as already uploaded.
        /// </summary>
        private string m_CAFileName = "";
        public string CAFileName
        {
            get { return m_CAFileName; }
        }

        private string m_ClientFileName = "";
        public string ClientFileName
        {
            get { return m_ClientFileName; }
        }

        private string m_KeyFileName = "";
        public string KeyFileName
        {
            get { return m_KeyFileName; }
        }

        /// <summary>
        /// Identify the device for the MQTT settings request in EnterPage.
        /// </summary>
        private string m_DeviceIP = "";
        private string m_DeviceMAC = "";
        private int m_ModelId = 0;
        public ProtocolInfoSettingPage(string ip, string mac, int modelId)
        {
            this.InitializeComponent();
            this.m_DeviceIP = ip;
            this.m_DeviceMAC = mac;
            this.m_ModelId = modelId;

            this.Init();
        }

        private void Init()
        {
        }

        public bool EnterPage(object initiator)
        {
            if (initiator != null)
            {
                DeviceParam param = (DeviceParam)initiator;
                // ProtocolType 0 means MQTT, and any other value is shown as Socket. This matches
                // the 0 or 1 that ExitPage writes back.
                if(param.FourGIODeviceStruct.ProtocolType == 0)
                {
                    IsMQTT = true;
                    IsSocket = false;
                }
                else
                {
                    IsMQTT = false;
                    IsSocket = true;
                }

                if (!m_IsLoadedData)
                {
                    m_IsLoadedData = true;
                    // The values are applied through Dispatcher.BeginInvoke, so the bound
                    // properties and the password box are set on the UI thread whichever thread
                    // runs the callback. A certificate field changes only when its flag equals 1;
                    // otherwise it keeps its current text.
                    MQTTSettingHelper.Single.GetMQTTSetting(this.m_DeviceIP, this.m_DeviceMAC, this.m_ModelId, (mqtt) =>
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.URL = mqtt.URL;
                            this.UserName = mqtt.User;
                            this.txtPassword.Password = mqtt.Password;
                            this.IsEnabledSSL = Convert.ToBoolean(mqtt.SSL);
                            if (mqtt.CA == 1)
                            {
                                this.CaCRT = "已上传";
                            }
                            if (mqtt.CERT == 1)
                            {
                                this.ClientCRT = "已上传";
                            }
                            if (mqtt.KEY == 1)
                            {
                                this.ClientKey = "已上传";
                            }
                        }));
                    });
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true without checking or writing anything if the settings were never loaded. For
        /// MQTT it requires a URL, and with SSL on it requires the CA, CERT and KEY paths, in that
        /// order, to be set and to exist; the first failure is shown. Socket skips all checks. A
        /// null dataAccepter returns false even after the checks pass.
        /// </summary>
        public bool ExitPage(object dataAccepter)
        {
            if (!this.m_IsLoadedData)
            {
                return true;
            }

            if (this.IsMQTT)
            {
                if (string.IsNullOrWhiteSpace(this.URL))
                {
                    UiMessageBox.ShowDialog("URL不能为空!");
                    return false;
                }

                if (this.IsEnabledSSL)
                {
                    if (string.IsNullOrWhiteSpace(CAFileName))
                    {
                        UiMessageBox.ShowDialog("请上传CA证书!");
                        return false;
                    }
                    if (!File.Exists(CAFileName))
                    {
                        UiMessageBox.ShowDialog("CA证书文件不存在!");
                        return false;
                    }

                    if (string.IsNullOrWhiteSpace(ClientFileName))
                    {
                        UiMessageBox.ShowDialog("请上传CERT证书!");
                        return false;
                    }
                    if (!File.Exists(ClientFileName))
                    {
                        UiMessageBox.ShowDialog("CERT证书文件不存在!");
                        return false;
                    }

                    if (string.IsNullOrWhiteSpace(KeyFileName))
                    {
                        UiMessageBox.ShowDialog("请上传KEY证书!");
                        return false;
                    }
                    if (!File.Exists(KeyFileName))
                    {
                        UiMessageBox.ShowDialog("KEY证书文件不存在!");
                        return false;
                    }
                }
            }

            if (dataAccepter != null)
            {
                DeviceParam param = (DeviceParam)dataAccepter;
                if (this.IsMQTT)
                {
                    param.FourGIODeviceStruct.ProtocolType = 0;
                }
                else
                {
                    param.FourGIODeviceStruct.ProtocolType = 1;
                }
                return true;
            }
            return false;
        }

        public string WizardContentTitle
        {
            get;
            set;
        }

        private void btnUploadCA_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling the picker returns an empty string, which leaves any earlier selection in
            // place.
            var openFile = OpenFile();
            if (!string.IsNullOrWhiteSpace(openFile))
            {
                this.m_CAFileName = openFile;
                // Only the file name is displayed; ExitPage checks the full path kept in
                // m_CAFileName.
                this.CaCRT = new FileInfo(openFile).Name;
            }
        }

        private void btnUploadClient_Click(object sender, RoutedEventArgs e)
        {
            var openFile = OpenFile();
            if (!string.IsNullOrWhiteSpace(openFile))
            {
                this.m_ClientFileName = openFile;
                this.ClientCRT = new FileInfo(openFile).Name;
            }
        }

        private void btnUploadKey_Click(object sender, RoutedEventArgs e)
        {
            var openFile = OpenFile();
            if (!string.IsNullOrWhiteSpace(openFile))
            {
                this.m_KeyFileName = openFile;
                this.ClientKey = new FileInfo(openFile).Name;
            }
        }

        /// <summary>
        /// Returns the chosen full path, or an empty string if the user cancels. Any file type may
        /// be chosen.
        /// </summary>
        private string OpenFile()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "所有文件(*.*)|*.*";
            if (ofd.ShowDialog() == true)
            {
                return ofd.FileName;
            }
            return "";
        }
    }
}
