using SyvoRo.Data;
using SyvoRo.ModbusCollectionServer.DeviceCommunication;
using SyvoRo.WorkStation.DeviceManager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using WelneTro;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessageDeviceStruct;
using WelneTro.UiMessageWorkStationStruct;
using WelneTro.UiObject;
using WelneTro.Utility.MultiLanguage;
using VCom.Windows.Common;

namespace SyvoRo.ModbusCollectionServer
{
    /// <summary>
    /// 与核心服务器通讯
    /// </summary>
    public class ServerCommunication
    {
        #region 单体实现
        /// <summary>
        /// The one instance, created lazily by the Single getter.
        /// </summary>
        private static ServerCommunication s_Communication;
        /// <summary>
        /// The first read of Single runs the constructor, which subscribes to device readings and
        /// starts the upload thread, so touching Single anywhere starts background uploading; every
        /// later read returns the same object.
        /// </summary>
        public static ServerCommunication Single
        {
            get
            {
                if (s_Communication == null)
                {
                    s_Communication = new ServerCommunication();
                }
                return s_Communication;
            }
        }
        #endregion

        #region 私有成员
        /// <summary>
        /// Name given to ServerManager when it is created and on StartLogin and Logout, so each
        /// Logout uses the same name as the login it ends.
        /// </summary>
        private readonly string m_ServerName = "ModbusCollectionServer";
        /// <summary>
        /// 服务器通讯管理器
        /// </summary>
        private ServerManager m_ServerManager = null;
        /// <summary>
        /// 服务器通讯
        /// </summary>
        private UiServerTcpCommunication m_communication = null;
        /// <summary>
        /// 当前服务器的IP端口信息
        /// </summary>
        private UiServerInfo m_ServerInfo = new UiServerInfo(new UiServerNO(0));
        /// <summary>
        /// 采集服务器对象
        /// </summary>
        private UiModbusCollectServer m_ModbusCollectServer = null;
        /// <summary>
        /// 设备点列表
        /// </summary>
        private Dictionary<int, Dictionary<int, UiDevicePoint>> m_DevicePointList = new Dictionary<int, Dictionary<int, UiDevicePoint>>();
        /// <summary>
        /// Keys of m_DevicePointList are device Ids, and each inner dictionary maps a point's Index
        /// to the point. This lock guards the outer dictionary and every inner one, because inner
        /// dictionaries are kept by reference (GetDevicePointList fills one from a reply callback
        /// while readings look points up in it).
        /// </summary>
        private readonly object m_DevicePointListLock = new object();
        /// <summary>
        /// 设备点值列表
        /// </summary>
        private Dictionary<int, KeyValuePair<string, int>> m_DevicePointValueList = new Dictionary<int, KeyValuePair<string, int>>();
        /// <summary>
        /// Keys of m_DevicePointValueList are point Ids; each value holds the BitConverter text of
        /// the last bytes queued for that point (for example "01-00") and the Environment.TickCount
        /// at which it was recorded. Guarded by this lock.
        /// </summary>
        private readonly object m_DevicePointValueListLock = new object();
        /// <summary>
        /// 设备在线状态列表
        /// </summary>
        private Dictionary<int, bool> m_DeviceOnlineStatusList = new Dictionary<int, bool>();
        /// <summary>
        /// m_DeviceOnlineStatusList maps a device Id to the online state last reported to the core
        /// server; a missing entry means the next report for that device is always sent.
        /// </summary>
        private readonly object m_DeviceOnlineStatusListLock = new object();
        /// <summary>
        /// 131094消息缓存
        /// </summary>
        private Dictionary<int, UiMessageBag> m_Ui20016MessageBagList = new Dictionary<int, UiMessageBag>();
        /// <summary>
        /// Pending upload bags, keyed by device Id for the batched 131105 bags built from readings
        /// and by point Id for the 131094 bags built in UploadDevicePoint; the upload thread takes
        /// every bag out in one step under this lock.
        /// </summary>
        private readonly object m_Ui20016MessageBagListLock = new object();
        #endregion

        #region 构造方法
        /// <summary>
        /// Private, so the instance only comes from Single.
        /// </summary>
        private ServerCommunication()
        {
            // Removing before adding leaves exactly one subscription of this handler; on the first
            // run the removal does nothing.
            DeviceCommunicationManager.Single.ReceivedDevicePointData -= Single_ReceivedDevicePointData;
            DeviceCommunicationManager.Single.ReceivedDevicePointData += Single_ReceivedDevicePointData;
            // The thread starts before any login and idles until m_communication is set and open.
            StartUploadDevicePoint();
        }
        #endregion

