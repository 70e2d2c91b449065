/*
 * Converts between device setting structures of several layouts and the workstation's Modbus-TCP
 * device object with its serial sub-device children, in both directions. The read methods copy
 * header fields into a caller-supplied UiModbusTcpDeviceBase and build new UiComDeviceBase objects
 * from the structure's sub-device table. The write methods start from the structure read earlier,
 * overwrite the fields the workstation edits, and hand the result to a callback instead of
 * returning it. For the layouts with sub-devices, the children are fetched through
 * UiNameObjectManager.GetChildNameObject and packed into a fixed table of 16 slots, with unused
 * slots marked by model 0xFFFF. The class keeps no state besides its lazily created single
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelneTro.UiObject;
using WelneTro.WindowsAPI;
using WelneTro.UiMessage;
using WelneTro.UiMessageCommonStruct;
using VCom.DeviceAPI;
using VCom.Windows.Common;
using WelneTro.UiMessageWorkStationStruct;

namespace SyvoRo.WorkStation.DeviceManager.Control
{
    /// <summary>
    /// 提供设备配置转换对象
    /// </summary>
    public class DeviceSyncParseManager
    {
        /// <summary>
        /// 提供设备配置转换对象
        /// </summary>
        DeviceSyncParseManager() { }
        /// <summary>
        /// 单例
        /// </summary>
        private static DeviceSyncParseManager s_Manager;
        /// <summary>
        /// 单例
        /// </summary>
        public static DeviceSyncParseManager Single
        {
            get
            {
                // The instance is created on the first read of Single and reused afterwards; the
                // constructor is private, so this getter is the only way to obtain one.
                if (s_Manager == null)
                {
                    s_Manager = new DeviceSyncParseManager();
                }
                return s_Manager;
            }
        }
        /// <summary>
        /// 将设备配置转换成上位机设备对象
        /// </summary>
        public KeyValuePair<UiModbusTcpDeviceBase, List<UiComDeviceBase>> DeviceStructToWorkStationDevice(OldDeviceSettingStruct deviceStruct, UiModbusTcpDeviceBase deviceBase)
        {
            // Fills the caller's deviceBase in place and returns that same reference as the key,
            // paired with a newly built list of sub-device objects.
            int idetity = 0;
            // Only a non-empty name overwrites FullName, so a device that reports a blank name
            // keeps the name the station already has.
            if (!string.IsNullOrEmpty(deviceStruct.Name))
            {
                deviceBase.FullName = deviceStruct.Name;
            }
            // The IPAddr bytes become the text kept in NetAddress; the write methods turn that
            // text back into bytes with IPStringToBytes.
            deviceBase.NetAddress = DeviceDataParse.BytesToIPString(deviceStruct.IPAddr, ref idetity);
            List<UiComDeviceBase> comList = new List<UiComDeviceBase>();
            foreach (var subDevice in deviceStruct.SubDevices)
            {
                // 0xFFFF marks an empty slot, the same value the write methods pad with. A table
                // with 3 real entries and 13 padded ones yields 3 objects here.
                if (subDevice.Model < 0xFFFF)
                {
                    // Each kept slot becomes a fresh communication-device object made by the
                    // class-ID factory; this older layout carries only type, name and address.
                    UiComDeviceBase com = UiNameObject.CreateObject(UiClassID.ClassIDUiComDevice) as UiComDeviceBase;
                    com.ComDeviceType = subDevice.Model;
                    com.FullName = subDevice.Name;
                    com.Address = subDevice.Address;
                    comList.Add(com);
                }
            }
            return new KeyValuePair<UiModbusTcpDeviceBase,List<UiComDeviceBase>>(deviceBase,  comList);
        }
        /// <summary>
        /// 将设备配置转换成上位机设备对象
        /// </summary>
        public KeyValuePair<UiModbusTcpDeviceBase, List<UiComDeviceBase>> DeviceStructToWorkStationDevice(OldServerDeviceSettingStruct deviceStruct, UiModbusTcpDeviceBase deviceBase)
        {
            // Same as the older layout, except the name, address and sub-device table sit in the
            // nested DeviceSetting, while the work type, upload flag and server fields come from
            // the outer structure.
            int idetity = 0;
            if (!string.IsNullOrEmpty(deviceStruct.DeviceSetting.Name))
            {
                deviceBase.FullName = deviceStruct.DeviceSetting.Name;
            }
            deviceBase.NetAddress = DeviceDataParse.BytesToIPString(deviceStruct.DeviceSetting.IPAddr, ref idetity);
            deviceBase.WorkMode = deviceStruct.WorkType;
            // Here DeviceType is filled from AutoUploadData.
            deviceBase.DeviceType = deviceStruct.AutoUploadData;
            // Address is derived from the ServerName text by IPStringToInt, and Port from
            // ServerPort.
            deviceBase.Address = DeviceDataParse.IPStringToInt(deviceStruct.ServerName, true);
            deviceBase.Port = (int)deviceStruct.ServerPort;
            List<UiComDeviceBase> comList = new List<UiComDeviceBase>();
            foreach (var subDevice in deviceStruct.DeviceSetting.SubDevices)
            {
                // Slots with model 0xFFFF are skipped, as in the older layout.
                if (subDevice.Model < 0xFFFF)
                {
                    UiComDeviceBase com = UiNameObject.CreateObject(UiClassID.ClassIDUiComDevice) as UiComDeviceBase;
                    com.ComDeviceType = subDevice.Model;
                    com.FullName = subDevice.Name;
                    com.Address = subDevice.Address;
                    comList.Add(com);
                }
            }
            return new KeyValuePair<UiModbusTcpDeviceBase, List<UiComDeviceBase>>(deviceBase, comList);
        }
        /// <summary>
        /// 将设备配置转换成上位机设备对象
        /// </summary>
        public KeyValuePair<UiModbusTcpDeviceBase, List<UiComDeviceBase>> DeviceStructToWorkStationDevice(NewDeviceSettingStruct deviceStruct, UiModbusTcpDeviceBase deviceBase)
        {
            // The newer layout states its sub-device count and carries full serial-line settings
            // for each sub-device.
            int idetity = 0;
            if (!string.IsNullOrEmpty(deviceStruct.Name))
            {
                deviceBase.FullName = deviceStruct.Name;
            }
            deviceBase.NetAddress = DeviceDataParse.BytesToIPString(deviceStruct.IPAddr, ref idetity);
            deviceBase.WorkMode = deviceStruct.WorkType;
            deviceBase.Address = DeviceDataParse.IPStringToInt(deviceStruct.ServerName, true);
            deviceBase.Port = (int)deviceStruct.ServerPort;
            List<UiComDeviceBase> comList = new List<UiComDeviceBase>();
            // SubDeviceCount decides how many slots are read, and the length check below guards
            // against an array shorter than that count. For example, a count of 5 with an array of
            // 3 yields 3 objects.
            for (int i = 0; i < deviceStruct.SubDeviceCount; i++)
            {
                // This layout has no 0xFFFF filter, so every slot below the count is taken
                // whatever its model value.
                if (deviceStruct.SubDevices.Length > i)
                {
                    UiComDeviceBase com = UiNameObject.CreateObject(UiClassID.ClassIDUiComDevice) as UiComDeviceBase;
                    var subDevice = deviceStruct.SubDevices[i];
                    com.ComDeviceType = subDevice.SubDeviceModel;
                    com.FullName = subDevice.Name;
                    com.Address = subDevice.SubDeviceAddress;
                    com.DataBits = subDevice.Databit;
                    // The unsigned baud rate is cast to int for Rate.
                    com.Rate = (int)subDevice.Baudrate;
                    com.HeadTimeOut = subDevice.HeaderTimeout;
                    com.Parity = subDevice.Parity;
                    com.IntervalTimeOut = subDevice.SpanTimeout;
                    com.StopBit = subDevice.Stopbit;
                    comList.Add(com);
                }
            }
            return new KeyValuePair<UiModbusTcpDeviceBase, List<UiComDeviceBase>>(deviceBase, comList);
        }
        /// <summary>
        /// 将设备配置转换成上位机设备对象
        /// </summary>
        public KeyValuePair<UiModbusTcpDeviceBase, List<UiComDeviceBase>> ZGBDeviceStructToWorkStationDevice(ZGBDeviceSettingStruct deviceStruct, UiModbusTcpDeviceBase deviceBase)
        {
            // Only header fields are mapped for this layout, so the returned sub-device list is
            // always empty.
            int idetity = 0;
            if (!string.IsNullOrEmpty(deviceStruct.Name))
            {
                deviceBase.FullName = deviceStruct.Name;
            }
            deviceBase.NetAddress = DeviceDataParse.BytesToIPString(deviceStruct.IPAddr, ref idetity);
            deviceBase.WorkMode = deviceStruct.WorkType;
            deviceBase.Address = DeviceDataParse.IPStringToInt(deviceStruct.ServerName, true);
            deviceBase.Port = (int)deviceStruct.ServerPort;
            List<UiComDeviceBase> comList = new List<UiComDeviceBase>();
            return new KeyValuePair<UiModbusTcpDeviceBase, List<UiComDeviceBase>>(deviceBase, comList);
        }

        /// <summary>
        /// 将设备配置转换成上位机设备对象
        /// </summary>
        public KeyValuePair<UiModbusTcpDeviceBase, List<UiComDeviceBase>> DeviceStructToWorkStationDevice(DeviceComSettingStruct deviceStruct, UiModbusTcpDeviceBase deviceBase)
        {
            // Header-only mapping like the previous method; the list paired with deviceBase is
            // always empty.
            int idetity = 0;
            if (!string.IsNullOrEmpty(deviceStruct.Name))
            {
                deviceBase.FullName = deviceStruct.Name;
            }
            deviceBase.NetAddress = DeviceDataParse.BytesToIPString(deviceStruct.IPAddr, ref idetity);
            deviceBase.WorkMode = deviceStruct.WorkType;
            deviceBase.Address = DeviceDataParse.IPStringToInt(deviceStruct.ServerName, true);
            deviceBase.Port = (int)deviceStruct.ServerPort;
            List<UiComDeviceBase> comList = new List<UiComDeviceBase>();
            return new KeyValuePair<UiModbusTcpDeviceBase, List<UiComDeviceBase>>(deviceBase, comList);
        }

        /// <summary>
        /// 将设备配置转换成上位机设备对象
        /// </summary>
        public KeyValuePair<UiModbusTcpDeviceBase, List<UiComDeviceBase>> DeviceStructToWorkStationDevice(CustomASettingStruct deviceStruct, UiModbusTcpDeviceBase deviceBase)
        {
            // Header-only mapping with an always empty sub-device list.
            int idetity = 0;
            if (!string.IsNullOrEmpty(deviceStruct.Name))
            {
                deviceBase.FullName = deviceStruct.Name;
            }
            deviceBase.NetAddress = DeviceDataParse.BytesToIPString(deviceStruct.IPAddr, ref idetity);
            deviceBase.WorkMode = deviceStruct.WorkType;
            deviceBase.Address = DeviceDataParse.IPStringToInt(deviceStruct.ServerName, true);
            deviceBase.Port = (int)deviceStruct.ServerPort;
            List<UiComDeviceBase> comList = new List<UiComDeviceBase>();
            return new KeyValuePair<UiModbusTcpDeviceBase, List<UiComDeviceBase>>(deviceBase, comList);
        }

        /// <summary>
        /// 将设备配置转换成上位机设备对象
        /// </summary>
        public KeyValuePair<UiModbusTcpDeviceBase, List<UiComDeviceBase>> DeviceStructToWorkStationDevice(DeviceWIFISettingStruct deviceStruct, UiModbusTcpDeviceBase deviceBase)
        {
            // The header fields of this layout sit in the nested BaseSettingStruct; no sub-devices
            // are produced.
            int idetity = 0;
            if (!string.IsNullOrEmpty(deviceStruct.BaseSettingStruct.Name))
            {
                deviceBase.FullName = deviceStruct.BaseSettingStruct.Name;
            }
            deviceBase.NetAddress = DeviceDataParse.BytesToIPString(deviceStruct.BaseSettingStruct.IPAddr, ref idetity);
            deviceBase.WorkMode = deviceStruct.BaseSettingStruct.WorkType;
            deviceBase.Address = DeviceDataParse.IPStringToInt(deviceStruct.BaseSettingStruct.ServerName, true);
            deviceBase.Port = (int)deviceStruct.BaseSettingStruct.ServerPort;
            List<UiComDeviceBase> comList = new List<UiComDeviceBase>();
            return new KeyValuePair<UiModbusTcpDeviceBase, List<UiComDeviceBase>>(deviceBase, comList);
        }


        /// <summary>
        /// 将设备配置转换成上位机设备对象
        /// </summary>
        public KeyValuePair<UiModbusTcpDeviceBase, List<UiComDeviceBase>> DeviceStructToWorkStationDevice(Device4GIOSettingStruct deviceStruct, UiModbusTcpDeviceBase deviceBase)
        {
            // Same mapping as the previous method, read from the nested BaseSettingStruct, with an
            // empty sub-device list.
            int idetity = 0;
            if (!string.IsNullOrEmpty(deviceStruct.BaseSettingStruct.Name))
            {
                deviceBase.FullName = deviceStruct.BaseSettingStruct.Name;
            }
            deviceBase.NetAddress = DeviceDataParse.BytesToIPString(deviceStruct.BaseSettingStruct.IPAddr, ref idetity);
            deviceBase.WorkMode = deviceStruct.BaseSettingStruct.WorkType;
            deviceBase.Address = DeviceDataParse.IPStringToInt(deviceStruct.BaseSettingStruct.ServerName, true);
            deviceBase.Port = (int)deviceStruct.BaseSettingStruct.ServerPort;
            List<UiComDeviceBase> comList = new List<UiComDeviceBase>();
            return new KeyValuePair<UiModbusTcpDeviceBase, List<UiComDeviceBase>>(deviceBase, comList);
        }

        /// <summary>
        /// 将上位机设备对象转换成设备配置
        /// </summary>
        public void WorkStationDeviceToOldDeviceStruct(UiModbusTcpDeviceBase deviceBase, UiServerTcpCommunication communication, OldDeviceSettingStruct sourceDevice, Action<OldDeviceSettingStruct> action)
        {
            // Starts from sourceDevice, so any field not assigned below keeps the value read from
            // the device.
            var deviceStruct = sourceDevice;
            deviceStruct.IPAddr = DeviceDataParse.IPStringToBytes(deviceBase.NetAddress);
            deviceStruct.Name = deviceBase.FullName;
            deviceStruct.AutoIPAddress = sourceDevice.AutoIPAddress;
            deviceStruct.GateWay = sourceDevice.GateWay;
            deviceStruct.Mask = sourceDevice.Mask;
            deviceStruct.ModuleInputType = sourceDevice.ModuleInputType;
            deviceStruct.ModuleVersion = sourceDevice.ModuleVersion;
            List<OldSubDeviceSettingStruct> oldSubStructs = new List<OldSubDeviceSettingStruct>();
            // Asks for deviceBase's children of the communication-device class. The finished
            // structure reaches the caller only through action, which is invoked from this
            // callback; action is called without a null check, so it must not be null.
            UiNameObjectManager.Single.GetChildNameObject(communication, deviceBase.ObjectClassId, deviceBase.Id, UiClassID.ClassIDUiComDevice, (uiNameObjects) =>
            {
                if (uiNameObjects != null)
                {
                    // The table always has 16 slots. With 20 children only the first 16 are
                    // written; with 3 children, slots 3 to 15 are padded.
                    for (int i = 0; i < 16; i++)
                    {
                        OldSubDeviceSettingStruct subDeviceStruct = new OldSubDeviceSettingStruct();
                        //当子设备为空时
                        if (uiNameObjects.Count > i)
                        {
                            // A child that is not a UiComDeviceBase leaves its slot as a
                            // default-constructed entry rather than the 0xFFFF marker.
                            UiComDeviceBase com = uiNameObjects[i] as UiComDeviceBase;
                            if (com != null)
                            {
                                subDeviceStruct.Model = (ushort)com.ComDeviceType;
                                subDeviceStruct.Name = com.FullName;
                                // The narrowing casts truncate in the default unchecked context;
                                // an address of 300 would be stored as 44.
                                subDeviceStruct.Address = (byte)com.Address;
                            }
                        }
                        else
                        {
                            // Padding that the read methods recognise as an empty slot through the
                            // 0xFFFF model.
                            subDeviceStruct.Model = 0xFFFF;
                            subDeviceStruct.Name = "";
                            subDeviceStruct.Address = 0;
                        }
                        oldSubStructs.Add(subDeviceStruct);
                    }
                    deviceStruct.SubDevices = oldSubStructs.ToArray();
                    action.Invoke(deviceStruct);
                }
                else
                {
                    // With no child list, action still receives the header changes, but SubDevices
                    // stays as it was in sourceDevice.
                    action.Invoke(deviceStruct);
                }
            });
        }

        /// <summary>
        /// 将上位机设备对象转换成设备配置
        /// </summary>
        public void WorkStationDeviceToOldServerDeviceStruct(UiModbusTcpDeviceBase deviceBase, UiServerTcpCommunication communication, OldServerDeviceSettingStruct sourceDevice, Action<OldServerDeviceSettingStruct> action)
        {
            // The inner setting is built fresh with only Name, IPAddr and SubDevices filled, and
            // it replaces DeviceSetting only when a child list is returned.
            OldDeviceSettingStruct deviceStruct;
            var serverDeviceStruct = sourceDevice;
            deviceStruct = new OldDeviceSettingStruct();
            deviceStruct.Name = deviceBase.FullName;
            deviceStruct.IPAddr = DeviceDataParse.IPStringToBytes(deviceBase.NetAddress);
            // The station's WorkMode goes to the work type here, matching how the read method
            // fills WorkMode.
            serverDeviceStruct.WorkType = deviceBase.WorkMode;
            List<OldSubDeviceSettingStruct> oldSubStructs = new List<OldSubDeviceSettingStruct>();
            UiNameObjectManager.Single.GetChildNameObject(communication, deviceBase.ObjectClassId, deviceBase.Id, UiClassID.ClassIDUiComDevice, (uiNameObjects) =>
            {
                if (uiNameObjects != null)
                {
                    // Same 16-slot packing as the older layout; children past the sixteenth are
                    // dropped.
                    for (int i = 0; i < 16; i++)
                    {
                        OldSubDeviceSettingStruct subDeviceStruct = new OldSubDeviceSettingStruct();
                        //当子设备为空时
                        if (uiNameObjects.Count > i)
                        {
                            UiComDeviceBase com = uiNameObjects[i] as UiComDeviceBase;
                            if (com != null)
                            {
                                // Same truncating casts as in the older layout.
                                subDeviceStruct.Model = (ushort)com.ComDeviceType;
                                subDeviceStruct.Name = com.FullName;
                                subDeviceStruct.Address = (byte)com.Address;
                            }
                        }
                        else
                        {
                            subDeviceStruct.Model = 0xFFFF;
                            subDeviceStruct.Name = "";
                            subDeviceStruct.Address = 0;
                        }
                        oldSubStructs.Add(subDeviceStruct);
                    }
                    deviceStruct.SubDevices = oldSubStructs.ToArray();
                    // The rebuilt inner setting replaces whatever DeviceSetting sourceDevice
                    // carried.
                    serverDeviceStruct.DeviceSetting = deviceStruct;
                    action.Invoke(serverDeviceStruct);
                }
                else
                {
                    // Without a child list, only WorkType differs from sourceDevice;
                    // DeviceSetting, including its name and address, is left as it was read.
                    action.Invoke(serverDeviceStruct);
                }
            });
        }

        /// <summary>
        /// 将上位机设备对象转换成设备配置
        /// </summary>
        public void WorkStationDeviceToNewDeviceStruct(UiModbusTcpDeviceBase deviceBase, UiServerTcpCommunication communication, NewDeviceSettingStruct sourceDevice, Action<NewDeviceSettingStruct> action)
        {
            // Starts from sourceDevice, so ServerName, ServerPort and any other field not assigned
            // here keep the device's values.
            NewDeviceSettingStruct deviceStruct = sourceDevice;
            deviceStruct.Name = deviceBase.FullName;
            deviceStruct.IPAddr = DeviceDataParse.IPStringToBytes(deviceBase.NetAddress);
            deviceStruct.WorkType = deviceBase.WorkMode;
            // InitiativeUpload is stored as the 16-bit AutoUploadData value.
            deviceStruct.AutoUploadData = Convert.ToUInt16(deviceBase.InitiativeUpload);
            deviceStruct.DeviceId = sourceDevice.DeviceId;
            // The station's Port is written to ListenPort, while the read method fills Port from
            // ServerPort.
            deviceStruct.ListenPort = (UInt32)deviceBase.Port;
            List<NewSubDeviceSettingStruct> newSubStructs = new List<NewSubDeviceSettingStruct>();
            UiNameObjectManager.Single.GetChildNameObject(communication, deviceBase.ObjectClassId, deviceBase.Id, UiClassID.ClassIDUiComDevice, (uiNameObjects) =>
            {
                if (uiNameObjects != null)
                {
                    //子设备个数
                    if (uiNameObjects.Count > 16)
                    {
                        deviceStruct.SubDeviceCount = 16u;
                    }
                    else
                    {
                        deviceStruct.SubDeviceCount = (UInt32)uiNameObjects.Count;
                    }
                    // All 16 slots are always written, even when SubDeviceCount is lower; padded
                    // slots lie past the count.
                    for (int i = 0; i < 16; i++)
                    {
                        NewSubDeviceSettingStruct subDeviceStruct = new NewSubDeviceSettingStruct();
                        //当子设备为空时
                        if (uiNameObjects.Count > i)
                        {
                            UiComDeviceBase com = uiNameObjects[i] as UiComDeviceBase;
                            if (com != null)
                            {
                                subDeviceStruct.SubDeviceModel = (ushort)com.ComDeviceType;
                                subDeviceStruct.Name = com.FullName;
                                subDeviceStruct.SubDeviceAddress = (byte)com.Address;
                                // Serial parameters are narrowed to the structure's byte and
                                // 16-bit fields, and out-of-range values truncate as for the
                                // address.
                                subDeviceStruct.Databit = (byte)com.DataBits;
                                subDeviceStruct.Baudrate = (UInt32)com.Rate;
                                subDeviceStruct.HeaderTimeout = (UInt16)com.HeadTimeOut;
                                subDeviceStruct.Parity = (byte)com.Parity;
                                subDeviceStruct.SpanTimeout = (UInt16)com.IntervalTimeOut;
                                subDeviceStruct.Stopbit = (byte)com.StopBit;
                            }
                        }
                        else
                        {
                            // Empty slots get the 0xFFFF model and zeroed serial settings.
                            subDeviceStruct.SubDeviceModel = 0xFFFF;
                            subDeviceStruct.Name = "";
                            subDeviceStruct.SubDeviceAddress = 0;
                            subDeviceStruct.Databit = 0;
                            subDeviceStruct.Baudrate = 0;
                            subDeviceStruct.HeaderTimeout = 0;
                            subDeviceStruct.Parity = 0;
                            subDeviceStruct.SpanTimeout = 0;
                            subDeviceStruct.Stopbit = 0;
                        }
                        newSubStructs.Add(subDeviceStruct);
                    }
                    // SubDevices is replaced with the new 16-entry array only when a child list is
                    // returned.
                    deviceStruct.SubDevices = newSubStructs.ToArray();
                    action.Invoke(deviceStruct);
                }
                else
                {
                    // Without a child list the header fields are updated but the sub-device table
                    // and count stay as read.
                    action.Invoke(deviceStruct);
                }
            });
        }

        /// <summary>
        /// 将上位机设备对象转换成设备配置
        /// </summary>
        public void WorkStationDeviceToZGBDeviceStruct(UiModbusTcpDeviceBase deviceBase, UiServerTcpCommunication communication, ZGBDeviceSettingStruct sourceDevice, Action<ZGBDeviceSettingStruct> action)
        {
            // No children are looked up for this layout. action is invoked directly before the
            // method returns and without a null check.
            ZGBDeviceSettingStruct deviceStruct = sourceDevice;
            deviceStruct.Name = deviceBase.FullName;
            deviceStruct.IPAddr = DeviceDataParse.IPStringToBytes(deviceBase.NetAddress);
            deviceStruct.WorkType = deviceBase.WorkMode;
            deviceStruct.AutoUploadData = Convert.ToUInt16(deviceBase.InitiativeUpload);
            deviceStruct.DeviceId = sourceDevice.DeviceId;
            deviceStruct.ListenPort = (UInt32)deviceBase.Port;
            action.Invoke(deviceStruct);
        }

        /// <summary>
        /// 将上位机设备对象转换成设备配置
        /// </summary>
        public void WorkStationDeviceToDeviceComStruct(UiModbusTcpDeviceBase deviceBase, UiServerTcpCommunication communication, DeviceComSettingStruct sourceDevice, Action<DeviceComSettingStruct> action)
        {
            // Same header-only write. Here action is checked, so passing null only discards the
            // result.
            DeviceComSettingStruct deviceStruct = sourceDevice;
            deviceStruct.Name = deviceBase.FullName;
            deviceStruct.IPAddr = DeviceDataParse.IPStringToBytes(deviceBase.NetAddress);
            deviceStruct.WorkType = deviceBase.WorkMode;
            deviceStruct.AutoUploadData = Convert.ToUInt16(deviceBase.InitiativeUpload);
            deviceStruct.DeviceId = sourceDevice.DeviceId;
            deviceStruct.ListenPort = (UInt32)deviceBase.Port;

            // With a null action the converted structure is dropped, since it is not returned.
            if (action != null)
            {
                action.Invoke(deviceStruct);
            }
        }

        /// <summary>
        /// 将上位机设备对象转换成设备配置
        /// </summary>
        public void WorkStationDeviceToCustomASettingStruct(UiModbusTcpDeviceBase deviceBase, UiServerTcpCommunication communication, CustomASettingStruct sourceDevice, Action<CustomASettingStruct> action)
        {
            // Header-only write like the previous method, with a guarded callback.
            CustomASettingStruct deviceStruct = sourceDevice;
            deviceStruct.Name = deviceBase.FullName;
            deviceStruct.IPAddr = DeviceDataParse.IPStringToBytes(deviceBase.NetAddress);
            deviceStruct.WorkType = deviceBase.WorkMode;
            deviceStruct.AutoUploadData = Convert.ToUInt16(deviceBase.InitiativeUpload);
            deviceStruct.DeviceId = sourceDevice.DeviceId;
            deviceStruct.ListenPort = (UInt32)deviceBase.Port;

            if (action != null)
            {
                action.Invoke(deviceStruct);
            }
        }

        /// <summary>
        /// 将上位机设备对象转换成设备配置
        /// </summary>
        public void WorkStationDeviceToLoraDeviceStruct(UiModbusTcpDeviceBase deviceBase, UiServerTcpCommunication communication, LoraSettingStruct sourceDevice, Action<LoraSettingStruct> action)
        {
            // Header-only write for this layout; the structure reaches the caller only if action
            // is non-null.
            LoraSettingStruct deviceStruct = sourceDevice;
            deviceStruct.Name = deviceBase.FullName;
            deviceStruct.IPAddr = DeviceDataParse.IPStringToBytes(deviceBase.NetAddress);
            deviceStruct.WorkType = deviceBase.WorkMode;
            deviceStruct.AutoUploadData = Convert.ToUInt16(deviceBase.InitiativeUpload);
            deviceStruct.DeviceId = sourceDevice.DeviceId;
            deviceStruct.ListenPort = (UInt32)deviceBase.Port;

            if (action != null)
            {
                action.Invoke(deviceStruct);
            }
        }

        /// <summary>
        /// 将设备配置转换成上位机设备对象
        /// </summary>
        public KeyValuePair<UiModbusTcpDeviceBase, List<UiComDeviceBase>> LoraStructToWorkStationDevice(LoraSettingStruct deviceStruct, UiModbusTcpDeviceBase deviceBase)
        {
            // Header-only read mirroring the write above: Port comes from ServerPort and Address
            // from ServerName, with an empty sub-device list.
            int idetity = 0;
            if (!string.IsNullOrEmpty(deviceStruct.Name))
            {
                deviceBase.FullName = deviceStruct.Name;
            }
            deviceBase.NetAddress = DeviceDataParse.BytesToIPString(deviceStruct.IPAddr, ref idetity);
            deviceBase.WorkMode = deviceStruct.WorkType;
            deviceBase.Address = DeviceDataParse.IPStringToInt(deviceStruct.ServerName, true);
            deviceBase.Port = (int)deviceStruct.ServerPort;

            List<UiComDeviceBase> comList = new List<UiComDeviceBase>();
            return new KeyValuePair<UiModbusTcpDeviceBase, List<UiComDeviceBase>>(deviceBase, comList);
        }

        /// <summary>
        /// 将上位机设备对象转换成设备配置
        /// </summary>
        public void WorkStationDeviceToCom140DeviceStruct(UiModbusTcpDeviceBase deviceBase, UiServerTcpCommunication communication, DeviceCom140SettingStruct sourceDevice, Action<DeviceCom140SettingStruct> action)
        {
            // Header-only write: the station's Port goes to ListenPort, and the other fields keep
            // sourceDevice's values.
            DeviceCom140SettingStruct deviceStruct = sourceDevice;
            deviceStruct.Name = deviceBase.FullName;
            deviceStruct.IPAddr = DeviceDataParse.IPStringToBytes(deviceBase.NetAddress);
            deviceStruct.WorkType = deviceBase.WorkMode;
            deviceStruct.AutoUploadData = Convert.ToUInt16(deviceBase.InitiativeUpload);
            deviceStruct.DeviceId = sourceDevice.DeviceId;
            deviceStruct.ListenPort = (UInt32)deviceBase.Port;

            if (action != null)
            {
                action.Invoke(deviceStruct);
            }
        }

        /// <summary>
        /// 将设备配置转换成上位机设备对象
        /// </summary>
        public KeyValuePair<UiModbusTcpDeviceBase, List<UiComDeviceBase>> Com140StructToWorkStationDevice(DeviceCom140SettingStruct deviceStruct, UiModbusTcpDeviceBase deviceBase)
        {
            // Header-only read for the same layout; the returned sub-device list is always empty.
            int idetity = 0;
            if (!string.IsNullOrEmpty(deviceStruct.Name))
            {
                deviceBase.FullName = deviceStruct.Name;
            }
            deviceBase.NetAddress = DeviceDataParse.BytesToIPString(deviceStruct.IPAddr, ref idetity);
            deviceBase.WorkMode = deviceStruct.WorkType;
            deviceBase.Address = DeviceDataParse.IPStringToInt(deviceStruct.ServerName, true);
            deviceBase.Port = (int)deviceStruct.ServerPort;

            List<UiComDeviceBase> comList = new List<UiComDeviceBase>();
            return new KeyValuePair<UiModbusTcpDeviceBase, List<UiComDeviceBase>>(deviceBase, comList);
        }
    }
}
