/*
 * Displays one device's summary (name, model, MAC, IP) and a grid of its sub-devices, and can mark
 * where two such views disagree. Data arrives in one of two ways: from a server-side device
 * object, with a request that fetches its sub-objects, or from a raw settings byte block whose
 * length picks the struct layout used to read it. Both SetData overloads add rows to
 * m_SubDeviceInfoList, which is the grid's ItemsSource, and neither clears it first. Each overload
 * ends by invoking the caller's action, which the server path does only once the reply arrives.
 * ShowFifference is meaningful only after both controls being compared have finished loading.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using WelneTro.Tree;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using VCom.Windows.Common;
using VCom.Windows.UiDataGridViewControl;
using System.Windows.Media;
using VCom.DeviceAPI;

namespace SyvoRo.WorkStation.DeviceManager.Control
{
    /// <summary>
    /// DeviceSyncInfoControl.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceSyncInfoControl : UserControl
    {
       #region ViewDependencyProperty

        /// <summary>
        /// Selection is drawn only through the group box border: YellowGreen and 3 px when true,
        /// Black and 1 px when false. The default is false and WPF runs the change callback only on
        /// a real change, so the unselected look before the first toggle comes from the XAML.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool),
                typeof(DeviceSyncInfoControl), new UIPropertyMetadata(false, (DependencyObject sender, DependencyPropertyChangedEventArgs args) =>
                {
                    // The cast guards the callback, which receives the generic DependencyObject
                    // that owns the changed value.
                    DeviceSyncInfoControl ctrl = sender as DeviceSyncInfoControl;
                    if (ctrl != null)
                    {
                        if (ctrl.IsSelected)
                        {
                            ctrl.topGroupBox.BorderBrush = Brushes.YellowGreen;
                            ctrl.topGroupBox.BorderThickness = new Thickness(3, 3, 3, 3);
                        }
                        else
                        {
                            ctrl.topGroupBox.BorderBrush = Brushes.Black;
                            ctrl.topGroupBox.BorderThickness = new Thickness(1, 1, 1, 1);
                        }
                    }
                }));
        /// <summary>
        /// WPF bindings and styles call SetValue directly and skip this wrapper, so the border
        /// logic sits in the registration callback and not in the setter.
        /// </summary>
        public bool IsSelected
        {
            set
            {
                SetValue(IsSelectedProperty, value);
            }
            get
            {
                return (bool)GetValue(IsSelectedProperty);
            }
        }

        /// <summary>
        /// Plain string property with an empty-string default and no change callback; nothing in
        /// this code-behind reads it.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
          DependencyProperty.Register("Header", typeof(string),
              typeof(DeviceSyncInfoControl), new UIPropertyMetadata(""));
        public string Header
        {
            set
            {
                SetValue(HeaderProperty, value);
            }
            get
            {
                return (string)GetValue(HeaderProperty);
            }
        }

        /// <summary>
        /// Holds a ShowDeviceInfo object rather than a string, so text and foreground colour travel
        /// together; the registered default is null and the constructor supplies a real instance.
        /// </summary>
        public static readonly DependencyProperty DeviceNameProperty =
        DependencyProperty.Register("DeviceName", typeof(ShowDeviceInfo),
            typeof(DeviceSyncInfoControl), new UIPropertyMetadata(null));
        public ShowDeviceInfo DeviceName
        {
            set
            {
               
                SetValue(DeviceNameProperty, value);
            }
            get
            {
                return (ShowDeviceInfo)GetValue(DeviceNameProperty);
            }
        }

        /// <summary>
        /// Same pattern as DeviceName: a ShowDeviceInfo whose Text is filled by SetData and whose
        /// Foreground ShowFifference may turn red.
        /// </summary>
        public static readonly DependencyProperty DeviceModelProperty =
        DependencyProperty.Register("DeviceModel", typeof(ShowDeviceInfo),
            typeof(DeviceSyncInfoControl), new UIPropertyMetadata(null));
        public ShowDeviceInfo DeviceModel
        {
            set
            {

                SetValue(DeviceModelProperty, value);
            }
            get
            {
                return (ShowDeviceInfo)GetValue(DeviceModelProperty);
            }
        }

        /// <summary>
        /// Same pattern; SetData fills Text from raw MAC bytes in both overloads.
        /// </summary>
        public static readonly DependencyProperty MACAddressProperty =
        DependencyProperty.Register("MACAddress", typeof(ShowDeviceInfo),
            typeof(DeviceSyncInfoControl), new UIPropertyMetadata(null));
        public ShowDeviceInfo MACAddress
        {
            set
            {

                SetValue(MACAddressProperty, value);
            }
            get
            {
                return (ShowDeviceInfo)GetValue(MACAddressProperty);
            }
        }

        /// <summary>
        /// Same pattern; the server path copies NetAddress, and the byte path decodes the IPAddr
        /// field of the matched struct.
        /// </summary>
        public static readonly DependencyProperty DeviceIPAddressProperty =
        DependencyProperty.Register("DeviceIPAddress", typeof(ShowDeviceInfo),
            typeof(DeviceSyncInfoControl), new UIPropertyMetadata(null));
        public ShowDeviceInfo DeviceIPAddress
        {
            set
            {
                SetValue(DeviceIPAddressProperty, value);
            }
            get
            {
                return (ShowDeviceInfo)GetValue(DeviceIPAddressProperty);
            }
        }
        #endregion

        /// <summary>
        /// Set by the server-path SetData to the device it displays; the byte-path overload leaves
        /// it unchanged.
        /// </summary>
        private UiModbusTcpDeviceBase m_TcpDeviceBase;

        /// <summary>
        /// Backing list of the sub-device grid, so every Add shows up as a row. ShowFifference
        /// reads it on both controls and pairs rows by their position in it.
        /// </summary>
        internal ObservableCollection<SubDeviceInfo> m_SubDeviceInfoList = new ObservableCollection<SubDeviceInfo>();

        /// <summary>
        /// Starts with the class defaults (listen port 502, server port 9876, empty strings);
        /// nothing in this control writes to it.
        /// </summary>
        public DeviceNetWorkInfo CurrentDeviceNetWorkInfo = new DeviceNetWorkInfo();
        /// <summary>
        /// LoadSubDevice replaces this with the whole reply list, including objects that are not
        /// UiComDeviceBase and so never get a grid row.
        /// </summary>
        public List<UiNameObject> SubNameObjectList = new List<UiNameObject>();

        /// <summary>
        /// InitializeComponent must run first, because the steps after it use dgvSubDevice and
        /// topGroupBox, which the XAML creates.
        /// </summary>
        public DeviceSyncInfoControl()
        {
            InitializeComponent();

            // Creating the four ShowDeviceInfo instances here lets SetData and ShowFifference
            // assign Text and Foreground without null checks.
            DeviceName = new ShowDeviceInfo();
            MACAddress = new ShowDeviceInfo();
            DeviceModel = new ShowDeviceInfo();
            DeviceIPAddress = new ShowDeviceInfo();

            dgvSubDevice.ItemsSource = m_SubDeviceInfoList;
            this.PreviewMouseDown += DeviceSyncInfoControl_PreviewMouseDown;

            // With sorting off, the displayed row order stays the collection order, which is the
            // order ShowFifference uses to pair rows.
            dgvSubDevice.CanUserSortColumns = false;
        }

        /// <summary>
        /// Handles the tunnelling PreviewMouseDown, so it runs before child controls see the click
        /// and moves keyboard focus to the group box on any mouse press inside the control.
        /// </summary>
        void DeviceSyncInfoControl_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.topGroupBox.Focus();
        }      

        #region SetData

        /// <summary>
        /// 通过本地数据结构读取设备信息
        /// </summary>
        public void SetData(UiServerTcpCommunication communication, UiModbusTcpDeviceBase tcpDevice, System.Action action)
        {
            // When tcpDevice is null, nothing is shown and action is not invoked either.
            if (tcpDevice != null)
            {
                m_TcpDeviceBase = tcpDevice;

                DeviceName.Text = tcpDevice.FullName;
                DeviceModel.Text = DeviceModelManager.Single.GetDeviceModelString(tcpDevice.DeviceType);

                // BitConverter.GetBytes gives the numeric MAC value's bytes in host byte order,
                // little-endian on typical Windows machines, and BytesToMACString formats them in
                // that order.
                MACAddress.Text = DeviceDataParse.BytesToMACString(BitConverter.GetBytes(tcpDevice.MACAddress));
                DeviceIPAddress.Text = tcpDevice.NetAddress;

                // Without a communication object no sub-devices are requested, and action runs at
                // once on the calling thread.
                if (communication != null)
                {
                    LoadSubDevice(tcpDevice, communication, action);
                }
                else 
                {
                    if (action != null)
                    {
                        action();
                    }
                }
            }
            
        }

       

        /// <summary>
        /// 加载子设备
        /// </summary>
        private void LoadSubDevice(UiModbusTcpDeviceBase tcpDevice, UiServerTcpCommunication communication, System.Action action)
        {
            // The request goes to the top-level server. Its data is, in order, the save mode Part,
            // the identity (class id and object id) of the device, and a filter asking for
            // eCC_UiComDeviceBase objects and classes derived from it.
            UiMessageBag messageSend = new UiMessageBag(UiLinkNameObjectCommandId.GetSpecialSubObjectsReqCmdId, communication.TopLevelServerNO, 0, false);
            messageSend.MessageData.Add(UiObjectSaveMode.Part);

            messageSend.MessageData.Add(new UiObjectIdentity(tcpDevice.ObjectClassId, tcpDevice.Id));

            messageSend.MessageData.Add(new List<GetSpecialSubObjectsType>()
            {
                new GetSpecialSubObjectsType(){ ClassID =  UiClassID.eCC_UiComDeviceBase, IsDerivedClass = true }
            });

            // Sending is callback-based: the lambda runs when the reply comes back, so SetData
            // returns before any rows exist and the caller must wait for action.
            communication.SendMessageBag(messageSend, (comm, receiveMsg, sendMsg) =>
                {
                    // A null reply or a failing error code adds no rows, but execution still
                    // reaches the action call at the end of the callback.
                    if (receiveMsg != null && ResultCodeEnumJudgeHelper.IsSucceeded(receiveMsg.Head.ErrorCode))
                    {

                        // The sub-object list is expected as the third data item, index 2. The
                        // count check keeps the indexer in range when the reply is shorter.
                        if (receiveMsg.MessageData.Count > 2)
                        {
                            // The direct cast throws if item 2 is some other type; a null item
                            // passes the cast and is handled by the check below.
                            List<UiNameObject> list = (List<UiNameObject>)receiveMsg.MessageData[2];
                            if (list != null)
                            {
                                SubNameObjectList = list;
                                foreach (UiNameObject obj in list)
                                {
                                    // Only UiComDeviceBase objects become rows; any other reply
                                    // object stays only in SubNameObjectList.
                                    UiComDeviceBase comDevice = obj as UiComDeviceBase;
                                    if (comDevice != null)
                                    {
                                        // These rows fill Index from the Com value, while the
                                        // byte-path overload never sets Index. Comparing a
                                        // server-loaded control with a byte-loaded one therefore
                                        // compares Com numbers against whatever SubDeviceInfo
                                        // starts with.
                                        SubDeviceInfo info = new SubDeviceInfo();
                                        info.Index.Text = comDevice.Com.ToString();
                                        info.ModelName.Text = DeviceModelManager.Single.GetSubDeviceModelString(comDevice.ComDeviceType);
                                        info.Address.Text = comDevice.Address.ToString();
                                        info.DeviceName.Text = comDevice.FullName;
                                        m_SubDeviceInfoList.Add(info);
                                    }
                                }

                                
                            }

                            
                        }
                    }
                    // Runs on success and failure alike, so a caller that waits for action is
                    // always released once any reply callback fires.
                    if (action != null)
                    {
                        action();
                    }
                });
        }

        /// <summary>
        /// Model and MAC are always set. Name, IP and sub-device rows come from settingData, whose
        /// byte length alone selects the layout by comparing it with each struct's Marshal.SizeOf
        /// in turn. The first matching size wins, so two layouts of equal size would always take
        /// the earlier branch. A null block or a length matching none of them leaves name and IP at
        /// their previous values and adds no rows.
        /// </summary>
        public void SetData(int modelId, byte[] macBytes, byte[] settingData, System.Action action)
        {
            DeviceModel.Text = DeviceModelManager.Single.GetDeviceModelString(modelId);
            MACAddress.Text = DeviceDataParse.BytesToMACString(macBytes);
            if (settingData != null)
            {
                #region Old Device
                // In the old layout every slot of the fixed SubDevices array is examined, and
                // slots whose Model is 65535 are skipped. Example: a 16-slot array with 3 slots in
                // use gives 3 rows.
                if (Marshal.SizeOf(typeof(OldDeviceSettingStruct)) == settingData.Length)
                {
                    var setting = (OldDeviceSettingStruct)DeviceDataParse.BytesToStruct(settingData, typeof(OldDeviceSettingStruct));
                    DeviceName.Text = setting.Name;
                    int i = 0;
                    // BytesToIPString takes a read offset by reference; it starts at 0 here and
                    // the advanced value is not used afterwards.
                    DeviceIPAddress.Text = DeviceDataParse.BytesToIPString(setting.IPAddr, ref i);
                    for (int x = 0; x < setting.SubDevices.Length; x++)
                    {
                        if (setting.SubDevices.Length > x && setting.SubDevices[x].Model != 65535)
                        {
                            SubDeviceInfo info = new SubDeviceInfo();
                            // New ShowDeviceInfo objects with a black foreground replace the row's
                            // model, name and address, while Index is left untouched.
                            info.ModelName = new ShowDeviceInfo(DeviceModelManager.Single.GetSubDeviceModelString(setting.SubDevices[x].Model), Brushes.Black);
                            info.DeviceName = new ShowDeviceInfo(setting.SubDevices[x].Name, Brushes.Black);
                            info.Address = new ShowDeviceInfo(setting.SubDevices[x].Address.ToString(), Brushes.Black);
                            m_SubDeviceInfoList.Add(info);
                        }
                    }
                }
                #endregion

                #region Old Server Device
                else if (Marshal.SizeOf(typeof(OldServerDeviceSettingStruct)) == settingData.Length)
                {
                    // Same handling as the old device layout, but the name, IP and sub-device
                    // array sit inside the nested DeviceSetting struct.
                    var setting = (OldServerDeviceSettingStruct)DeviceDataParse.BytesToStruct(settingData, typeof(OldServerDeviceSettingStruct));
                    DeviceName.Text = setting.DeviceSetting.Name;
                    int i = 0;
                    DeviceIPAddress.Text = DeviceDataParse.BytesToIPString(setting.DeviceSetting.IPAddr, ref i);
                    for (int x = 0; x < setting.DeviceSetting.SubDevices.Length; x++)
                    {
                        if (setting.DeviceSetting.SubDevices.Length > x && setting.DeviceSetting.SubDevices[x].Model != 65535)
                        {
                            SubDeviceInfo info = new SubDeviceInfo();
                            info.ModelName = new ShowDeviceInfo(DeviceModelManager.Single.GetSubDeviceModelString(setting.DeviceSetting.SubDevices[x].Model), Brushes.Black);
                            info.DeviceName = new ShowDeviceInfo(setting.DeviceSetting.SubDevices[x].Name, Brushes.Black);
                            info.Address = new ShowDeviceInfo(setting.DeviceSetting.SubDevices[x].Address.ToString(), Brushes.Black);
                            m_SubDeviceInfoList.Add(info);
                        }
                    }
                }
                #endregion

                #region New Device
                else if (Marshal.SizeOf(typeof(NewDeviceSettingStruct)) == settingData.Length)
                {
                    // The new layout stores an explicit SubDeviceCount and has no empty-slot
                    // marker. The loop takes the first SubDeviceCount slots, capped by the array
                    // length. Example: count 3 in an 8-slot array gives 3 rows, and count 10 gives
                    // 8.
                    var setting = (NewDeviceSettingStruct)DeviceDataParse.BytesToStruct(settingData, typeof(NewDeviceSettingStruct));
                    DeviceName.Text = setting.Name;
                    int i = 0;
                    DeviceIPAddress.Text = DeviceDataParse.BytesToIPString(setting.IPAddr, ref i);
                    for (int x = 0; x < setting.SubDeviceCount; x++)
                    {
                        if (setting.SubDevices.Length > x)
                        {
                            SubDeviceInfo info = new SubDeviceInfo();
                            info.ModelName = new ShowDeviceInfo(DeviceModelManager.Single.GetSubDeviceModelString(setting.SubDevices[x].SubDeviceModel), Brushes.Black);
                            info.DeviceName = new ShowDeviceInfo(setting.SubDevices[x].Name, Brushes.Black);
                            info.Address = new ShowDeviceInfo(setting.SubDevices[x].SubDeviceAddress.ToString(), Brushes.Black);
                            m_SubDeviceInfoList.Add(info);
                        }
                    }
                }
                #endregion

                #region Zigbee Device
                else if (Marshal.SizeOf(typeof(ZGBDeviceSettingStruct)) == settingData.Length)
                {
                    // The Zigbee layout yields only name and IP, and no sub-device rows.
                    var setting = (ZGBDeviceSettingStruct)DeviceDataParse.BytesToStruct(settingData, typeof(ZGBDeviceSettingStruct));
                    DeviceName.Text = setting.Name;
                    int i = 0;
                    DeviceIPAddress.Text = DeviceDataParse.BytesToIPString(setting.IPAddr, ref i);
                }
                #endregion

                #region Wifi Device
                else if (Marshal.SizeOf(typeof(DeviceWIFISettingStruct)) == settingData.Length)
                {
                    // In the WiFi layout, name and IP come from the nested BaseSettingStruct, and
                    // no rows are added.
                    var setting = (DeviceWIFISettingStruct)DeviceDataParse.BytesToStruct(settingData, typeof(DeviceWIFISettingStruct));
                    DeviceName.Text = setting.BaseSettingStruct.Name;
                    int i = 0;
                    DeviceIPAddress.Text = DeviceDataParse.BytesToIPString(setting.BaseSettingStruct.IPAddr, ref i);
                }
                #endregion

                #region 4G IO四入板卡
                else if (Marshal.SizeOf(typeof(Device4GIOSettingStruct)) == settingData.Length)
                {
                    // The 4G IO layout also reads name and IP from BaseSettingStruct and adds no
                    // rows.
                    var setting = (Device4GIOSettingStruct)DeviceDataParse.BytesToStruct(settingData, typeof(Device4GIOSettingStruct));
                    DeviceName.Text = setting.BaseSettingStruct.Name;
                    int i = 0;
                    DeviceIPAddress.Text = DeviceDataParse.BytesToIPString(setting.BaseSettingStruct.IPAddr, ref i);
                }
                #endregion

                #region Lora Device
                else if (Marshal.SizeOf(typeof(LoraSettingStruct)) == settingData.Length)
                {
                    // The Lora layout yields only name and IP.
                    var setting = (LoraSettingStruct)DeviceDataParse.BytesToStruct(settingData, typeof(LoraSettingStruct));
                    DeviceName.Text = setting.Name;
                    int i = 0;
                    DeviceIPAddress.Text = DeviceDataParse.BytesToIPString(setting.IPAddr, ref i);
                }
                #endregion

                #region Com140 Device
                else if (Marshal.SizeOf(typeof(DeviceCom140SettingStruct)) == settingData.Length)
                {
                    // The Com140 layout yields only name and IP; it is the last size checked, so
                    // any other length falls through with no branch taken.
                    var setting = (DeviceCom140SettingStruct)DeviceDataParse.BytesToStruct(settingData, typeof(DeviceCom140SettingStruct));
                    DeviceName.Text = setting.Name;
                    int i = 0;
                    DeviceIPAddress.Text = DeviceDataParse.BytesToIPString(setting.IPAddr, ref i);
                }
                    #endregion
            }
            // This path never leaves the calling thread, so action runs before SetData returns,
            // whatever happened to settingData.
            if (action != null)
            {
                action();
            }
        }

        #endregion

        #region Fifference
        /// <summary>
        /// Compares this control with ctrl field by field using ordinal string equality on Text.
        /// Every field that differs gets the same red brush (ARGB FF, E4, 0A, 28) on both controls.
        /// Colours are only ever set to red here and never reset, so marks from an earlier
        /// comparison stay until the ShowDeviceInfo objects are replaced. A null ctrl does nothing.
        /// </summary>
        public void ShowFifference(DeviceSyncInfoControl ctrl)
        {
            if (ctrl != null)
            {
                //DeviceName
                if (this.DeviceName.Text != ctrl.DeviceName.Text)
                {
                    this.DeviceName.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0xE4, 0x0A, 0x28));
                    ctrl.DeviceName.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0xE4, 0x0A, 0x28));
                }

                if (this.DeviceModel.Text != ctrl.DeviceModel.Text)
                {
                    this.DeviceModel.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0xE4, 0x0A, 0x28));
                    ctrl.DeviceModel.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0xE4, 0x0A, 0x28));
                }

                if (this.MACAddress.Text != ctrl.MACAddress.Text)
                {
                    this.MACAddress.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0xE4, 0x0A, 0x28));
                    ctrl.MACAddress.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0xE4, 0x0A, 0x28));
                }

                if (this.DeviceIPAddress.Text != ctrl.DeviceIPAddress.Text)
                {
                    this.DeviceIPAddress.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0xE4, 0x0A, 0x28));
                    ctrl.DeviceIPAddress.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0xE4, 0x0A, 0x28));
                }

                // Rows are paired by position, not by address or name. Example: if this has 4 rows
                // and ctrl has 2, rows 0 and 1 are compared field by field, and rows 2 and 3 of
                // this control go fully red.
                for (int i = 0; i < this.m_SubDeviceInfoList.Count; i++)
                {
                    SubDeviceInfo subInfo = this.m_SubDeviceInfoList[i];
                    if (ctrl.m_SubDeviceInfoList.Count > i)
                    {
                        SubDeviceInfo subCtrlInfo = ctrl.m_SubDeviceInfoList[i];
                        if (subInfo.Index.Text != subCtrlInfo.Index.Text)
                        {
                            subInfo.Index.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0xE4, 0x0A, 0x28));
                            subCtrlInfo.Index.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0xE4, 0x0A, 0x28));
                        }
                        if (subInfo.ModelName.Text != subCtrlInfo.ModelName.Text)
                        {
                            subInfo.ModelName.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0xE4, 0x0A, 0x28));
                            subCtrlInfo.ModelName.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0xE4, 0x0A, 0x28));
                        }
                        if (subInfo.Address.Text != subCtrlInfo.Address.Text)
                        {
                            subInfo.Address.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0xE4, 0x0A, 0x28));
                            subCtrlInfo.Address.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0xE4, 0x0A, 0x28));
                        }
                        if (subInfo.DeviceName.Text != subCtrlInfo.DeviceName.Text)
                        {
                            subInfo.DeviceName.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0xE4, 0x0A, 0x28));
                            subCtrlInfo.DeviceName.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0xE4, 0x0A, 0x28));
                        }
                    }
                    else 
                    {
                        // A row with no partner at the same position in ctrl is marked red in all
                        // four columns.
                        subInfo.Index.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0xE4, 0x0A, 0x28));
                        subInfo.ModelName.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0xE4, 0x0A, 0x28));
                        subInfo.Address.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0xE4, 0x0A, 0x28));
                        subInfo.DeviceName.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0xE4, 0x0A, 0x28));
                    }
                }

                // This covers the opposite case: if ctrl has 4 rows and this has 2, ctrl's rows 2
                // and 3 go fully red, because the loop above only walks this control's rows.
                if (ctrl.m_SubDeviceInfoList.Count > this.m_SubDeviceInfoList.Count) 
                {
                    for (int i = this.m_SubDeviceInfoList.Count; i < ctrl.m_SubDeviceInfoList.Count; i++) 
                    {
                        SubDeviceInfo subCtrlInfo = ctrl.m_SubDeviceInfoList[i];
                        subCtrlInfo.Index.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0xE4, 0x0A, 0x28));
                        subCtrlInfo.ModelName.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0xE4, 0x0A, 0x28));
                        subCtrlInfo.Address.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0xE4, 0x0A, 0x28));
                        subCtrlInfo.DeviceName.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0xE4, 0x0A, 0x28));
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Property bag for a device's network settings. It has no validation; the on/off settings
    /// AutoGetIPAddress and AutoUploadData are stored as ints, and string fields start empty rather
    /// than null.
    /// </summary>
    public class DeviceNetWorkInfo
    {
        /// <summary>
        /// 访问密码
        /// </summary>
        public int Password
        {
            get { return m_Password; }
            set { m_Password = value; }
        }
        private int m_Password;

        /// <summary>
        /// IP地址
        /// </summary>
        public string DeviceIPAddress
        {
            get { return m_DeviceIPAddress; }
            set { m_DeviceIPAddress = value; }
        }
        private string m_DeviceIPAddress = "";

        /// <summary>
        /// 本机TCP服务器端口
        /// </summary>
        public int ListenPort
        {
            get { return m_ListenPort; }
            set { m_ListenPort = value; }
        }
        /// <summary>
        /// The listen port starts at 502 until a caller overwrites it.
        /// </summary>
        private int m_ListenPort = 502;

        /// <summary>
        /// 子网掩码
        /// </summary>
        public string Mask
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }
        private string m_Mask = "";

        /// <summary>
        /// 网关
        /// </summary>
        public string Gateway
        {
            get { return m_Gateway; }
            set { m_Gateway = value; }
        }
        private string m_Gateway = "";

        /// <summary>
        /// 是否自动获取IP
        /// </summary>
        public int AutoGetIPAddress
        {
            get { return m_AutoGetIPAddress; }
            set { m_AutoGetIPAddress = value; }
        }
        private int m_AutoGetIPAddress;

        /// <summary>
        /// 网络服务器名
        /// </summary>
        public string ServerName
        {
            get { return m_ServerName; }
            set { m_ServerName = value; }
        }
        private string m_ServerName = "";

        /// <summary>
        /// 网络服务器端口
        /// </summary>
        public int ServerPort
        {
            get { return m_ServerPort; }
            set { m_ServerPort = value; }
        }
        /// <summary>
        /// The server port starts at 9876.
        /// </summary>
        private int m_ServerPort = 9876;

        /// <summary>
        /// DNS地址
        /// </summary>
        public string DNSAddress
        {
            get { return m_DNSAddress; }
            set { m_DNSAddress = value; }
        }
        private string m_DNSAddress = "";

        /// <summary>
        /// 工作方式
        /// </summary>
        public int WorkType
        {
            get { return m_WorkType; }
            set { m_WorkType = value; }
        }
        private int m_WorkType = 0;

        /// <summary>
        /// Default 0; nothing in this code limits the values it may hold.
        /// </summary>
        public int AutoUploadData
        {
            get { return m_AutoUploadData; }
            set { m_AutoUploadData = value; }
        }
        private int m_AutoUploadData = 0;

        /// <summary>
        /// A name kept separate from the control's DeviceName ShowDeviceInfo; nothing here copies
        /// one into the other.
        /// </summary>
        public string DeviceName
        {
            get { return m_DeviceName; }
            set { m_DeviceName = value; }
        }
        private string m_DeviceName = "";
    }
}
