/*
 * Provides a page for entering a serial sub-device's name, port number, address, model, serial
 * line settings, timeouts, sampling frequency and description. Construction fills the choice lists
 * and selects the first entry of each. EnterPage either copies an existing UiComDeviceBase into
 * the properties or only sets an "add" title. ExitPage checks the inputs in a fixed order and, if
 * they all pass, copies them back to a UiComDeviceBase. The properties are dependency properties,
 * so the XAML controls and this code share one store of values, and choosing a model reloads the
 * map-template choices for that model.
 */
namespace SyvoRo.WorkStation.DeviceManager
{
    using SyvoRo.Common.NameObjectViewAbout;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using WelneTro.UiMessage;
    using WelneTro.UiObject;
    using WelneTro.Utility.MultiLanguage;
    using VCom.Windows;
    using VCom.Windows.Common;
    using VCom.Windows.Controls;

    public partial class SubDeviceManagerPage : UserControl, IWizardContent, IComponentConnector
    {
        /// <summary>
        /// When true, EnterPage loads the initiator's values, the model selector is disabled, and a
        /// model change does not pick a map template automatically.
        /// </summary>
        private bool m_isDefault;

        /// <summary>
        /// Text appended to the "add" or "setting" prefix in WizardContentTitle. Only the second
        /// constructor sets it, so with the first constructor alone the title is just the prefix.
        /// </summary>
        private string m_windowTitle = "";
        private string m_WizardContentTitle = "";

        /// <summary>
        /// Runs InitializeComponent before anything else, because InitDataTypes and the isDefault
        /// branch use the named controls such as m_subDeviceType. The port-field label starts as
        /// the COM text, and each list's first entry becomes the selected value.
        /// </summary>
        public SubDeviceManagerPage(bool isDefault = false, bool isAllowChangeParam = true)
        {
            this.InitializeComponent();
            this.m_isDefault = isDefault;
            this.IsAllowChangeParam = isAllowChangeParam;
            this.ComContentText = MultiLanguageHelper.GetMultiLanguage("SubDeviceManagerPage.Com", this);
            this.InitDataTypes();
            if (isDefault)
            {
                this.m_subDeviceType.IsEnabled = false;
            }
        }

        /// <summary>
        /// The chained constructor runs first, so the lists are already filled and
        /// IsAllowChangeParam has been set to true. This body then replaces it with the caller's
        /// value and sets the title text and the visibility of the port field based on the
        /// container kind.
        /// </summary>
        public SubDeviceManagerPage(UiServerTcpCommunication comm, UiClassID containClassID, int containerID, Containers containers, bool isDefault = false, bool isAllowChangeParam = true)
            : this(isDefault, true)
        {
            this.InitializeComponent();
            this.IsAllowChangeParam = isAllowChangeParam;
            // Under a cascade server the port row is collapsed and its label text changes.
            // ExitPage checks m_com.Visibility, so in this case the port number is not validated.
            if (containers == Containers.CascadeServer)
            {
                this.ComContentText = MultiLanguageHelper.GetMultiLanguage("SubDeviceManagerPage.CascadeID", this);
                this.m_windowTitle = MultiLanguageHelper.GetMultiLanguage("SyvoRo.WorkStation.DeviceManager.CascadeDevice");
                this.ComVisibility = Visibility.Collapsed;
            }
            else
            {
                this.m_windowTitle = MultiLanguageHelper.GetMultiLanguage("SyvoRo.WorkStation.DeviceManager.SubDevice");
                this.ComVisibility = Visibility.Visible;
            }
            if (isDefault)
            {
                this.m_subDeviceType.IsEnabled = false;
            }

            // The callback looks up the container object. If it is a Modbus TCP device with type
            // 0x1437, it replaces the baud-rate list that InitDataTypes built with one fetched by
            // passing a list holding 9600, and selects its first entry. For any other container
            // the earlier list and selection stay as they are.
            VCom.Windows.Common.UiNameObjectManager.Single.GetNameObject(comm, containerID, containClassID, delegate(WelneTro.UiObject.UiNameObject nameObject)
            {
                WelneTro.UiObject.UiModbusTcpDeviceBase modbusDevice = nameObject as WelneTro.UiObject.UiModbusTcpDeviceBase;
                if ((modbusDevice != null) && (modbusDevice.DeviceType == 0x1437))
                {
                    this.BaudRateItems = VCom.Windows.Common.SerialPortCommonManager.Single.GetBaudrateList(new List<int> { 9600 });
                    // Guards against an empty list, where ElementAt(0) would throw.
                    if (this.BaudRateItems.Count > 0)
                    {
                        this.BaudRate = this.BaudRateItems.ElementAt<System.Collections.Generic.KeyValuePair<int, string>>(0).Key;
                    }
                }
            });
        }

