namespace SyvoRo.ModbusCollectionServer.DeviceCommunication
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;
    using WelneTro;
    using WelneTro.UiObject;
    using VCom.DeviceAPI;
    using VCom.Windows.Common;

    /// <summary>
    /// 网络设备采集处理
    /// </summary>
    public class NetWorkClientCommunication : BaseDeviceCommunication
    {
        #region 变量定义

        /// <summary>
        /// TCP打开回调函数
        /// </summary>
        private static FN_lpOnTcpOpen s_tcpOpen = null;

        /// <summary>
        /// TCP关闭回调函数
        /// </summary>
        private static FN_lpOnTcpClose s_tcpClose = null;

        /// <summary>
        /// 设备适合自动上传值回调函数
        /// </summary>
        private static FN_lpOnAutoSendRegValue s_OnAutoSendRegValue = null;

        /// <summary>
        /// 发送设备点事件
        /// </summary>
        public event Action<ReceivedDevicePointArgs> ReceivedDevicePointData;

        /// <summary>
        /// 设备断开通知
        /// </summary>
        public event Action<UiModbusTcpDeviceBase> DeviceDisconnected;

        /// <summary>
        /// 设备设备
        /// </summary>
        private UiModbusTcpDeviceBase m_DeviceObject = null;

        /// <summary>
        /// 设备释放标记
        /// </summary>
        private bool m_IsDisposed = false;

        /// <summary>
        /// 当前动作索引,用于停止不必要的命令块处理
        /// </summary>
        private int m_CurrentIndex = 0;

        /// <summary>
        /// 子设备地址
        /// </summary>
        private ushort m_SubAddressOffset = 0;

        /// <summary>
        /// 寄存器设备点关系信息表
        /// </summary>
        private Dictionary<int, DevicePointRelationInfo> m_DevicePointRelationInfoList = new Dictionary<int, DevicePointRelationInfo>();

        /// <summary>
        /// 设备点关系信息列表访问锁
        /// </summary>
        private readonly object m_DevicePointRelationInfoListLock = new object();

        /// <summary>
        /// 命令块信息表
        /// </summary>
        private List<CommandBlockInfo> m_CommandBlockInfoList = new List<CommandBlockInfo>();

        /// <summary>
        /// 位地址数据
        /// </summary>
        private Dictionary<int, byte[]> m_BitAddressData = new Dictionary<int, byte[]>();

        /// <summary>
        /// 位地址数据访问锁
        /// </summary>
        private readonly object m_BitAddressDataLock = new object();

        /// <summary>
        /// 命令块信息列表锁
        /// </summary>
        private readonly object m_CommandBlockInfoListLock = new object();

        /// <summary>
        /// 连接句柄线程锁
        /// </summary>
        private readonly object m_ConnectHandleLock = new object();

        /// <summary>
        /// TCP打开回调函数对象列表
        /// </summary>
        private static ConcurrentDictionary<IntPtr, FN_lpOnTcpOpen> s_TcpOpenEventList = new ConcurrentDictionary<IntPtr, FN_lpOnTcpOpen>();

        /// <summary>
        /// TCP关闭回调函数对象列表
        /// </summary>
        private static ConcurrentDictionary<IntPtr, FN_lpOnTcpClose> s_TcpCloseEventList = new ConcurrentDictionary<IntPtr, FN_lpOnTcpClose>();

        /// <summary>
        /// 设置适合自动上传值回调函数对象列表
        /// </summary>
        private static ConcurrentDictionary<IntPtr, FN_lpOnAutoSendRegValue> s_AutoSendRegValueEventList = new ConcurrentDictionary<IntPtr, FN_lpOnAutoSendRegValue>();

        /// <summary>
        /// 设备IP地址
        /// </summary>
        private string m_IPAddress = "";

        /// <summary>
        /// TCP打开回调函数对象
        /// </summary>
        private FN_lpOnTcpOpen m_tcpOpen;

        /// <summary>
        /// TCP关闭回调函数对象
        /// </summary>
        private FN_lpOnTcpClose m_TcpClose;

        /// <summary>
        /// 设置适合自动上传值回调函数对象
        /// </summary>
        private FN_lpOnAutoSendRegValue m_AutoSendRegValueEvent;

        /// <summary>
        /// 当前网络设备信息
        /// </summary>
        private SearchNetworkDeviceInfo m_CurrentNetworkDeviceInfo = new SearchNetworkDeviceInfo();

        /// <summary>
        /// 上一次在线状态
        /// </summary>
        private bool m_LastOnlineStatus = true;

        /// <summary>
        /// 是否主动连接的设备
        /// </summary>
        private bool m_IsClientDevice = false;
        #endregion



        #region 构造与析构函数

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static NetWorkClientCommunication()
        {
            // The three static delegates are stored in static fields, so they stay reachable for
            // the life of the process while native code holds the function pointers passed to
            // CreateTcpConnectW, SetOnTcpSocketClose and SetOnAutoSendRegisterValue.
            s_tcpOpen = S_OnTcpOpen;
            s_tcpClose = S_OnTcpClose;
            s_OnAutoSendRegValue = S_OnAutoSendRegValue;
        }

        /// <summary>
        /// 构造网络设备处理对象
        /// </summary>
        /// <param name="connectHandle"></param>
        public NetWorkClientCommunication(IntPtr connectHandle)
        {
            // Used when the device opened the connection itself; m_IsClientDevice makes OnTcpClose
            // raise DeviceDisconnected instead of reconnecting, and m_DeviceObject stays null
            // until StartInit or StartCollectData is given a device object.
            m_ConnectHandle = connectHandle;
            m_IsClientDevice = true;
            TestHelper.OutputMsg("设备主动连接，创建网络设备处理对象：" + GetHashCode());
        }

        /// <summary>
        /// 带设备关联构造
        /// </summary>
        /// <param name="deviceObject"></param>
        public NetWorkClientCommunication(UiModbusTcpDeviceBase deviceObject)
        {
            // Used when this server connects to the device; m_IsClientDevice stays false, so a
            // closed connection leads to a reconnect in OnTcpClose.
            m_DeviceObject = deviceObject;
            TestHelper.OutputMsg("创建网络设备处理对象：" + GetHashCode());
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        ~NetWorkClientCommunication()
        {
            // The finalizer only logs; native handles are released by Dispose and OnTcpClose.
            TestHelper.OutputMsg("析构网络设备处理对象：" + GetHashCode());
        }

        #endregion



        #region KonNaD回调函数

        /// <summary>
        /// 设备TCP连接打开通知函数
        /// </summary>
        /// <param name="hAcceptConnect"></param>
        /// <param name="hConnec"></param>
        /// <param name="pParam"></param>
        private static void S_OnTcpOpen(IntPtr hAcceptConnect, IntPtr hConnec, IntPtr pParam)
        {
            // Runs on the native notification thread. A connection handle with no registered
            // delegate, for example one already handled or unregistered by Dispose, is only
            // logged.
            TestHelper.OutputMsg("收到连接打开事件，通讯句柄：" + hConnec.ToString());
            FN_lpOnTcpOpen onTcpOpenEvent = null;
            // One static callback serves every connection. The per-instance handler is looked up
            // by connection handle, and Task.Run runs it on a pool thread so the native
            // notification thread returns at once.
            if (s_TcpOpenEventList.TryGetValue(hConnec, out onTcpOpenEvent) && onTcpOpenEvent != null)
            {
                TestHelper.OutputMsg("开始回调连接打开事件，通讯句柄：" + hConnec.ToString());
                System.Threading.Tasks.Task.Run(() => onTcpOpenEvent(hAcceptConnect, hConnec, pParam));
            }
            else
            {
                TestHelper.OutputMsg("找不到连接打开回调事件，通讯句柄：" + hConnec.ToString());
            }
        }

        /// <summary>
        /// 设备TCP连接关闭通知函数
        /// </summary>
        /// <param name="hConnect"></param>
        /// <param name="pParam"></param>
        private static void S_OnTcpClose(IntPtr hConnect, IntPtr pParam)
        {
            // Same lookup for closes; the handler runs on a pool thread, so OnTcpClose can take
            // m_ConnectHandleLock and close handles without holding up the native thread. Unknown
            // handles are ignored without a log line.
            FN_lpOnTcpClose onTcpCloseEvent = null;
            if (s_TcpCloseEventList.TryGetValue(hConnect, out onTcpCloseEvent) && onTcpCloseEvent != null)
            {
                System.Threading.Tasks.Task.Run(() => onTcpCloseEvent(hConnect, pParam));
            }
        }

        /// <summary>
        /// 适合自动上传值回调函数
        /// </summary>
        /// <param name="hDevice"></param>
        /// <param name="nCmd"></param>
        /// <param name="nResponseDataBytes"></param>
        /// <param name="pDataHandle"></param>
        /// <param name="nCount"></param>
        /// <param name="pParam"></param>
        private static void S_OnAutoSendRegValue(IntPtr hDevice, int nCmd, int nResponseDataBytes, IntPtr pDataHandle, int nCount, IntPtr pParam)
        {
            // Unlike the open and close routes, this handler is invoked synchronously on the
            // calling native thread, so OnAutoSendRegValue copies the data behind pDataHandle
            // before this callback returns.
            FN_lpOnAutoSendRegValue onAutoSendRegValue = null;
            if (s_AutoSendRegValueEventList.TryGetValue(hDevice, out onAutoSendRegValue) && onAutoSendRegValue != null)
            {
                onAutoSendRegValue.Invoke(hDevice, nCmd, nResponseDataBytes, pDataHandle, nCount, pParam);
            }
        }

        /// <summary>
        /// TCP连接关闭通知处理
        /// </summary>
        /// <param name="hConnect"></param>
        /// <param name="pParam"></param>
        private void OnTcpClose(IntPtr hConnect, IntPtr pParam)
        {
            // Handles a closed connection, either from the native close notification or from the
            // collection loop after a pass that mapped no values. A handle that no longer equals
            // m_ConnectHandle belongs to an earlier connection and is ignored, so a late close
            // cannot tear down a newer connection.
            try
            {
                if (hConnect != m_ConnectHandle)
                {
                    return;
                }

                // The generation increment makes the running collection loop exit after its
                // current pass and suppresses any pending StartInit completion.
                m_CurrentIndex++;
                //关闭原来的连接并重新连接
                string deviceIPAddress = "";
                if (m_DeviceObject != null)
                {
                    TestHelper.OutputMsg(string.Format("设备[{0}]TCP连接断开，IP:{1} 端口号:{2}", m_DeviceObject.FullName, m_DeviceObject.NetAddress, m_DeviceObject.Port));
                    deviceIPAddress = m_DeviceObject.NetAddress;
                }
                bool isLocked = false;
                try
                {
                    // Under the connection lock each handle is first removed from its static
                    // routing table, so later native callbacks for it find no handler, then closed
                    // and set to IntPtr.Zero; the lock keeps this from overlapping a read, a write
                    // or a device bind.
                    Monitor.Enter(m_ConnectHandleLock, ref isLocked);
                    if (KonNaDAPI.KanNaDHandleIsTrue(m_ConnectHandle))
                    {
                        FN_lpOnTcpOpen onTcpOpenEvent = null;
                        s_TcpOpenEventList.TryRemove(m_ConnectHandle, out onTcpOpenEvent);
                        FN_lpOnTcpClose onTcpCloseEvent = null;
                        s_TcpCloseEventList.TryRemove(m_ConnectHandle, out onTcpCloseEvent);

                        TestHelper.OutputMsg(string.Format("关闭网络设备通讯对象:{0} 设备IP：{1}", m_ConnectHandle.ToString(), deviceIPAddress));
                        KonNaDAPI.CloseKndHandle(m_ConnectHandle);
                        m_ConnectHandle = IntPtr.Zero;
                    }

                    // The auto-upload route is keyed by the device handle rather than the
                    // connection handle, so it is removed separately.
                    if (KonNaDAPI.KanNaDHandleIsTrue(m_DeviceHandle))
                    {
                        FN_lpOnAutoSendRegValue onAutoSendRegValueEvent = null;
                        s_AutoSendRegValueEventList.TryRemove(m_DeviceHandle, out onAutoSendRegValueEvent);
                        TestHelper.OutputMsg(string.Format("关闭网络设备对象:{0} 设备IP：{1}", m_DeviceHandle.ToString(), deviceIPAddress));
                        KonNaDAPI.CloseKndHandle(m_DeviceHandle);
                        m_DeviceHandle = IntPtr.Zero;
                    }
                }
                finally
                {
                    if (isLocked)
                    {
                        Monitor.Exit(m_ConnectHandleLock);
                    }
                }

                // Connections the device opened are not redialled; the owner is told through
                // DeviceDisconnected. Connections this server opened take the else branch and
                // reconnect.
                if (m_IsClientDevice)
                {
                    // Both events are raised on the WPF dispatcher through BeginInvoke, so
                    // handlers run on the UI thread; after Dispose, with no device object or
                    // without a running Application, only a log line is written.
                    if (DeviceDisconnected != null && m_DeviceObject != null && !m_IsDisposed && Application.Current != null && Application.Current.Dispatcher != null)
                    {
                        //向主窗口申请执行通知委托
                        Dispatcher dispatcher = Application.Current.Dispatcher;
                        dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            // An empty DevicePointValueList is the signal that every point of the
                            // device failed; the same convention is used on a connect timeout, on
                            // Dispose and when a collection pass maps nothing.
                            if (ReceivedDevicePointData != null)
                            {
                                //先通知该设备上的点采集失败

                                ReceivedDevicePointArgs args = new ReceivedDevicePointArgs();
                                args.DeviceNameObject = m_DeviceObject;
                                args.DevicePointValueList = new List<KeyValuePair<int, object>>();
                                ReceivedDevicePointData(args);
                            }
                            TestHelper.OutputMsg("通知断开事件，IP：" + deviceIPAddress);
                            DeviceDisconnected(m_DeviceObject);
                        }));
                    }
                    else
                    {
                        TestHelper.OutputMsg(string.Format("触发断开事件失败，Event:{0} Object:{1} Disposed:{2}", DeviceDisconnected == null, m_DeviceObject == null, m_IsDisposed));
                    }
                }
                else
                {
                    //先通知该设备上的点采集失败
                    if (!m_LastOnlineStatus && ReceivedDevicePointData != null)
                    {
                        // In the reconnect branch the failure list is only sent when
                        // m_LastOnlineStatus is false; the collection loop sets it true after each
                        // pass that yields values.
                        ReceivedDevicePointArgs args = new ReceivedDevicePointArgs();
                        args.DeviceNameObject = m_DeviceObject;
                        args.DevicePointValueList = new List<KeyValuePair<int, object>>();
                        ReceivedDevicePointData(args);
                    }

                    // Reconnects through the same StartInit path used at start-up; when that
                    // succeeds and the object is still live, a new collection loop starts under
                    // the new generation.
                    TestHelper.OutputMsg(string.Format("重新连接设备：{0}", deviceIPAddress));
                    StartInit(
                        (initResult) =>
                        {
                            if (initResult && !m_IsDisposed)
                            {
                                StartCollectData();
                            }
                        }
                        );
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, because this runs on a pool thread or
                // inside the collection loop with no caller prepared to handle them.
                TestHelper.OutputMsg("处理网络连接断开通知出错，原因：" + ex.Message);
            }
        }

        /// <summary>
        /// 设备自动上传寄存器值处理
        /// </summary>
        /// <param name="hDevice"></param>
        /// <param name="nCmd"></param>
        /// <param name="nResponseDataBytes"></param>
        /// <param name="pDataHandle"></param>
        /// <param name="nCount"></param>
        /// <param name="pParam"></param>
        private void OnAutoSendRegValue(IntPtr hDevice, int nCmd, int nResponseDataBytes, IntPtr pDataHandle, int nCount, IntPtr pParam)
        {
            // Parses data the device pushes without being polled and reports the values of points
            // flagged IsAutoUploadData whose ReadCommand equals the pushed function code. Pushes
            // for any device handle other than the current one are ignored.
            try
            {
                if (hDevice != m_DeviceHandle)
                {
                    return;
                }

                List<KeyValuePair<int, object>> devicePointValueList = new List<KeyValuePair<int, object>>();
                // The native buffer is copied into a managed array before parsing; after Dispose,
                // with an invalid connection handle or with no data the value list stays empty and
                // no event is raised.
                if (pDataHandle != IntPtr.Zero && nResponseDataBytes > 0 && !m_IsDisposed && KonNaDAPI.KanNaDHandleIsTrue(m_ConnectHandle))
                {
                    byte[] responseData = new byte[nResponseDataBytes];
                    Marshal.Copy(pDataHandle, responseData, 0, nResponseDataBytes);
                    TestHelper.OutputMsg(string.Format("收到主动上传数据，命令：{0} 长度：{1} 数据：{2}", nCmd, nResponseDataBytes, BitConverter.ToString(responseData)));
                    if (responseData != null && responseData.Length > 0)
                    {
                        // indexTmp is passed by ref to every BytesToObject call below and is not
                        // reset between matching points.
                        int indexTmp = 0;
                        try
                        {
                            byte[] valueData = null;
                            // Codes 5 and 15 are the Modbus write single coil and write multiple
                            // coils functions; here the byte at offset 4 is a count of coil bytes
                            // starting at offset 5, and at most four of them are unpacked.
                            if (nCmd == 5 || nCmd == 15)
                            {
                                //写线圈响应，数据从第6个字节开始
                                if (responseData.Length > 4)
                                {
                                    List<byte> bitType = new List<byte>();
                                    byte[] bitBytes = new byte[4];
                                    // A count of four or more copies exactly four bytes; a smaller
                                    // count leaves the rest of bitBytes zero. Example: count 1
                                    // with 0x05 at offset 5 gives bitBytes 05 00 00 00.
                                    int byteCount = responseData[4];
                                    if (byteCount >= bitBytes.Length)
                                    {
                                        Array.Copy(responseData, 5, bitBytes, 0, bitBytes.Length);
                                    }
                                    else
                                    {
                                        Array.Copy(responseData, 5, bitBytes, 0, byteCount);
                                    }

                                    // The four bytes are read as a UInt32 in host byte order and
                                    // printed as a 32-digit binary string; walking it from the
                                    // last digit turns each coil into a two-byte UInt16 of 0 or 1,
                                    // lowest bit first. For 0x05 that is 01 00, 00 00, 01 00, then
                                    // zeros, 64 bytes in all.
                                    string bits = Convert.ToString((long)Convert.ToUInt32(BitConverter.ToUInt32(bitBytes, 0).ToString()), 2).PadLeft(32, '0');
                                    for (int i = bits.Length - 1; i >= 0; i--)
                                    {
                                        bitType.AddRange(BitConverter.GetBytes(Convert.ToUInt16(bits[i].ToString())));
                                    }
                                    valueData = bitType.ToArray();
                                }
                            }
                            else if (nCmd == 6 || nCmd == 16)
                            {
                                //写寄存器响应，数据从第6个字节开始
                                if (responseData.Length > 5)
                                {
                                    // Codes 6 and 16 are the Modbus write single and multiple
                                    // registers functions; offset 4 holds a byte count and that
                                    // many bytes from offset 5 become valueData, while a response
                                    // shorter than the count leaves valueData null and nothing is
                                    // reported.
                                    int dataLength = responseData[4];
                                    if (responseData.Length >= 5 + dataLength)
                                    {
                                        valueData = new byte[dataLength];
                                        Array.Copy(responseData, 5, valueData, 0, valueData.Length);
                                    }
                                }
                            }
                            else if (nCmd == 1 || nCmd == 2)
                            {
                                // Codes 1 and 2 are the Modbus read coils and read discrete inputs
                                // functions; here the bit data starts at offset 0 without a
                                // header, and up to four bytes are unpacked into 0/1 UInt16 values
                                // exactly as in the write-coil case.
                                List<byte> bitType = new List<byte>();
                                byte[] bitBytes = new byte[4];
                                if (responseData.Length >= bitBytes.Length)
                                {
                                    Array.Copy(responseData, 0, bitBytes, 0, bitBytes.Length);
                                }
                                else
                                {
                                    Array.Copy(responseData, 0, bitBytes, 0, responseData.Length);
                                }

                                string bits = Convert.ToString((long)Convert.ToUInt32(BitConverter.ToUInt32(bitBytes, 0).ToString()), 2).PadLeft(32, '0');
                                for (int i = bits.Length - 1; i >= 0; i--)
                                {
                                    bitType.AddRange(BitConverter.GetBytes(Convert.ToUInt16(bits[i].ToString())));
                                }
                                valueData = bitType.ToArray();
                            }

                            // Parsed data is mapped to points only when the device object has
                            // InitiativeUpload set; otherwise it is dropped and no event fires.
                            // The point table is enumerated under its lock so
                            // GetDevicePointRelation cannot clear it during the loop.
                            if (valueData != null && m_DeviceObject != null && m_DeviceObject.InitiativeUpload)
                            {
                                bool relationLock = false;
                                try
                                {
                                    Monitor.Enter(m_DevicePointRelationInfoListLock, ref relationLock);
                                    foreach (var item in m_DevicePointRelationInfoList)
                                    {
                                        if (item.Value.IsAutoUploadData && item.Value.ReadCommand == nCmd)
                                        {
                                            // Each matching point is decoded from valueData with a
                                            // length of AddressCount * 2 and a ratio of 1d; a null
                                            // result leaves the point out of the report.
                                            object value = DeviceDataParse.BytesToObject(valueData, item.Value.AddressCount * 2, ref indexTmp, item.Value.DevicePointType, false, 1d, true);
                                            if (value != null)
                                            {
                                                devicePointValueList.Add(new KeyValuePair<int, object>(item.Key, value));
                                            }
                                        }
                                    }
                                }
                                finally
                                {
                                    if (relationLock)
                                    {
                                        Monitor.Exit(m_DevicePointRelationInfoListLock);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A parse error is contained here, so values already added to
                            // devicePointValueList before it are still reported below.
                            TestHelper.OutputMsg(string.Format("解析自动上传数据出错，命令：{0} 数据长度：{1} 原因：{2}", nCmd, nResponseDataBytes, ex.Message));
                        }
                    }
                }

                // An empty list raises nothing on this path, unlike the polling path, where an
                // empty list means the device failed.
                if (ReceivedDevicePointData != null && devicePointValueList.Count > 0)
                {
                    ReceivedDevicePointArgs args = new ReceivedDevicePointArgs();
                    args.DeviceNameObject = m_DeviceObject;
                    args.DevicePointValueList = devicePointValueList;
                    ReceivedDevicePointData(args);
                }
            }
            catch (Exception ex)
            {
                // Logged, not rethrown, because the caller is a native callback.
                TestHelper.OutputMsg("处理自动上传数据事件出错：" + ex.ToString());
            }
        }
        #endregion



        #region 功能函数

        /// <summary>
        /// 网络设备通讯对象初始化
        /// </summary>
        /// <param name="action"></param>
        /// <param name="nameObject"></param>
        public override void StartInit(Action<bool> action, UiNameObject nameObject = null)
        {
            // Starts a new generation; index captures it so that only an attempt that is still
            // current when the connection succeeds calls action.
            m_CurrentIndex++;
            int index = m_CurrentIndex;
            //处理设备变化项时，根据对象进行点位的重新初始化
            if (nameObject != null)
            {
                // A device object passed here rebinds this instance to it before the pool thread
                // reads m_DeviceObject.
                UiModbusTcpDeviceBase deviceObject = nameObject as UiModbusTcpDeviceBase;
                if (deviceObject != null)
                {
                    m_DeviceObject = deviceObject;
                }
            }
            // The retry loop runs on a pool thread and does not look at m_CurrentIndex; it ends
            // only when an attempt reports success or when m_IsDisposed is seen.
            ThreadPool.QueueUserWorkItem(
                  (obj) =>
                  {
                      // initIsReturn is true while no Init attempt is outstanding and initResult
                      // holds the last reported outcome; both are captured locals written by
                      // Init's callback, which may run synchronously or later on a pool thread.
                      int time = 0;
                      bool initIsReturn = true;
                      bool initResult = false;
                      time = 0;
                      IntPtr handle = IntPtr.Zero;
                      while (!initResult)
                      {
                          //连接并等待连接成功，超时10秒
                          if (m_IsDisposed)
                          {
                              // On disposal the connection handle from the latest attempt and any
                              // device handle are closed before leaving, since nothing else will
                              // release them once the loop exits.
                              if (KonNaDAPI.KanNaDHandleIsTrue(handle))
                              {
                                  TestHelper.OutputMsg(string.Format("关闭网络设备通讯对象:{0} ", handle.ToString()));
                                  KonNaDAPI.CloseKndHandle(handle);
                                  handle = IntPtr.Zero;
                              }

                              if (KonNaDAPI.KanNaDHandleIsTrue(m_DeviceHandle))
                              {
                                  TestHelper.OutputMsg(string.Format("关闭网络设备对象:{0} ", m_DeviceHandle.ToString()));
                                  KonNaDAPI.CloseKndHandle(m_DeviceHandle);
                                  m_DeviceHandle = IntPtr.Zero;
                              }
                              break;
                          }

                          // A new attempt starts only after the previous one has reported, and
                          // time is reset so each attempt gets its own timeout window.
                          if (initIsReturn)
                          {
                              if (initResult)
                              {
                                  break;
                              }
                              time = 0;
                              //主动连接设备
                              initIsReturn = false;
                              // Init reports synchronously on failure or when an existing
                              // connection is reused, and otherwise later from the TCP-open
                              // callback; the returned handle is kept so an attempt that times out
                              // can be closed.
                              handle = Init((result) =>
                              {
                                  initIsReturn = true;
                                  initResult = result;
                                  // A false result leaves initIsReturn true, so the next pass of
                                  // the loop, 500 ms later, starts another attempt.
                                  if (result)
                                  {
                                      if (index == m_CurrentIndex && action != null)
                                      {
                                          // Task.Run keeps the caller's follow-up work, such as
                                          // starting collection, off this retry thread.
                                          System.Threading.Tasks.Task.Run(() => action(result));
                                      }
                                  }
                              });
                          }
                          // The loop polls every 500 ms and 20 polls make the 10-second limit per
                          // attempt; an attempt that has not reported by the 20th sleep is
                          // abandoned.
                          Thread.Sleep(500);
                          time++;
                          if (time >= 20)
                          {
                              // On timeout the pending attempt is abandoned: initIsReturn is reset
                              // so the next pass retries, its handles are closed, and listeners
                              // receive the empty failure list. The log line reads
                              // m_DeviceObject.FullName, so a device object must be bound by now.
                              TestHelper.OutputMsg(string.Format("连接超时，通讯对象:{0} 设备名称：{1}", handle.ToString(), m_DeviceObject.FullName));
                              time = 0;
                              //复位判断变量，避免一直无法连接
                              initIsReturn = true;
                              // The abandoned connection handle is closed and cleared so the next
                              // attempt creates a fresh one instead of waiting on it.
                              if (KonNaDAPI.KanNaDHandleIsTrue(handle))
                              {
                                  FN_lpOnTcpOpen onTcpOpenEvent = null;
                                  s_TcpOpenEventList.TryRemove(m_ConnectHandle, out onTcpOpenEvent);

                                  TestHelper.OutputMsg(string.Format("关闭网络设备通讯对象:{0} ", handle.ToString()));
                                  KonNaDAPI.CloseKndHandle(handle);
                                  handle = IntPtr.Zero;
                              }

                              if (KonNaDAPI.KanNaDHandleIsTrue(m_DeviceHandle))
                              {
                                  TestHelper.OutputMsg(string.Format("关闭网络设备对象:{0} ", m_DeviceHandle.ToString()));
                                  KonNaDAPI.CloseKndHandle(m_DeviceHandle);
                                  m_DeviceHandle = IntPtr.Zero;
                              }

                              if (ReceivedDevicePointData != null)
                              {
                                  //先通知该设备上的点采集失败

                                  ReceivedDevicePointArgs args = new ReceivedDevicePointArgs();
                                  args.DeviceNameObject = m_DeviceObject;
                                  args.DevicePointValueList = new List<KeyValuePair<int, object>>();
                                  ReceivedDevicePointData(args);
                              }
                          }
                      }
                  }
                  );
        }

        /// <summary>
        /// 网络设备初始化，获取设备点配置信息，创建连接对象，打开TCP，创建设备对象
        /// </summary>
        /// <param name="action"></param>
        /// <param name="obj"></param>
        private IntPtr Init(Action<bool> action, UiNameObject obj = null)
        {
            // Loads the point configuration, then either creates a new connection whose success is
            // reported later from its open notification, or, when a valid connection already
            // exists, binds a new device handle to it and reports at once. On the new-connection
            // path a true result reaches action only if the open notification arrives.
            IntPtr handle = IntPtr.Zero;
            try
            {
                // Reset on every attempt, so GetNetworkDeviceInfo reports nothing until
                // Init(IntPtr) has searched again.
                m_CurrentNetworkDeviceInfo = new SearchNetworkDeviceInfo();

                if (obj != null)
                {
                    UiModbusTcpDeviceBase deviceObject = obj as UiModbusTcpDeviceBase;
                    if (deviceObject != null)
                    {
                        m_DeviceObject = deviceObject;
                    }
                }

                //获取设备点配置
                GetDevicePointRelation();

                // The point table and command blocks are rebuilt on every attempt; a host name is
                // resolved to an address, and the raw text is used if resolution fails.
                string ipAddress = GetIPAddressFromIPOrHost(m_DeviceObject.NetAddress);
                //确保只创建一个端口对象
                bool conIsReturn = false;
                // The existing handle is only read under m_ConnectHandleLock; the lock is released
                // before a new connection is created.
                bool lockFlag = false;
                try
                {
                    Monitor.Enter(m_ConnectHandleLock, ref lockFlag);
                    conIsReturn = KonNaDAPI.KanNaDHandleIsTrue(m_ConnectHandle);
                }
                finally
                {
                    if (lockFlag)
                    {
                        Monitor.Exit(m_ConnectHandleLock);
                    }
                }
                if (!conIsReturn)
                {
                    // The callback runs when the open notification for the new handle is handled;
                    // only then does m_ConnectHandle take the new value, so until then the
                    // collection and write paths still see the old one.
                    handle = CreateConnectHandle(ipAddress, m_DeviceObject.Port, (d) =>
                    {
                        lockFlag = false;
                        try
                        {
                            Monitor.Enter(m_ConnectHandleLock, ref lockFlag);
                            m_ConnectHandle = d;
                        }
                        finally
                        {
                            if (lockFlag)
                            {
                                Monitor.Exit(m_ConnectHandleLock);
                            }
                        }
                        if (action != null)
                        {
                            action(true);
                        }
                    });
                    // The device handle is created and bound right away, before the TCP open
                    // notification, and the bool result is not used; success is reported only by
                    // the open callback.
                    if (KonNaDAPI.KanNaDHandleIsTrue(handle))
                    {
                        //创建设备对象
                        Init(handle);
                    }
                    else
                    {
                        // An invalid handle means creation failed immediately, so failure is
                        // reported synchronously and StartInit retries.
                        if (action != null)
                        {
                            action(false);
                        }
                    }
                }
                else
                {
                    // With a connection already open only a new device handle is created and
                    // bound, under the lock so the bind does not overlap a read or write on that
                    // connection.
                    bool result = false;
                    lockFlag = false;
                    try
                    {
                        Monitor.Enter(m_ConnectHandleLock, ref lockFlag);
                        result = Init(m_ConnectHandle);
                    }
                    finally
                    {
                        if (lockFlag)
                        {
                            Monitor.Exit(m_ConnectHandleLock);
                        }
                    }
                    if (action != null)
                    {
                        action(result);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a null m_DeviceObject reaching the address lookup, is
                // reported as failure so that StartInit tries again.
                TestHelper.OutputMsg("初始化网络通讯对象出错，原因：" + ex.Message);
                if (action != null)
                {
                    action(false);
                }
            }
            // Returns the newly created connection handle, or IntPtr.Zero when an existing
            // connection was reused or creation failed.
            return handle;
        }

        /// <summary>
        /// 通过连接句柄创建设备句柄
        /// </summary>
        /// <param name="connHandler"></param>
        /// <returns></returns>
        private bool Init(IntPtr connHandler)
        {
            // Registers the static close callback on the connection, creates a device handle,
            // hooks the static auto-upload callback to it and binds it to the connection. It
            // returns true as soon as a valid device handle exists, whatever the registration and
            // binding calls return; those codes are only logged.
            if (KonNaDAPI.KanNaDHandleIsTrue(connHandler))
            {
                int nThreadID = KonNaDAPI.KND_GetCurrentThread(-1);
                KonNaDAPI.SetOnTcpSocketClose(connHandler, s_tcpClose, IntPtr.Zero, nThreadID);
                // CreateDeviceHandle receives IntPtr.Zero rather than connHandler; the connection
                // is attached afterwards by BindDeviceAndConnect.
                m_DeviceHandle = CreateDeviceHandle(m_DeviceObject, IntPtr.Zero);
                if (KonNaDAPI.KanNaDHandleIsTrue(m_DeviceHandle))
                {
                    TestHelper.OutputMsg(string.Format("创建网络设备对象:{0} 设备IP：{1} 设备名称：{2} 设备地址：{3}", m_DeviceHandle.ToString(), m_DeviceObject.NetAddress, m_DeviceObject.FullName, m_DeviceObject.Address));
                    int setOk = KonNaDAPI.SetOnAutoSendRegisterValue(m_DeviceHandle, s_OnAutoSendRegValue, IntPtr.Zero, nThreadID, IntPtr.Zero);
                    int nret = KonNaDAPI.BindDeviceAndConnect(m_DeviceHandle, connHandler, 1);
                    // The option string is "A:" followed by the configured device address; for
                    // example address 3 gives "A:3".
                    string connectOpt = "A:" + m_DeviceObject.Address.ToString();
                    setOk = KonNaDAPI.SetConnectOptW(connHandler, connectOpt);
                    // Device identity details are looked up through a separate search connection
                    // so that GetNetworkDeviceInfo can return them later.
                    m_CurrentNetworkDeviceInfo = SearchNetworkDevice();
                    TestHelper.OutputMsg(string.Format("绑定网络通讯对象，设备名称：{0} 参数：{1} 结果[{2}][{3}]", m_DeviceObject.FullName, connectOpt, nret, setOk));

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 开始执行数据采集
        /// </summary>
        public override void StartCollectData(UiNameObject obj = null)
        {
            // The generation increment makes any earlier collection loop exit after its current
            // pass; the new loop captures the new value and runs while it stays current.
            m_CurrentIndex++;
            // A device object passed here is used only when none is bound yet; with neither,
            // nothing is started.
            if (m_DeviceObject == null)
            {
                m_DeviceObject = obj as UiModbusTcpDeviceBase;
            }
            if (m_DeviceObject != null)
            {
                bool bitAddressDataLock = false;
                try
                {
                    // Cached register bytes for bit points are cleared, so SetDevicePoint cannot
                    // build a bit write until this loop has read the register again.
                    Monitor.Enter(m_BitAddressDataLock, ref bitAddressDataLock);
                    m_BitAddressData.Clear();
                }
                finally
                {
                    if (bitAddressDataLock)
                    {
                        Monitor.Exit(m_BitAddressDataLock);
                    }
                }

                //后台线程执行数据采集处理
                string deviceIPAddress = m_DeviceObject.NetAddress;
                // The per-read timeout comes from ResponseTime with a floor of 10; for example 5
                // becomes 10.
                uint collectTimeout = (uint)m_DeviceObject.ResponseTime;
                if (collectTimeout < 10)
                {
                    collectTimeout = 10;
                }

                // The address option is set on the device handle before polling, and two device
                // types are forced to address 1 instead.
                KonNaDAPI.SetConnectOptW(m_DeviceHandle, "A:" + m_DeviceObject.Address);
                if (m_DeviceObject.DeviceType == 5893 ||
                    m_DeviceObject.DeviceType == 5898)
                {
                    KonNaDAPI.SetConnectOptW(m_DeviceHandle, "A:1");
                }

                TestHelper.OutputMsg(string.Format("开始采集数据，设备名称：{0} 命令块数量：{1} 设备地址：{2}", m_DeviceObject.FullName, m_CommandBlockInfoList.Count, m_DeviceObject.Address));
                // Collection runs on a pool thread for as long as this generation is current and
                // the object is not disposed; each pass reads all blocks, maps them to points,
                // reports, then sleeps.
                ThreadPool.QueueUserWorkItem((args) =>
                {
                    int nThreadID = KonNaDAPI.KND_GetCurrentThread(-1);
                    //获取采样频率
                    int collectInterval = 1000;
                    // The SamplingFrequency entry of the device's extended data gives the pause
                    // between passes in milliseconds, defaulting to 1000 with a floor of 10; for
                    // example 5 becomes 10.
                    if (!m_DeviceObject.ObjectExtData.ExtData_Get("SamplingFrequency", out collectInterval))
                    {
                        collectInterval = 1000;
                    }
                    if (collectInterval < 10)
                    {
                        collectInterval = 10;
                    }

                    int index = m_CurrentIndex;
                    // InitiativeUpload is read once when the loop starts, so a change only takes
                    // effect with a new StartCollectData.
                    bool isAutoUploadData = m_DeviceObject.InitiativeUpload;
                    // Holds this pass's successful block responses as (block, bytes) pairs for the
                    // mapping step; it is cleared at the start and end of each pass.
                    List<KeyValuePair<CommandBlockInfo, byte[]>> commandBlockInfo = new List<KeyValuePair<CommandBlockInfo, byte[]>>();
                    //命令执行失败的次数
                    int invokeFailCount = 0;
                    // invokeFailCount counts consecutive passes that found no command blocks or no
                    // valid device handle; it is reset whenever a pass reaches the read step.
                    while (index == m_CurrentIndex && !m_IsDisposed)
                    {
                        List<KeyValuePair<int, object>> devicePointValueList = new List<KeyValuePair<int, object>>();
                        bool commandLock = false;
                        try
                        {
                            // The command-block lock is held for the whole pass, device reads
                            // included, so GetDevicePointRelation waits for a pass to finish
                            // before swapping in new blocks.
                            Monitor.Enter(m_CommandBlockInfoListLock, ref commandLock);
                            TestHelper.OutputMsg(string.Format("开始采集数据，设备名称：{0} 设备IP：{1} 命令块数量：{2}", m_DeviceObject.FullName, deviceIPAddress, m_CommandBlockInfoList.Count));
                            if (m_CommandBlockInfoList != null && m_CommandBlockInfoList.Count > 0 && KonNaDAPI.KanNaDHandleIsTrue(m_DeviceHandle))
                            {
                                try
                                {
                                    //先获取所有命令块数据
                                    invokeFailCount = 0;
                                    commandBlockInfo.Clear();
                                    foreach (CommandBlockInfo item in m_CommandBlockInfoList)
                                    {
                                        //如果该命令块是支持主动上送的则无需主动采集，使用的时候直接使用上次采集的结果即可
                                        //无读取命令（遥信可能只有写命令）时无需读取
                                        if (item.ReadCommand == 0)
                                        {
                                            continue;
                                        }

                                        //优先处理可以主动上传数据的终端
                                        if (isAutoUploadData)
                                        {
                                            //只采集首次数据或非主动上传的数据
                                            if (!item.IsAutoUploadData || item.IsFirst)
                                            {

                                            }
                                            else
                                            {
                                                continue;
                                            }
                                        }
                                        int responseDataBytes = 0;
                                        //命令执行时实际的起始地址
                                        int actualStartAddress = item.StartAddress;
                                        int actualAddressCount = item.AddressCount;
                                        //超过1万则自动移除万位
                                        if (actualStartAddress > 10000)
                                        {
                                            // Example: 40001 % 10000 gives 1. Exactly 10000 is
                                            // left as is because the test is strictly greater; the
                                            // mapping step below still compares against the
                                            // configured StartAddress.
                                            actualStartAddress = actualStartAddress % 10000;
                                        }

                                        // The buffer holds two bytes per address; a coil or input
                                        // read that returns fewer bytes than this is expanded
                                        // below.
                                        byte[] responseData = new byte[actualAddressCount * 2];
                                        int nRetN = 0;
                                        bool connectIsLocked = false;
                                        try
                                        {
                                            // Each request holds m_ConnectHandleLock, so it never
                                            // overlaps a write from SetDevicePoint, a device bind
                                            // in Init or the closing of handles.
                                            Monitor.Enter(m_ConnectHandleLock, ref connectIsLocked);
                                            nRetN = KonNaDAPI.SyncModbusCmd(m_DeviceHandle, item.ReadCommand, actualStartAddress, actualAddressCount, responseData, responseData.Length, ref responseDataBytes, collectTimeout);
                                        }
                                        finally
                                        {
                                            if (connectIsLocked)
                                            {
                                                Monitor.Exit(m_ConnectHandleLock);
                                            }
                                        }
                                        //针对嵌材体温站，由于不会重新连接所以需要从第一个寄存器地址读取判断3G[0]-4G[1]型号
                                        if (m_DeviceObject.DeviceType == 5165 ||
                                            m_DeviceObject.DeviceType == 5150 ||
                                            m_DeviceObject.DeviceType == 5151)
                                        {
                                            // For these three device types, a read at address 1010
                                            // is reported to ServerCommunication as version type 1
                                            // when it succeeds and 0 when it fails.
                                            if (actualStartAddress == 1010)
                                            {
                                                int versionType = 0;
                                                if (nRetN == 0)
                                                {
                                                    versionType = 1;
                                                }
                                                ServerCommunication.Single.SetDeviceVersionType(m_DeviceObject, versionType);
                                            }
                                        }
                                        if (nRetN == 0)
                                        {
                                            TestHelper.OutputMsg(string.Format("网络读取寄存器数据成功 设备IP：{0} 命令：{1} 起始地址：{2} 地址个数：{3} 响应数据长度：{4}",
                                                deviceIPAddress, item.ReadCommand, actualStartAddress, actualAddressCount, responseDataBytes));
                                            // Clearing IsFirst on success means an auto-upload
                                            // block is not polled again once initiative upload is
                                            // on.
                                            item.IsFirst = false;

                                            if (item.ReadCommand == 1 || item.ReadCommand == 2)
                                            {
                                                // Coil and input reads return packed bits; when
                                                // fewer bytes come back than the two-per-address
                                                // buffer, they are expanded to one big-endian 16-bit
                                                // word per address, while a full-length response is
                                                // kept unchanged.
                                                if (responseDataBytes < responseData.Length)
                                                {
                                                    List<byte> bitType = new List<byte>();

                                                    string responseBit = "";
                                                    if (item.ConversionType == DataConversionType.ConversionMode_Word ||
                                                        item.ConversionType == DataConversionType.ConversionMode_BWord)
                                                    {
                                                        // For ConversionMode_Word and ConversionMode_BWord
                                                        // the received bytes are reversed before the bits
                                                        // are taken, so bit 0 then comes from the last byte
                                                        // received.
                                                        Array.Reverse(responseData, 0, responseDataBytes);
                                                    }

                                                    for (int i = 0; i < responseDataBytes; i++)
                                                    {
                                                        responseBit = Convert.ToString(responseData[i], 2).PadLeft(8, '0') + responseBit;//字符串（8）转为2进制
                                                    }

                                                    // Each byte goes in front of the bytes before it and
                                                    // bit i is read from the end of the binary string,
                                                    // so bit 0 is the lowest bit of the first byte. For
                                                    // example, bytes 05 00 give bits 1,0,1,0,… and the
                                                    // output words 00 01, 00 00, 00 01. Bits beyond the
                                                    // received data become 0.
                                                    for (int i = 0; i < actualAddressCount; i++)
                                                    {
                                                        UInt16 bitValue = 0;
                                                        if (responseBit.Length > i)
                                                        {
                                                            char bitChar = responseBit[responseBit.Length - 1 - i];
                                                            bitValue = Convert.ToUInt16(bitChar.ToString());
                                                        }
                                                        byte[] bitValueAry = BitConverter.GetBytes(bitValue);
                                                        Array.Reverse(bitValueAry);
                                                        bitType.AddRange(bitValueAry);
                                                    }
                                                    commandBlockInfo.Add(new KeyValuePair<CommandBlockInfo, byte[]>(item, bitType.ToArray()));
                                                    continue;
                                                }
                                                else
                                                {
                                                    commandBlockInfo.Add(new KeyValuePair<CommandBlockInfo, byte[]>(item, responseData));
                                                }

                                            }
                                            else
                                            {
                                                commandBlockInfo.Add(new KeyValuePair<CommandBlockInfo, byte[]>(item, responseData));
                                            }
                                        }
                                        else
                                        {
                                            TestHelper.OutputMsg(string.Format("网络读取寄存器数据失败，错误码：{0} 设备IP：{1} 命令：{2} 起始地址：{3} 地址个数：{4}", nRetN.ToString("X"), deviceIPAddress, item.ReadCommand, actualStartAddress, actualAddressCount));
                                        }


                                    }
                                    //再从命令块响应结果中获取设备点设置值，提高间接访问效果
                                    bool devicePointRelationLock = false;
                                    try
                                    {
                                        // The relation lock is held for the whole mapping step, so
                                        // SetDevicePoint lookups wait until it ends. Each
                                        // configured point takes its bytes from the first block
                                        // with the same read command whose address range covers
                                        // it.
                                        Monitor.Enter(m_DevicePointRelationInfoListLock, ref devicePointRelationLock);

                                        //检查不同命令块中是否用相同起始地址的位
                                        Dictionary<int, byte[]> bitAddressData = new Dictionary<int, byte[]>();
                                        // bitAddressData is a per-pass cache, so several bit
                                        // points on the same register use one slice of the
                                        // response.
                                        foreach (var item in m_DevicePointRelationInfoList)
                                        {
                                            byte[] deviceBytes = null;
                                            foreach (var single in commandBlockInfo)
                                            {
                                                // Containment example: a point at 105 with 2
                                                // addresses fits a block at 100 with 10 addresses,
                                                // because 105 >= 100 and 107 <= 110.
                                                if (item.Value.StartAddress >= single.Key.StartAddress &&
                                                    item.Value.ReadCommand == single.Key.ReadCommand &&
                                                    (item.Value.StartAddress + item.Value.AddressCount) <= (single.Key.StartAddress + single.Key.AddressCount))
                                                {
                                                    //相同的位地址只截取一次
                                                    if (item.Value.Bit > 0)
                                                    {
                                                        // A later bit point on an already sliced register
                                                        // copies the cached bytes and stops searching the
                                                        // blocks.
                                                        if (bitAddressData.ContainsKey(item.Value.StartAddress))
                                                        {
                                                            byte[] tmp = bitAddressData[item.Value.StartAddress];
                                                            deviceBytes = new byte[tmp.Length];
                                                            Array.Copy(tmp, deviceBytes, deviceBytes.Length);
                                                            break;
                                                        }
                                                    }

                                                    // Offsets and lengths are two bytes per address: in
                                                    // the 100/105 example the slice starts at byte 10
                                                    // and is 4 bytes long.
                                                    int startIndex = (item.Value.StartAddress - single.Key.StartAddress) * 2;
                                                    int dataLength = item.Value.AddressCount * 2;
                                                    // A response too short for the slice leaves
                                                    // deviceBytes null, so this point is skipped for the
                                                    // pass.
                                                    if (single.Value.Length < startIndex + dataLength)
                                                    {
                                                        //长度不符的时候可能是没有实际配置的点
                                                        break;
                                                    }

                                                    deviceBytes = new byte[dataLength];
                                                    Array.Copy(single.Value, startIndex, deviceBytes, 0, deviceBytes.Length);

                                                    //此位地址相关指令块数据都已经获得，可以缓存
                                                    if (item.Value.Bit > 0)
                                                    {
                                                        // The copy kept in m_BitAddressData is taken before
                                                        // the Word/BWord reordering below, and
                                                        // SetDevicePoint later changes one bit of it to
                                                        // write a bit point.
                                                        byte[] bitTmp = new byte[deviceBytes.Length];
                                                        Array.Copy(deviceBytes, bitTmp, bitTmp.Length);
                                                        bitAddressData.Add(item.Value.StartAddress, bitTmp);

                                                        bool bitAddLock = false;
                                                        try
                                                        {
                                                            Monitor.Enter(m_BitAddressDataLock, ref bitAddLock);
                                                            if (m_BitAddressData.ContainsKey(item.Value.StartAddress))
                                                            {
                                                                m_BitAddressData[item.Value.StartAddress] = bitTmp;
                                                            }
                                                            else
                                                            {
                                                                m_BitAddressData.Add(item.Value.StartAddress, bitTmp);
                                                            }
                                                        }
                                                        finally
                                                        {
                                                            if (bitAddLock)
                                                            {
                                                                Monitor.Exit(m_BitAddressDataLock);
                                                            }
                                                        }
                                                    }

                                                    break;
                                                }
                                            }

                                            if (deviceBytes != null)
                                            {
                                                // ConversionMode_Word swaps the two bytes of each
                                                // register and ConversionMode_BWord reverses the
                                                // whole slice. Example with two registers 12 34 56
                                                // 78: Word gives 34 12 78 56, BWord gives 78 56 34
                                                // 12.
                                                if (item.Value.ConversionType == DataConversionType.ConversionMode_Word)
                                                {
                                                    for (int i = 0; i < item.Value.AddressCount; i++)
                                                    {
                                                        Array.Reverse(deviceBytes, i * 2, 2);
                                                    }
                                                }
                                                else if (item.Value.ConversionType == DataConversionType.ConversionMode_BWord)
                                                {
                                                    Array.Reverse(deviceBytes, 0, item.Value.AddressCount * 2);
                                                }

                                                int indexTmp = 0;
                                                // indexTmp starts at 0 for each point, and the
                                                // point's type, byte length and Ratio are passed to
                                                // the decoder; a null result leaves the point out.
                                                object value = DeviceDataParse.BytesToObject(deviceBytes, item.Value.AddressCount * 2, ref indexTmp, item.Value.DevicePointType, false, item.Value.Ratio);
                                                if (value != null)
                                                {
                                                    // Bit points report only one bit: the value is
                                                    // printed as a 32-digit binary string and Bit counts
                                                    // from 1 at the right end, so a value of 6 gives 0
                                                    // for Bit 1 and 1 for Bit 2. Values that do not
                                                    // convert to UInt32, such as negative or fractional
                                                    // ones, are skipped without a log line.
                                                    if (item.Value.Bit > 0)
                                                    {
                                                        try
                                                        {
                                                            //此处无法进行字符串获取第N个字符不知道的原因
                                                            string bits = Convert.ToString(Convert.ToUInt32(value.ToString()), 2).PadLeft(32, '0');
                                                            if (bits.Length >= item.Value.Bit)
                                                            {
                                                                devicePointValueList.Add(new KeyValuePair<int, object>(item.Key, Convert.ToInt32(bits[bits.Length - item.Value.Bit].ToString())));
                                                            }
                                                        }
                                                        catch
                                                        {

                                                        }

                                                    }
                                                    else
                                                    {
                                                        devicePointValueList.Add(new KeyValuePair<int, object>(item.Key, value));
                                                    }

                                                }

                                            }
                                        }

                                        //释放位地址切割出来的条目
                                        bitAddressData.Clear();
                                        commandBlockInfo.Clear();
                                    }
                                    finally
                                    {
                                        if (devicePointRelationLock)
                                        {
                                            Monitor.Exit(m_DevicePointRelationInfoListLock);
                                        }
                                    }

                                    TestHelper.OutputMsg(string.Format("结束采集数据，设备名称：{0} 设备IP：{1} 设备点数量：{2}", m_DeviceObject.FullName, deviceIPAddress, devicePointValueList.Count));
                                    // A pass that maps no values, for example because every read
                                    // failed, is treated as a lost connection: listeners get the
                                    // empty failure list and OnTcpClose closes both handles and
                                    // either reconnects or raises DeviceDisconnected. OnTcpClose
                                    // also increments m_CurrentIndex, so this loop ends after its
                                    // sleep.
                                    if (devicePointValueList.Count == 0)
                                    {
                                        //此处为了处理主动断开网线，长时间无法监浏览设备断开
                                        ReceivedDevicePointArgs e = new ReceivedDevicePointArgs();
                                        e.DeviceNameObject = m_DeviceObject;
                                        e.DevicePointValueList = new List<KeyValuePair<int, object>>();
                                        ReceivedDevicePointData(e);

                                        OnTcpClose(m_ConnectHandle, IntPtr.Zero);
                                    }
                                    else
                                    {
                                        // Marking the device online means OnTcpClose's reconnect
                                        // branch, which sends its failure list only when this flag
                                        // is false, will not repeat the notice.
                                        m_LastOnlineStatus = true;
                                        if (ReceivedDevicePointData != null)
                                        {
                                            ReceivedDevicePointArgs e = new ReceivedDevicePointArgs();
                                            e.DeviceNameObject = m_DeviceObject;
                                            e.DevicePointValueList = devicePointValueList;
                                            ReceivedDevicePointData(e);
                                        }

                                    }
                                }
                                catch (Exception ex)
                                {
                                    TestHelper.OutputMsg("采集数据出错：" + ex.ToString());
                                }
                            }
                            else
                            {
                                // After ten such passes in a row, with the sampling interval
                                // between them, a reconnect is started; StartInit's generation
                                // increment ends this loop, and a successful reconnect starts a
                                // new one.
                                invokeFailCount++;
                                if (invokeFailCount >= 10)
                                {
                                    //主动重新建立连接
                                    StartInit((initResult) =>
                                    {
                                        if (initResult && !m_IsDisposed)
                                        {
                                            StartCollectData();
                                        }
                                    });
                                }
                            }

                        }
                        finally
                        {
                            if (commandLock)
                            {
                                Monitor.Exit(m_CommandBlockInfoListLock);
                            }
                        }
                        // The sleep is outside the command-block lock, so configuration changes
                        // and writes can go ahead between passes.
                        Thread.Sleep(collectInterval);
                    }
                    commandBlockInfo.Clear();
                });
            }
        }

        /// <summary>
        /// 释放连接句柄对象
        /// </summary>
        public override void Dispose()
        {
            try
            {
                // The generation increment and m_IsDisposed together stop the collection loop, the
                // StartInit retry loop, the close handling and the open and auto-upload callbacks;
                // the handles are then unregistered and closed under the connection lock in the
                // same order as in OnTcpClose.
                m_CurrentIndex++;
                m_IsDisposed = true;
                string deviceIPAddress = "";
                if (m_DeviceObject != null)
                {
                    deviceIPAddress = m_DeviceObject.NetAddress;
                }
                bool isLocked = false;
                try
                {
                    Monitor.Enter(m_ConnectHandleLock, ref isLocked);
                    if (KonNaDAPI.KanNaDHandleIsTrue(m_ConnectHandle))
                    {
                        FN_lpOnTcpOpen onTcpOpenEvent = null;
                        s_TcpOpenEventList.TryRemove(m_ConnectHandle, out onTcpOpenEvent);
                        FN_lpOnTcpClose onTcpCloseEvent = null;
                        s_TcpCloseEventList.TryRemove(m_ConnectHandle, out onTcpCloseEvent);

                        TestHelper.OutputMsg(string.Format("关闭网络设备通讯对象:{0} 设备IP：{1}", m_ConnectHandle.ToString(), deviceIPAddress));
                        KonNaDAPI.CloseKndHandle(m_ConnectHandle);
                        m_ConnectHandle = IntPtr.Zero;
                    }

                    if (KonNaDAPI.KanNaDHandleIsTrue(m_DeviceHandle))
                    {
                        FN_lpOnAutoSendRegValue onAutoSendRegValueEvent = null;
                        s_AutoSendRegValueEventList.TryRemove(m_DeviceHandle, out onAutoSendRegValueEvent);
                        TestHelper.OutputMsg(string.Format("关闭网络设备对象:{0} 设备IP：{1}", m_DeviceHandle.ToString(), deviceIPAddress));
                        KonNaDAPI.CloseKndHandle(m_DeviceHandle);
                        m_DeviceHandle = IntPtr.Zero;
                    }
                }
                finally
                {
                    if (isLocked)
                    {
                        Monitor.Exit(m_ConnectHandleLock);
                    }
                }

                TestHelper.OutputMsg("释放采集对象，设备IP：" + deviceIPAddress);
                NetWorkServerCommunication.DisposeClientCommunication(this);

                //通知所有点采集失败
                if (ReceivedDevicePointData != null)
                {
                    ReceivedDevicePointArgs e = new ReceivedDevicePointArgs();
                    e.DeviceNameObject = m_DeviceObject;
                    e.DevicePointValueList = new List<KeyValuePair<int, object>>();
                    ReceivedDevicePointData(e);
                }
                bool bitAddressDataLock = false;
                try
                {
                    Monitor.Enter(m_BitAddressDataLock, ref bitAddressDataLock);
                    // With the bit cache cleared, no bit write can be built from data read before
                    // disposal.
                    m_BitAddressData.Clear();
                }
                finally
                {
                    if (bitAddressDataLock)
                    {
                        Monitor.Exit(m_BitAddressDataLock);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors during release are logged rather than rethrown.
                TestHelper.OutputMsg("释放TCP通讯对象出错，原因：" + ex.Message);
            }
        }

        /// <summary>
        /// 设置单个设备点值
        /// </summary>
        /// <param name="devicePointIndex"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override bool SetDevicePoint(int devicePointIndex, object value)
        {
            // Writes one point and returns true only when the device accepts the write. A null
            // value, an unknown index, a point with no write command, no model configuration, no
            // encodable data, disposal or an invalid connection all give false.
            if (value == null)
            {
                return false;
            }
            bool result = false;
            DevicePointRelationInfo info = null;
            bool relationLock = false;
            try
            {
                // The relation entry is looked up under its lock and used after the lock is
                // released, so the lock is not held during device I/O.
                Monitor.Enter(m_DevicePointRelationInfoListLock, ref relationLock);
                if (!m_DevicePointRelationInfoList.TryGetValue(devicePointIndex, out info))
                {
                    info = null;
                }
            }
            finally
            {
                if (relationLock)
                {
                    Monitor.Exit(m_DevicePointRelationInfoListLock);
                }
            }
            if (info != null)
            {
                //除只读外都可写
                if (info.WriteMultipleCommand > 0 || info.WriteSingleCommand > 0)
                {
                    // The model configuration is needed for the write-protection command and data
                    // used below; without it nothing is written.
                    DevicePointConfigInfo devicePointInfo = DevicePointConfigManager.Single.GetDevicePointConfigInfo(m_DeviceObject.DeviceType);
                    if (devicePointInfo != null)
                    {
                        byte[] writeData = null;
                        //有位地址需要构建位地址值
                        if (info.Bit > 0)
                        {
                            // A bit point needs the whole register as last read by the collection
                            // loop; without cached bytes writeData stays null and the call returns
                            // false, and a value that is not an integer is swallowed the same way.
                            try
                            {
                                //获取位地址所在的完整数据
                                byte[] bitData = null;
                                bool bitLock = false;
                                try
                                {
                                    Monitor.Enter(m_BitAddressDataLock, ref bitLock);
                                    if (!m_BitAddressData.TryGetValue((int)info.StartAddress, out bitData))
                                    {
                                        bitData = null;
                                    }
                                }
                                finally
                                {
                                    if (bitLock)
                                    {
                                        Monitor.Exit(m_BitAddressDataLock);
                                    }
                                }

                                if (bitData != null)
                                {
                                    // Bit is counted from 1 on the point, so Bit - 1 is passed to
                                    // SetBit, and any nonzero integer value sets the bit.
                                    writeData = SetBit(bitData, info.Bit - 1, Convert.ToBoolean(Convert.ToInt32(value.ToString())));
                                }
                            }
                            catch
                            {
                            }

                        }
                        else
                        {
                            // Other points are encoded by ObjectToBytes from the point's type, a
                            // length of AddressCount * 2 bytes and its Ratio.
                            writeData = DeviceDataParse.ObjectToBytes(value, info.DevicePointType, false, info.AddressCount * 2, info.Ratio);
                        }

                        if (writeData == null)
                        {
                            return false;
                        }

                        int responseDataBytes = 0;
                        //命令执行时实际的起始地址
                        int actualStartAddress = info.StartAddress;
                        //超过1万则自动移除万位
                        if (actualStartAddress > 10000)
                        {
                            // Same address folding as the read loop: above 10000 only the
                            // remainder modulo 10000 is sent.
                            actualStartAddress = actualStartAddress % 10000;
                        }

                        // The Word and BWord byte orders used for reading are applied to the
                        // encoded bytes of non-bit values before they are fitted to the register
                        // length.
                        if (writeData.Length > 1 && info.Bit == 0)
                        {
                            if (info.ConversionType == DataConversionType.ConversionMode_Word)
                            {
                                for (int i = 0; i < writeData.Length; i += 2)
                                {
                                    if (writeData.Length > i + 1)
                                    {
                                        Array.Reverse(writeData, i, 2);
                                    }
                                }
                            }
                            else if (info.ConversionType == DataConversionType.ConversionMode_BWord)
                            {
                                Array.Reverse(writeData);
                            }
                        }

                        // The payload is always AddressCount * 2 bytes: longer data is cut,
                        // shorter data is zero-padded at the end. Example: AddressCount 2 with 2
                        // encoded bytes gives those 2 bytes followed by 00 00.
                        byte[] actualWriteData = new byte[info.AddressCount * 2];
                        if (writeData.Length >= actualWriteData.Length)
                        {
                            Array.Copy(writeData, actualWriteData, actualWriteData.Length);
                        }
                        else
                        {
                            Array.Copy(writeData, actualWriteData, writeData.Length);
                            // For AI_INT values shorter than the register length, the Word or
                            // BWord reordering is applied again to the padded buffer.
                            if (info.DevicePointType == FieldType.AI_INT && actualWriteData.Length > 1 && info.Bit == 0)
                            {
                                if (info.ConversionType == DataConversionType.ConversionMode_Word)
                                {
                                    for (int i = 0; i < actualWriteData.Length; i += 2)
                                    {
                                        if (actualWriteData.Length > i + 1)
                                        {
                                            Array.Reverse(actualWriteData, i, 2);
                                        }
                                    }
                                }
                                else if (info.ConversionType == DataConversionType.ConversionMode_BWord)
                                {
                                    Array.Reverse(actualWriteData);
                                }
                            }
                        }
                        // The write timeout has a floor of 100 and is doubled for write calls,
                        // while the read-back uses it undoubled; for example ResponseTime 50
                        // becomes 100, so writes wait 200.
                        uint outTimeout = (uint)m_DeviceObject.ResponseTime;
                        if (outTimeout < 100)
                        {
                            outTimeout = 100;
                        }
                        // Disposal and the connection handle are checked before the lock is taken;
                        // the lock then covers the whole sequence of protection write, point write
                        // and read-back.
                        if (m_IsDisposed || !KonNaDAPI.KanNaDHandleIsTrue(m_ConnectHandle))
                        {
                            return false;
                        }
                        bool connectLock = false;
                        try
                        {
                            Monitor.Enter(m_ConnectHandleLock, ref connectLock);

                            int nret = 0;

                            // For write-protected points the model's protection command and data
                            // are sent first; a nonzero result is only logged and the point write
                            // follows either way.
                            if (info.IsWriteProtection)
                            {
                                if (devicePointInfo.WriteProtectionAddress > 0 && devicePointInfo.WriteProtectionAddressCount > 0 && devicePointInfo.WriteProtectionCommand > 0
                                && devicePointInfo.WriteProtectionData != null)
                                {
                                    // A copy of the configured protection data is sent, so the
                                    // configured array itself is not handed to the native call.
                                    byte[] writePortectionData = new byte[devicePointInfo.WriteProtectionData.Length];
                                    Array.Copy(devicePointInfo.WriteProtectionData, writePortectionData, writePortectionData.Length);
                                    nret = KonNaDAPI.SyncModbusCmd(m_DeviceHandle, devicePointInfo.WriteProtectionCommand,
                                     devicePointInfo.WriteProtectionAddress, devicePointInfo.WriteProtectionAddressCount,
                                      writePortectionData, writePortectionData.Length, ref responseDataBytes, outTimeout * 2);
                                    if (nret != 0)
                                    {
                                        TestHelper.OutputMsg("写保护寄存器返回结果：" + nret);
                                    }
                                }
                            }

                            // Coil points, with function 15 or 5, send one byte parsed from the
                            // value's text rather than the encoded payload.
                            if (info.WriteMultipleCommand == 15
                                || info.WriteSingleCommand == 5)
                            {
                                byte bitValue = 0;
                                nret = 65543;   // no byte in the value: nothing is sent, so the write fails
                                if (Byte.TryParse(value.ToString(), out bitValue))
                                {
                                    if (info.WriteSingleCommand == 5)
                                    {
                                        actualWriteData = new byte[] { bitValue };
                                        nret = KonNaDAPI.SyncModbusCmd(m_DeviceHandle, info.WriteSingleCommand, actualStartAddress, (int)info.AddressCount, actualWriteData, actualWriteData.Length, ref responseDataBytes, outTimeout * 2);
                                    }
                                    else
                                    {
                                        byte bitMaxValue = 0;
                                        // For function 15 the byte becomes 0 minus the value,
                                        // wrapped to a byte: 1 gives 0xFF and 0 stays 0.
                                        bitValue = (byte)(bitMaxValue - bitValue);
                                        actualWriteData = new byte[] { bitValue };
                                        nret = KonNaDAPI.SyncModbusCmd(m_DeviceHandle, info.WriteMultipleCommand, actualStartAddress, (int)info.AddressCount, actualWriteData, actualWriteData.Length, ref responseDataBytes, outTimeout * 2);
                                    }
                                }
                            }
                            else
                            {
                                // Other points are sent with WriteMultipleCommand and the fitted
                                // payload.
                                nret = KonNaDAPI.SyncModbusCmd(m_DeviceHandle, info.WriteMultipleCommand, actualStartAddress, (int)info.AddressCount, actualWriteData, actualWriteData.Length, ref responseDataBytes, outTimeout * 2);
                            }

                            TestHelper.OutputMsg(string.Format("设置点索引：{0} 点值：{1} 结果：{2}", devicePointIndex, value.ToString(), nret));
                            if (nret == 0)
                            {
                                result = true;
                                //如果该遥控点不会主动上传数据才进行回读，否则可能会导致其他设备点值无法读取问题
                                if (!info.IsAutoUploadData)
                                {
                                    // After a successful write, points that do not push their own
                                    // values are read back after a 100 ms pause, and the fresh
                                    // value is reported decoded the same way as in the collection
                                    // loop.
                                    Thread.Sleep(100);
                                    DateTime nDate = DateTime.Now;
                                    actualWriteData = new byte[info.AddressCount * 2];
                                    // The read-back reuses actualWriteData as its receive buffer,
                                    // and its outcome does not change the return value, which is
                                    // already true.
                                    nret = KonNaDAPI.SyncModbusCmd(m_DeviceHandle, info.ReadCommand, actualStartAddress, (int)info.AddressCount, actualWriteData, actualWriteData.Length, ref responseDataBytes, outTimeout);
                                    TimeSpan span = DateTime.Now - nDate;
                                    TestHelper.OutputMsg(string.Format("设置后重新读取点值耗时：{0} 结果：{1}", span.TotalMilliseconds, nret.ToString("X")));
                                    if (nret == 0 && responseDataBytes > 0)
                                    {
                                        // Only the bytes actually received are copied out for
                                        // decoding.
                                        byte[] deviceBytes = new byte[responseDataBytes];
                                        Array.Copy(actualWriteData, 0, deviceBytes, 0, deviceBytes.Length);
                                        if (deviceBytes.Length > 1)
                                        {
                                            if (info.ConversionType == DataConversionType.ConversionMode_Word)
                                            {
                                                for (int i = 0; i < info.AddressCount; i++)
                                                {
                                                    Array.Reverse(deviceBytes, i * 2, 2);
                                                }
                                            }
                                            else if (info.ConversionType == DataConversionType.ConversionMode_BWord)
                                            {
                                                Array.Reverse(deviceBytes, 0, info.AddressCount * 2);
                                            }
                                        }
                                        List<KeyValuePair<int, object>> devicePointValueList = new List<KeyValuePair<int, object>>();
                                        int indexTmp = 0;
                                        object deviceValue = DeviceDataParse.BytesToObject(deviceBytes, info.AddressCount * 2, ref indexTmp, info.DevicePointType, false, info.Ratio);
                                        if (deviceValue != null)
                                        {
                                            // Bit points report only the selected bit, counted
                                            // from 1 at the right of the 32-digit binary string;
                                            // values that do not convert to UInt32 are skipped.
                                            if (info.Bit > 0)
                                            {
                                                try
                                                {

                                                    //此处无法进行字符串获取第N个字符不知道的原因
                                                    string bits = Convert.ToString(Convert.ToUInt32(deviceValue.ToString()), 2).PadLeft(32, '0');
                                                    if (bits.Length >= info.Bit)
                                                    {
                                                        devicePointValueList.Add(new KeyValuePair<int, object>(info.Index, Convert.ToInt32(bits[bits.Length - info.Bit].ToString())));
                                                    }
                                                }
                                                catch
                                                {
                                                }

                                            }
                                            else
                                            {
                                                devicePointValueList.Add(new KeyValuePair<int, object>(info.Index, deviceValue));
                                            }

                                            if (ReceivedDevicePointData != null)
                                            {
                                                ReceivedDevicePointArgs args = new ReceivedDevicePointArgs();
                                                args.DeviceNameObject = m_DeviceObject;
                                                args.DevicePointValueList = devicePointValueList;
                                                ReceivedDevicePointData(args);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                //写入数据失败不通知设点点结果
                                result = false;
                                TestHelper.OutputMsg(string.Format("写寄存器{0}返回结果：{1}", actualStartAddress, nret.ToString("X")));
                            }
                        }
                        finally
                        {
                            if (connectLock)
                            {
                                Monitor.Exit(m_ConnectHandleLock);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 获取子设备寄存器地址偏移
        /// </summary>
        /// <returns></returns>
        public override ushort GetSubDeviceAddressOffset()
        {
            // Returns the stored offset, which starts at 0.
            return m_SubAddressOffset;
        }

        /// <summary>
        /// 获取当前网络设备信息
        /// </summary>
        /// <param name="deviceInfo"></param>
        /// <returns></returns>
        public bool GetNetworkDeviceInfo(ref SearchNetworkDeviceInfo deviceInfo)
        {
            // Fills deviceInfo only when the last search found a device, judged by a non-null MAC
            // array and a nonzero model; otherwise deviceInfo is left as passed in and false is
            // returned.
            bool result = false;
            try
            {
                if (m_CurrentNetworkDeviceInfo.byMac != null && m_CurrentNetworkDeviceInfo.dwModel != 0)
                {
                    deviceInfo = m_CurrentNetworkDeviceInfo;
                    result = true;
                }
            }
            catch
            {
            }
            return result;
        }

        #endregion



        #region 辅助函数

        /// <summary>
        /// 搜索本次连接的网络设备信息
        /// </summary>
        /// <returns></returns>
        private SearchNetworkDeviceInfo SearchNetworkDevice()
        {
            // Reads the current connection's details into a 300-byte buffer, opens a separate
            // connection to the same IP on a fixed port, asks for one device with a limit argument
            // of 1000 and closes that connection again. Any failure or exception returns a
            // default-initialized info.
            SearchNetworkDeviceInfo info = new SearchNetworkDeviceInfo();
            try
            {
                int length = Marshal.SizeOf(typeof(TcpConnectW));
                byte[] sTcpConnectW = new byte[300];
                int nRetList = KonNaDAPI.GetHandleInfoW(m_ConnectHandle, sTcpConnectW, 300, 1);
                // A zero return from GetHandleInfoW is treated as failure; any other value lets
                // the buffer be parsed as a TcpConnectW structure.
                if (nRetList != 0)
                {
                    TcpConnectW ptcp = (TcpConnectW)DeviceDataParse.BytesToStruct(sTcpConnectW, typeof(TcpConnectW));
                    IntPtr nhSearch = KonNaDAPI.CreateTcpConnectW(ptcp.m_szIp, 21678, 0, null, IntPtr.Zero, 0, null, IntPtr.Zero, 0);
                    if (KonNaDAPI.KanNaDHandleIsTrue(nhSearch))
                    {
                        SearchNetworkDeviceInfo[] deviceInfoList = new SearchNetworkDeviceInfo[1];
                        int OkNum = KonNaDAPI.C2000_SearchNetworkDevice(nhSearch, deviceInfoList, 1, 1000);
                        // The search handle is closed right after the search, before its result is
                        // checked.
                        KonNaDAPI.CloseKndHandle(nhSearch);
                        if (OkNum > 0)
                        {
                            info = deviceInfoList[0];
                        }
                    }
                }
            }
            catch
            {

            }
            return info;
        }

        /// <summary>
        /// 获取设备寄存器点配置
        /// </summary>
        private void GetDevicePointRelation()
        {
            // The point table is cleared under its lock and then replaced by a new dictionary from
            // the configuration manager. With no device object or no model configuration the table
            // stays empty while the previous command blocks remain in place.
            lock (m_DevicePointRelationInfoListLock)
            {
                m_DevicePointRelationInfoList.Clear();
            }

            if (m_DeviceObject != null)
            {
                try
                {
                    //取得设备点配置关系
                    DevicePointConfigInfo config = DevicePointConfigManager.Single.GetDevicePointConfigInfo(m_DeviceObject.DeviceType);
                    if (config != null)
                    {
                        //设置设备点关系
                        m_DevicePointRelationInfoList = DevicePointConfigManager.Single.GetDevicePointRelationInfoList(config);
                        TestHelper.OutputMsg(string.Format("获取到设备点数量：{0} 型号：{1}", m_DevicePointRelationInfoList.Count, config.ModelId));

                        //处理命令块
                        lock (m_CommandBlockInfoListLock)
                        {
                            // The blocks must carry StartAddress, AddressCount and ReadCommand
                            // values that cover their points, because the collection loop's
                            // mapping step finds a point's bytes only through those three fields.
                            m_CommandBlockInfoList = GetCommandBlockInfoList(m_DevicePointRelationInfoList);
                        }

                    }
                }
                catch (Exception ex)
                {
                    TestHelper.OutputMsg("读取设备点配置失败，原因：" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 根据IP或主机名获取IP
        /// </summary>
        /// <returns></returns>
        private string GetIPAddressFromIPOrHost(string ipOrHost)
        {
            // Returns ipOrHost itself when it already parses as an address or when resolution
            // fails; for a host name it takes, in DNS order, the first address that is not IPv6
            // link-local, multicast, site-local or Teredo, which may be IPv4 or a global IPv6
            // address.
            string result = ipOrHost;
            try
            {
                IPAddress tmpIP = null;
                if (IPAddress.TryParse(ipOrHost, out tmpIP))
                {
                    result = tmpIP.ToString();
                }
                else
                {
                    IPHostEntry entry = Dns.GetHostEntry(ipOrHost);
                    if (entry != null && entry.AddressList != null && entry.AddressList.Length > 0)
                    {
                        foreach (IPAddress ip in entry.AddressList)
                        {
                            if (!ip.IsIPv6LinkLocal && !ip.IsIPv6Multicast && !ip.IsIPv6SiteLocal && !ip.IsIPv6Teredo)
                            {
                                result = ip.ToString();
                                break;
                            }
                        }

                    }
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// 创建连接对象
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        private IntPtr CreateConnectHandle(string ip, int port, Action<IntPtr> action)
        {
            // Creates a TCP connection handle whose open notification is routed to the instance
            // delegate m_tcpOpen. That delegate is registered under the new handle and, on the
            // first matching open, registers the close and auto-upload handlers and passes the
            // opened handle to action. An empty ip or a non-positive port returns IntPtr.Zero
            // without creating anything.
            IntPtr connectHandle = IntPtr.Zero;
            // isTcpOpen is captured by the delegate, so repeated open notifications for the same
            // handle are logged but not acted on.
            bool isTcpOpen = false;
            if (!string.IsNullOrWhiteSpace(ip) && port > 0)
            {
                string deviceName = "";
                if (m_DeviceObject != null)
                {
                    deviceName = m_DeviceObject.FullName;
                }
                //创建委托对象
                m_tcpOpen = new FN_lpOnTcpOpen((hAcceptConnect, hConnec, pParam) =>
                {
                    try
                    {
                        // After disposal an open notification only unregisters the open route and
                        // does nothing else.
                        if (m_IsDisposed)
                        {
                            FN_lpOnTcpOpen onTcpOpenEvent = null;
                            s_TcpOpenEventList.TryRemove(m_ConnectHandle, out onTcpOpenEvent);
                        }
                        else
                        {
                            // S_OnTcpOpen finds this delegate only after the AddOrUpdate below, so
                            // connectHandle has been assigned by the time this comparison runs.
                            if ((IntPtr)hConnec == connectHandle)
                            {
                                if (!isTcpOpen)
                                {
                                    TestHelper.OutputMsg(string.Format("创建网络设备通讯成功:{0} 设备IP：{1} 设备名称：{2}", connectHandle.ToString(), ip, deviceName));
                                    FN_lpOnTcpOpen onTcpOpenEvent = null;
                                    s_TcpOpenEventList.TryRemove(m_ConnectHandle, out onTcpOpenEvent);

                                    // The close handler is keyed by the connection handle; the
                                    // auto-upload handler is keyed by whatever m_DeviceHandle
                                    // holds when this notification is handled, a value that
                                    // Init(IntPtr) sets.
                                    m_TcpClose = new FN_lpOnTcpClose(OnTcpClose);
                                    s_TcpCloseEventList.AddOrUpdate(connectHandle, (key) =>
                                    {
                                        return m_TcpClose;
                                    }, (key, value) =>
                                    {
                                        return m_TcpClose;
                                    });

                                    m_AutoSendRegValueEvent = new FN_lpOnAutoSendRegValue(OnAutoSendRegValue);
                                    s_AutoSendRegValueEventList.AddOrUpdate(m_DeviceHandle, (key) =>
                                    {
                                        return m_AutoSendRegValueEvent;
                                    }, (key, value) =>
                                    {
                                        return m_AutoSendRegValueEvent;
                                    });
                                    isTcpOpen = true;
                                    if (action != null)
                                    {
                                        // action is Init's callback, which stores the handle as
                                        // m_ConnectHandle under the connection lock and reports
                                        // success to StartInit.
                                        action(hConnec);
                                    }
                                }
                                else
                                {
                                    TestHelper.OutputMsg(string.Format("网络打开通知已处理:{0} 设备IP：{1} 设备名称：{2}", connectHandle.ToString(), ip, deviceName));
                                }
                            }
                            else
                            {
                                TestHelper.OutputMsg(string.Format("网络打开通知句柄不匹配:{0}-{1} 设备IP：{2} 设备名称：{3}", connectHandle.ToString(), hConnec.ToString(), ip, deviceName));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        TestHelper.OutputMsg("处理连接打开回调出错，原因：" + ex.Message);
                    }
                });
                //创建连接对象
                int nThreadID = KonNaDAPI.KND_GetCurrentThread(-1);
                //创建后台连接对象
                connectHandle = KonNaDAPI.CreateTcpConnectW(ip, port, 0, s_tcpOpen, IntPtr.Zero, nThreadID, null, IntPtr.Zero, nThreadID);
                // The open delegate is registered only for a valid handle, and AddOrUpdate
                // replaces any entry still stored under the same handle value.
                if (KonNaDAPI.KanNaDHandleIsTrue(connectHandle))
                {
                    s_TcpOpenEventList.AddOrUpdate(connectHandle, (key) =>
                    {
                        return m_tcpOpen;
                    }, (key, value) =>
                    {
                        return m_tcpOpen;
                    });
                }
                TestHelper.OutputMsg(string.Format("创建网络设备通讯对象:{0} 设备IP：{1} 端口：{2} 设备名称：{3}", connectHandle.ToString(), ip, port, deviceName));
            }
            return connectHandle;
        }

        /// <summary>
        /// 创建设备对象
        /// </summary>
        /// <param name="deviceObject"></param>
        /// <param name="connectHandle"></param>
        /// <returns></returns>
        private IntPtr CreateDeviceHandle(UiModbusTcpDeviceBase deviceObject, IntPtr connectHandle)
        {
            // CommunicateType 0 creates a network device identified by its MAC text, any other
            // value a device created by CreateSerialPortDevice with deviceObject.Address; a null
            // device object returns IntPtr.Zero.
            IntPtr deviceHandle = IntPtr.Zero;
            if (deviceObject != null)
            {
                if (deviceObject.CommunicateType == 0)
                {
                    // Only the first six bytes of BitConverter.GetBytes(MACAddress) are used,
                    // which on a little-endian host are the low-order bytes of the number.
                    byte[] macByte = new byte[6];
                    byte[] macAllByte = BitConverter.GetBytes(deviceObject.MACAddress);
                    Array.Copy(macAllByte, macByte, macByte.Length);
                    string macStr = DeviceDataParse.BytesToMACString(macByte);
                    deviceHandle = KonNaDAPI.CreateNetworkDeviceW(deviceObject.DeviceType, connectHandle, macStr);
                }
                else
                {
                    deviceHandle = KonNaDAPI.CreateSerialPortDevice(deviceObject.DeviceType, deviceObject.Address, connectHandle);
                }
            }
            return deviceHandle;
        }
        #endregion
    }
}