        #region 开启线程上传点值
        /// <summary>
        /// Runs the upload loop on its own thread: it polls every 50 ms, moves all pending bags
        /// into one batch, and allows a new batch only when the previous one has completed, has
        /// timed out after two minutes, or its connection has gone.
        /// </summary>
        private void StartUploadDevicePoint()
        {
            // A background thread, so it does not keep the process alive; the loop has no exit.
            new Thread(new ThreadStart(() =>
            {
                // True while no batch is outstanding. It turns false when a batch is sent and back
                // to true on the completion action, the two-minute timeout, or a lost connection.
                bool isReturn = true;
                // Tick at which the current batch was sent, used for the two-minute timeout.
                int sendStartTime = Environment.TickCount;
                while (true)
                {
                    // The field is read once per pass into a local, so a StartLogin that replaces
                    // m_communication cannot change which connection is checked and used within
                    // one pass.
                    var communication = m_communication;
                    if (communication != null && communication.IsOpen)
                    {
                        if (isReturn)
                        {
                            List<UiMessageBag> sendBagList = new List<UiMessageBag>();
                            bool result = false;
                            try
                            {
                                // Monitor.Enter with a ref flag sets the flag only once the lock
                                // is held, so the finally block releases it only when it was
                                // taken.
                                Monitor.Enter(m_Ui20016MessageBagListLock, ref result);
                                if (m_Ui20016MessageBagList.Count > 0)
                                {
                                    // Values are copied out and the dictionary is cleared under
                                    // the lock, so readings arriving during the send start new
                                    // bags that go out in the next batch.
                                    sendBagList.AddRange(m_Ui20016MessageBagList.Values.ToList());
                                    m_Ui20016MessageBagList.Clear();
                                }

                            }
                            finally
                            {
                                if (result)
                                {
                                    Monitor.Exit(m_Ui20016MessageBagListLock);
                                }
                            }

                            // With nothing pending, isReturn stays true and the cache is checked
                            // again after 50 ms.
                            if (sendBagList.Count > 0)
                            {
                                TestHelper.OutputMsg("开始上传点值，包数量："+ sendBagList.Count, true);//临时调试时间用，2018-08-03
                                // Marked outstanding before sending so the following passes wait
                                // instead of starting a second batch.
                                isReturn = false;
                                // Start time of this batch, checked by the timeout branch.
                                sendStartTime = Environment.TickCount;
                                // Sends the bags one after another; the first callback runs per
                                // reply, and the Action passed last runs when the sequence
                                // finishes.
                                communication.SendMessageBagInSequence(sendBagList, (comm, rndMsg, sndMsg) =>
                                {
                                    // A null reply is logged as a timeout, and a reply with a
                                    // failing error code counts as failed too; only then is the
                                    // dedup record of the sent values removed.
                                    if (rndMsg == null || ResultCodeEnumJudgeHelper.IsFailed(rndMsg.Head.ErrorCode))
                                    {
                                        // Without the sent bag there is nothing to find the points
                                        // from, so nothing is undone.
                                        if (sndMsg != null)
                                        {
                                            TestHelper.OutputMsg("设备点上传失败，原因：" + (rndMsg == null ? "超时" : rndMsg.Head.ErrorCode.GetText()), true);
                                            try
                                            {
                                                // Bags that carry a MessageState are handled
                                                // first. Those are the bags built by
                                                // UploadDevicePoint, whose state is a KeyValuePair
                                                // of point and byte text. Any other state type
                                                // throws on the cast, and the catch below logs it.
                                                if (sndMsg.MessageState != null)
                                                {
                                                    var state = (KeyValuePair<UiDevicePoint, string>)sndMsg.MessageState;
                                                    bool lockTaken = false;
                                                    try
                                                    {
                                                        Monitor.Enter(m_DevicePointValueListLock, ref lockTaken);
                                                        // Dropping the record lets the next reading of this
                                                        // point be queued again even if its bytes are
                                                        // unchanged; the failed bag itself is not put back
                                                        // into the cache.
                                                        if (m_DevicePointValueList.ContainsKey(state.Key.Id))
                                                        {
                                                            m_DevicePointValueList.Remove(state.Key.Id);
                                                        }
                                                    }
                                                    finally
                                                    {
                                                        if (lockTaken)
                                                        {
                                                            Monitor.Exit(m_DevicePointValueListLock);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Batched 131105 bags hold the upload structs at index 2.
                                                    var failedList = sndMsg.MessageData.Count > 2 ? sndMsg.MessageData[2] as List<DevicePointValueUploadStruct> : null;
                                                    // A bag whose index 2 is not that list type yields
                                                    // null and is skipped.
                                                    if (failedList != null)
                                                    {
                                                        lock (m_DevicePointValueListLock)
                                                        {
                                                            foreach (var failedItem in failedList)
                                                            {
                                                                // Dictionary.Remove just returns false for a missing
                                                                // key. For example, a failed batch holding points
                                                                // with Ids 40 and 41 drops both records, so both
                                                                // points upload again on their next reading.
                                                                m_DevicePointValueList.Remove(failedItem.DevicePointID);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // Cast errors and other exceptions here are only
                                                // logged, and the reply sequence carries on.
                                                TestHelper.OutputMsg(ex.ToString(), true);
                                            }
                                        }
                                    }
                                }, false, new Action(() =>
                                {
                                    // Runs when the sequence ends and lets the loop take the next
                                    // batch.
                                    isReturn = true;
                                    TestHelper.OutputMsg("点值上传完成!", true);
                                }));
                            }
                        }
                        else
                        {
                            // 2 * 60 * 1000 = 120,000 ms. A batch sent at tick 500,000 that has
                            // not completed by tick 620,001 (difference 120,001) is given up on,
                            // and the next pass may send again.
                            if (Math.Abs(Environment.TickCount - sendStartTime) > 2 * 60 * 1000)
                            {
                                TestHelper.OutputMsg("上传响应超时!", true);
                                isReturn = true;
                            }
                        }

                    }
                    else if (!isReturn)
                    {
                        // When the connection is missing or closed while a batch is outstanding,
                        // the flag is reset so the first pass after reconnecting can send.
                        isReturn = true;
                    }
                    // Polling interval of the loop.
                    Thread.Sleep(50);
                }
            })) { IsBackground = true }.Start();
        }
        #endregion

        #region 收到点值列表
        /// <summary>
        /// Handles one device's readings. An empty reading marks the device offline. Otherwise the
        /// device is marked online, each value is filtered through GetDevicePointValueUploadStruct,
        /// and the changed values are merged into the device's pending 131105 bag.
        /// </summary>
        private void Single_ReceivedDevicePointData(ReceivedDevicePointArgs obj)
        {
            try
            {
                // Readings without a device object are ignored completely.
                if (obj != null && obj.DeviceNameObject != null)
                {
                    int getPointCount = 0;
                    int changePointCount = 0;

                    // A null or empty value list goes to the else branch below and marks the
                    // device offline.
                    if (obj.DevicePointValueList != null && obj.DevicePointValueList.Count > 0)
                    {
                        getPointCount = obj.DevicePointValueList.Count;
                        Dictionary<int, UiDevicePoint> devicePointList = null;
                        bool result = false;
                        try
                        {
                            Monitor.Enter(m_DevicePointListLock, ref result);
                            // The point dictionary for the device is fetched under the lock, and
                            // lookups into it below take the same lock, because GetDevicePointList
                            // and the add/change notices modify the same inner dictionary.
                            if (!m_DevicePointList.TryGetValue(obj.DeviceNameObject.Id, out devicePointList))
                            {
                                devicePointList = null;
                            }
                        }
                        finally
                        {
                            if (result)
                            {
                                Monitor.Exit(m_DevicePointListLock);
                            }
                        }
                        // A device with no point map (never loaded through GetDevicePointList or a
                        // point add or modify notice) gets nothing uploaded and keeps its online
                        // state; only the count log below runs.
                        if (devicePointList != null)
                        {
                            // The online state is reported before filtering, so the device counts
                            // as online even when every value is filtered out as unchanged.
                            SetDeviceOnlineStatus(m_communication, obj.DeviceNameObject.Id, obj.DeviceNameObject.FullName, true);
                            // Keyed by point Index, so a batch holds one struct per index, and the
                            // first struct returned for an index is kept.
                            Dictionary<int, DevicePointValueUploadStruct> devicePointValueUploadStructList = new Dictionary<int, DevicePointValueUploadStruct>();
                            foreach (var item in obj.DevicePointValueList)
                            {
                                UiDevicePoint devicePoint = null;
                                bool pointFound;
                                // Each lookup takes the lock because a GetDevicePointList reply
                                // callback may be adding to this same inner dictionary.
                                lock (m_DevicePointListLock)
                                {
                                    pointFound = devicePointList.TryGetValue(item.Key, out devicePoint);
                                }
                                if (pointFound)
                                {
                                    // Null when the bytes are unchanged within the hour, a
                                    // conversion fails, or an argument is null; a non-null result
                                    // has already been recorded as the point's last queued value.
                                    DevicePointValueUploadStruct? devicePointValueUploadStruct = GetDevicePointValueUploadStruct(obj.DeviceNameObject, devicePoint, item.Value);
                                    if (devicePointValueUploadStruct != null)
                                    {
                                        if (!devicePointValueUploadStructList.ContainsKey(devicePointValueUploadStruct.Value.DevicePointIndex))
                                        {
                                            devicePointValueUploadStructList.Add(devicePointValueUploadStruct.Value.DevicePointIndex, devicePointValueUploadStruct.Value);
                                        }
                                    }
                                }
                                else
                                {
                                    // Reached for indexes missing from the map, for example while
                                    // GetDevicePointList has cleared the map and its reply has not
                                    // arrived.
                                    TestHelper.OutputMsg(string.Format("获取不到设备点对象, key:{0} 点值：{1}", item.Key, item.Value.ToString()), true);
                                }
                            }
                            // With nothing changed no bag is touched, and changePointCount stays 0
                            // in the log.
                            if (devicePointValueUploadStructList.Count > 0)
                            {
                                TestHelper.OutputMsg("需要上传的点数量："+ devicePointValueUploadStructList.Count, true);//临时调试时间用，2018-08-03
                                changePointCount = devicePointValueUploadStructList.Count;
                                bool lockTaken = false;
                                try
                                {
                                    // The merge runs under the bag lock so the upload thread
                                    // cannot take the bag while its list is being replaced.
                                    Monitor.Enter(m_Ui20016MessageBagListLock, ref lockTaken);
                                    UiMessageBag messageBag = null;
                                    // A bag still pending for this device (not yet taken by the
                                    // upload thread) is merged into instead of being replaced.
                                    if (m_Ui20016MessageBagList.TryGetValue(obj.DeviceNameObject.Id, out messageBag))
                                    {
                                        if (messageBag != null && messageBag.MessageData.Count > 2)
                                        {
                                            var list = messageBag.MessageData[2] as List<DevicePointValueUploadStruct>;
                                            if (list != null && list.Count > 0)
                                            {
                                                foreach (var item in list)
                                                {
                                                    // New values win, and pending entries are kept only
                                                    // for indexes this reading lacks. A pending list
                                                    // with index 1 = A and index 2, plus a reading with
                                                    // index 1 = B and index 3, gives index 1 = B, index
                                                    // 2 and index 3.
                                                    if (!devicePointValueUploadStructList.ContainsKey(item.DevicePointIndex))
                                                    {
                                                        devicePointValueUploadStructList.Add(item.DevicePointIndex, item);
                                                    }
                                                }
                                            }
                                        }
                                        // The list at index 2 is replaced in place; the bag stays
                                        // the same object in the dictionary.
                                        messageBag.MessageData[2] = devicePointValueUploadStructList.Values.ToList();

                                    }
                                    else
                                    {
                                        // New bag for command 131105, addressed to the top-level
                                        // server, with data [device class id, device id, list of
                                        // upload structs]; the failure callback in the upload
                                        // thread reads that list from index 2.
                                        UiMessageBag m_MessageBag = new UiMessageBag(131105, m_communication.TopLevelServerNO);
                                        m_MessageBag.MessageData.Add(obj.DeviceNameObject.ObjectClassId);
                                        m_MessageBag.MessageData.Add(obj.DeviceNameObject.Id);
                                        m_MessageBag.MessageData.Add(devicePointValueUploadStructList.Values.ToList());
                                        // Keyed by device Id, so later readings for the device
                                        // merge into this bag until the thread takes it.
                                        m_Ui20016MessageBagList.Add(obj.DeviceNameObject.Id, m_MessageBag);
                                    }
                                }
                                finally
                                {
                                    if (lockTaken)
                                    {
                                        Monitor.Exit(m_Ui20016MessageBagListLock);
                                    }
                                }

                            }
                        }
                        // Logs the count received and the count queued for this device.
                        TestHelper.OutputMsg(string.Format("设备名称：{0} 采集到的数量：{1} 点改变的数量：{2}",
                            obj.DeviceNameObject.FullName, getPointCount, changePointCount), true);//临时调试时间用，2018-08-03
                    }
                    else
                    {
                        // Reports offline; SetDeviceOnlineStatus sends it only when it differs
                        // from the last reported state.
                        SetDeviceOnlineStatus(m_communication, obj.DeviceNameObject.Id, obj.DeviceNameObject.FullName, false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception is logged and swallowed here, so none reaches the code raising
                // the event.
                TestHelper.OutputMsg("处理接收设备点值出错：" + ex.ToString(), true);
            }
        }
        /// <summary>
        /// 获取上传点值的结构
        /// </summary>
        /// <param name="nameObject"></param>
        /// <param name="devicePoint"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private DevicePointValueUploadStruct? GetDevicePointValueUploadStruct(UiNameObject nameObject, UiDevicePoint devicePoint, object value)
        {
            // Any null argument yields null without touching the records.
            if (devicePoint == null || value == null || nameObject == null)
            {
                return null;
            }
            try
            {
                var point = DevicePoint.GetDevicePointContent(devicePoint, value);
                // Text form of the bytes, such as "01-00" for {1, 0}, used as the comparison key
                // in m_DevicePointValueList.
                string s = BitConverter.ToString(point);
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(m_DevicePointValueListLock, ref lockTaken);
                    KeyValuePair<string, int> nameValueItem;
                    if (m_DevicePointValueList.TryGetValue(devicePoint.Id, out nameValueItem))
                    {
                        // Bytes "01-00" recorded at tick 1,000 and read again as "01-00" at tick
                        // 60,000 (difference 59,000 < 3,600,000) are skipped. Skipping does not
                        // refresh the stored tick, so an unchanged value is still sent once an
                        // hour has passed since it was recorded.
                        if (nameValueItem.Key == s && Math.Abs(Environment.TickCount - nameValueItem.Value) < 60 * 60 * 1000)
                        {
                            return null;
                        }
                        // Changed or expired values are recorded before the upload succeeds; the
                        // upload thread's failure callback removes the record again.
                        m_DevicePointValueList[devicePoint.Id] = new KeyValuePair<string, int>(s, Environment.TickCount);
                    }
                    else
                    {
                        m_DevicePointValueList.Add(devicePoint.Id, new KeyValuePair<string, int>(s, Environment.TickCount));
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(m_DevicePointValueListLock);
                    }
                }
                //该设备为网络设备且该点为设备端口值是。需要更新版本号中的点值（设备属性中记录的点值）
                if (UiNameObject.IsDerivedFrom(nameObject.ObjectClassId, (UiClassID)CommonClassID.TcpDeviceClassID))
                {
                    var tcpDevice = nameObject as UiModbusTcpDeviceBase;
                    if (tcpDevice != null)
                    {
                        var deviceConfig = DevicePointConfigManager.Single.GetDevicePointConfigInfo(tcpDevice.DeviceType);
                        // The reading counts as a version value only when the device type's config
                        // has a VersionPoint of 0 or more that equals this point's Index; a
                        // negative VersionPoint never matches.
                        if (deviceConfig != null && deviceConfig.VersionPoint >= 0 && deviceConfig.VersionPoint == devicePoint.Index)
                        {
                            // The first two bytes are read as an unsigned 16-bit value, so bytes
                            // 05-00 give 5 on a little-endian machine. Fewer than two bytes throw,
                            // the catch below logs it, and the whole reading returns null.
                            ushort version = BitConverter.ToUInt16(point, 0);
                            // A request is sent only when the value differs from the version
                            // cached on the device object.
                            if (version != tcpDevice.Version)
                            {
                                // The cached Version changes only after the server reports
                                // success; after a failure, the next changed or expired reading of
                                // this point tries again.
                                UpdateDeviceVersion(tcpDevice.Id, version, (result) =>
                                {
                                    if (result)
                                    {
                                        tcpDevice.Version = version;
                                    }
                                });
                            }
                        }
                    }
                }
                else if (UiNameObject.IsDerivedFrom(nameObject.ObjectClassId, (UiClassID)CommonClassID.ComDeviceClassID))
                {
                    // COM devices take their config by ComDeviceType instead of DeviceType, and
                    // otherwise follow the same steps.
                    var comDevice = nameObject as UiComDeviceBase;
                    if (comDevice != null)
                    {
                        var deviceConfig = DevicePointConfigManager.Single.GetDevicePointConfigInfo(comDevice.ComDeviceType);
                        if (deviceConfig != null && deviceConfig.VersionPoint >= 0 && deviceConfig.VersionPoint == devicePoint.Index)
                        {
                            ushort version = BitConverter.ToUInt16(point, 0);
                            if (version != comDevice.Version)
                            {
                                UpdateDeviceVersion(comDevice.Id, version, (result) =>
                                {
                                    if (result)
                                    {
                                        comDevice.Version = version;
                                    }
                                });
                            }
                        }
                    }
                }

                // The struct carries the point's class id, Id, Index and raw bytes; the caller
                // keys batches by DevicePointIndex, and the failure path removes records by
                // DevicePointID.
                var devicePointValueUploadStruct = new DevicePointValueUploadStruct()
                {
                    DevicePointClassID = devicePoint.ObjectClassId,
                    DevicePointID = devicePoint.Id,
                    DevicePointIndex = devicePoint.Index,
                    DevicePointValue = point
                };
                return devicePointValueUploadStruct;
            }
            catch (Exception ex)
            {
                // Conversion or version errors are logged, and null is returned, so the point is
                // skipped for this reading.
                TestHelper.OutputMsg("解析点值出错：" + ex.ToString(), true);
            }
            return null;
        }
        /// <summary>
        /// 上传设备点值
        /// </summary>
        /// <param name="nameObject"></param>
        /// <param name="devicePoint"></param>
        /// <param name="value"></param>
        private void UploadDevicePoint(UiNameObject nameObject, UiDevicePoint devicePoint, object value)
        {
            if (devicePoint == null || value == null || nameObject == null)
            {
                return;
            }
            // Unlike GetDevicePointValueUploadStruct there is no try/catch here, so conversion
            // exceptions reach the caller.
            var point = DevicePoint.GetDevicePointContent(devicePoint, value);
            string s = BitConverter.ToString(point);
            bool lockTaken = false;
            try
            {
                Monitor.Enter(m_DevicePointValueListLock, ref lockTaken);
                KeyValuePair<string, int> nameValueItem;
                if (m_DevicePointValueList.TryGetValue(devicePoint.Id, out nameValueItem))
                {
                    if (nameValueItem.Key == s && Math.Abs(Environment.TickCount - nameValueItem.Value) < 60 * 60 * 1000)
                    {
                        return;
                    }
                    m_DevicePointValueList[devicePoint.Id] = new KeyValuePair<string, int>(s, Environment.TickCount);
                }
                else
                {
                    m_DevicePointValueList.Add(devicePoint.Id, new KeyValuePair<string, int>(s, Environment.TickCount));
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(m_DevicePointValueListLock);
                }
            }
            //该设备为网络设备且该点为设备端口值是。需要更新版本号中的点值（设备属性中记录的点值）
            if (UiNameObject.IsDerivedFrom(nameObject.ObjectClassId, (UiClassID)CommonClassID.TcpDeviceClassID))
            {
                var tcpDevice = nameObject as UiModbusTcpDeviceBase;
                if (tcpDevice != null)
                {
                    var deviceConfig = DevicePointConfigManager.Single.GetDevicePointConfigInfo(tcpDevice.DeviceType);
                    if (deviceConfig != null && deviceConfig.VersionPoint >= 0 && deviceConfig.VersionPoint == devicePoint.Index)
                    {
                        ushort version = BitConverter.ToUInt16(point, 0);
                        if (version != tcpDevice.Version)
                        {
                            UpdateDeviceVersion(tcpDevice.Id, version, (result) =>
                            {
                                if (result)
                                {
                                    tcpDevice.Version = version;
                                }
                            });
                        }
                    }
                }
            }
            else if (UiNameObject.IsDerivedFrom(nameObject.ObjectClassId, (UiClassID)CommonClassID.ComDeviceClassID))
            {
                var comDevice = nameObject as UiComDeviceBase;
                if (comDevice != null)
                {
                    var deviceConfig = DevicePointConfigManager.Single.GetDevicePointConfigInfo(comDevice.ComDeviceType);
                    if (deviceConfig != null && deviceConfig.VersionPoint >= 0 && deviceConfig.VersionPoint == devicePoint.Index)
                    {
                        ushort version = BitConverter.ToUInt16(point, 0);
                        if (version != comDevice.Version)
                        {
                            UpdateDeviceVersion(comDevice.Id, version, (result) =>
                            {
                                if (result)
                                {
                                    comDevice.Version = version;
                                }
                            });
                        }
                    }
                }
            }
            // Data layout: device class id, device id, point class id, point Id, point Index,
            // value bytes.
            UiMessageBag messageBag = new UiMessageBag(131094, m_communication.TopLevelServerNO);
            messageBag.MessageData.Add(nameObject.ObjectClassId);
            messageBag.MessageData.Add(nameObject.Id);
            messageBag.MessageData.Add(devicePoint.ObjectClassId);
            messageBag.MessageData.Add(devicePoint.Id);
            messageBag.MessageData.Add(devicePoint.Index);
            messageBag.MessageData.Add(point);
            // The (point, byte text) pair lets the upload thread's failure callback find which
            // dedup record to drop.
            messageBag.MessageState = new KeyValuePair<UiDevicePoint, string>(devicePoint, s);
            bool bagLockTaken = false;
            try
            {
                Monitor.Enter(m_Ui20016MessageBagListLock, ref bagLockTaken);
                // A newer bag for the same point replaces one still pending, so only the latest
                // value per point is sent.
                if (m_Ui20016MessageBagList.ContainsKey(devicePoint.Id))
                {
                    m_Ui20016MessageBagList[devicePoint.Id] = messageBag;
                }
                else
                {
                    m_Ui20016MessageBagList.Add(devicePoint.Id, messageBag);
                }
            }
            finally
            {
                if (bagLockTaken)
                {
                    Monitor.Exit(m_Ui20016MessageBagListLock);
                }
            }
        }
        /// <summary>
        /// 更新版本号中的点值
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="version">版本中的点值(是设备搜索端口配置中的配置的点)</param>
        /// <param name="action"></param>
        private void UpdateDeviceVersion(int deviceId, int version, Action<bool> action)
        {
            UiMessageBag messageBag = new UiMessageBag(131102, m_communication.TopLevelServerNO);
            messageBag.MessageData.Add(deviceId);
            messageBag.MessageData.Add(version);
            m_communication.SendMessageBag(messageBag, (comm, rndMsg, sndMsg) =>
            {
                // A failing code is logged with its text, and the action still runs with false.
                if (ResultCodeEnumJudgeHelper.IsFailed(rndMsg.Head.ErrorCode))
                {
                    TestHelper.OutputMsg("修改设备版本号失败，原因：" + rndMsg.Head.ErrorCode.GetText(), true);
                }
                if (action != null)
                {
                    action(ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode));
                }
            });
        }
        /// <summary>
        /// 将设备点值转换为字节数组
        /// </summary>
        /// <param name="devicePoint"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] DevicePointToBytes(UiDevicePoint devicePoint, object value)
        {
            List<byte> data = new List<byte>();
            // A null value skips the switch and returns an empty array.
            if (value != null)
            {
                try
                {
                    switch ((UiClassID)devicePoint.ObjectClassId)
                    {
                        case UiClassID.StringDevicePointClass:
                            // The value's text is encoded with Encoding.Default.
                            var bs = Encoding.Default.GetBytes(value.ToString()); ;
                            data.AddRange(bs);
                            break;

                        case UiClassID.IntegerDevicePointClass:
                            // Goes through the text form, so 25 or "25" work, while "25.5" throws
                            // a FormatException that is logged below and leaves the result empty.
                            // BitConverter uses the machine's byte order: 258 gives 02-01-00-00 on
                            // little-endian hardware.
                            var intValue = Convert.ToInt32(value.ToString());
                            var intBs = BitConverter.GetBytes(intValue);
                            data.AddRange(intBs);
                            break;

                        case UiClassID.BinaryDevicePointClass:
                            // The value must already be a byte array; any other type throws
                            // InvalidCastException, which is logged.
                            var byteArray = (byte[])value;
                            data.AddRange(byteArray);
                            break;
                        case UiClassID.RealDevicePointClass:
                            // Parsed from its text and stored as an 8-byte double.
                            var doubleValue = Convert.ToDouble(value.ToString());
                            var doubleBs = BitConverter.GetBytes(doubleValue);
                            data.AddRange(doubleBs);
                            break;
                        // Time values are encoded as their text, like strings.
                        case UiClassID.TimeDevicePointClass:
                            var timeBs = Encoding.Default.GetBytes(value.ToString()); ;
                            data.AddRange(timeBs);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Only the message is logged. Each case adds bytes only after converting, so a
                    // failure returns an empty array.
                    TestHelper.OutputMsg("设备点转换出错，原因："+ ex.Message, true);
                }
            }
            return data.ToArray();
        }
        #endregion

        #region 更改设备在线状态到核心服务器
        /// <summary>
        /// Records a device's online state and sends command 131101 with [device id, isOnline] only
        /// for the first report of a device or when the state changes; the reply is only logged.
        /// </summary>
        private void SetDeviceOnlineStatus(UiServerTcpCommunication communicator, int deviceID, string deviceName, bool isOnline)
        {
            // Without a connection nothing happens and the cache is left alone, so a later call
            // with a connection still reports.
            if (communicator != null)
            {
                // Starts true so a device with no cached state is always reported.
                bool isChanged = true;
                bool result = false;
                try
                {
                    Monitor.Enter(m_DeviceOnlineStatusListLock, ref result);
                    bool devicestatus = false;
                    if (m_DeviceOnlineStatusList.TryGetValue(deviceID, out devicestatus))
                    {
                        isChanged = devicestatus != isOnline;
                        // The cache is updated before sending and regardless of the reply, so a
                        // report that fails or times out is not repeated until the state flips
                        // again.
                        m_DeviceOnlineStatusList[deviceID] = isOnline;
                    }
                    else
                    {
                        m_DeviceOnlineStatusList.Add(deviceID, isOnline);
                    }
                }
                finally
                {
                    if (result)
                    {
                        Monitor.Exit(m_DeviceOnlineStatusListLock);
                    }
                }

                if (isChanged)
                {
                    TestHelper.OutputMsg(string.Format("设置设备：{0} ID：{1} 在线状态为：{2}", deviceName, deviceID, isOnline), true);
                    UiMessageBag sndBag = new UiMessageBag(131101, communicator.TopLevelServerNO);
                    sndBag.MessageData.Add(deviceID);
                    sndBag.MessageData.Add(isOnline);
                    communicator.SendMessageBag(sndBag, (comm, rndBag, sndMsg) =>
                    {
                        // A null reply means no answer came back; the outcome is logged either
                        // way.
                        if (rndBag != null)
                        {
                            TestHelper.OutputMsg(string.Format("设置设备：{0} ID：{1} 在线状态为：{2} 结果：{3}",
                                                deviceName, deviceID, isOnline, rndBag.Head.ErrorCode.GetText()), true);
                        }
                        else
                        {
                            TestHelper.OutputMsg(string.Format("设置设备：{0} ID：{1} 在线状态为：{2} 结果：超时",
                                                deviceName, deviceID, isOnline), true);
                        }
                    });
                }
            }
        } 
        #endregion

        #region 登录服务器
        /// <summary>
        /// 更新IP信息
        /// </summary>
        /// <param name="info"></param>
        public void StartLogin(ServerInfo info)
        {
            if (info == null || string.IsNullOrEmpty(info.IPAddress))
            {
                return;
            }
            TestHelper.OutputMsg(string.Format("开始登录服务器，IP：{0} 端口：{1}", info.IPAddress, info.Port), true);

            //清理旧内容
            if (m_ServerManager != null && m_communication != null)
            {
                m_ServerManager.Logout(m_ServerName, m_communication.UserName, m_communication.Password);
                m_communication.Closed -= m_communication_Closed;
                m_communication.MessageBagReceived -= m_communication_MessageBagReceived;
                // m_communication is null until a new connection is found; the upload thread waits
                // meanwhile, and request methods that use the field need it set again.
                m_communication = null;
            }

            //重新初始化
            if (ServerManager.GlobalServerManager == null)
            {
                m_ServerManager = new ServerManager(m_ServerName);
            }
            else
            {
                m_ServerManager = ServerManager.GlobalServerManager;
            }
            m_ServerManager.StartLogin(m_ServerName, info.IPAddress, info.Port,
                info.UserName, info.Password, LoginType.LoginHighLevel, WorkStationType.TemporaryDevice);
            if (m_ServerManager.Communications != null && m_ServerManager.Communications.Count > 0)
            {
                // The last entry of Communications is taken as this server's connection; if the
                // list is empty, m_communication stays null.
                m_communication = m_ServerManager.Communications[m_ServerManager.Communications.Count - 1];
                // Removing before adding keeps one subscription each, even when the same
                // connection object is returned again.
                m_communication.Closed -= m_communication_Closed;
                m_communication.Closed += m_communication_Closed;
                m_communication.MessageBagReceived -= m_communication_MessageBagReceived;
                m_communication.MessageBagReceived += m_communication_MessageBagReceived;
            }
        }
        #endregion

        #region 通讯消息处理
        /// <summary>
        /// 通讯消息处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_communication_MessageBagReceived(object sender, MessageBagEventArgs e)
        {
            if (e.MessageBag != null)
            {
                switch (e.MessageBag.Head.CommandID)
                {//连接成功通知
                    case 0x50001:
                        // Only error code 0 counts as a successful connection.
                        if (e.MessageBag.Head.ErrorCode == 0)
                        {
                            ServerConnectionStatus = "连接成功";
                            TestHelper.OutputMsg(ServerConnectionStatus, true);
                            // MessageData[6] is read as an int array, and its first element is the
                            // node id used to fetch this collection server object.
                            int[] ar = (int[])e.MessageBag.MessageData[6];
                            int nodeId = ar[0];
                            //获取本机一体机对象
                            GetNameObject(nodeId, (UiClassID)CommonClassID.ModbusCollectServerClassID, (obj) =>
                            {
                                // Only a UiModbusCollectServer is accepted; for any other object
                                // nothing is loaded.
                                var dev = obj as UiModbusCollectServer;
                                if (obj != null && dev != null)
                                {
                                    m_ModbusCollectServer = dev;
                                    // DeviceCommunicationManager is initialised with the server
                                    // object before any device is added to it.
                                    DeviceCommunicationManager.Single.Init(m_ModbusCollectServer);
                                    //加载采集服务下所有的设备
                                    GetAllDevice((UiClassID)CommonClassID.TcpDeviceClassID, (tcpDeviceList) =>
                                    {
                                        if (tcpDeviceList != null)
                                        {
                                            TestHelper.OutputMsg("获取到网络设备数量：" + tcpDeviceList.Count, true);
                                            foreach (var tcpDevice in tcpDeviceList)
                                            {
                                                // The point map is requested (and cleared) before
                                                // the device is added, so the map exists when its
                                                // first reading arrives, although it may stay empty
                                                // until the reply comes.
                                                GetDevicePointList(tcpDevice);
                                                DeviceCommunicationManager.Single.AddDevice(tcpDevice);
                                            }
                                        }
                                        // The COM list is requested only inside the TCP callback
                                        // after its loop, so every TCP device has been passed to
                                        // AddDevice before any COM device is requested.
                                        GetAllDevice((UiClassID)CommonClassID.ComDeviceClassID, (comDeviceList) =>
                                        {
                                            if (comDeviceList != null)
                                            {
                                                TestHelper.OutputMsg("获取到网络设备数量：" + comDeviceList.Count, true);
                                                foreach (var comDevice in comDeviceList)
                                                {
                                                    // AddComDevice also loads the device's points and
                                                    // resolves its parent TCP device id.
                                                    AddComDevice(comDevice);
                                                }
                                            }
                                        });
                                    });
                                }
                            });
                            ShowBalloonTip("Modbus数据采集服务连接成功");
                        }
                        else
                        {
                            ServerConnectionStatus = "连接失败，原因：" + e.MessageBag.Head.ErrorCode.GetText();
                            TestHelper.OutputMsg(ServerConnectionStatus, true);

                            // Waits 2000 ms on a pool thread, then runs StartLogin on the UI
                            // dispatcher with the current ServerInfo; each failed connection
                            // schedules another attempt.
                            ThreadPool.QueueUserWorkItem((obj) =>
                            {
                                Thread.Sleep(2000);
                                BeginInvoke(new Action(() =>
                                {
                                    StartLogin(ServerInfo.GetInstance());
                                }));
                            });
                        }
                        break;
                    //添加通知
                    case 0xF001:
                        // The added object is read from MessageData[1]; a non-object, or no
                        // collection server loaded yet, ends the case.
                        var addIdentity = e.MessageBag.MessageData[1] as UiNameObject;
                        if (addIdentity == null || m_ModbusCollectServer == null)
                        {
                            break;
                        }
                        if (UiNameObject.IsDerivedFrom(addIdentity.ObjectClassId, (UiClassID)CommonClassID.TcpDeviceClassID))
                        {
                            TestHelper.OutputMsg(string.Format("收到设备[{0}]的添加通知!", addIdentity.FullName), true);
                            // The full object is fetched by Id and class before its points are
                            // loaded and it is added.
                            GetNameObject(addIdentity.Id, addIdentity.ObjectClassId, (tcpDevice) =>
                            {
                                if (tcpDevice != null)
                                {
                                    GetDevicePointList(tcpDevice);
                                    DeviceCommunicationManager.Single.AddDevice(tcpDevice);
                                }
                            });
                        }
                        else if (UiNameObject.IsDerivedFrom(addIdentity.ObjectClassId, (UiClassID)CommonClassID.ComDeviceClassID))
                        {
                            TestHelper.OutputMsg(string.Format("收到设备[{0}]的添加通知!", addIdentity.FullName), true);
                            GetNameObject(addIdentity.Id, addIdentity.ObjectClassId, (comDevice) =>
                            {
                                if (comDevice != null)
                                {
                                    AddComDevice(comDevice);
                                }
                            });
                        }
                        else if (UiNameObject.IsDerivedFrom(addIdentity.ObjectClassId, (UiClassID)CommonClassID.BaseDevicePointClassID))
                        {
                            // An added point is fetched and inserted into its parent device's map
                            // by Index.
                            GetNameObject(addIdentity.Id, addIdentity.ObjectClassId, (obj) =>
                            {
                                UiDevicePoint devicePoint = obj as UiDevicePoint;
                                if (devicePoint != null)
                                {
                                    bool result = false;
                                    try
                                    {
                                        Monitor.Enter(m_DevicePointListLock, ref result);
                                        Dictionary<int, UiDevicePoint> devicePointList = null;
                                        if (!m_DevicePointList.TryGetValue(devicePoint.ParentDeviceID, out devicePointList))
                                        {
                                            devicePointList = new Dictionary<int, UiDevicePoint>();
                                            // A device with no map gets a new one holding just
                                            // this point.
                                            devicePointList.Add(devicePoint.Index, devicePoint);
                                            m_DevicePointList.Add(devicePoint.ParentDeviceID, devicePointList);
                                        }
                                        else
                                        {
                                            // An existing entry for the Index is removed first
                                            // because Dictionary.Add throws on a duplicate key.
                                            if (devicePointList.ContainsKey(devicePoint.Index))
                                            {
                                                devicePointList.Remove(devicePoint.Index);
                                            }
                                            devicePointList.Add(devicePoint.Index, devicePoint);
                                        }
                                    }
                                    finally
                                    {
                                        if (result)
                                        {
                                            Monitor.Exit(m_DevicePointListLock);
                                        }
                                    }

                                    // For a point with Index 9999, the parent device's cached
                                    // online state is dropped, so the next SetDeviceOnlineStatus
                                    // call for that device counts as a change and sends 131101
                                    // again.
                                    if (devicePoint.Index == 9999)
                                    {
                                        bool lockTaken = false;
                                        try
                                        {
                                            Monitor.Enter(m_DeviceOnlineStatusListLock, ref lockTaken);
                                            if (m_DeviceOnlineStatusList.ContainsKey(devicePoint.ParentDeviceID))
                                            {
                                                m_DeviceOnlineStatusList.Remove(devicePoint.ParentDeviceID);
                                            }
                                        }
                                        finally
                                        {
                                            if (lockTaken)
                                            {
                                                Monitor.Exit(m_DeviceOnlineStatusListLock);
                                            }
                                        }
                                    }
                                }
                            });
                        }
                        break;
                    //删除通知
                    case 0xF003:
                        // Needs at least one data item and a loaded collection server.
                        if (e.MessageBag.MessageData.Count > 0 && m_ModbusCollectServer != null)
                        {
                            UiObjectIdentity identity = (UiObjectIdentity)e.MessageBag.MessageData[0];
                            if (UiNameObject.IsDerivedFrom(identity.ClassId, (UiClassID)CommonClassID.ModbusCollectServerClassID))
                            {
                                // A delete notice for another collection server is ignored; return
                                // leaves the whole handler.
                                if (identity.Id != m_ModbusCollectServer.Id || identity.ClassId != m_ModbusCollectServer.ObjectClassId)
                                {
                                    return;
                                }
                                // Closes all device communication; point maps and caches are kept.
                                DeviceCommunicationManager.Single.AllDisconnect();
                            }
                            else if (UiNameObject.IsDerivedFrom(identity.ClassId, (UiClassID)CommonClassID.TcpDeviceClassID)
                                || UiNameObject.IsDerivedFrom(identity.ClassId, (UiClassID)CommonClassID.ComDeviceClassID))
                            {
                                // The device leaves the communication manager and its point map is
                                // dropped, so readings for it would find no map.
                                DeviceCommunicationManager.Single.DeleteDevice(identity.Id);
                                bool result = false;
                                try
                                {
                                    Monitor.Enter(m_DevicePointListLock, ref result);
                                    if (m_DevicePointList.ContainsKey(identity.Id))
                                    {
                                        m_DevicePointList.Remove(identity.Id);
                                    }
                                }
                                finally
                                {
                                    if (result)
                                    {
                                        Monitor.Exit(m_DevicePointListLock);
                                    }
                                }
                            }
                            else if (UiNameObject.IsDerivedFrom(identity.ClassId, (UiClassID)CommonClassID.BaseDevicePointClassID))
                            {
                                bool result = false;
                                try
                                {
                                    Monitor.Enter(m_DevicePointListLock, ref result);

                                    // Point maps are keyed by Index, so the point is found by
                                    // scanning every device's points for its Id.
                                    foreach (var item in m_DevicePointList)
                                    {
                                        bool isReturn = false;
                                        foreach (var point in item.Value)
                                        {
                                            if (point.Value.Id == identity.Id)
                                            {
                                                isReturn = true;
                                                item.Value.Remove(point.Key);
                                                // The break right after Remove matters: moving on in
                                                // a Dictionary enumeration after changing it throws
                                                // InvalidOperationException. The outer break
                                                // likewise stops after the first match.
                                                break;
                                            }
                                        }
                                        if (isReturn)
                                        {
                                            break;
                                        }
                                    }
                                }
                                finally
                                {
                                    if (result)
                                    {
                                        Monitor.Exit(m_DevicePointListLock);
                                    }
                                }
                            }
                        }
                        break;
                    //修改通知
                    case 0xF004:
                        // Save mode of the change is read from MessageData[0].
                        UiObjectSaveMode isNewAdd = (UiObjectSaveMode)e.MessageBag.MessageData[0];
                        // Returns when the mode ORed with 4 equals 4, which holds only for values
                        // 0 and 4: a mode of 4 gives 4 and returns, while 1 gives 5 and goes on.
                        if (((int)isNewAdd | 4) == 4)
                        {
                            return;
                        }
                        // The changed object is read from MessageData[2].
                        var updateIdentity = e.MessageBag.MessageData[2] as UiNameObject;
                        if (updateIdentity == null || m_ModbusCollectServer == null)
                        {
                            break;
                        }
                        if (UiNameObject.IsDerivedFrom(updateIdentity.ObjectClassId, (UiClassID)CommonClassID.ModbusCollectServerClassID))
                        {
                            // Only a change to this collection server itself is handled: all
                            // devices are disconnected and the login starts again, and the
                            // connection-success path then reloads everything.
                            if (updateIdentity.Id != m_ModbusCollectServer.Id)
                            {
                                break;
                            }
                            DeviceCommunicationManager.Single.AllDisconnect();
                            StartLogin(ServerInfo.GetInstance());
                        }
                        else if (UiNameObject.IsDerivedFrom(updateIdentity.ObjectClassId, (UiClassID)CommonClassID.TcpDeviceClassID))
                        {
                            TestHelper.OutputMsg(string.Format("收到设备[{0}]的修改通知!", updateIdentity.FullName), true);
                            // The device is removed and re-added from a fresh copy to pick up its
                            // new settings; its existing point map is left as is.
                            DeviceCommunicationManager.Single.DeleteDevice(updateIdentity.Id);
                            TestHelper.OutputMsg("开始获取设备对象", true);
                            GetNameObject(updateIdentity.Id, updateIdentity.ObjectClassId, new Action<UiNameObject>((obj) =>
                            {
                                if (obj != null)
                                {
                                    DeviceCommunicationManager.Single.AddDevice(obj);
                                }
                            }));
                        }
                        else if (UiNameObject.IsDerivedFrom(updateIdentity.ObjectClassId, (UiClassID)CommonClassID.ComDeviceClassID))
                        {
                            TestHelper.OutputMsg(string.Format("收到设备[{0}]的修改通知!", updateIdentity.FullName), true);
                            // COM devices are re-added through AddComDevice, which also reloads
                            // their points and parent id.
                            DeviceCommunicationManager.Single.DeleteDevice(updateIdentity.Id);
                            GetNameObject(updateIdentity.Id, updateIdentity.ObjectClassId, (obj) =>
                            {
                                if (obj != null)
                                {
                                    AddComDevice(obj);
                                }
                            });
                        }
                        else if (UiNameObject.IsDerivedFrom(updateIdentity.ObjectClassId, (UiClassID)CommonClassID.BaseDevicePointClassID))
                        {
                            // A modified point is fetched and upserted into its parent's map by
                            // Index, the same way as an added point.
                            GetNameObject(updateIdentity.Id, updateIdentity.ObjectClassId, (obj) =>
                            {
                                UiDevicePoint devicePoint = obj as UiDevicePoint;
                                if (devicePoint != null)
                                {
                                    bool lockTaken = false;
                                    try
                                    {
                                        Monitor.Enter(m_DevicePointListLock, ref lockTaken);
                                        Dictionary<int, UiDevicePoint> devicePointList = null;
                                        if (!m_DevicePointList.TryGetValue(devicePoint.ParentDeviceID, out devicePointList))
                                        {
                                            devicePointList = new Dictionary<int, UiDevicePoint>();
                                            devicePointList.Add(devicePoint.Index, devicePoint);
                                            m_DevicePointList.Add(devicePoint.ParentDeviceID, devicePointList);
                                        }
                                        else
                                        {
                                            if (devicePointList.ContainsKey(devicePoint.Index))
                                            {
                                                devicePointList.Remove(devicePoint.Index);
                                            }
                                            devicePointList.Add(devicePoint.Index, devicePoint);
                                        }
                                    }
                                    finally
                                    {
                                        if (lockTaken)
                                        {
                                            Monitor.Exit(m_DevicePointListLock);
                                        }
                                    }
                                }
                            });
                        }
                        break;
                    //收到动作
                    case 0x20003:
                        // Needs items 0 through 6, since index 6 is read below.
                        if (e.MessageBag.MessageData.Count > 6)
                        {
                            try
                            {
                                // Layout: [1] action id, [2] parameter type, [3] action data
                                // length, [4] action data, [5] extension length, [6] extension
                                // bytes.
                                int actionId = (int)e.MessageBag.MessageData[1];
                                int paramType = (int)e.MessageBag.MessageData[2];
                                int actionDataLen = (int)e.MessageBag.MessageData[3];
                                int extParamLen = (int)e.MessageBag.MessageData[5];
                                byte[] expandParam = (byte[])e.MessageBag.MessageData[6];
                                if (actionId == (int)DeviceActionID.ACTION_DELETE_SERIAL_PORT)
                                {
                                    var actionData = (byte[])e.MessageBag.MessageData[4];
                                    // The COM device id is read with BitConverter.ToInt32 from the
                                    // first four bytes of the action data.
                                    int comDeviceId = BitConverter.ToInt32(actionData, 0);
                                    // The reply is sent from DeleteComHandle's callback and always
                                    // reports success, and that callback then waits 1000 ms.
                                    SerialPortConnectManager.Single.DeleteComHandle(comDeviceId, () =>
                                    {
                                        RespondAction(e.Communication, true, actionId, paramType, expandParam.Length, expandParam);
                                        Thread.Sleep(1000);
                                    });
                                }
                                else if (actionId == (int)DeviceActionID.ACTION_SET_DEVICEPOINT)
                                {
                                    TestHelper.OutputMsg("收到设置点值动作，扩展参数长度：" + extParamLen, true);
                                    // Type 1 carries JSON and type 2 carries semicolon-separated
                                    // text; any other type sends no reply.
                                    if (paramType == 1)
                                    {
                                        byte[] actionData = (byte[])e.MessageBag.MessageData[4];
                                        // The declared length must be positive and fit inside the
                                        // array.
                                        if (actionDataLen > 0 && actionData.Length >= actionDataLen)
                                        {
                                            // The first actionDataLen bytes are decoded as UTF-16
                                            // (Encoding.Unicode).
                                            string jsonContent = Encoding.Unicode.GetString(actionData, 0, actionDataLen);
                                            if (!string.IsNullOrEmpty(jsonContent))
                                            {
                                                // The JSON must have DeviceId, DevicePointIndex and
                                                // DevicePointValue; a missing or mistyped field
                                                // throws and is logged by the catch below.
                                                dynamic o = VCom.Windows.Common.DynamicJson.Parse(jsonContent);
                                                int devicePointDeviceId = (int)o.DeviceId;
                                                int devicePointIndex = (int)o.DevicePointIndex;
                                                var devicePointValue = (object)o.DevicePointValue;
                                                // SetDevicePoint's result becomes the success or
                                                // failure code of the reply.
                                                var result = DeviceCommunicationManager.Single.SetDevicePoint(devicePointDeviceId, devicePointIndex, devicePointValue);
                                                RespondAction(e.Communication, result, actionId, paramType, expandParam.Length, expandParam);
                                            }
                                        }
                                    }
                                    else if (paramType == 2)
                                    {
                                        // Expected text: device id; point class id; index; value.
                                        // At least four parts are needed, or no reply is sent.
                                        string[] strSplit = e.MessageBag.MessageData[4].ToString().Split(';');
                                        if (strSplit.Length > 3)
                                        {
                                            int devicePointDeviceId = Convert.ToInt32(strSplit[0]);
                                            int devicePointClassId = Convert.ToInt32(strSplit[1]);
                                            // The index is parsed as a double and truncated, so
                                            // "3.0" gives 3.
                                            int devicePointIndex = (int)(Convert.ToDouble(strSplit[2]));
                                            object devicePointValue = Convert.ToDouble(strSplit[3]);
                                            // The value stays a double only for real points;
                                            // otherwise it is truncated toward zero, so "1.9"
                                            // gives 1 and "-1.9" gives -1.
                                            if (devicePointClassId != (int)CommonClassID.RealDevicePointClass)
                                            {
                                                devicePointValue = (int)(Convert.ToDouble(strSplit[3]));
                                            }

                                            var result = DeviceCommunicationManager.Single.SetDevicePoint(devicePointDeviceId, devicePointIndex, devicePointValue);
                                            RespondAction(e.Communication, result, actionId, paramType, expandParam.Length, expandParam);
                                        }
                                    }
                                }
                                else if (actionId == (int)DeviceActionID.ACTION_SEA_NETWORK_DEVICE)
                                {
                                    TestHelper.OutputMsg(actionId.ToString() + "收到搜索网络设备动作", true);
                                    // The search runs later on the UI dispatcher, so the handler
                                    // returns before the reply is built.
                                    BeginInvoke(new Action(() =>
                                    {
                                        var searchDevice = DeviceCommunicationManager.Single.SearchNetWorkDevice();
                                        MemoryStream actionResultBytes = new MemoryStream();

                                        // Payload layout: device count, then each device's byte
                                        // length followed by its bytes, written by
                                        // ParseUtility.WriteObject.
                                        ParseUtility.WriteObject(actionResultBytes, searchDevice.Count);
                                        foreach (var item in searchDevice)
                                        {
                                            byte[] tmpData = VCom.Windows.Common.DeviceDataParse.StructToBytes(item);
                                            if (tmpData != null)
                                            {
                                                ParseUtility.WriteObject(actionResultBytes, tmpData.Length);
                                                ParseUtility.WriteObject(actionResultBytes, tmpData);
                                            }
                                        }
                                        // The search result replaces the default four zero bytes
                                        // in the reply.
                                        RespondAction(e.Communication, true, actionId, paramType, expandParam.Length, expandParam, actionResultBytes.ToArray());
                                        TestHelper.OutputMsg(actionId.ToString() + "回复搜索网络设备动作", true);
                                        actionResultBytes.Close();
                                    }));
                                }
                            }
                            catch (Exception ex)
                            {
                                // Cast and parse errors are logged with their message only, and no
                                // reply is sent for that action.
                                TestHelper.OutputMsg("解析动作参数出错，原因:" + ex.Message, true);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion

        /// <summary>
        /// The tray icon (on the App) and the UI dispatcher are reached in methods of their own, so
        /// the message handler also runs where no UI is loaded; the balloon is shown once the
        /// loading it announces is under way.
        /// </summary>
        private static void ShowBalloonTip(string text)
        {
            App.ShowBalloonTip(2000, "提示", text, System.Windows.Forms.ToolTipIcon.Info);
        }

        /// <summary>
        /// Queues the action on the WPF dispatcher of Application.Current and returns at once.
        /// </summary>
        private static void BeginInvoke(Action action)
        {
            Application.Current.Dispatcher.BeginInvoke(action);
        }

        #region 回复动作响应
        /// <summary>
        /// 回复动作响应
        /// </summary>
        /// <param name="communication"></param>
        /// <param name="actionResult"></param>
        /// <param name="actionId"></param>
        /// <param name="paramType"></param>
        /// <param name="extParamLen"></param>
        /// <param name="extParam"></param>
        public void RespondAction(UiServerTcpCommunication communication, bool actionResult, int actionId, int paramType, int extParamLen, byte[] extParam, byte[] actionResultBytes = null)
        {
            TestHelper.OutputMsg("回复动作，扩展参数长度：" + extParamLen, true);
            UiMessageBag sndBag = new UiMessageBag(0x2F003, communication.TopLevelServerNO);
            // 0 reports success and 1 reports failure.
            sndBag.MessageData.Add(actionResult ? 0 : 1);
            // Needs m_ModbusCollectServer, which is set on the connection-success path.
            sndBag.MessageData.Add(m_ModbusCollectServer.Id);
            sndBag.MessageData.Add(actionId);
            sndBag.MessageData.Add(paramType);
            // The action data field is sent empty: length 0 followed by an empty array.
            byte[] emptyBytes = new byte[0];
            sndBag.MessageData.Add(emptyBytes.Length);
            sndBag.MessageData.Add(emptyBytes);
            sndBag.MessageData.Add(extParamLen);
            sndBag.MessageData.Add(extParam);
            if (actionResultBytes == null)
            {
                // With no result bytes, a length of 4 and the int 0 as four bytes are sent.
                sndBag.MessageData.Add(4);
                int sta = 0;
                sndBag.MessageData.Add(BitConverter.GetBytes(sta));
            }
            else
            {
                sndBag.MessageData.Add(actionResultBytes.Length);
                sndBag.MessageData.Add(actionResultBytes);
            }
            // Two timestamps from separate DateTime.Now calls.
            sndBag.MessageData.Add(DateTime.Now);
            sndBag.MessageData.Add(DateTime.Now);
            communication.SendMessageBag(sndBag, (comm, rndBag, sndMsg) =>
            {
                if (ResultCodeEnumJudgeHelper.IsFailed(rndBag.Head.ErrorCode))
                {
                    TestHelper.OutputMsg(actionId.ToString() + "动作回复失败，原因：" + rndBag.Head.ErrorCode.GetText(), true);
                }
                else
                {
                    TestHelper.OutputMsg(actionId.ToString() + "动作回复成功!", true);
                }
            });
        }
        #endregion

        #region 收到核心服务器连接断开的事件
        /// <summary>
        /// 收到核心服务器连接断开的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_communication_Closed(object sender, CommunicationEventArgs e)
        {
            TestHelper.OutputMsg("与核心服务器通讯断开......", true);
            ServerConnectionStatus = "未连接";
            DeviceCommunicationManager.Single.AllDisconnect();
        }
        #endregion

        /// <summary>
        /// Text of the connection state, set on connection success or failure and on close.
        /// </summary>
        public string ServerConnectionStatus = "未连接";
        #region ObjectManager相关功能封装
        /// <summary>
        /// 获取服务器下所有该类型的设备
        /// </summary>
        /// <param name="classId"></param>
        /// <param name="action"></param>
        private void GetAllDevice(UiClassID classId, Action<List<UiNameObject>> action)
        {
            UiMessageBag sndBag = new UiMessageBag(0xC, m_communication.TopLevelServerNO);
            sndBag.MessageData.Add(UiObjectSaveMode.FullSaveMode);
            sndBag.MessageData.Add(classId);
            sndBag.MessageData.Add(true);
            sndBag.MessageData.Add(m_communication.TopLevelServerNO.Value);
            // Shared by all replies of this request, so follow-up replies add to the same list.
            List<UiNameObject> nameObjectList = new List<UiNameObject>();
            m_communication.SendMessageBag(sndBag, (comm, rndMsg, sndMsg) =>
            {
                if (rndMsg == null || ResultCodeEnumJudgeHelper.IsFailed(rndMsg.Head.ErrorCode))
                {
                    TestHelper.OutputErrorMsg(rndMsg == null ? "超时" : rndMsg.Head.ErrorCode.GetText(), true);
                }
                else
                {
                    if (rndMsg.MessageData != null && rndMsg.MessageData.Count > 6)
                    {
                        // Objects are read from MessageData[6] of each reply.
                        List<UiNameObject> subNameObjectList = rndMsg.MessageData[6] as List<UiNameObject>;
                        if (subNameObjectList != null && subNameObjectList.Count > 0)
                        {
                            nameObjectList.AddRange(subNameObjectList);
                        }
                    }
                }

                // The action runs once: on the last reply (HasFollowMsg false) or on a timeout
                // (null reply), with whatever was collected. A failed last reply still triggers
                // it.
                if (rndMsg == null || !rndMsg.Head.HasFollowMsg)
                {
                    if (action != null)
                    {
                        action(nameObjectList);
                    }
                }
            });
        }
        /// <summary>
        /// Loads the device's point map, then adds the device with the id of its TCP parent, which
        /// is 0 when none is found.
        /// </summary>
        private void AddComDevice(UiNameObject device)
        {
            GetDevicePointList(device);
            GetParentDeviceId(device, (parentId) =>
            {
                DeviceCommunicationManager.Single.AddDevice(device, parentId);
                TestHelper.OutputMsg("向采集服务添加串口设备：" + device.FullName + " 父设备ID：" + parentId, true);
            });
        }
        /// <summary>
        /// 获取对象
        /// </summary>
        /// <param name="nId"></param>
        /// <param name="nClassID"></param>
        /// <param name="action"></param>
        private void GetNameObject(int nId, UiClassID nClassID, Action<UiNameObject> action)
        {
            UiMessageBag sndBag = new UiMessageBag(0x7, m_communication.TopLevelServerNO);
            sndBag.MessageData.Add(UiObjectSaveMode.FullSaveMode);
            sndBag.MessageData.Add(new List<UiObjectIdentity>() { new UiObjectIdentity(nClassID, nId) });
            m_communication.SendMessageBag(sndBag, (comm, msgRnd, rstMsg) =>
            {
                UiNameObject resultNameObject = null;
                if (msgRnd != null && ResultCodeEnumJudgeHelper.IsSucceeded(msgRnd.Head.ErrorCode))
                {
                    List<UiNameObject> nameObjectList = msgRnd.MessageData[1] as List<UiNameObject>;
                    if (nameObjectList != null && nameObjectList.Count > 0)
                    {
                        resultNameObject = nameObjectList[0];
                    }
                }

                if (action != null)
                {
                    action(resultNameObject);
                }
            });
        }
        /// <summary>
        /// 获取某个对象下的子对象列表
        /// </summary>
        /// <param name="identity"></param>
        /// <param name="action"></param>
        private void GetSubDeviceList(UiObjectIdentity identity, Action<List<UiNameObject>> action)
        {
            UiMessageBag sndBag = new UiMessageBag(0x8, m_communication.TopLevelServerNO);
            sndBag.MessageData.Add((int)UiObjectSaveMode.FullSaveMode);
            sndBag.MessageData.Add(identity);
            sndBag.MessageData.Add(new List<GetSpecialSubObjectsType>());
            m_communication.SendMessageBag(sndBag, (comm, msgRnd, rstMsg) =>
            {
                List<UiNameObject> subNameObjectList = null;
                if (msgRnd != null && ResultCodeEnumJudgeHelper.IsSucceeded(msgRnd.Head.ErrorCode))
                {
                    subNameObjectList = msgRnd.MessageData[2] as List<UiNameObject>;
                }
                if (action != null)
                {
                    action(subNameObjectList);
                }
            });
        }
        /// <summary>
        /// 获取父设备ID（COM设备ID）
        /// </summary>
        /// <param name="subNameObject"></param>
        /// <param name="action"></param>
        private void GetParentDeviceId(UiNameObject subNameObject, Action<int> action)
        {
            if (subNameObject != null)
            {//子名字对象不为空，先看树结构中有无父结点嘛，有父结点，判断父亲结点是否为网络设备对象
                int parentId = 0;
                // Looks the object up in the tree of the global ServerManager under this
                // connection's top-level node.
                var nodeData = ServerManager.GlobalServerManager.TreeData.GetNode(m_communication.TopLevelServerNodeID, subNameObject.ObjectClassId, subNameObject.Id);
                if (nodeData != null)
                {
                    var parentNode = nodeData.ParentNode;
                    // Walks up from the direct parent; for a COM device under a group that sits
                    // under a TCP device, the TCP device's Id is returned.
                    while (parentNode != null)
                    {
                        if (UiNameObject.IsDerivedFrom(parentNode.ObjectInfo.ObjectClassId, (UiClassID)CommonClassID.TcpDeviceClassID))
                        {
                            parentId = parentNode.ObjectInfo.Id;
                            break;
                        }
                        parentNode = parentNode.ParentNode;
                    }
                    // In this branch the action runs synchronously, with 0 when no ancestor is a
                    // TCP device.
                    if (action != null)
                    {
                        action(parentId);
                    }
                }
                else
                {//父结点没有加载（客户端没有加载子对象），需要去服务下检索
                    // When the node is not in the tree, the server is asked, and the action runs
                    // from its reply, with 0 when no parent comes back.
                    GetParentObject(subNameObject.Id, subNameObject.ObjectClassId, (UiClassID)CommonClassID.TcpDeviceClassID, (tcpDeviceObject) =>
                     {
                         if (tcpDeviceObject != null)
                         {
                             if (action != null)
                             {
                                 action(tcpDeviceObject.Id);
                             }
                         }
                         else
                         {
                             if (action != null)
                             {
                                 action(parentId);
                             }
                         }
                     });
                }
            }
            else
            {
                // A null object gets 0 at once.
                if (action != null)
                {
                    action(0);
                }
            }
        }
        /// <summary>
        /// 获取父对象
        /// </summary>
        /// <param name="id"></param>
        /// <param name="classID"></param>
        /// <param name="parentClassID"></param>
        /// <param name="action"></param>
        private void GetParentObject(int id, UiClassID classID, UiClassID parentClassID, Action<UiNameObject> action)
        {
            UiMessageBag sndBag = new UiMessageBag(0xB, m_communication.TopLevelServerNO);
            sndBag.MessageData.Add(UiObjectSaveMode.RelationSaveMode);
            sndBag.MessageData.Add(new UiObjectIdentity(classID, id));
            sndBag.MessageData.Add(parentClassID);
            sndBag.MessageData.Add(true);
            m_communication.SendMessageBag(sndBag, (comm, rndMsg, sndMsg) =>
            {
                UiNameObject parentNameObject = null;
                if (rndMsg != null && ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode) && rndMsg.MessageData.Count > 0)
                {
                    var tmpList = rndMsg.MessageData[2] as List<UiNameObject>;
                    if (tmpList != null && tmpList.Count > 0)
                    {
                        foreach (var item in tmpList)
                        {
                            if (item != null && item.ObjectClassId == parentClassID)
                            {
                                parentNameObject = item;
                                break;
                            }
                        }
                    }
                }

                if (action != null)
                {
                    action(parentNameObject);
                }
            });
        }
        /// <summary>
        /// 获取设备的点列表
        /// </summary>
        /// <param name="device"></param>
        private void GetDevicePointList(UiNameObject device)
        {
            if (device == null)
            {
                return;
            }
            UiMessageBag sndBag = new UiMessageBag(0x9, m_communication.TopLevelServerNO);
            sndBag.MessageData.Add(UiObjectSaveMode.FullSaveMode);
            sndBag.MessageData.Add(new UiObjectIdentity(device.ObjectClassId, device.Id));
            sndBag.MessageData.Add(new List<GetSpecialSubObjectsType>() { new GetSpecialSubObjectsType() { ClassID = (UiClassID)CommonClassID.BaseDevicePointClassID, IsDerivedClass = true } });

            Dictionary<int, UiDevicePoint> devicePointList = null;
            bool result = false;
            try
            {
                Monitor.Enter(m_DevicePointListLock, ref result);
                // An existing map is reused, so holders of this map see the refill.
                if (!m_DevicePointList.TryGetValue(device.Id, out devicePointList))
                {
                    devicePointList = new Dictionary<int, UiDevicePoint>();
                    m_DevicePointList.Add(device.Id, devicePointList);
                }
            }
            finally
            {
                if (result)
                {
                    Monitor.Exit(m_DevicePointListLock);
                }
            }
            lock (m_DevicePointListLock)
            {
                // The map is emptied before the request is sent. Until the reply arrives, readings
                // for the device find no points; if the reply fails, the map stays empty.
                devicePointList.Clear();
            }
            m_communication.SendMessageBag(sndBag, (comm, rndMsg, sndMsg) =>
            {
                if (rndMsg != null && ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode) && rndMsg.MessageData.Count > 2)
                {
                    try
                    {
                        List<UiNameObject> nameObjectList = (List<UiNameObject>)rndMsg.MessageData[2];
                        if (nameObjectList != null)
                        {
                            foreach (var nameObject in nameObjectList)
                            {
                                var devicePoint = nameObject as UiDevicePoint;
                                if (devicePoint != null)
                                {
                                    lock (m_DevicePointListLock)
                                    {
                                        // The first point for each Index is kept.
                                        if (!devicePointList.ContainsKey(devicePoint.Index))
                                        {
                                            devicePointList.Add(devicePoint.Index, devicePoint);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch { }
                }
            });
        }
        #endregion

        /// <summary>
        /// Removes the cached online state keyed by id, and the dedup record keyed by the same id,
        /// so the next reports are treated as new.
        /// </summary>
        public void ClearDeviceStatus(int id)
        {
            bool result = false;
            try
            {
                Monitor.Enter(m_DeviceOnlineStatusListLock, ref result);
                if (m_DeviceOnlineStatusList.ContainsKey(id))
                {
                    m_DeviceOnlineStatusList.Remove(id);
                }
            }
            finally
            {
                if (result)
                {
                    Monitor.Exit(m_DeviceOnlineStatusListLock);
                }
            }

            bool lockTaken = false;
            try
            {
                Monitor.Enter(m_DevicePointValueListLock, ref lockTaken);
                if (m_DevicePointValueList.ContainsKey(id))
                {
                    m_DevicePointValueList.Remove(id);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(m_DevicePointValueListLock);
                }
            }
        }

        #region 设备版本类型操作
        /// <summary>
        /// 设置设备版本类型
        /// </summary>
        /// <param name="nameObject"></param>
        /// <param name="versionType"></param>
        public void SetDeviceVersionType(UiNameObject nameObject, int versionType)
        {
            try
            {
                if (nameObject != null && m_communication != null)
                {
                    int currentType = 0;
                    // A missing value counts as 0, so setting 0 on such an object sends nothing.
                    if (!nameObject.ObjectExtData.ExtData_Get("VersionType", out currentType))
                    {
                        currentType = 0;
                    }
                    if (versionType != currentType)
                    {
                        // The new type is set locally before sending, so the object carries it
                        // while the save is pending.
                        nameObject.ObjectExtData.ExtData_Set("VersionType", versionType);
                        var sndBag = new UiMessageBag(0xD, m_communication.TopLevelServerNO);
                        sndBag.MessageData.Add(new List<UiNameObject>() { nameObject });
                        TestHelper.OutputMsg(string.Format("设置[{0}]版本类型：{1}", nameObject.FullName, versionType), true);
                        m_communication.SendMessageBag(sndBag, (comm, rndMsgBag, rstMsgBag) =>
                        {
                            if (ResultCodeEnumJudgeHelper.IsSucceeded(rndMsgBag.Head.ErrorCode))
                            {
                                if (rndMsgBag.MessageData.Count > 0)
                                {
                                    // The first operation result decides; a failing result, like a
                                    // failed reply, sets the value to 100.
                                    var operationResultList = rndMsgBag.MessageData[0] as List<OperatingResultsStruct>;
                                    if (operationResultList.Count > 0)
                                    {
                                        if (ResultCodeEnumJudgeHelper.IsFailed(operationResultList[0].OperationResult))
                                        {
                                            nameObject.ObjectExtData.ExtData_Set("VersionType", 100);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                nameObject.ObjectExtData.ExtData_Set("VersionType", 100);
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg(ex.ToString(), true);
            }
        } 
        #endregion

        #region 获取控制点列表
        /// <summary>
        /// 获取控制点列表
        /// </summary>
        public void GetOpenDoorDevicePointStatusList(System.Collections.ObjectModel.ObservableCollection<OpenDoorPointInfo> openDoorPointInfoList
            , Action<List<object>> action)
        {
            if (m_communication == null)
            {
                // Without a connection, the last connection of m_ServerManager is used, which
                // needs StartLogin to have created the manager.
                var connections = m_ServerManager.Communications;
                if (connections.Count > 0)
                {
                    m_communication = connections[connections.Count - 1];
                }
            }
            if (m_communication == null)
            {
                // With still no connection, the action gets null and nothing is sent.
                if (action != null)
                {
                    action(null);
                }
                TestHelper.OutputMsg("获取控制点列表失败：通讯对象为空", true);
                return;
            }
            TestHelper.OutputMsg("开始获取控制点列表!", true);
            List<object> result = new List<object>();
            //构造获取点值消息包
            UiMessageBag sndBag = new UiMessageBag(131087, m_communication.TopLevelServerNO);
            List<DevicePointMsg> getPointMsgList = new List<DevicePointMsg>();
            try
            {
                foreach (var item in openDoorPointInfoList)
                {
                    // Points are written as "deviceId_index": "12_3" requests device 12, index 3,
                    // and strings that do not parse are skipped.
                    string[] openDoorArray = item.OpenDoorPoint.Split('_');
                    if (openDoorArray != null && openDoorArray.Length > 1)
                    {
                        int deviceId = 0;
                        int devicePintIndex = 0;
                        if (int.TryParse(openDoorArray[0], out deviceId)
                            && int.TryParse(openDoorArray[1], out devicePintIndex))
                        {
                            var getPoint = new DevicePointMsg();
                            getPoint.DeviceID = (uint)deviceId;
                            getPoint.PointIndex = (uint)devicePintIndex;
                            getPoint.Mask = 0xFFFFFF;
                            getPointMsgList.Add(getPoint);
                        }
                    }
                    if (item.StatusPointList != null && item.StatusPointList.Count > 0)
                    {
                        // Status points of the item go into the same request.
                        foreach (var statusPoint in item.StatusPointList)
                        {
                            if (!string.IsNullOrWhiteSpace(statusPoint.StatusPoint))
                            {
                                string[] statusPointArray = statusPoint.StatusPoint.Split('_');
                                if (statusPointArray != null && statusPointArray.Length > 1)
                                {
                                    int deviceId = 0;
                                    int devicePintIndex = 0;
                                    if (int.TryParse(statusPointArray[0], out deviceId)
                                        && int.TryParse(statusPointArray[1], out devicePintIndex))
                                    {
                                        var getPoint = new DevicePointMsg();
                                        getPoint.DeviceID = (uint)deviceId;
                                        getPoint.PointIndex = (uint)devicePintIndex;
                                        getPoint.Mask = 0xFFFFFF;
                                        getPointMsgList.Add(getPoint);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A parse error is logged with the whole configuration, and the points parsed
                // before it are still requested.
                TestHelper.OutputMsg("解析获取控制点列表参数出错：" + ex.ToString(), true);
                TestHelper.OutputMsg("配置数据：" + Newtonsoft.Json.JsonConvert.SerializeObject(openDoorPointInfoList), true);
            }

            sndBag.MessageData.Add(getPointMsgList);
            //构造一个键值对（设备ID——设备点),用于存储返回的点值
            Dictionary<string, double> pointValueList = new Dictionary<string, double>();
            m_communication.SendMessageBag(sndBag, (comm, rndMsg, sndMsg) =>
            {
                if (rndMsg != null && ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode)) //获取点值成功
                {
                    var points = rndMsg.MessageData[0] as List<DevicePointMsgReturn>;  //返回点值列表
                    #region 获取每个点值
                    if (points != null && points.Count > 0)
                    {
                        try
                        {
                            foreach (var item in points)
                            {
                                UiDevicePoint upoint = item.NameObject as UiDevicePoint;
                                if (upoint != null)
                                {
                                    // The key is built from the returned point, so an item's
                                    // configured string must match it exactly: "12_3" matches,
                                    // "012_3" does not.
                                    string pointKey = string.Format("{0}_{1}", upoint.ParentDeviceID, upoint.Index);
                                    double pointValue = 0;
                                    // Text that is not a number gives 0.
                                    double.TryParse(upoint.ValueString, out pointValue);  //转为string,用于解析使用
                                    // The first value for a key is kept.
                                    if (!pointValueList.ContainsKey(pointKey))
                                    {
                                        pointValueList.Add(pointKey, pointValue);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            TestHelper.OutputMsg("获取电池组数失败，原因:" + ex.Message, true);
                        }
                    }
                    #endregion
                }
                //生成结果列表
                if (rndMsg == null || !rndMsg.Head.HasFollowMsg)
                {
                    foreach (var item in openDoorPointInfoList)
                    {
                        double pointValue = 0;
                        // Items whose control point has no value are left out of the result.
                        if (pointValueList.TryGetValue(item.OpenDoorPoint, out pointValue))
                        {
                            string[] openDoorArray = item.OpenDoorPoint.Split('_');
                            if (openDoorArray != null && openDoorArray.Length > 1)
                            {
                                int deviceId = 0;
                                int devicePintIndex = 0;
                                if (int.TryParse(openDoorArray[0], out deviceId)
                                    && int.TryParse(openDoorArray[1], out devicePintIndex))
                                {
                                    var BStatusMsgArray = new Newtonsoft.Json.Linq.JArray();
                                    if (item.StatusPointList != null && item.StatusPointList.Count > 0)
                                    {
                                        foreach (var statusPoint in item.StatusPointList)
                                        {
                                            double statusPointValue = 0;
                                            if (!string.IsNullOrWhiteSpace(statusPoint.StatusPoint)
                                            && !string.IsNullOrWhiteSpace(statusPoint.StatusPoint))
                                            {
                                                // A status point with no value shows 0.
                                                if (!pointValueList.TryGetValue(statusPoint.StatusPoint, out statusPointValue))
                                                {
                                                    statusPointValue = 0;
                                                }
                                            }
                                            string showStatus = statusPointValue.ToString();
                                            if (!string.IsNullOrWhiteSpace(statusPoint.ValueDesc))
                                            {
                                                //eg "1,在线;-1,离线"
                                                string[] spliceeArray = statusPoint.ValueDesc.Split(';');
                                                // With "1,在线;-1,离线" and a value of 1.0, the text "1"
                                                // matches the first pair and its second part is
                                                // shown; a value with no matching pair shows the
                                                // number itself.
                                                if (spliceeArray.Length > 0)
                                                {
                                                    foreach (var s in spliceeArray)
                                                    {
                                                        string[] valueDescArray = s.Split(',');
                                                        if (valueDescArray.Length > 1)
                                                        {
                                                            // Compares the integer part of the value as text, so
                                                            // 1.7 matches "1".
                                                            if (valueDescArray[0] == ((int)statusPointValue).ToString())
                                                            {
                                                                showStatus = valueDescArray[1];
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // Each line reads name, colon, status text and unit.
                                            BStatusMsgArray.Add(string.Format("{0}: {1}{2}", statusPoint.Name, showStatus, statusPoint.Unit));
                                        }
                                    }

                                    Newtonsoft.Json.Linq.JObject resultItem = new Newtonsoft.Json.Linq.JObject();
                                    resultItem["key"] = item.OpenDoorPoint;
                                    resultItem["name"] = item.Name;
                                    resultItem["controlType"] = item.ControlType;
                                    // The value is truncated to int, then any non-zero counts as
                                    // on: 0.6 gives false, while 1 and -1 give true.
                                    resultItem["status"] = Convert.ToBoolean((int)pointValue);
                                    bool deviceOnline = false;
                                    bool lockTaken = false;
                                    try
                                    {
                                        Monitor.Enter(m_DeviceOnlineStatusListLock, ref lockTaken);
                                        // A device with no cached state counts as offline.
                                        m_DeviceOnlineStatusList.TryGetValue(deviceId, out deviceOnline);
                                    }
                                    finally
                                    {
                                        if (lockTaken)
                                        {
                                            Monitor.Exit(m_DeviceOnlineStatusListLock);
                                        }
                                    }
                                    resultItem["online"] = deviceOnline;
                                    resultItem["showStatus"] = BStatusMsgArray;
                                    result.Add(resultItem);
                                }
                            }

                        }
                    }
                    if (action != null)
                    {
                        // Runs once, possibly with an empty list.
                        action(result);
                    }
                }

            });

        }
        #endregion

        #region 获取在线设备状态
        /// <summary>
        /// 获取是否有设备在线
        /// </summary>
        /// <returns></returns>
        public bool GetAllDeviceStatus()
        {
            bool result = false;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(m_DeviceOnlineStatusListLock, ref lockTaken);
                if (m_DeviceOnlineStatusList.Count > 0)
                {
                    result = false;  //用于判断是否在线
                    foreach (var item in m_DeviceOnlineStatusList)
                    {
                        if (item.Value)
                        {
                            result = true;
                            break;  //有一个设备在线则采集服务在线
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(m_DeviceOnlineStatusListLock);
                }
            }
            return result;
        }
        #endregion

        #region 获取设备点值列表
        /// <summary>
        /// 获取设备点值列表
        /// </summary>
        public void GetDevicePointValue(int deviceId, int pointIndex, Action<int?> action)
        {
            try
            {
                //构造获取点值消息包
                UiMessageBag sndBag = new UiMessageBag(131087, m_communication.TopLevelServerNO);
                List<DevicePointMsg> pointMsgList = new List<DevicePointMsg>();
                var pointMsg = new DevicePointMsg();
                pointMsg.DeviceID = (uint)deviceId;
                pointMsg.PointIndex = (uint)pointIndex;
                pointMsg.Mask = 0xFFFFFF;
                pointMsgList.Add(pointMsg);
                sndBag.MessageData.Add(pointMsgList);
                m_communication.SendMessageBag(sndBag, (comm, rndMsg, sndMsg) =>
                {
                    int? result = null;
                    if (rndMsg != null && ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode)) //获取点值成功
                    {
                        var points = rndMsg.MessageData[0] as List<DevicePointMsgReturn>;  //返回点值列表
                        #region 获取每个点值
                        if (points != null && points.Count > 0)
                        {
                            try
                            {
                                UiDevicePoint upoint = points[0].NameObject as UiDevicePoint;
                                if (upoint != null)
                                {
                                    int pointValue = 0;
                                    // Only integer text counts: "25" gives 25, while "25.5" leaves
                                    // the result null.
                                    if (int.TryParse(upoint.ValueString, out pointValue))  //转为string,用于解析使用
                                    {
                                        result = pointValue;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                TestHelper.OutputMsg("获取点值出错，原因:" + ex.Message, true);
                            }
                        }
                        #endregion
                    }
                    // The action runs for each reply, with null on timeout or failure.
                    if (action != null)
                    {
                        action(result);
                    }
                });
            }
            catch (Exception ex)
            {
                // Exceptions while building or sending the request, such as having no connection
                // yet, are logged, and the action gets null.
                TestHelper.OutputMsg("获取点值出错：" + ex.ToString(), true);
                if (action != null)
                {
                    action(null);
                }
            }
        }
        #endregion
    }
}