        /// <summary>
        /// Fills every choice list and picks the first entry of each. Port numbers run 1 to 16
        /// (0x10), so Com starts at 1.
        /// </summary>
        private void InitDataTypes()
        {
            List<int> list = new List<int>();
            for (int i = 1; i <= 0x10; i++)
            {
                list.Add(i);
            }
            this.ComCodes = list;
            if (this.ComCodes.Count > 0)
            {
                this.Com = this.ComCodes.ElementAt<int>(0);
            }
            List<DeviceModelInfo> subDeviceModelList = VCom.Windows.Common.DeviceModelManager.Single.GetSubDeviceModelList();
            // Clears the model selector before adding items, so repeated calls do not duplicate
            // entries. The first model becomes SubDeviceType only if the list has any entries;
            // otherwise it stays null and ExitPage will reject the page.
            this.m_subDeviceType.ClearItems();
            this.m_subDeviceType.AddItems(subDeviceModelList);
            if (subDeviceModelList.Count > 0)
            {
                this.SubDeviceType = subDeviceModelList[0];
            }
            // The baud list is filled only while it is still null, so a list already assigned at
            // this point is kept.
            if (this.BaudRateItems == null)
            {
                this.BaudRateItems = VCom.Windows.Common.SerialPortCommonManager.Single.GetBaudrateList();
                if (this.BaudRateItems.Count > 0)
                {
                    this.BaudRate = this.BaudRateItems.ElementAt<System.Collections.Generic.KeyValuePair<int, string>>(0).Key;
                }
            }
            // DataBits keeps its registered default of 8 here; unlike the other lists, no entry
            // from this list is selected.
            this.DataBitsItems = VCom.Windows.Common.SerialPortCommonManager.Single.GetDatabitList();
            if (this.CheckModeItems == null)
            {
                this.CheckModeItems = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, string>>();
            }
            // Whatever the null check above assigned, CheckModeItems ends up holding the parity
            // list, and its first key becomes CheckMode when the list is not empty.
            this.CheckModeItems = VCom.Windows.Common.SerialPortCommonManager.Single.GetParityList();
            if (this.CheckModeItems.Count > 0)
            {
                this.CheckMode = this.CheckModeItems.ElementAt<System.Collections.Generic.KeyValuePair<int, string>>(0).Key;
            }
            this.StopBitsItems = VCom.Windows.Common.SerialPortCommonManager.Single.GetStopbitList();
            if (this.StopBitsItems.Count > 0)
            {
                this.StopBits = this.StopBitsItems.ElementAt<System.Collections.Generic.KeyValuePair<int, string>>(0).Key;
            }
        }

        /// <summary>
        /// Set by EnterPage to a prefix ("Common.Setting" or "Common.Add") followed by
        /// m_windowTitle.
        /// </summary>
        public string WizardContentTitle
        {
            get
            {
                return this.m_WizardContentTitle;
            }
            set
            {
                this.m_WizardContentTitle = value;
            }
        }

