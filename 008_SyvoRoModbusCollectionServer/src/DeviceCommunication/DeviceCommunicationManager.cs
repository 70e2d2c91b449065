/*
 * Keeps one process-wide registry of device communication objects, keyed by device id, and
 * forwards their point-data updates to subscribers. Devices come in through AddDevice. A
 * client-mode Modbus TCP device gets its own network connection. A server-mode device either
 * reuses a server-side connection found by its MAC or waits in a pending list until a listening
 * port reports a client with that MAC. Sub-devices are listed under their parent and get a
 * serial-port communication built on the parent's connection and device handles once the parent
 * has initialised. Four dictionaries, each with its own lock, hold active communications, pending
 * server-mode devices, listening ports and parent-to-sub-device lists. A disconnect disposes a
 * device's communication and its sub-devices' communications, and a Modbus TCP disconnect then
 * re-adds the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelneTro;
using WelneTro.UiObject;
using VCom.DeviceAPI;
using VCom.Windows.Common;

namespace SyvoRo.ModbusCollectionServer.DeviceCommunication
{
    public class DeviceCommunicationManager
    {
        /// <summary>
        /// 收到设备数据状态更新事件
        /// </summary>
        public event Action<ReceivedDevicePointArgs> ReceivedDevicePointData;

        /// <summary>
        /// 程序退出事件
        /// </summary>
        public event Action<IntPtr> HandleClosed;

        /// <summary>
        /// Created on the first read of Single and returned on every later read; the constructor is
        /// private, so this is the only instance.
        /// </summary>
        private static DeviceCommunicationManager s_Manager;
        public static DeviceCommunicationManager Single
        {
            get
            {
                if (s_Manager == null)
                {
                    s_Manager = new DeviceCommunicationManager();
                }
                return s_Manager;
            }
        }

        /// <summary>
        /// Active communications for both Modbus TCP devices and sub-devices share this one id
        /// space. Every path that stores an entry first disposes any entry already under that id
        /// through DisposeCommunication, so the manager's handlers are detached from the replaced
        /// object.
        /// </summary>
        private Dictionary<int, BaseDeviceCommunication> m_DeviceCommunicationList = new Dictionary<int, BaseDeviceCommunication>();
        private readonly object m_DeviceCommunicationListLock = new object();

        /// <summary>
        /// Server-mode devices that found no existing connection when added, searched by MAC in
        /// communication_DeviceConnected. A match does not remove the entry, so the same device can
        /// be matched again on a later connection; only DeleteDevice and Dispose remove entries.
        /// </summary>
        private Dictionary<int, UiModbusTcpDeviceBase> m_ClientDeviceList = new Dictionary<int, UiModbusTcpDeviceBase>();
        private readonly object m_ClientDeviceListLock = new object();

        /// <summary>
        /// Listening servers keyed by port number, one per distinct port passed to Init.
        /// </summary>
        private Dictionary<int, NetWorkServerCommunication> m_ListenCommunicationList = new Dictionary<int, NetWorkServerCommunication>();
        private readonly object m_ListenCommunicationListLock = new object();

        /// <summary>
        /// Parent device id to its sub-devices. Entries outlive the parent's connection, so after a
        /// reconnect the same sub-devices are attached again to the new handles.
        /// </summary>
        private Dictionary<int, List<UiNameObject>> m_SubDeviceIdList = new Dictionary<int, List<UiNameObject>>();
        private readonly object m_SubDeviceIdListLock = new object();

        private DeviceCommunicationManager()
        {
        }

        /// <summary>
        /// Kept in a field so the delegate handed to KonNaDAPI.SetOnKndHandleClosing stays
        /// reachable for as long as the registration can call it.
        /// </summary>
        private FN_lpOnKndHandleClosing m_HandleClosing;

        /// <summary>
        /// A null argument does nothing. A null PortList creates no listeners but still registers
        /// the closing callback. Ports already in the dictionary are skipped, so duplicate ports,
        /// or a second Init, never create a second server for the same port.
        /// </summary>
        public void Init(UiModbusCollectServer modbusCollectServer)
        {
            if (modbusCollectServer != null)
            {
                if (modbusCollectServer.PortList != null)
                {
                    foreach (var port in modbusCollectServer.PortList)
                    {
                        lock (m_ListenCommunicationListLock)
                        {
                            if (!m_ListenCommunicationList.ContainsKey(port))
                            {
                                var communication = new NetWorkServerCommunication();
                                // Handlers are attached before communication.Init(port), so a
                                // client reported as soon as the port opens still reaches
                                // communication_DeviceConnected.
                                communication.DeviceConnected += communication_DeviceConnected;
                                communication.DeviceDisconnected += communication_DeviceDisconnected;
                                m_ListenCommunicationList.Add(port, communication);
                                communication.Init(port);
                            }
                        }
                    }
                }

                // The closing callback is registered together with the thread id returned here.
                int threadId = KonNaDAPI.KND_GetCurrentThread(-1);
                m_HandleClosing = OnKndHandleClosing;
                KonNaDAPI.SetOnKndHandleClosing(m_HandleClosing, IntPtr.Zero, threadId);
                KonNaDAPI.SetConnectOptW(IntPtr.Zero, "Other_Debug_Info:1");
            }
        }

        /// <summary>
        /// Only the handle is passed on to HandleClosed; nHandleType and pParam are ignored.
        /// </summary>
        private void OnKndHandleClosing(IntPtr hKndHandle, int nHandleType, IntPtr pParam)
        {
            if (HandleClosed != null)
            {
                HandleClosed(hKndHandle);
            }
        }

        /// <summary>
        /// Raised by a listening server when a client reports its MAC bytes. The MAC is compared
        /// with every pending server-mode device, and the first match is initialised on that
        /// connection. The action receives exactly one result: DeviceNotFound from the end of this
        /// method when nothing matched or the input was null, or CommunicationInitFail or Success
        /// from inside the init callback.
        /// </summary>
        private void communication_DeviceConnected(NetWorkClientCommunication communication, byte[] macBytes, Action<DeviceConnectedResult> action)
        {
            bool isConnect = false;
            // Stays DeviceNotFound unless a pending device's MAC matches.
            DeviceConnectedResult result = DeviceConnectedResult.DeviceNotFound;
            if (communication != null && macBytes != null)
            {
                var mac = DeviceDataParse.BytesToMACString(macBytes);
                if (!string.IsNullOrEmpty(mac))
                {
                    lock (m_ClientDeviceListLock)
                    {
                        foreach (var device in m_ClientDeviceList)
                        {
                            // MACAddress is numeric, so its bytes come from BitConverter.GetBytes
                            // and go through the same BytesToMACString formatter as the incoming
                            // bytes, which lets the two strings be compared directly.
                            byte[] deviceMACBytes = BitConverter.GetBytes(device.Value.MACAddress);
                            if (mac == DeviceDataParse.BytesToMACString(deviceMACBytes))
                            {
                                // Set before init starts, so the failure branch of the callback
                                // reports CommunicationInitFail while a successful init overwrites
                                // it with Success.
                                result = DeviceConnectedResult.CommunicationInitFail;
                                isConnect = true;

                                TestHelper.OutputMsg("开始初始化通讯对象...", true);
                                // The action is called only inside this callback, so the
                                // connecting side hears back only after init has finished.
                                communication.StartInit((initResult) =>
                                {
                                    TestHelper.OutputMsg("初始化通讯对象返回，结果：" + initResult, true);

                                    if (!initResult)
                                    {
                                        if (action != null)
                                        {
                                            action(result);
                                        }
                                        return;
                                    }

                                    result = DeviceConnectedResult.Success;
                                    // Handlers are attached only after a successful init.
                                    // comm_DeviceDisconnected disposes this connection and re-adds
                                    // the device when it drops.
                                    communication.ReceivedDevicePointData += communication_ReceivedDevicePointData;
                                    communication.DeviceDisconnected += comm_DeviceDisconnected;
                                    communication.StartCollectData(device.Value);

                                    // A stale communication for the same device id is disposed and
                                    // replaced, so Add never meets a duplicate key.
                                    lock (m_DeviceCommunicationListLock)
                                    {
                                        if (m_DeviceCommunicationList.ContainsKey(device.Value.Id))
                                        {
                                            DisposeCommunication(m_DeviceCommunicationList[device.Value.Id]);
                                            m_DeviceCommunicationList.Remove(device.Value.Id);
                                        }
                                        m_DeviceCommunicationList.Add(device.Value.Id, communication);
                                    }

                                    // Sub-devices registered before this connection existed are
                                    // attached now. A sub-device is skipped when either handle
                                    // fails DravaZoHandleIsTrue, and it is not retried until the
                                    // parent connects again.
                                    List<UiNameObject> subDeviceList = null;
                                    lock (m_SubDeviceIdListLock)
                                    {
                                        if (!m_SubDeviceIdList.TryGetValue(device.Value.Id, out subDeviceList))
                                        {
                                            subDeviceList = null;
                                        }
                                    }
                                    if (subDeviceList != null)
                                    {
                                        foreach (var sub in subDeviceList)
                                        {
                                            IntPtr handle = communication.GetCurrentConnectHandle();
                                            IntPtr deviceHandle = communication.GetCurrentDeviceHandle();
                                            if (KonNaDAPI.DravaZoHandleIsTrue(handle) && KonNaDAPI.DravaZoHandleIsTrue(deviceHandle))
                                            {
                                                AddSerialPortDeviceCommunication(sub, handle, deviceHandle, communication.GetSubDeviceAddressOffset());
                                            }
                                        }
                                    }
                                    if (action != null)
                                    {
                                        action(result);
                                    }
                                }, device.Value);
                                // Only the first pending device whose MAC matches gets the
                                // connection.
                                break;
                            }
                        }
                    }
                }
            }

            // No init was started, so no callback will report; DeviceNotFound is delivered here
            // instead.
            if (!isConnect)
            {
                if (action != null)
                {
                    action(result);
                }
            }
        }

        /// <summary>
        /// Shared by network and serial communications, so every device's updates reach the one
        /// public ReceivedDevicePointData event.
        /// </summary>
        private void communication_ReceivedDevicePointData(ReceivedDevicePointArgs args)
        {
            if (ReceivedDevicePointData != null)
            {
                Action action = () =>
                {
                    ReceivedDevicePointData(args);
                };
                // Task.Run hands subscribers off to the thread pool, so a slow handler never
                // blocks the communication thread that raised the update. Updates from one device
                // can therefore reach subscribers out of order.
                System.Threading.Tasks.Task.Run(action);
            }
        }

        /// <summary>
        /// Raised by a listening server with the connection handle that dropped; a zero handle is
        /// ignored. The first registered communication whose current connect handle equals it is
        /// disposed and removed, then so are its sub-devices' communications. The device stays in
        /// the pending list, so unlike comm_DeviceDisconnected nothing is re-added here; it waits
        /// for its next connection.
        /// </summary>
        private void communication_DeviceDisconnected(IntPtr obj)
        {
            if (obj == IntPtr.Zero) return;
            int id = 0;
            lock (m_DeviceCommunicationListLock)
            {
                foreach (var device in m_DeviceCommunicationList)
                {
                    if (device.Value.GetCurrentConnectHandle() == obj)
                    {
                        id = device.Key;
                        DisposeCommunication(device.Value);
                        // The dictionary is modified inside its own foreach, so the break is
                        // needed to stop enumeration before the invalidated enumerator is used
                        // again.
                        m_DeviceCommunicationList.Remove(device.Key);
                        break;
                    }
                }
            }
            // id stays 0 when no communication matched, so sub-device cleanup runs only for a
            // positive matched id.
            if (id > 0)
            {
                List<UiNameObject> subDeviceList = null;
                lock (m_SubDeviceIdListLock)
                {
                    if (!m_SubDeviceIdList.TryGetValue(id, out subDeviceList))
                    {
                        subDeviceList = null;
                    }
                }
                if (subDeviceList != null)
                {
                    foreach (var subDevice in subDeviceList)
                    {
                        lock (m_DeviceCommunicationListLock)
                        {
                            if (m_DeviceCommunicationList.ContainsKey(subDevice.Id))
                            {
                                DisposeCommunication(m_DeviceCommunicationList[subDevice.Id]);
                                m_DeviceCommunicationList.Remove(subDevice.Id);
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Clears the device's stored status first, then branches on class id. For a Modbus TCP
        /// device, the new or reused communication is stored under obj.Id as soon as StartInit has
        /// been called, not in its callback, so the entry exists while init runs and a failed init
        /// removes it again. A sub-device with a parent id is listed under that parent and attached
        /// at once if the parent's communication already has valid handles. Other classes are
        /// ignored after the status is cleared.
        /// </summary>
        public void AddDevice(UiNameObject obj, int parentDeviceId = 0)
        {
            if (obj != null)
            {
                // Also runs when comm_DeviceDisconnected re-adds a device, so every reconnect
                // starts from a cleared status.
                ServerCommunication.Single.ClearDeviceStatus(obj.Id);

                if (UiNameObject.IsDerivedFrom(obj.ObjectClassId, UiClassID.MODBUSTCP_DEVICE))
                {
                    UiModbusTcpDeviceBase device = obj as UiModbusTcpDeviceBase;
                    if (device != null)
                    {
                        NetWorkClientCommunication comm = null;
                        if (device.WorkMode == 0)//客户端模式
                        {
                            comm = new NetWorkClientCommunication(device);
                        }
                        else//服务器模式
                        {
                            // Any WorkMode other than 0 is treated as server mode and looks for a
                            // server-side communication by the device's MAC bytes.
                            comm = NetWorkServerCommunication.GetCommunication(BitConverter.GetBytes(device.MACAddress));
                            if (comm == null)
                            {
                                // With no existing connection, the device waits here for
                                // communication_DeviceConnected and nothing is stored in
                                // m_DeviceCommunicationList. The ContainsKey check keeps a re-add
                                // from throwing on a duplicate key.
                                lock (m_ClientDeviceListLock)
                                {
                                    if (!m_ClientDeviceList.ContainsKey(device.Id))
                                    {
                                        m_ClientDeviceList.Add(obj.Id, device);
                                    }
                                }
                            }
                        }

                        if (comm != null)
                        {
                            TestHelper.OutputMsg("开始连接设备：" + obj.FullName, true);
                            // Subscribed before init, so the failure branch unsubscribes it again.
                            // DeviceDisconnected is subscribed only on success.
                            comm.ReceivedDevicePointData += communication_ReceivedDevicePointData;
                            comm.StartInit((result) =>
                            {
                                if (result)
                                {
                                    comm.DeviceDisconnected += comm_DeviceDisconnected;
                                    comm.StartCollectData(null);

                                    List<UiNameObject> subDeviceList = null;
                                    lock (m_SubDeviceIdListLock)
                                    {
                                        if (!m_SubDeviceIdList.TryGetValue(obj.Id, out subDeviceList))
                                        {
                                            subDeviceList = null;
                                        }
                                    }
                                    // Sub-devices that were listed before the parent finished init
                                    // are attached now, each only when both of the parent's
                                    // handles pass DravaZoHandleIsTrue.
                                    if (subDeviceList != null)
                                    {
                                        foreach (var sub in subDeviceList)
                                        {
                                            IntPtr handle = comm.GetCurrentConnectHandle();
                                            IntPtr deviceHandle = comm.GetCurrentDeviceHandle();
                                            if (KonNaDAPI.DravaZoHandleIsTrue(handle) && KonNaDAPI.DravaZoHandleIsTrue(deviceHandle))
                                            {
                                                AddSerialPortDeviceCommunication(sub, handle, deviceHandle, comm.GetSubDeviceAddressOffset());
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Failure path: the communication is unhooked and disposed
                                    // directly, then whatever is stored under obj.Id is removed.
                                    comm.ReceivedDevicePointData -= communication_ReceivedDevicePointData;

                                    comm.Dispose();
                                    lock (m_DeviceCommunicationListLock)
                                    {
                                        if (m_DeviceCommunicationList.ContainsKey(obj.Id))
                                        {
                                            m_DeviceCommunicationList.Remove(obj.Id);
                                        }
                                    }
                                }
                            }, device);
                            // Replacing here, after StartInit, means re-adding the same id
                            // disposes the previous communication rather than failing on Add.
                            lock (m_DeviceCommunicationListLock)
                            {
                                if (m_DeviceCommunicationList.ContainsKey(obj.Id))
                                {
                                    DisposeCommunication(m_DeviceCommunicationList[obj.Id]);
                                    m_DeviceCommunicationList.Remove(obj.Id);
                                }
                                m_DeviceCommunicationList.Add(obj.Id, comm);
                            }
                        }
                    }
                }
                else if (UiNameObject.IsDerivedFrom(obj.ObjectClassId, UiClassID.MODBUSTCP_SUBDEVICE))
                {
                    if (parentDeviceId > 0)
                    {
                        lock (m_SubDeviceIdListLock)
                        {
                            List<UiNameObject> list = null;
                            if (!m_SubDeviceIdList.TryGetValue(parentDeviceId, out list))
                            {
                                list = new List<UiNameObject>();
                                m_SubDeviceIdList.Add(parentDeviceId, list);
                            }
                            // Contains keeps a repeated AddDevice call from listing the same
                            // sub-device twice.
                            if (!list.Contains(obj))
                            {
                                list.Add(obj);
                            }
                        }

                        // If the parent has no communication yet, the sub-device just waits in the
                        // list; the parent's successful init attaches it later.
                        BaseDeviceCommunication comm = null;
                        lock (m_DeviceCommunicationListLock)
                        {
                            if (!m_DeviceCommunicationList.TryGetValue(parentDeviceId, out comm))
                            {
                                comm = null;
                            }
                        }

                        if (comm != null)
                        {
                            IntPtr handle = comm.GetCurrentConnectHandle();
                            IntPtr deviceHandle = comm.GetCurrentDeviceHandle();
                            if (KonNaDAPI.DravaZoHandleIsTrue(handle) && KonNaDAPI.DravaZoHandleIsTrue(deviceHandle))
                            {
                                AddSerialPortDeviceCommunication(obj as UiNameObject, handle, deviceHandle, comm.GetSubDeviceAddressOffset());
                            }
                        }
                    }
                    else
                    {
                        // Without a parent, zero handles select the standalone
                        // SerialPortCommunication constructor in AddSerialPortDeviceCommunication.
                        AddSerialPortDeviceCommunication(obj as UiNameObject, IntPtr.Zero, IntPtr.Zero, 0);
                    }

                }
            }
        }

        /// <summary>
        /// Raised by a Modbus TCP communication when its device drops. Its communication and those
        /// of its sub-devices are disposed, and AddDevice then builds a fresh communication. The
        /// sub-device list is left intact, so after the new init succeeds the sub-devices are
        /// attached again.
        /// </summary>
        private void comm_DeviceDisconnected(UiModbusTcpDeviceBase obj)
        {
            if (obj == null) return;

            lock (m_DeviceCommunicationListLock)
            {
                if (m_DeviceCommunicationList.ContainsKey(obj.Id))
                {
                    DisposeCommunication(m_DeviceCommunicationList[obj.Id]);
                    m_DeviceCommunicationList.Remove(obj.Id);
                }
            }
            List<UiNameObject> subDeviceList = null;
            lock (m_SubDeviceIdListLock)
            {
                if (!m_SubDeviceIdList.TryGetValue(obj.Id, out subDeviceList))
                {
                    subDeviceList = null;
                }
            }
            if (subDeviceList != null)
            {
                foreach (var subDevice in subDeviceList)
                {
                    lock (m_DeviceCommunicationListLock)
                    {
                        if (m_DeviceCommunicationList.ContainsKey(subDevice.Id))
                        {
                            DisposeCommunication(m_DeviceCommunicationList[subDevice.Id]);
                            m_DeviceCommunicationList.Remove(subDevice.Id);
                        }
                    }
                }
            }

            // No parent id is passed; obj is a Modbus TCP device, so AddDevice takes that branch
            // and reconnects it.
            AddDevice(obj);
        }

        /// <summary>
        /// A zero main handle builds a serial communication with its own connection. Otherwise it
        /// shares the parent's connection and device handles and applies the parent's sub-device
        /// address offset. As in AddDevice, the object is stored under the sub-device id right
        /// after StartInit is called, and a failed init disposes it and removes that id.
        /// </summary>
        private void AddSerialPortDeviceCommunication(UiNameObject subNameObject, IntPtr mainCommunicationHandle, IntPtr mainDeviceHandle, ushort addressOffset)
        {
            SerialPortCommunication subComm = null;
            if (mainCommunicationHandle == IntPtr.Zero)
            {
                subComm = new SerialPortCommunication(subNameObject as UiComDeviceBase);
            }
            else
            {
                subComm = new SerialPortCommunication(subNameObject as UiComDeviceBase, mainCommunicationHandle, mainDeviceHandle, addressOffset);
            }
            // The data handler is attached only after a successful init, so a failed sub-device
            // never forwards updates.
            subComm.StartInit((subRsult) =>
            {
                if (subRsult)
                {
                    subComm.CloseHandle();
                    subComm.ReceivedDevicePointData += communication_ReceivedDevicePointData;
                    subComm.StartCollectData(subNameObject);
                }
                else
                {
                    subComm.Dispose();
                    lock (m_DeviceCommunicationListLock)
                    {
                        if (m_DeviceCommunicationList.ContainsKey(subNameObject.Id))
                        {
                            m_DeviceCommunicationList.Remove(subNameObject.Id);
                        }
                    }
                }
            }, null);

            // Any earlier communication for this sub-device, for example from a previous parent
            // connection, is disposed before the new one takes its slot.
            lock (m_DeviceCommunicationListLock)
            {
                if (m_DeviceCommunicationList.ContainsKey(subNameObject.Id))
                {
                    DisposeCommunication(m_DeviceCommunicationList[subNameObject.Id]);
                    m_DeviceCommunicationList.Remove(subNameObject.Id);
                }
                m_DeviceCommunicationList.Add(subNameObject.Id, subComm);
            }
        }

        /// <summary>
        /// Removes the id from the active and pending registries under their locks, then disposes
        /// outside the lock. If the id is a parent, its sub-device list is dropped and their
        /// communications disposed, so they will not be reattached. Otherwise the id is removed
        /// from whichever parent lists contain it.
        /// </summary>
        public void DeleteDevice(int id)
        {
            BaseDeviceCommunication baseDeviceCommunication = null;
            lock (m_DeviceCommunicationListLock)
            {
                if (m_DeviceCommunicationList.TryGetValue(id, out baseDeviceCommunication))
                {
                    m_DeviceCommunicationList.Remove(id);
                }
            }
            lock (m_ClientDeviceListLock)
            {
                if (m_ClientDeviceList.ContainsKey(id))
                {
                    m_ClientDeviceList.Remove(id);
                }
            }

            // A missing communication is only logged; the pending and sub-device lists are still
            // cleaned up.
            if (baseDeviceCommunication != null)
            {
                DisposeCommunication(baseDeviceCommunication);
            }
            else
            {
                TestHelper.OutputMsg(string.Format("删除设备{0}找不到通讯对象", id), true);
            }

            List<UiNameObject> subDeviceList = null;
            lock (m_SubDeviceIdListLock)
            {
                if (!m_SubDeviceIdList.TryGetValue(id, out subDeviceList))
                {
                    subDeviceList = null;

                    // Each inner list is left by break right after its removal, so its enumerator
                    // is not reused. The outer dictionary is not modified, so every parent's list
                    // is still checked.
                    foreach (var list in m_SubDeviceIdList)
                    {
                        foreach (var sub in list.Value)
                        {
                            if (sub.Id == id)
                            {
                                list.Value.Remove(sub);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    m_SubDeviceIdList.Remove(id);
                }
            }
            if (subDeviceList != null)
            {
                foreach (var subDevice in subDeviceList)
                {
                    lock (m_DeviceCommunicationListLock)
                    {
                        if (m_DeviceCommunicationList.ContainsKey(subDevice.Id))
                        {
                            DisposeCommunication(m_DeviceCommunicationList[subDevice.Id]);
                            m_DeviceCommunicationList.Remove(subDevice.Id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Disposes every active communication and every listener and clears the server's static
        /// data. The pending-device and sub-device lists are kept, unlike Dispose. Listeners exist
        /// again only after another Init call.
        /// </summary>
        public void AllDisconnect()
        {
            lock (m_DeviceCommunicationListLock)
            {
                foreach (var communication in m_DeviceCommunicationList)
                {
                    DisposeCommunication(communication.Value);
                }
                m_DeviceCommunicationList.Clear();
            }

            lock (m_ListenCommunicationListLock)
            {
                foreach (var communication in m_ListenCommunicationList)
                {
                    communication.Value.DeviceConnected -= communication_DeviceConnected;
                    communication.Value.DeviceDisconnected -= communication_DeviceDisconnected;
                    communication.Value.Dispose();
                }
                m_ListenCommunicationList.Clear();

                NetWorkServerCommunication.ClearStaticData();
            }
        }

        /// <summary>
        /// Same teardown as AllDisconnect, with listeners first, then also empties the
        /// pending-device and sub-device registries, leaving the manager as it was before Init.
        /// </summary>
        public void Dispose()
        {
            lock (m_ListenCommunicationListLock)
            {
                foreach (var communication in m_ListenCommunicationList)
                {
                    communication.Value.DeviceConnected -= communication_DeviceConnected;
                    communication.Value.DeviceDisconnected -= communication_DeviceDisconnected;
                    communication.Value.Dispose();
                }
                m_ListenCommunicationList.Clear();

                NetWorkServerCommunication.ClearStaticData();
            }

            lock (m_DeviceCommunicationListLock)
            {
                foreach (var communication in m_DeviceCommunicationList)
                {
                    DisposeCommunication(communication.Value);
                }
                m_DeviceCommunicationList.Clear();
            }
            lock (m_ClientDeviceListLock)
            {
                m_ClientDeviceList.Clear();
            }
            lock (m_SubDeviceIdListLock)
            {
                m_SubDeviceIdList.Clear();
            }
        }

        /// <summary>
        /// Returns false when no communication is stored for id; otherwise returns the
        /// communication's own result. The write runs after the registry lock is released.
        /// </summary>
        public bool SetDevicePoint(int id, int devicePointIndex, object value)
        {
            bool result = false;
            BaseDeviceCommunication comm = null;
            lock (m_DeviceCommunicationListLock)
            {
                if (!m_DeviceCommunicationList.TryGetValue(id, out comm))
                {
                    comm = null;
                }
            }
            if (comm != null)
            {
                result = comm.SetDevicePoint(devicePointIndex, value);
            }
            return result;
        }


        /// <summary>
        /// Collects info from each registered network communication whose GetNetworkDeviceInfo
        /// returns true; serial communications are skipped. The server-side list is then appended
        /// after the lock is released.
        /// </summary>
        public List<SearchNetworkDeviceInfo> SearchNetWorkDevice()
        {
            List<SearchNetworkDeviceInfo> list = new List<SearchNetworkDeviceInfo>();
            lock (m_DeviceCommunicationListLock)
            {
                foreach (var comm in m_DeviceCommunicationList)
                {
                    if (comm.Value is NetWorkClientCommunication)
                    {
                        var netWorkComm = comm.Value as NetWorkClientCommunication;
                        if (netWorkComm != null)
                        {
                            SearchNetworkDeviceInfo deviceInfo = new SearchNetworkDeviceInfo();
                            if (netWorkComm.GetNetworkDeviceInfo(ref deviceInfo))
                            {
                                list.Add(deviceInfo);
                            }
                        }
                    }
                }
            }
            var serverList = NetWorkServerCommunication.GetNetworkDeviceInfoList();
            if (serverList.Count > 0)
            {
                list.AddRange(serverList);
            }
            return list;
        }

        /// <summary>
        /// Detaches this manager's handlers before disposing, so a disposed communication cannot
        /// raise into the manager. Network communications lose both the data and the disconnect
        /// handlers, serial ones only the data handler, any other type is just disposed, and null
        /// is ignored.
        /// </summary>
        private void DisposeCommunication(BaseDeviceCommunication communication)
        {
            if (communication != null)
            {
                if (communication is NetWorkClientCommunication)
                {
                    var netWorkCommunication = communication as NetWorkClientCommunication;
                    if (netWorkCommunication != null)
                    {
                        netWorkCommunication.ReceivedDevicePointData -= communication_ReceivedDevicePointData;
                        netWorkCommunication.DeviceDisconnected -= comm_DeviceDisconnected;
                    }
                }
                else if (communication is SerialPortCommunication)
                {
                    var serialPortCommunication = communication as SerialPortCommunication;
                    if (serialPortCommunication != null)
                    {
                        serialPortCommunication.ReceivedDevicePointData -= communication_ReceivedDevicePointData;
                    }
                }

                communication.Dispose();
            }
        }
    }
}
