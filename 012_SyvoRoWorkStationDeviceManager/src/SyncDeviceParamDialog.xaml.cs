/*
 * Shows a network device's parameters as held on the platform beside those read from the device,
 * and copies one side over the other in the direction the user picks. Init loads the platform
 * panel, then the device panel, then marks where they differ; a click on either panel sets the
 * direction. On Sync, the platform-to-device path asks for a password, turns the platform object
 * into the setting struct whose marshalled size equals the raw setting bytes, and sends it to the
 * device. The device-to-platform path parses the same bytes, updates the platform object, deletes
 * its old sub-device objects one by one, then adds the parsed sub-devices. The outcome comes back
 * through one bool callback that the click handler turns into a message box.
 */
using SyvoRo.Common.DeviceSettingAbout;
using SyvoRo.WorkStation.DeviceManager.Control;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using VCom.DeviceAPI;
using VCom.Windows;
using VCom.Windows.Common;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// SyncDeviceParamDialog.xaml 的交互逻辑
    /// </summary>
    public partial class SyncDeviceParamDialog : BasePopupDialog
    {
        #region 属性定义
        /// <summary>
        /// Text naming the current sync direction; Init and the two panel click handlers rewrite
        /// it. It is backed by SelectedInfoProperty, so it can take part in WPF binding.
        /// </summary>
        public string SelectedInfo
        {
            get { return (string)GetValue(SelectedInfoProperty); }
            set { SetValue(SelectedInfoProperty, value); }
        }

        /// <summary>
        /// Registers SelectedInfo as a WPF dependency property owned by this dialog, so changes go
        /// through the property system and bound elements see them.
        /// </summary>
        public static readonly DependencyProperty SelectedInfoProperty =
            DependencyProperty.Register("SelectedInfo", typeof(string), typeof(SyncDeviceParamDialog), new UIPropertyMetadata(""));
        #endregion

        #region 成员变量
        /// <summary>
        /// Panel for the platform's copy of the device ("platform data"). While it is selected,
        /// Sync writes from the platform to the device, and its sub-device list supplies the
        /// objects deleted during a device-to-platform sync.
        /// </summary>
        DeviceSyncInfoControl m_ObjectControl = new DeviceSyncInfoControl();
        /// <summary>
        /// Panel for the parameters read from the device ("device data"). Selecting it makes Sync
        /// write the device's values into the platform.
        /// </summary>
        DeviceSyncInfoControl m_DeviceControl = new DeviceSyncInfoControl();
        /// <summary>
        /// Platform object for the network device being synced. Its type, MAC address and network
        /// address address the device write, and its class id and id parent the sub-devices added
        /// on download.
        /// </summary>
        UiModbusTcpDeviceBase m_CurrentDeviceObject;
        /// <summary>
        /// Raw setting block read from the device. Its length alone decides which setting struct
        /// both sync directions parse it as, so it must not be null.
        /// </summary>
        byte[] m_DeviceSettingData;
        /// <summary>
        /// Server connection passed to every platform-side parse, update, add and delete call.
        /// </summary>
        UiServerTcpCommunication m_Communication;
        #endregion

        #region 构造函数
        /// <summary>
        /// Keeps the device, its raw setting bytes and the connection in fields, because the sync
        /// handlers read them from there long after construction.
        /// </summary>
        public SyncDeviceParamDialog(UiServerTcpCommunication communication, UiModbusTcpDeviceBase device, byte[] settingData)
        {
            InitializeComponent();
            Height = 650;
            Width = 1000;
            Header = "同步设备参数";
            m_CurrentDeviceObject = device;
            m_DeviceSettingData = settingData;
            m_Communication = communication;
            Init(communication, device, settingData);
        }

        #region public method

        #region button click
        /// <summary>
        /// Runs the sync in the selected direction. On success the user dismisses a message and the
        /// dialog result is then set to OK. On failure only a message is shown and the result is
        /// left unset, so the user can retry or cancel.
        /// </summary>
        private void btnSync_Click(object sender, RoutedEventArgs e)
        {
            SyncDeviceParam(result =>
            {
                if (result)
                {
                    string info = "同步对象成功!";
                    UiMessageBox.ShowDialog(info, dialogResult =>
                    {
                        DialogResult = VCom.Windows.DialogResult.OK;
                    });
                }
                else
                {
                    UiMessageBox.ShowDialog("同步对象失败!", null);
                }
            });
        }

        /// <summary>
        /// Sets the result to Cancel without writing anything to either side.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = VCom.Windows.DialogResult.Cancel;
        }
        #endregion
        #endregion
        #endregion

        #region 私有函数
        /// <summary>
        /// Puts the two panels into their containers, selects the platform panel by default and
        /// loads both. The loads are chained: the device panel is filled only from the platform
        /// panel's load callback, and differences are marked only from the device panel's callback,
        /// so the comparison runs after both have called back.
        /// </summary>
        private void Init(UiServerTcpCommunication communication, UiModbusTcpDeviceBase device, byte[] settingData)
        {
            m_ObjectControl.Header = "平台数据";
            bObjectContent.Child = m_ObjectControl;
            m_ObjectControl.IsSelected = true;
            // PreviewMouseDown tunnels, so a press on any child inside the panel also reaches this
            // handler and selects the panel.
            m_ObjectControl.PreviewMouseDown += m_ObjectControl_PreviewMouseDown;

            m_DeviceControl.Header = "设备数据";
            bDeviceContent.Child = m_DeviceControl;
            m_DeviceControl.PreviewMouseDown += m_DeviceControl_PreviewMouseDown;

            SelectedInfo = "当前选择: 将平台数据同步到设备";

            // The platform side loads through the server connection; its completion callback
            // starts the device side.
            m_ObjectControl.SetData(communication, device, new Action(() =>
                {
                    // The device side is built from the device type, the MAC address as bytes and
                    // the raw setting block; no connection is passed to it.
                    m_DeviceControl.SetData(device.DeviceType, BitConverter.GetBytes(device.MACAddress), settingData, new Action(() =>
                        {
                            // Marks where the platform panel differs from the device panel, which
                            // needs both already loaded.
                            m_ObjectControl.ShowFifference(m_DeviceControl);
                        }));
                }));
        }


        /// <summary>
        /// Selects the platform panel and clears the device panel, so the two flags stay a pair.
        /// The text reads "Current selection: sync platform data to the device".
        /// </summary>
        void m_ObjectControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            m_DeviceControl.IsSelected = false;
            m_ObjectControl.IsSelected = true;
            SelectedInfo = "当前选择: 将平台数据同步到设备";
        }

        /// <summary>
        /// Selects the device panel and clears the platform panel. The text reads "Current
        /// selection: sync device data to the platform".
        /// </summary>
        void m_DeviceControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            m_DeviceControl.IsSelected = true;
            m_ObjectControl.IsSelected = false;

            SelectedInfo = "当前选择: 将设备数据同步到平台";
        }

        /// <summary>
        /// A selected platform panel means upload; in any other state the download path runs.
        /// </summary>
        private void SyncDeviceParam(Action<bool> action)
        {
            if (m_ObjectControl.IsSelected)
            {
                UploadObjectParma(action);
            }
            else
            {
                DownloadDeviceParam(action);
            }
        }

        /// <summary>
        /// Writes the platform's values to the device after a password prompt. The struct type is
        /// found by comparing the raw block's length with each struct's marshalled size in a fixed
        /// order, and the first match wins. Most branches let DeviceSyncParseManager build the
        /// struct from the platform object through a callback, while the WIFI and 4G IO branches
        /// fill it inline. Each branch ends in finishAction, which serialises the struct and sends
        /// it.
        /// </summary>
        private void UploadObjectParma(Action<bool> action)
        {
            // Set by whichever branch runs; finishAction reads it through the closure, so it has
            // to be assigned before finishAction is called.
            object settingDeviceObject = null;
            Action finishAction = new Action(
                () =>
                {
                    if (settingDeviceObject != null)
                    {
                        // Turns the filled struct back into bytes in its marshalled layout for
                        // sending.
                        byte[] data = DeviceDataParse.StructToBytes(settingDeviceObject);
                        // Sends to the device identified by type, MAC string and network address.
                        // The bool returned is passed straight to the caller's callback.
                        bool result = DeviceSettingManager.Single.SetNetWorkDeviceData(m_CurrentDeviceObject.DeviceType, DeviceDataParse.BytesToMACString(BitConverter.GetBytes(m_CurrentDeviceObject.MACAddress)), m_CurrentDeviceObject.NetAddress, data);
                        if (action != null)
                        {
                            action(result);
                        }
                    }
                    else
                    {
                        // A null struct means the conversion delivered nothing, so failure is
                        // reported without sending.
                        if (action != null)
                        {
                            action(false);
                        }
                    }
                });

            // Asks for the password to put into the outgoing struct. Only the New, ZGB, DeviceCom,
            // WIFI, 4G IO, Lora and Com140 branches copy it in; the Old, OldServer and CustomA
            // branches send without setting it.
            VerifyPasswordDialog dialog = new VerifyPasswordDialog();
            dialog.ShowDialog(delegate(object obj, UiWindowStateChangedEventArgs args)
            {
                // Any result other than OK returns here without calling the callback, so
                // btnSync_Click shows no message and the dialog stays as it is.
                if (dialog.DialogResult != VCom.Windows.DialogResult.OK)
                {
                    return;
                }
                // Each branch reinterprets the raw bytes as the struct whose size matched and
                // passes it to the conversion as the starting point for the platform values.
                if (m_DeviceSettingData.Length == Marshal.SizeOf(typeof(OldDeviceSettingStruct)))
                {
                    OldDeviceSettingStruct deviceSettingSturct = (OldDeviceSettingStruct)DeviceDataParse.BytesToStruct(m_DeviceSettingData, typeof(OldDeviceSettingStruct));
                    DeviceSyncParseManager.Single.WorkStationDeviceToOldDeviceStruct(m_CurrentDeviceObject, m_Communication, deviceSettingSturct, rSettingDeviceSturct =>
                        {
                            settingDeviceObject = rSettingDeviceSturct;
                            finishAction();
                        });
                }
                else if (m_DeviceSettingData.Length == Marshal.SizeOf(typeof(OldServerDeviceSettingStruct)))
                {
                    OldServerDeviceSettingStruct deviceSettingSturct = (OldServerDeviceSettingStruct)DeviceDataParse.BytesToStruct(m_DeviceSettingData, typeof(OldServerDeviceSettingStruct));
                    DeviceSyncParseManager.Single.WorkStationDeviceToOldServerDeviceStruct(m_CurrentDeviceObject, m_Communication, deviceSettingSturct, rSettingDeviceSturct =>
                    {
                        settingDeviceObject = rSettingDeviceSturct;
                        finishAction();
                    });
                }
                else if (m_DeviceSettingData.Length == Marshal.SizeOf(typeof(NewDeviceSettingStruct)))
                {
                    NewDeviceSettingStruct deviceSettingSturct = (NewDeviceSettingStruct)DeviceDataParse.BytesToStruct(m_DeviceSettingData, typeof(NewDeviceSettingStruct));
                    DeviceSyncParseManager.Single.WorkStationDeviceToNewDeviceStruct(m_CurrentDeviceObject, m_Communication, deviceSettingSturct, rSettingDeviceSturct =>
                    {
                        // Assigned after the manager has built the struct, so the typed password
                        // replaces whatever the conversion left in that field.
                        rSettingDeviceSturct.Password = dialog.Password;
                        settingDeviceObject = rSettingDeviceSturct;
                        finishAction();
                    });
                }
                else if (m_DeviceSettingData.Length == Marshal.SizeOf(typeof(ZGBDeviceSettingStruct)))
                {
                    ZGBDeviceSettingStruct deviceSettingSturct = (ZGBDeviceSettingStruct)DeviceDataParse.BytesToStruct(m_DeviceSettingData, typeof(ZGBDeviceSettingStruct));
                    DeviceSyncParseManager.Single.WorkStationDeviceToZGBDeviceStruct(m_CurrentDeviceObject, m_Communication, deviceSettingSturct, rSettingDeviceSturct =>
                    {
                        rSettingDeviceSturct.Password = dialog.Password;
                        settingDeviceObject = rSettingDeviceSturct;
                        finishAction();
                    });
                }
                else if (m_DeviceSettingData.Length == Marshal.SizeOf(typeof(DeviceComSettingStruct)))
                {
                    DeviceComSettingStruct deviceSettingSturct = (DeviceComSettingStruct)DeviceDataParse.BytesToStruct(m_DeviceSettingData, typeof(DeviceComSettingStruct));
                    DeviceSyncParseManager.Single.WorkStationDeviceToDeviceComStruct(m_CurrentDeviceObject, m_Communication, deviceSettingSturct, rSettingDeviceSturct =>
                    {
                        rSettingDeviceSturct.Password = dialog.Password;
                        settingDeviceObject = rSettingDeviceSturct;
                        finishAction();
                    });
                }
                else if (m_DeviceSettingData.Length == Marshal.SizeOf(typeof(CustomASettingStruct)))
                {
                    CustomASettingStruct deviceSettingSturct = (CustomASettingStruct)DeviceDataParse.BytesToStruct(m_DeviceSettingData, typeof(CustomASettingStruct));
                    DeviceSyncParseManager.Single.WorkStationDeviceToCustomASettingStruct(m_CurrentDeviceObject, m_Communication, deviceSettingSturct, rSettingDeviceSturct =>
                    {
                        settingDeviceObject = rSettingDeviceSturct;
                        finishAction();
                    });
                }
                else if (m_DeviceSettingData.Length == Marshal.SizeOf(typeof(DeviceWIFISettingStruct)))
                {
                    DeviceWIFISettingStruct deviceSettingSturct = (DeviceWIFISettingStruct)DeviceDataParse.BytesToStruct(m_DeviceSettingData, typeof(DeviceWIFISettingStruct));
                    // Filled inline instead of through DeviceSyncParseManager. Name, IP address
                    // bytes, work mode, auto-upload flag and listen port come from the platform
                    // object, and every other field keeps the value read from the device.
                    deviceSettingSturct.BaseSettingStruct.Name = m_CurrentDeviceObject.FullName;
                    deviceSettingSturct.BaseSettingStruct.IPAddr = DeviceDataParse.IPStringToBytes(m_CurrentDeviceObject.NetAddress);
                    deviceSettingSturct.BaseSettingStruct.WorkType = m_CurrentDeviceObject.WorkMode;
                    deviceSettingSturct.BaseSettingStruct.AutoUploadData = Convert.ToUInt16(m_CurrentDeviceObject.InitiativeUpload);
                    deviceSettingSturct.BaseSettingStruct.ListenPort = (uint)m_CurrentDeviceObject.Port;
                    deviceSettingSturct.BaseSettingStruct.Password = dialog.Password;
                    settingDeviceObject = deviceSettingSturct;
                    // Called directly here, whereas most other branches reach finishAction from
                    // the manager's callback.
                    finishAction();
                }
                else if (m_DeviceSettingData.Length == Marshal.SizeOf(typeof(Device4GIOSettingStruct)))
                {
                    // Same inline fill as the WIFI branch, applied to the 4G IO struct's base
                    // settings.
                    Device4GIOSettingStruct deviceSettingSturct = (Device4GIOSettingStruct)DeviceDataParse.BytesToStruct(m_DeviceSettingData, typeof(Device4GIOSettingStruct));
                    deviceSettingSturct.BaseSettingStruct.Name = m_CurrentDeviceObject.FullName;
                    deviceSettingSturct.BaseSettingStruct.IPAddr = DeviceDataParse.IPStringToBytes(m_CurrentDeviceObject.NetAddress);
                    deviceSettingSturct.BaseSettingStruct.WorkType = m_CurrentDeviceObject.WorkMode;
                    deviceSettingSturct.BaseSettingStruct.AutoUploadData = Convert.ToUInt16(m_CurrentDeviceObject.InitiativeUpload);
                    deviceSettingSturct.BaseSettingStruct.ListenPort = (uint)m_CurrentDeviceObject.Port;
                    deviceSettingSturct.BaseSettingStruct.Password = dialog.Password;
                    settingDeviceObject = deviceSettingSturct;
                    finishAction();
                }
                else if (m_DeviceSettingData.Length == Marshal.SizeOf(typeof(LoraSettingStruct)))
                {
                    LoraSettingStruct deviceSettingSturct = (LoraSettingStruct)DeviceDataParse.BytesToStruct(m_DeviceSettingData, typeof(LoraSettingStruct));
                    DeviceSyncParseManager.Single.WorkStationDeviceToLoraDeviceStruct(m_CurrentDeviceObject, m_Communication, deviceSettingSturct, rSettingDeviceSturct =>
                    {
                        rSettingDeviceSturct.Password = dialog.Password;
                        settingDeviceObject = rSettingDeviceSturct;
                        finishAction();
                    });
                }
                else if (m_DeviceSettingData.Length == Marshal.SizeOf(typeof(DeviceCom140SettingStruct)))
                {
                    DeviceCom140SettingStruct deviceSettingSturct = (DeviceCom140SettingStruct)DeviceDataParse.BytesToStruct(m_DeviceSettingData, typeof(DeviceCom140SettingStruct));
                    DeviceSyncParseManager.Single.WorkStationDeviceToCom140DeviceStruct(m_CurrentDeviceObject, m_Communication, deviceSettingSturct, rSettingDeviceSturct =>
                    {
                        rSettingDeviceSturct.Password = dialog.Password;
                        settingDeviceObject = rSettingDeviceSturct;
                        finishAction();
                    });
                }
                else
                {
                    // A block whose length matches no known struct fails without sending anything.
                    if (action != null)
                    {
                        action(false);
                    }
                }
            }, false, false);

        }

        /// <summary>
        /// Writes the device's values into the platform. The raw block is parsed into the gateway
        /// object plus its sub-devices. The gateway object is then updated on the server, its old
        /// sub-device objects are deleted one at a time, and the parsed sub-devices are added. Each
        /// step starts only from the previous step's callback, and a failure at the update stops
        /// the chain with false.
        /// </summary>
        private void DownloadDeviceParam(Action<bool> action)
        {
            if (m_CurrentDeviceObject != null)
            {
                // A default KeyValuePair has a null Key and Value; if no branch below matches the
                // block length, the null Key makes the sync fail.
                KeyValuePair<UiModbusTcpDeviceBase, List<UiComDeviceBase>> deviceInfo = new KeyValuePair<UiModbusTcpDeviceBase, List<UiComDeviceBase>>();
                // Uses the same length-based dispatch, in the same order, as the upload path, so
                // both directions agree on which struct a block is. Most structs go through
                // overloads of DeviceStructToWorkStationDevice, while ZGB, Lora and Com140 have
                // their own parsers.
                if (m_DeviceSettingData.Length == Marshal.SizeOf(typeof(OldDeviceSettingStruct)))
                {
                    OldDeviceSettingStruct deviceSettingSturct = (OldDeviceSettingStruct)DeviceDataParse.BytesToStruct(m_DeviceSettingData, typeof(OldDeviceSettingStruct));
                    deviceInfo = DeviceSyncParseManager.Single.DeviceStructToWorkStationDevice(deviceSettingSturct, m_CurrentDeviceObject);
                }
                else if (m_DeviceSettingData.Length == Marshal.SizeOf(typeof(OldServerDeviceSettingStruct)))
                {
                    OldServerDeviceSettingStruct deviceSettingSturct = (OldServerDeviceSettingStruct)DeviceDataParse.BytesToStruct(m_DeviceSettingData, typeof(OldServerDeviceSettingStruct));
                    deviceInfo = DeviceSyncParseManager.Single.DeviceStructToWorkStationDevice(deviceSettingSturct, m_CurrentDeviceObject);
                }
                else if (m_DeviceSettingData.Length == Marshal.SizeOf(typeof(NewDeviceSettingStruct)))
                {
                    NewDeviceSettingStruct deviceSettingSturct = (NewDeviceSettingStruct)DeviceDataParse.BytesToStruct(m_DeviceSettingData, typeof(NewDeviceSettingStruct));
                    deviceInfo = DeviceSyncParseManager.Single.DeviceStructToWorkStationDevice(deviceSettingSturct, m_CurrentDeviceObject);
                }
                else if (m_DeviceSettingData.Length == Marshal.SizeOf(typeof(ZGBDeviceSettingStruct)))
                {
                    ZGBDeviceSettingStruct deviceSettingSturct = (ZGBDeviceSettingStruct)DeviceDataParse.BytesToStruct(m_DeviceSettingData, typeof(ZGBDeviceSettingStruct));
                    deviceInfo = DeviceSyncParseManager.Single.ZGBDeviceStructToWorkStationDevice(deviceSettingSturct, m_CurrentDeviceObject);
                }
                else if (m_DeviceSettingData.Length == Marshal.SizeOf(typeof(DeviceComSettingStruct)))
                {
                    DeviceComSettingStruct deviceSettingSturct = (DeviceComSettingStruct)DeviceDataParse.BytesToStruct(m_DeviceSettingData, typeof(DeviceComSettingStruct));
                    deviceInfo = DeviceSyncParseManager.Single.DeviceStructToWorkStationDevice(deviceSettingSturct, m_CurrentDeviceObject);
                }
                else if (m_DeviceSettingData.Length == Marshal.SizeOf(typeof(CustomASettingStruct)))
                {
                    CustomASettingStruct deviceSettingSturct = (CustomASettingStruct)DeviceDataParse.BytesToStruct(m_DeviceSettingData, typeof(CustomASettingStruct));
                    deviceInfo = DeviceSyncParseManager.Single.DeviceStructToWorkStationDevice(deviceSettingSturct, m_CurrentDeviceObject);
                }
                else if (m_DeviceSettingData.Length == Marshal.SizeOf(typeof(DeviceWIFISettingStruct)))
                {
                    DeviceWIFISettingStruct deviceSettingSturct = (DeviceWIFISettingStruct)DeviceDataParse.BytesToStruct(m_DeviceSettingData, typeof(DeviceWIFISettingStruct));
                    deviceInfo = DeviceSyncParseManager.Single.DeviceStructToWorkStationDevice(deviceSettingSturct, m_CurrentDeviceObject);
                }
                else if (m_DeviceSettingData.Length == Marshal.SizeOf(typeof(Device4GIOSettingStruct)))
                {
                    Device4GIOSettingStruct deviceSettingSturct = (Device4GIOSettingStruct)DeviceDataParse.BytesToStruct(m_DeviceSettingData, typeof(Device4GIOSettingStruct));
                    deviceInfo = DeviceSyncParseManager.Single.DeviceStructToWorkStationDevice(deviceSettingSturct, m_CurrentDeviceObject);
                }
                else if (m_DeviceSettingData.Length == Marshal.SizeOf(typeof(LoraSettingStruct)))
                {
                    LoraSettingStruct deviceSettingSturct = (LoraSettingStruct)DeviceDataParse.BytesToStruct(m_DeviceSettingData, typeof(LoraSettingStruct));
                    deviceInfo = DeviceSyncParseManager.Single.LoraStructToWorkStationDevice(deviceSettingSturct, m_CurrentDeviceObject);
                }
                else if (m_DeviceSettingData.Length == Marshal.SizeOf(typeof(DeviceCom140SettingStruct)))
                {
                    DeviceCom140SettingStruct deviceSettingSturct = (DeviceCom140SettingStruct)DeviceDataParse.BytesToStruct(m_DeviceSettingData, typeof(DeviceCom140SettingStruct));
                    deviceInfo = DeviceSyncParseManager.Single.Com140StructToWorkStationDevice(deviceSettingSturct, m_CurrentDeviceObject);
                }
                if (deviceInfo.Key != null)
                {
                    // Updates the gateway object first; the sub-device rewrite starts only when
                    // the server reports success.
                    UiNameObjectManager.Single.UpdateNameObject(m_Communication, deviceInfo.Key, (errorCode) =>
                    {
                        if (ResultCodeEnumJudgeHelper.IsSucceeded(errorCode))
                        {
                            // The old sub-devices to remove are taken from the platform panel's
                            // list.
                            List<UiNameObject> subDeviceNameObjectList = m_ObjectControl.SubNameObjectList;
                            int index = 0;
                            // Deletes run one after another from index 0, and the add step below
                            // runs only once the chain has passed the end of the list.
                            DeleteSubDeviceNameObject(index, subDeviceNameObjectList, delResult =>
                            {
                                // With no parsed sub-devices the sync counts as a success once the
                                // deletes are done, leaving the gateway with no sub-devices on the
                                // platform.
                                if (deviceInfo.Value != null && deviceInfo.Value.Count > 0)
                                {
                                    // Adds are issued together rather than chained, and
                                    // pendingCount counts the replies still owed. Example: with
                                    // three adds where the second fails, the replies bring
                                    // pendingCount to 2, 1 and 0, allAdded ends false, and the
                                    // callback fires once with false.
                                    int pendingCount = deviceInfo.Value.Count;
                                    bool allAdded = true;
                                    foreach (UiComDeviceBase device in deviceInfo.Value)
                                    {
                                        // A sub-device without a name gets its model string as its
                                        // name before it is added.
                                        if (string.IsNullOrEmpty(device.FullName))
                                        {
                                            device.FullName = DeviceModelManager.Single.GetSubDeviceModelString(device.ComDeviceType);
                                        }
                                        // The result is reported once every add has answered, and
                                        // is a failure when any add failed.
                                        UiNameObjectManager.Single.AddNameObject(m_Communication, m_CurrentDeviceObject.ObjectClassId, m_CurrentDeviceObject.Id, device, addErrorCode =>
                                        {
                                            allAdded &= ResultCodeEnumJudgeHelper.IsSucceeded(addErrorCode);
                                            if (--pendingCount == 0 && action != null)
                                            {
                                                action(allAdded);
                                            }
                                        });
                                    }
                                }
                                else
                                {
                                    if (action != null)
                                    {
                                        action(true);
                                    }
                                }
                            });
                        }
                        else
                        {
                            // The gateway update failed, so nothing is deleted or added.
                            if (action != null)
                            {
                                action(false);
                            }
                        }
                    });
                }
                else
                {
                    // Key is null when the block length matched no struct or the parser returned
                    // no gateway object.
                    if (action != null)
                    {
                        action(false);
                    }
                }
            }
            else
            {
                // Without a current device object there is nothing to update.
                if (action != null)
                {
                    action(false);
                }
            }
        }

        /// <summary>
        /// Deletes the platform objects in the list from index onwards, one at a time, by recursing
        /// from each delete's callback. Example: with three objects it deletes indexes 0, 1 and 2,
        /// then the call with index 3 meets the end test and reports true. An empty list reports
        /// true at once. The list must not be null.
        /// </summary>
        private void DeleteSubDeviceNameObject(int index, List<UiNameObject> subDeviceNameObjectList, Action<bool> action)
        {
            if (index >= subDeviceNameObjectList.Count)
            {
                if (action != null)
                {
                    action(true);
                }

                return;
            }

            UiNameObject uiNameObject = subDeviceNameObjectList[index];

            // The delete's error code is not checked: the chain moves on whatever it returns, so
            // the final callback always receives true.
            UiNameObjectManager.Single.DeleteNameObject(m_Communication, uiNameObject.ObjectClassId, uiNameObject.Id, delErrorCode =>
                {
                    // The next call starts only after this delete has answered, so deletes never
                    // overlap.
                    index++;
                    DeleteSubDeviceNameObject(index, subDeviceNameObjectList, action);
                });
        }
        #endregion
    }
}