        /// <summary>
        /// Always returns true. The fields are loaded only when the initiator is a UiComDeviceBase
        /// and m_isDefault is set. In every other case, including a null initiator, only the "add"
        /// title is set and the values from construction remain.
        /// </summary>
        public bool EnterPage(object initiator)
        {
            UiComDeviceBase comDevice = initiator as UiComDeviceBase;
            if ((comDevice != null) && this.m_isDefault)
            {
                this.WizardContentTitle = MultiLanguageHelper.GetMultiLanguage("Common.Setting") + this.m_windowTitle;
                this.SubDeviceName = comDevice.FullName;
                this.Com = comDevice.Com;
                this.Address = comDevice.Address;
                // The model is looked up by the device's ComDeviceType, so SubDeviceType may come
                // back as whatever the manager returns for an unknown id.
                this.SubDeviceType = VCom.Windows.Common.DeviceModelManager.Single.GetSubDeviceModelInfo(comDevice.ComDeviceType);
                this.BaudRate = comDevice.Rate;
                this.DataBits = comDevice.DataBits;
                this.CheckMode = comDevice.Parity;
                this.StopBits = comDevice.StopBit;
                this.BeforeTimeOut = comDevice.HeadTimeOut;
                this.TimeoutInterval = comDevice.IntervalTimeOut;
                this.CollectTimeout = comDevice.ResponseTime;
                // SamplingFrequency is read from extended data. If the key is absent, the property
                // keeps its current value, which is 1000 by default.
                int num = 0;
                if (comDevice.ObjectExtData.ExtData_Get("SamplingFrequency", out num))
                {
                    this.SamplingFrequency = num;
                }
                this.DeviceDescription = comDevice.Description;
            }
            else
            {
                this.WizardContentTitle = MultiLanguageHelper.GetMultiLanguage("Common.Add") + this.m_windowTitle;
            }
            return true;
        }

