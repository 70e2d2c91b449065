/*
 * Lets a user add a Modbus device or edit an existing one as a wizard page. The constructor fills
 * the work-mode and communication-type choices. EnterPage copies an existing device's settings
 * into the page's dependency properties, and ExitPage checks the entered values and writes them
 * back to the device object. Changing the communication type reloads the device-model list and
 * switches between network and serial-port fields. Changing the device model reloads the map
 * templates and adds or removes the RTU main-station work mode. The flag given to the constructor
 * decides whether EnterPage loads data and whether model and communication type can be changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using VCom.Windows;
using VCom.Windows.Common;
using WelneTro.Utility.MultiLanguage;
using VCom.Windows.Controls.Editor;
using VCom.Windows.Controls;
using WelneTro.UiObject;
using SyvoRo.Common.DeviceSettingAbout;
using SyvoRo.Common.NameObjectViewAbout;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// ModbusDeviceManagerPage.xaml 的交互逻辑
    /// </summary>
    public partial class ModbusDeviceManagerPage : UserControl, IWizardContent
    {
        /// <summary>
        /// Backing store for DeviceName; EnterPage fills it from the device's FullName, and
        /// ExitPage requires it to be non-blank before anything is saved.
        /// </summary>
        public static readonly DependencyProperty DeviceNameProperty = DependencyProperty.Register("DeviceName", typeof(string), typeof(ModbusDeviceManagerPage),
            new UIPropertyMetadata(null));

        /// <summary>
        /// 设备工作模式
        /// </summary>
        public static readonly DependencyProperty WorkModeProperty = DependencyProperty.Register("WorkMode", typeof(int), typeof(ModbusDeviceManagerPage),
           new UIPropertyMetadata(1));

        /// <summary>
        /// 设备类型
        /// </summary>
        public static readonly DependencyProperty DeviceModeProperty = DependencyProperty.Register("DeviceMode", typeof(DeviceModelInfo), typeof(ModbusDeviceManagerPage),
           new UIPropertyMetadata(null));

        /// <summary>
        /// 设备工作模式集合
        /// </summary>
        public static readonly DependencyProperty WorkModeItemsProperty = DependencyProperty.Register("WorkModeItems", typeof(ObservableCollection<KeyValuePair<int, string>>), typeof(ModbusDeviceManagerPage),
            new UIPropertyMetadata(null));

        /// <summary>
        /// IP地址
        /// </summary>
        public static readonly DependencyProperty IPAddressProperty = DependencyProperty.Register("IPAddress", typeof(string), typeof(ModbusDeviceManagerPage),
           new UIPropertyMetadata(null));

        /// <summary>
        /// 端口
        /// </summary>
        public static readonly DependencyProperty PortProperty = DependencyProperty.Register("Port", typeof(int), typeof(ModbusDeviceManagerPage),
           new UIPropertyMetadata(0));

        /// <summary>
        /// 机器码
        /// </summary>
        public static readonly DependencyProperty IDCodeProperty = DependencyProperty.Register("IDCode", typeof(string), typeof(ModbusDeviceManagerPage),
           new UIPropertyMetadata(null));

        /// <summary>
        /// 采样频率
        /// </summary>
        public static readonly DependencyProperty SamplingFrequencyProperty = DependencyProperty.Register("SamplingFrequency", typeof(int), typeof(ModbusDeviceManagerPage),
          new UIPropertyMetadata(1000));

        /// <summary>
        /// 采集超时时间
        /// </summary>
        public static readonly DependencyProperty CollectTimeoutProperty = DependencyProperty.Register("CollectTimeout", typeof(int), typeof(ModbusDeviceManagerPage),
          new UIPropertyMetadata(1000));

        /// <summary>
        /// 主动上传报警信息
        /// </summary>
        public static readonly DependencyProperty InitiativeUploadProperty = DependencyProperty.Register("InitiativeUpload", typeof(bool), typeof(ModbusDeviceManagerPage), new UIPropertyMetadata(false));

        /// <summary>
        /// Map template for the current device model. The model selection handler resets it to null
        /// before swapping the template list, then picks the first real template only when a device
        /// is being added.
        /// </summary>
        public static readonly DependencyProperty SelectedMapTemplateProperty = DependencyProperty.Register("SelectedMapTemplate", typeof(MapTemplateConfigInfo), typeof(ModbusDeviceManagerPage),
           new UIPropertyMetadata(null));

        /// <summary>
        /// 通信方式
        /// </summary>
        public static readonly DependencyProperty CommunicateTypeProperty = DependencyProperty.Register("CommunicateType", typeof(int), typeof(ModbusDeviceManagerPage),
           new UIPropertyMetadata(0));

        /// <summary>
        /// 设备地址（串口用地址）
        /// </summary>
        public static readonly DependencyProperty DeviceAddressProperty = DependencyProperty.Register("DeviceAddress", typeof(int), typeof(ModbusDeviceManagerPage),
          new UIPropertyMetadata(255));

        /// <summary>
        /// Network fields start visible and serial fields collapsed, which matches the TCP type
        /// that Init selects. The communication-type handler toggles both, and ExitPage reads them
        /// to decide which address checks apply.
        /// </summary>
        public static readonly DependencyProperty NetWorkParamVisibilityProperty = DependencyProperty.Register("NetWorkParamVisibility", typeof(Visibility), typeof(ModbusDeviceManagerPage),
            new UIPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Kept opposite to NetWorkParamVisibility: the defaults differ, and the communication-type
        /// handler always sets the two together.
        /// </summary>
        public static readonly DependencyProperty SerialPortParamVisibilityProperty = DependencyProperty.Register("SerialPortParamVisibility", typeof(Visibility), typeof(ModbusDeviceManagerPage),
            new UIPropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// True when the page edits an existing device. EnterPage loads the device's values only
        /// then, the constructor locks model and communication type, and no map template is picked
        /// automatically.
        /// </summary>
        private bool m_isDefault;
        /// <summary>
        /// The one work-mode entry that ChangeWokrModeSelections adds or removes. KeyValuePair
        /// compares by key and value, so Contains and Remove find this pair in WorkModeItems.
        /// </summary>
        private KeyValuePair<int, string> m_RTUMainStationSelection = new KeyValuePair<int, string>((int)DeviceWorkMode.RTUMainStation, "RTU做主站");
        /// <summary>
        /// Backing field for WizardContentTitle; EnterPage sets it to either the setting title or
        /// the add title.
        /// </summary>
        private string m_WizardContentTitle = "";

        /// <summary>
        /// 设备名称
        /// </summary>
        public string DeviceName
        {
            get { return (string)GetValue(DeviceNameProperty); }
            set { SetValue(DeviceNameProperty, value); }
        }

        /// <summary>
        /// 设备工作模式
        /// </summary>
        public int WorkMode
        {
            // Holds a ModbusWorkMode number or the RTU main-station key. ChangeWokrModeSelections
            // falls back to the first listed key when the value is not in WorkModeItems.
            get { return (int)GetValue(WorkModeProperty); }
            set { SetValue(WorkModeProperty, value); }
        }

        /// <summary>
        /// 设备类型
        /// </summary>
        public DeviceModelInfo DeviceMode
        {
            // Set only by the model selection handler from the chosen item; ExitPage saves its
            // ModelId as the device type.
            get { return (DeviceModelInfo)GetValue(DeviceModeProperty); }
            set {  SetValue(DeviceModeProperty, value); }
        }

        /// <summary>
        /// 设备工作模式
        /// </summary>
        public ObservableCollection<KeyValuePair<int, string>> WorkModeItems
        {
            // Created in Init from ModbusWorkMode and then changed in place by
            // ChangeWokrModeSelections, so bound lists see each Add and Remove through the
            // ObservableCollection notifications.
            get { return (ObservableCollection<KeyValuePair<int, string>>)GetValue(WorkModeItemsProperty); }
            set
            {
                SetValue(WorkModeItemsProperty, value);
            }
        }

        /// <summary>
        /// IP地址
        /// </summary>
        public string IPAddress
        {
            get { return (string)GetValue(IPAddressProperty); }
            set { SetValue(IPAddressProperty, value); }
        }

        /// <summary>
        /// 端口
        /// </summary>
        public int Port
        {
            get { return (int)GetValue(PortProperty); }
            set { SetValue(PortProperty, value); }
        }

        /// <summary>
        /// 机器码
        /// </summary>
        public string IDCode
        {
            get { return (string)GetValue(IDCodeProperty); }
            set { SetValue(IDCodeProperty, value); }
        }

        /// <summary>
        /// 采样频率
        /// </summary>
        public int SamplingFrequency
        {
            // Defaults to 1000 and is replaced in EnterPage only when the device's extension data
            // holds a value; ExitPage rejects values above 65535.
            get { return (int)GetValue(SamplingFrequencyProperty); }
            set { SetValue(SamplingFrequencyProperty, value); }
        }

        /// <summary>
        /// 采集超时时间
        /// </summary>
        public int CollectTimeout
        {
            // Defaults to 1000; EnterPage loads it from the device's ResponseTime, and ExitPage
            // writes it back there after an upper-bound check of 65535.
            get { return (int)GetValue(CollectTimeoutProperty); }
            set { SetValue(CollectTimeoutProperty, value); }
        }

        /// <summary>
        /// 主动上传报警信息
        /// </summary>
        public bool InitiativeUpload
        {
            get { return (bool)GetValue(InitiativeUploadProperty); }
            set { SetValue(InitiativeUploadProperty, value); }
        }

        /// <summary>
        /// 视图模板
        /// </summary>
        public MapTemplateConfigInfo SelectedMapTemplate
        {
            get { return (MapTemplateConfigInfo)GetValue(SelectedMapTemplateProperty); }
            set { SetValue(SelectedMapTemplateProperty, value); }
        }

        /// <summary>
        /// 通信方式
        /// </summary>
        public int CommunicateType
        {
            get { return (int)GetValue(CommunicateTypeProperty); }
            set { SetValue(CommunicateTypeProperty, value); }
        }

        /// <summary>
        /// 设备地址（串口）
        /// </summary>
        public int DeviceAddress
        {
            // Defaults to 255. ExitPage enforces the 0 to 255 range only when serial fields are
            // visible, but it always copies the value to the device's Address.
            get { return (int)GetValue(DeviceAddressProperty); }
            set { SetValue(DeviceAddressProperty, value); }
        }

        /// <summary>
        /// 网口相关参数可见性
        /// </summary>
        public Visibility NetWorkParamVisibility
        {
            get { return (Visibility)GetValue(NetWorkParamVisibilityProperty);}
            set { SetValue(NetWorkParamVisibilityProperty,value);}
        }

        /// <summary>
        /// 串口相关参数可见性
        /// </summary>
        public Visibility SerialPortParamVisibility
        {
            get { return (Visibility)GetValue(SerialPortParamVisibilityProperty);}
            set { SetValue(SerialPortParamVisibilityProperty,value);}
        }

        /// <summary>
        /// Round-trips through the device's Description in EnterPage and ExitPage without any
        /// validation.
        /// </summary>
        public static readonly DependencyProperty DeviceDescriptionProperty = DependencyProperty.Register("DeviceDescription", typeof(string), typeof(ModbusDeviceManagerPage), new UIPropertyMetadata(""));
        public string DeviceDescription
        {
            get { return (string)GetValue(DeviceDescriptionProperty); }
            set { SetValue(DeviceDescriptionProperty, value); }
        }

        /// <summary>
        /// Init runs before the flag is stored because Init selects TCP and does not read the flag.
        /// Passing true disables the model and communication-type controls, so neither can be
        /// changed while a device is edited.
        /// </summary>
        public ModbusDeviceManagerPage(bool isDefault = false)
        {
            InitializeComponent();

            Init();

            m_isDefault = isDefault;
            m_deviceMode.ClearItems();
            // Uses the device model list when CommunicateType is 0 and the sub-device model list
            // otherwise, the same split the communication-type handler makes.
            m_deviceMode.AddItems(CommunicateType == 0? DeviceModelManager.Single.GetDeviceModelList(): DeviceModelManager.Single.GetSubDeviceModelList());

            if (isDefault)
            {
                m_deviceMode.IsEnabled = false;
                m_CommunicateType.IsEnabled = false;
            }
        }

        /// <summary>
        /// Builds one work-mode entry per ModbusWorkMode value, with its display text from
        /// Services.GetText, and selects the first. It then offers TCP and serial port as
        /// communication types and selects TCP.
        /// </summary>
        private void Init()
        {
            ObservableCollection<KeyValuePair<int, string>> workModeItems = new ObservableCollection<KeyValuePair<int, string>>();

            foreach (var value in Enum.GetValues(typeof(ModbusWorkMode)))
            {
                workModeItems.Add(new KeyValuePair<int, string>((int)value,
                    Services.GetText((Enum)value)));
            }

            WorkModeItems = workModeItems;
            // Guards the first-item read; if the enum had no values, WorkMode would keep its
            // default of 1.
            if(WorkModeItems.Count > 0)
            {
                WorkMode = WorkModeItems.ElementAt(0).Key;
            }

            #region 设置通信方式

            ObservableCollection<KeyValuePair<int, string>> communicateTypes = new ObservableCollection<KeyValuePair<int, string>>();
            communicateTypes.Add(new KeyValuePair<int, string>((int)ModbusCommunicateType.TCP, "TCP"));
            communicateTypes.Add(new KeyValuePair<int, string>((int)ModbusCommunicateType.SerialPort, "串口"));
            m_CommunicateType.ItemsSource = communicateTypes;
            CommunicateType = (int)ModbusCommunicateType.TCP;

            #endregion
        }

        #region IWizardContent 成员

        public string WizardContentTitle
        {
            get
            {
                return m_WizardContentTitle;
            }
            set
            {
                m_WizardContentTitle = value;
            }
        }

        #endregion

        /// <summary>
        /// Loads the device only when the initiator is a UiModbusTcpDeviceBase and the page was
        /// built for editing. In any other case it just sets the add title. It returns true in both
        /// branches, so entering the page never fails.
        /// </summary>
        public bool EnterPage(object initiator)
        {
            var networkEncoder = initiator as UiModbusTcpDeviceBase;
            if (networkEncoder != null && m_isDefault)
            {
                WizardContentTitle = MultiLanguageHelper.GetMultiLanguage("Common.Setting") + MultiLanguageHelper.GetMultiLanguage("SyvoRo.WorkStation.DeviceManager.ModbusDevice");
                DeviceName = networkEncoder.FullName;

                #region 设备类型

                // CommunicateType is set first because it decides whether the model is looked up
                // among device models or sub-device models. The work-mode list is adjusted for the
                // model before WorkMode is assigned, so a stored RTU main-station value finds its
                // entry instead of being replaced by the first item.
                CommunicateType = networkEncoder.CommunicateType;
                m_deviceMode.SelectedItem = CommunicateType == (int)ModbusCommunicateType.TCP? DeviceModelManager.Single.GetDeviceModelInfo(networkEncoder.DeviceType): DeviceModelManager.Single.GetSubDeviceModelInfo(networkEncoder.DeviceType);
                ChangeWokrModeSelections(networkEncoder.DeviceType);

                #endregion

                WorkMode = networkEncoder.WorkMode;
                IPAddress = networkEncoder.NetAddress;
                Port = networkEncoder.Port;
                IDCode = networkEncoder.IDCode;

                // Ids 0 and -1 leave DeviceAddress at its current value, which is 255 unless
                // something set it earlier.
                if (networkEncoder.Id != 0 && networkEncoder.Id != -1)
                {
                    DeviceAddress = networkEncoder.Address;
                }

                // Convert.ToString with base 16 yields "0" only for zero, so the Modbus address
                // mask is loaded only when the stored value is non-zero; for example, 26 gives
                // "1a" and is loaded.
                string str = Convert.ToString(networkEncoder.MACAddress, 16);
                if (str != "0")
                {
                    m_modbusAddress.SetMaskValue(networkEncoder.MACAddress);
                }

                CollectTimeout = networkEncoder.ResponseTime;
                int sampling = 0;
                // Keeps the 1000 default when the device has no stored SamplingFrequency; ExitPage
                // writes the value back under the same key.
                if (networkEncoder.ObjectExtData.ExtData_Get("SamplingFrequency", out sampling))
                {
                    SamplingFrequency = sampling;
                }
                InitiativeUpload = networkEncoder.InitiativeUpload;
                DeviceDescription = networkEncoder.Description;
            }
            else
            {
                WizardContentTitle = MultiLanguageHelper.GetMultiLanguage("Common.Add") + MultiLanguageHelper.GetMultiLanguage("SyvoRo.WorkStation.DeviceManager.ModbusDevice");
            }

            return true;
        }

        /// <summary>
        /// Runs the checks in a fixed order and stops at the first failure with a warning box,
        /// returning false so the wizard stays on this page. Values are copied only after every
        /// check passes. It returns true even when the accepter is not a UiModbusTcpDeviceBase.
        /// </summary>
        public bool ExitPage(object dataAccepter)
        {
            #region 信息检测

            if (string.IsNullOrWhiteSpace(DeviceName))
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.NameNotNull"), MultiLanguageHelper.GetMultiLanguage("UiDeviceError.Prompt"),
                    UiMessageIcons.Warning, UiMessageButtons.OK);
                return false;
            }
            if (m_deviceMode.SelectedItem == null)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("请选择设备型号!"), MultiLanguageHelper.GetMultiLanguage("UiDeviceError.Prompt"),
                    UiMessageIcons.Warning, UiMessageButtons.OK);
                return false;
            }

            long modbusAddressValue = 0;
            // The && skips GetMaskValue when network fields are hidden, so modbusAddressValue
            // stays 0 and a serial device is saved with MACAddress 0.
            if ((NetWorkParamVisibility == Visibility.Visible) && !m_modbusAddress.GetMaskValue(out modbusAddressValue))
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.MacAddressError"), MultiLanguageHelper.GetMultiLanguage("UiDeviceError.Prompt"),
                    UiMessageIcons.Warning, UiMessageButtons.OK);
                return false;
            }

            if (SerialPortParamVisibility == Visibility.Visible)
            {
                // Both the text and the bound number are checked: empty text fails first, then a
                // value outside 0 to 255, such as 256, fails.
                if (string.IsNullOrEmpty(txtDeviceAddress.Text.Trim()))
                {
                    UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("设备地址不能为空!"), MultiLanguageHelper.GetMultiLanguage("UiDeviceError.Prompt"),
                        UiMessageIcons.Warning, UiMessageButtons.OK);
                    return false;
                }

                if((DeviceAddress < 0) || (DeviceAddress > 255) )
                {
                    UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("设备地址输入不正确(范围是: 0 ~ 255)!"), MultiLanguageHelper.GetMultiLanguage("UiDeviceError.Prompt"),
                        UiMessageIcons.Warning, UiMessageButtons.OK);
                    return false;
                }
            }

            // The IP address is required for both communication types, because this check does not
            // look at which fields are visible.
            if (string.IsNullOrWhiteSpace(IPAddress))
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.IpAddressError"), MultiLanguageHelper.GetMultiLanguage("UiDeviceError.Prompt"),
                    UiMessageIcons.Warning, UiMessageButtons.OK);
                return false;
            }
            // The port is checked only for work modes whose number is at or below
            // HoldingRegistReadAndWrite_03_04, so this relies on the enum's numeric order. The
            // accepted range is 1 to 65535, and empty text also fails.
            if (WorkMode <= (int)ModbusWorkMode.HoldingRegistReadAndWrite_03_04)
            {
                if (string.IsNullOrWhiteSpace(m_modbusPort.Text) ||
                    Port <= 0 || Port > 65535)
                {
                    UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.DvrPort"), MultiLanguageHelper.GetMultiLanguage("UiDeviceError.Prompt"),
                        UiMessageIcons.Warning, UiMessageButtons.OK);
                    return false;
                }
            }

            if (string.IsNullOrEmpty(m_collectTimeout.Text))
            {
                UiMessageBox.ShowDialog("请输入采集超时时间!");
                return false;
            }
            // Only an upper bound is enforced: 70000 fails, while 0 passes.
            if (CollectTimeout > 65535)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.CollectTimeoutError"), MultiLanguageHelper.GetMultiLanguage("UiDeviceError.Prompt"),
                       UiMessageIcons.Warning, UiMessageButtons.OK);
                return false;
            }

            if (string.IsNullOrEmpty(m_samplingFrequency.Text))
            {
                UiMessageBox.ShowDialog("请输入采集频率!");
                return false;
            }
            // Same rule as the timeout: empty text fails, values above 65535 fail, and there is no
            // lower bound.
            if (SamplingFrequency > 65535)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.SamplingFrequencyError"), MultiLanguageHelper.GetMultiLanguage("UiDeviceError.Prompt"),
                      UiMessageIcons.Warning, UiMessageButtons.OK);
                return false;
            }

            #endregion

            // Values are written only to a UiModbusTcpDeviceBase. DeviceType comes from
            // DeviceMode's ModelId, which is the model last passed to the selection handler.
            var networkEncoder = dataAccepter as UiModbusTcpDeviceBase;
            if (networkEncoder != null)
            {

                networkEncoder.FullName = DeviceName;
                networkEncoder.CommunicateType = CommunicateType;
                networkEncoder.DeviceType = DeviceMode.ModelId;
                networkEncoder.WorkMode = WorkMode;
                networkEncoder.NetAddress = IPAddress;
                networkEncoder.Port = Port;
                networkEncoder.IDCode = IDCode;
                networkEncoder.MACAddress = modbusAddressValue;
                networkEncoder.ResponseTime = CollectTimeout;
                networkEncoder.Address = DeviceAddress;
                // Stored in the device's extension data under the key that EnterPage reads back.
                networkEncoder.ObjectExtData.ExtData_Set("SamplingFrequency", SamplingFrequency);

                // Active alarm upload is kept only for TCP; a serial-port device is always saved
                // with false, whatever the checkbox shows.
                if (CommunicateType == (int)ModbusCommunicateType.TCP)
                {
                    networkEncoder.InitiativeUpload = InitiativeUpload;
                }
                else
                {
                    networkEncoder.InitiativeUpload = false;
                }
                networkEncoder.Description = DeviceDescription;
            }
            return true;
        }

        /// <summary>
        /// Records the chosen model, rebuilds the map template list for it, and updates the
        /// work-mode choices; a null item clears DeviceMode and treats the model as -1.
        /// </summary>
        private void m_deviceMode_SelectionChanged(object item)
        {
            DeviceMode = item as DeviceModelInfo;

            if (DeviceMode != null)
            {
                var mapTemplateConfig =
                    MapTemplateManager.Single.GetMapTemplateConfig(DeviceMode.ModelId);
                // A default-constructed MapTemplateConfigInfo is put in front only when the model
                // has templates, so index 0 is the empty choice and index 1 is the first real one.
                // For example, two templates give three items, and when adding, the first returned
                // template is selected.
                if (mapTemplateConfig.Count > 0)
                {
                    mapTemplateConfig.Insert(0, new MapTemplateConfigInfo());
                }
                // Cleared before ItemsSource is replaced, so no template from the previous model
                // stays selected. Editing a device keeps it null.
                SelectedMapTemplate = null;
                cmbMapTemplate.ItemsSource = mapTemplateConfig;

                if (!m_isDefault)
                {
                    if (mapTemplateConfig.Count > 1)
                    {
                        SelectedMapTemplate = mapTemplateConfig[1];
                    }
                }

                ChangeWokrModeSelections(DeviceMode.ModelId);
            }
            else
            {
                // Without a model, -1 is passed, so the RTU entry is judged for no model at all.
                ChangeWokrModeSelections(-1);
            }
        }

        /// <summary>
        /// Shows the RTU main-station mode only for models RTUMasterStationHelper accepts. It then
        /// keeps WorkMode if it is still listed and otherwise falls back to the first item's key.
        /// For example, with RTU selected and a model without support chosen, the entry is removed
        /// and WorkMode returns to the first ModbusWorkMode value. The fallback reads index 0, so
        /// it needs at least one item.
        /// </summary>
        private void ChangeWokrModeSelections(int modelID)
        {
            if (RTUMasterStationHelper.IsSupportRTUMasterStation(modelID))
            {
                if (!WorkModeItems.Contains(m_RTUMainStationSelection))
                {
                    WorkModeItems.Add(m_RTUMainStationSelection);
                }
            }
            else
            {
                if (WorkModeItems.Contains(m_RTUMainStationSelection))
                {
                    WorkModeItems.Remove(m_RTUMainStationSelection);
                }

            }

            bool isHave = false;
            foreach (KeyValuePair<int, string> item in WorkModeItems)
            {
                if (item.Key == WorkMode)
                {
                    isHave = true;
                    break;
                }
            }
            if (!isHave)
            {
                WorkMode = WorkModeItems[0].Key;
            }
        }

        /// <summary>
        /// Empties the model box and its items before reloading, because TCP uses device models and
        /// serial port uses sub-device models. It then shows the fields for the chosen type.
        /// </summary>
        private void m_CommunicateType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_deviceMode.Clear();
            m_deviceMode.ClearItems();
            if (CommunicateType == (int)ModbusCommunicateType.TCP)
            {
                m_deviceMode.AddItems(DeviceModelManager.Single.GetDeviceModelList());
                NetWorkParamVisibility = Visibility.Visible;
                SerialPortParamVisibility = Visibility.Collapsed;
            }
            else
            {
                m_deviceMode.AddItems(DeviceModelManager.Single.GetSubDeviceModelList());
                NetWorkParamVisibility = Visibility.Collapsed;
                SerialPortParamVisibility = Visibility.Visible;
                // Switching to serial port always resets WorkMode to this mode, whatever was
                // chosen before; switching back to TCP leaves WorkMode unchanged.
                WorkMode = (int)ModbusWorkMode.HoldingRegistReadAndWrite_03_04;
            }
        }

    }

    /// <summary>
    /// Turns a value into a negated boolean by parsing its text as an int: 0 gives true, any other
    /// number gives false, and null gives false. Text that is not an integer makes Convert.ToInt32
    /// throw a FormatException.
    /// </summary>
    internal class EnableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
         System.Globalization.CultureInfo culture)
        {
           bool result = false;
           if (value != null)
             {
                result = !(System.Convert.ToBoolean(System.Convert.ToInt32(value.ToString())));
             }

           return result;
        }

        /// <summary>
        /// Returns null for every input, so nothing is converted back to the source.
        /// </summary>
        public object ConvertBack(object value, Type targetType,
          object parameter, System.Globalization.CultureInfo culture)
        {
           return null;
        }
   }
}