        /// <summary>
        /// Checks the inputs in a fixed order. The first failure shows a message and returns false
        /// before anything is written, so the accepter is changed only when every check passes. The
        /// text of each box is checked for emptiness separately from the bound int value.
        /// </summary>
        public bool ExitPage(object dataAccepter)
        {
            string message = MultiLanguageHelper.GetMultiLanguage("UiDeviceError.Prompt");
            UiMessageIcons error = UiMessageIcons.Error;
            if (string.IsNullOrWhiteSpace(this.SubDeviceName))
            {
                VCom.Windows.UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.NameNotNull"), message, error, VCom.Windows.UiMessageButtons.OK, null);
                return false;
            }
            // The port number is checked only while its box is visible. It must be 1 to 255, which
            // is wider than the 1 to 16 offered in ComCodes.
            if (this.m_com.Visibility == Visibility.Visible)
            {
                if (string.IsNullOrEmpty(this.m_com.Text) || ((this.Com < 1) || (this.Com > 0xff)))
                {
                    VCom.Windows.UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.ComError"), message, error, VCom.Windows.UiMessageButtons.OK, null);
                    return false;
                }
            }
            // The address must be 1 to 255. For example, 0 fails because it is below 1, and 256
            // fails because it is above 0xff.
            if (string.IsNullOrEmpty(this.m_Address.Text) || ((this.Address < 1) || (this.Address > 0xff)))
            {
                VCom.Windows.UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.AddressError"), message, error, VCom.Windows.UiMessageButtons.OK, null);
                return false;
            }
            // This message is passed as a fixed literal rather than through MultiLanguageHelper,
            // and it uses the short ShowDialog overload.
            if (this.SubDeviceType == null)
            {
                VCom.Windows.UiMessageBox.ShowDialog("请选择设备的型号!", null);
                return false;
            }
            // For the head timeout, the collection timeout and the sampling frequency, only the
            // upper bound of 65535 (0xffff) is tested. The interval timeout additionally needs at
            // least 20, which matches its registered default, so an untouched page passes.
            if (string.IsNullOrEmpty(this.m_beforeTimeOut.Text) || (this.BeforeTimeOut > 0xffff))
            {
                VCom.Windows.UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.HeadTimeoutError"), message, error, VCom.Windows.UiMessageButtons.OK, null);
                return false;
            }
            if (string.IsNullOrEmpty(this.m_timeoutInterval.Text) || ((this.TimeoutInterval < 20) || (this.TimeoutInterval > 0xffff)))
            {
                VCom.Windows.UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.IntervalTimeOutError"), message, error, VCom.Windows.UiMessageButtons.OK, null);
                return false;
            }
            if (string.IsNullOrEmpty(this.m_collectTimeout.Text) || (this.CollectTimeout > 0xffff))
            {
                VCom.Windows.UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.CollectTimeoutError"), message, error, VCom.Windows.UiMessageButtons.OK, null);
                return false;
            }
            if (string.IsNullOrEmpty(this.m_samplingFrequency.Text) || (this.SamplingFrequency > 0xffff))
            {
                VCom.Windows.UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.SamplingFrequencyError"), message, error, VCom.Windows.UiMessageButtons.OK, null);
                return false;
            }
            // If the accepter is not a UiComDeviceBase, nothing is written, yet the method still
            // returns true.
            UiComDeviceBase comDevice = dataAccepter as UiComDeviceBase;
            if (comDevice != null)
            {
                comDevice.FullName = this.SubDeviceName;
                comDevice.Com = this.Com;
                comDevice.Address = this.Address;
                // This stores only the model id. SubDeviceType cannot be null here because of the
                // check above.
                comDevice.ComDeviceType = this.SubDeviceType.ModelId;
                comDevice.Rate = this.BaudRate;
                comDevice.DataBits = this.DataBits;
                comDevice.Parity = this.CheckMode;
                comDevice.StopBit = this.StopBits;
                comDevice.HeadTimeOut = this.BeforeTimeOut;
                comDevice.IntervalTimeOut = this.TimeoutInterval;
                comDevice.ResponseTime = this.CollectTimeout;
                // The sampling frequency is stored under the same extended-data key that EnterPage
                // reads, so the value round-trips through ObjectExtData rather than through a
                // typed field.
                comDevice.ObjectExtData.ExtData_Set("SamplingFrequency", this.SamplingFrequency);
                comDevice.Description = this.DeviceDescription;
            }
            return true;
        }

        #region Property

        /// <summary>
        /// Each registration's default is the value the page shows when neither the constructor nor
        /// EnterPage overrides it. Examples are Address 1, DataBits 8, BeforeTimeOut 500,
        /// TimeoutInterval 20, and CollectTimeout and SamplingFrequency 1000. The CLR properties
        /// below only wrap GetValue and SetValue, so a binding and code that sets a property change
        /// the same value.
        /// </summary>
        public static readonly DependencyProperty SubDeviceNameProperty = DependencyProperty.Register("SubDeviceName", typeof(string), typeof(SubDeviceManagerPage), new UIPropertyMetadata(null));
        public static readonly DependencyProperty ComContentTextProperty = DependencyProperty.Register("ComContentText", typeof(string), typeof(SubDeviceManagerPage), new UIPropertyMetadata(null));
        public static readonly DependencyProperty ComCodesProperty = DependencyProperty.Register("ComCodes", typeof(List<int>), typeof(SubDeviceManagerPage), new UIPropertyMetadata(null));
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register("Address", typeof(int), typeof(SubDeviceManagerPage), new UIPropertyMetadata(1));
        public static readonly DependencyProperty ComProperty = DependencyProperty.Register("Com", typeof(int), typeof(SubDeviceManagerPage), new UIPropertyMetadata(1));
        public static readonly DependencyProperty SubDeviceTypeProperty = DependencyProperty.Register("SubDeviceType", typeof(DeviceModelInfo), typeof(SubDeviceManagerPage), new UIPropertyMetadata(null));
        public static readonly DependencyProperty BaudRateItemsProperty = DependencyProperty.Register("BaudRateItems", typeof(List<System.Collections.Generic.KeyValuePair<int, string>>), typeof(SubDeviceManagerPage), new UIPropertyMetadata(null));
        public static readonly DependencyProperty BaudRateProperty = DependencyProperty.Register("BaudRate", typeof(int), typeof(SubDeviceManagerPage), new UIPropertyMetadata(1));
        public static readonly DependencyProperty DataBitsItemsProperty = DependencyProperty.Register("DataBitsItems", typeof(List<System.Collections.Generic.KeyValuePair<int, string>>), typeof(SubDeviceManagerPage), new UIPropertyMetadata(null));
        public static readonly DependencyProperty DataBitsProperty = DependencyProperty.Register("DataBits", typeof(int), typeof(SubDeviceManagerPage), new UIPropertyMetadata(8));
        public static readonly DependencyProperty CheckModeItemsProperty = DependencyProperty.Register("CheckModeItems", typeof(List<System.Collections.Generic.KeyValuePair<int, string>>), typeof(SubDeviceManagerPage), new UIPropertyMetadata(null));
        public static readonly DependencyProperty CheckModeProperty = DependencyProperty.Register("CheckMode", typeof(int), typeof(SubDeviceManagerPage), new UIPropertyMetadata(1));
        public static readonly DependencyProperty StopBitsItemsProperty = DependencyProperty.Register("StopBitsItems", typeof(List<System.Collections.Generic.KeyValuePair<int, string>>), typeof(SubDeviceManagerPage), new UIPropertyMetadata(null));
        public static readonly DependencyProperty StopBitsProperty = DependencyProperty.Register("StopBits", typeof(int), typeof(SubDeviceManagerPage), new UIPropertyMetadata(1));
        public static readonly DependencyProperty BeforeTimeOutProperty = DependencyProperty.Register("BeforeTimeOut", typeof(int), typeof(SubDeviceManagerPage), new UIPropertyMetadata(500));
        public static readonly DependencyProperty TimeoutIntervalProperty = DependencyProperty.Register("TimeoutInterval", typeof(int), typeof(SubDeviceManagerPage), new UIPropertyMetadata(20));
        public static readonly DependencyProperty CollectTimeoutProperty = DependencyProperty.Register("CollectTimeout", typeof(int), typeof(SubDeviceManagerPage), new UIPropertyMetadata(1000));
        public static readonly DependencyProperty SamplingFrequencyProperty = DependencyProperty.Register("SamplingFrequency", typeof(int), typeof(SubDeviceManagerPage), new UIPropertyMetadata(1000));
        /// <summary>
        /// Bound from XAML to the port row. The second constructor sets it to Collapsed for a
        /// cascade server.
        /// </summary>
        public static readonly DependencyProperty ComVisibilityProperty = DependencyProperty.Register("ComVisibility", typeof(Visibility), typeof(SubDeviceManagerPage), new UIPropertyMetadata(Visibility.Visible));
        /// <summary>
        /// Set only by m_subDeviceType_SelectionChanged. ExitPage does not read it.
        /// </summary>
        public static readonly DependencyProperty SelectedMapTemplateProperty = DependencyProperty.Register("SelectedMapTemplate", typeof(MapTemplateConfigInfo), typeof(SubDeviceManagerPage), new UIPropertyMetadata(null));
        /// <summary>
        /// The first constructor takes this from its argument. The second constructor first gets
        /// true from the chain and then its own argument.
        /// </summary>
        public static readonly DependencyProperty IsAllowChangeParamProperty = DependencyProperty.Register("IsAllowChangeParam", typeof(bool), typeof(SubDeviceManagerPage), new UIPropertyMetadata(true));
        public static readonly DependencyProperty DeviceDescriptionProperty = DependencyProperty.Register("DeviceDescription", typeof(string), typeof(SubDeviceManagerPage), new UIPropertyMetadata(""));
        /// <summary>
        /// Must be non-blank (not only whitespace) for ExitPage to accept the page.
        /// </summary>
        public string SubDeviceName
        {
            get
            {
                return (string)GetValue(SubDeviceNameProperty);
            }
            set
            {
                SetValue(SubDeviceNameProperty, value);
            }
        }

        /// <summary>
        /// Label text for the port row. It is switched to the cascade-ID text for cascade servers.
        /// </summary>
        public string ComContentText
        {
            get
            {
                return (string)GetValue(ComContentTextProperty);
            }
            set
            {
                SetValue(ComContentTextProperty, value);
            }
        }

        /// <summary>
        /// Holds 1 to 16 as filled by InitDataTypes.
        /// </summary>
        public List<int> ComCodes
        {
            get
            {
                return (List<int>)GetValue(ComCodesProperty);
            }
            set
            {
                SetValue(ComCodesProperty, value);
            }
        }

        /// <summary>
        /// Checked against 1 to 255 in ExitPage, together with m_Address.Text.
        /// </summary>
        public int Address
        {
            get
            {
                return (int)GetValue(AddressProperty);
            }
            set
            {
                SetValue(AddressProperty, value);
            }
        }

        public int Com
        {
            get
            {
                return (int)GetValue(ComProperty);
            }
            set
            {
                SetValue(ComProperty, value);
            }
        }

        /// <summary>
        /// Null until a model is chosen or the model list has entries. EnterPage may set it from
        /// the manager's lookup.
        /// </summary>
        public DeviceModelInfo SubDeviceType
        {
            get
            {
                return (DeviceModelInfo)GetValue(SubDeviceTypeProperty);
            }
            set
            {
                SetValue(SubDeviceTypeProperty, value);
            }
        }

        /// <summary>
        /// Replaced by the Modbus callback in the second constructor, so it can change after
        /// construction.
        /// </summary>
        public List<KeyValuePair<int, string>> BaudRateItems
        {
            get
            {
                return (List<KeyValuePair<int, string>>)GetValue(BaudRateItemsProperty);
            }
            set
            {
                SetValue(BaudRateItemsProperty, value);
            }
        }

        /// <summary>
        /// Holds a key from BaudRateItems, or the device's stored Rate after EnterPage.
        /// </summary>
        public int BaudRate
        {
            get
            {
                return (int)GetValue(BaudRateProperty);
            }
            set
            {
                SetValue(BaudRateProperty, value);
            }
        }

        public List<KeyValuePair<int, string>> DataBitsItems
        {
            get
            {
                return (List<KeyValuePair<int, string>>)GetValue(DataBitsItemsProperty);
            }
            set
            {
                SetValue(DataBitsItemsProperty, value);
            }
        }
        /// <summary>
        /// Not taken from DataBitsItems at construction, so it stays 8 unless EnterPage loads a
        /// stored value.
        /// </summary>
        public int DataBits
        {
            get
            {
                return (int)GetValue(DataBitsProperty);
            }
            set
            {
                SetValue(DataBitsProperty, value);
            }
        }

        public List<KeyValuePair<int, string>> CheckModeItems
        {
            get
            {
                return (List<KeyValuePair<int, string>>)GetValue(CheckModeItemsProperty);
            }
            set
            {
                SetValue(CheckModeItemsProperty, value);
            }
        }

        /// <summary>
        /// Holds a key from the parity list and is copied to the device's Parity field.
        /// </summary>
        public int CheckMode
        {
            get
            {
                return (int)GetValue(CheckModeProperty);
            }
            set
            {
                SetValue(CheckModeProperty, value);
            }
        }

        public List<KeyValuePair<int, string>> StopBitsItems
        {
            get
            {
                return (List<KeyValuePair<int, string>>)GetValue(StopBitsItemsProperty);
            }
            set
            {
                SetValue(StopBitsItemsProperty, value);
            }
        }

        /// <summary>
        /// Holds a key from StopBitsItems and is copied to the device's StopBit field.
        /// </summary>
        public int StopBits
        {
            get
            {
                return (int)GetValue(StopBitsProperty);
            }
            set
            {
                SetValue(StopBitsProperty, value);
            }
        }

        /// <summary>
        /// Copied to HeadTimeOut. ExitPage only tests the upper bound of 65535.
        /// </summary>
        public int BeforeTimeOut
        {
            get
            {
                return (int)GetValue(BeforeTimeOutProperty);
            }
            set
            {
                SetValue(BeforeTimeOutProperty, value);
            }
        }

        /// <summary>
        /// Copied to IntervalTimeOut. ExitPage requires 20 to 65535.
        /// </summary>
        public int TimeoutInterval
        {
            get
            {
                return (int)GetValue(TimeoutIntervalProperty);
            }
            set
            {
                SetValue(TimeoutIntervalProperty, value);
            }
        }

        /// <summary>
        /// Copied to ResponseTime. ExitPage only tests the upper bound of 65535.
        /// </summary>
        public int CollectTimeout
        {
            get
            {
                return (int)GetValue(CollectTimeoutProperty);
            }
            set
            {
                SetValue(CollectTimeoutProperty, value);
            }
        }

        /// <summary>
        /// Not a field of UiComDeviceBase; it travels through ObjectExtData under
        /// "SamplingFrequency".
        /// </summary>
        public int SamplingFrequency
        {
            get
            {
                return (int)GetValue(SamplingFrequencyProperty);
            }
            set
            {
                SetValue(SamplingFrequencyProperty, value);
            }
        }

        public Visibility ComVisibility
        {
            get
            {
                return (Visibility)GetValue(ComVisibilityProperty);
            }
            set
            {
                SetValue(ComVisibilityProperty, value);
            }
        }

        public MapTemplateConfigInfo SelectedMapTemplate
        {
            get
            {
                return (MapTemplateConfigInfo)GetValue(SelectedMapTemplateProperty);
            }
            set
            {
                SetValue(SelectedMapTemplateProperty, value);
            }
        }

        /// <summary>
        /// Not read anywhere in this class.
        /// </summary>
        public bool IsAllowChangeParam
        {
            get
            {
                return (bool)GetValue(IsAllowChangeParamProperty);
            }
            set
            {
                SetValue(IsAllowChangeParamProperty, value);
            }
        }

        /// <summary>
        /// Copied to and from the device's Description, and not validated.
        /// </summary>
        public string DeviceDescription
        {
            get
            {
                return (string)GetValue(DeviceDescriptionProperty);
            }
            set
            {
                SetValue(DeviceDescriptionProperty, value);
            }
        }
        #endregion
        /// <summary>
        /// Handles a model choice. Any object that is not a DeviceModelInfo becomes null and leaves
        /// the template list untouched. A blank MapTemplateConfigInfo is put first only when the
        /// model has templates. The selection is cleared before ItemsSource changes, so no template
        /// from the previous model remains selected.
        /// </summary>
        private void m_subDeviceType_SelectionChanged(object item)
        {
            this.SubDeviceType = item as DeviceModelInfo;
            if (this.SubDeviceType != null)
            {
                int modelId = this.SubDeviceType.ModelId;
                List<MapTemplateConfigInfo> mapTemplateConfig = MapTemplateManager.Single.GetMapTemplateConfig(modelId);
                if (mapTemplateConfig.Count > 0)
                {
                    mapTemplateConfig.Insert(0, new MapTemplateConfigInfo());
                }
                this.SelectedMapTemplate = null;
                this.cmbMapTemplate.ItemsSource = mapTemplateConfig;
                // In add mode with at least one real template, the first real one is chosen. For
                // example, templates [A, B] become [blank, A, B], which has a count of 3 (more
                // than 1), so A at index 1 is selected. In edit mode, or when there are no
                // templates, the selection stays null.
                if (!this.m_isDefault && (mapTemplateConfig.Count > 1))
                {
                    this.SelectedMapTemplate = mapTemplateConfig[1];
                }
            }
        }
    }
}
