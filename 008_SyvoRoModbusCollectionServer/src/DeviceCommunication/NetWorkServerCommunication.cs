/*
 * Accepts TCP connections from devices on a listening port through the KonNaDAPI native layer and
 * keeps a process-wide table of connected devices. Init starts the listener with the OnTcpOpen and
 * OnTcpClose callbacks. For each new connection, OnTcpOpen reads the device's MAC over Modbus,
 * wraps the handle in a NetWorkClientCommunication and raises DeviceConnected. The handler's
 * result decides whether the client is disposed or searched for over TCP and then UDP and stored.
 * The static table, guarded by one lock, is shared by every instance and by the static lookup,
 * removal and listing methods, and OnTcpClose and Dispose remove entries from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VCom.Windows.Common;
using VCom.DeviceAPI;
using System.Net.NetworkInformation;


namespace SyvoRo.ModbusCollectionServer.DeviceCommunication
{
    /// <summary>
    /// 网络服务端通讯类
    /// </summary>
    public class NetWorkServerCommunication
    {
        /// <summary>
        /// 设备成功连接事件
        /// </summary>
        public event DeviceConnectedHander DeviceConnected;
        /// <summary>
        /// 设备断开连接事件
        /// </summary>
        public event Action<IntPtr> DeviceDisconnected;

        #region 字段
        /// <summary>
        /// TCP连接事件
        /// </summary>
        private FN_lpOnTcpOpen m_tcpOpen;
        /// <summary>
        /// TCP断开事件
        /// </summary>
        private FN_lpOnTcpClose m_tcpClose;
        /// <summary>
        /// 监听连接事件
        /// </summary>
        private FN_lpOnTcpOpen lpfn_OnListenOpen;
        /// <summary>
        /// 关闭监听连接事件
        /// </summary>
        private FN_lpOnTcpClose lpfn_OnListenClose;
        /// <summary>
        /// 监听句柄
        /// </summary>
        private IntPtr m_CurrentHandle = IntPtr.Zero;
        /// <summary>
        /// 当前网络设备通讯信息列表
        /// </summary>
        private static Dictionary<IntPtr, KeyValuePair< NetWorkClientCommunication, SearchNetworkDeviceInfo>> m_NetWorkCommunicationInfoList = new Dictionary<IntPtr, KeyValuePair<NetWorkClientCommunication, SearchNetworkDeviceInfo>>();
        /// <summary>
        /// 处理m_NetWorkCommunicationInfoList线程锁对象
        /// </summary>
        private static readonly object m_NetWorkCommunicationInfoListLock = new object();
        #endregion

        #region 构造方法
        /// <summary>
        /// 构造方法
        /// </summary>
        public NetWorkServerCommunication()
        {
            // The delegates are stored in fields so they stay reachable as long as this instance
            // does, and the garbage collector does not collect them while the native listener
            // still holds them as callbacks.
            this.m_tcpOpen = OnTcpOpen;
            this.m_tcpClose = OnTcpClose;
        }
        #endregion

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="port">端口号</param>
        public void Init(int port)
        {
            // The same thread id is passed for all four callback thread arguments, so every
            // listener callback is tied to the thread that called Init.
            int threadID = KonNaDAPI.KND_GetCurrentThread(-1);
            this.m_CurrentHandle = KonNaDAPI.CreateTcpListenW(port, this.lpfn_OnListenOpen, IntPtr.Zero, this.lpfn_OnListenClose, IntPtr.Zero,
                this.m_tcpOpen, IntPtr.Zero, this.m_tcpClose, IntPtr.Zero, "", threadID, threadID, threadID, threadID);
            // A zero handle is only logged, not thrown, so callers cannot tell success from
            // failure except through m_CurrentHandle, which Dispose also checks.
            if (m_CurrentHandle == IntPtr.Zero)
            {
                WelneTro.TestHelper.OutputMsg("TCP端口监听失败，端口号：" + port, true);
            }
            else
            {
                WelneTro.TestHelper.OutputMsg(string.Format("监听端口{0}成功，句柄：{1}", port, this.m_CurrentHandle), true);
            }
        }

        /// <summary>
        /// TCP连接事件
        /// </summary>
        /// <param name="hConnec"></param>
        /// <param name="pParam"></param>
        private void OnTcpOpen(IntPtr hListenConnect, IntPtr hConnec, IntPtr pParam)
        {
            try
            {
                // The 300-byte buffer is filled by the native layer and then marshalled into a
                // TcpConnectW struct to read the peer's IP and port.
                byte[] handleInfo = new byte[300];
                KonNaDAPI.GetHandleInfoW(hConnec, handleInfo, 300, 1);

                TcpConnectW port = (TcpConnectW)DeviceDataParse.BytesToStruct(handleInfo, typeof(TcpConnectW));

                WelneTro.TestHelper.OutputMsg(string.Format("收到设备连接，通讯句柄：{0} IP：{1} 端口：{2}", hConnec.ToInt32(), port.m_szIp, port.m_nPort), true);
                // A connection reported without a listen handle is closed at once and never
                // reaches the device table.
                if (hListenConnect == IntPtr.Zero)
                {
                    WelneTro.TestHelper.OutputMsg(string.Format("断开设备连接，通讯句柄：{0} 原因：监听句柄为空", hConnec.ToInt32()), true);
                    KonNaDAPI.CloseKndHandle(hConnec);
                    
                    return;
                }

                byte[] macBytes = null;
                // deviceInfo is filled by searching the device at its address in the NothingDevice
                // branch below; a device found there is kept under its MAC, otherwise the client is
                // disposed.
                SearchNetworkDeviceInfo deviceInfo = new SearchNetworkDeviceInfo();
                // The MAC is read over the new connection itself; without it the device cannot be
                // matched later by GetCommunication, so a null result closes the handle in the
                // else branch.
                macBytes = GetDeviceMACAddress(port.m_szIp, hConnec);
                
                if (macBytes != null)
                {
                    // The lock is held while DeviceConnected is raised. If the handler invokes the
                    // result callback synchronously on this thread, the table updates inside the
                    // lambda also run under it, because C# locks are reentrant.
                    lock (m_NetWorkCommunicationInfoListLock)
                    {
                        WelneTro.TestHelper.OutputMsg("开始执行DeviceConnected...", true);
                        //添加连接设备信息
                        NetWorkClientCommunication clientCommunication = new NetWorkClientCommunication(hConnec);

                        if (this.DeviceConnected != null)
                        {
                            // The third argument is a completion callback, and the handler's
                            // result decides what happens to clientCommunication:
                            // CommunicationInitFail disposes it, DeviceNotFound searches for the
                            // device and may store it, and any other result leaves it alone here.
                            this.DeviceConnected(clientCommunication, macBytes, (result) =>
                            {
                                WelneTro.TestHelper.OutputMsg("执行DeviceConnected结束，返回结果：" + result, true);
                                if (result == DeviceConnectedResult.CommunicationInitFail)
                                {
                                    clientCommunication.Dispose();
                                    WelneTro.TestHelper.OutputMsg("DeviceConnected初始化失败!", true);
                                }
                                else if (result == DeviceConnectedResult.DeviceNotFound)
                                {
                                    WelneTro.TestHelper.OutputMsg("DeviceConnected返回找不到设备!", true);
                                    // Any stale entry under this handle is removed first, because
                                    // Dictionary.Add would throw on a duplicate key.
                                    if (m_NetWorkCommunicationInfoList.ContainsKey(hConnec))
                                    {
                                        m_NetWorkCommunicationInfoList.Remove(hConnec);
                                    }


                                    // The || short-circuits, so the UDP broadcast search runs only
                                    // when the direct TCP search fails, and deviceInfo holds the
                                    // result of whichever search ran last.
                                    if (TCPSearchDevice(port.m_szIp, out deviceInfo) || UDPSearchDevice(port.m_szIp, out deviceInfo))
                                    {
                                        // This is the only place an entry is added to the table,
                                        // so only devices that reached the DeviceNotFound branch
                                        // and were then found by a search can be returned by
                                        // GetCommunication.
                                        m_NetWorkCommunicationInfoList.Add(hConnec, new KeyValuePair<NetWorkClientCommunication, SearchNetworkDeviceInfo>(clientCommunication, deviceInfo));
                                    }
                                    else
                                    {
                                        clientCommunication.Dispose();
                                    }

                                }
                            });
                        }
                        else
                        {
                            // Without a subscriber nothing would own the client, so it is disposed
                            // here. The raw connection handle is not closed in this branch.
                            clientCommunication.Dispose();
                            WelneTro.TestHelper.OutputMsg("未注册DeviceConnected事件!", true);
                        }
                    }
                }
                else
                {
                    KonNaDAPI.CloseKndHandle(hConnec);
                    WelneTro.TestHelper.OutputMsg( string.Format("收到[{0}]主动连接,但获取不到该设备的MAC地址!", port.m_szIp), true);
                }
            }
            catch(Exception ex)
            {
                // Any exception, including one from marshalling or the handler, closes the
                // connection so that a half-registered handle is not left open.
                WelneTro.TestHelper.OutputMsg("处理OnTcpOpen事件出错，原因:" + ex.Message, true);
                KonNaDAPI.CloseKndHandle(hConnec);
            }
        }

        private bool TCPSearchDevice(string deviceIPAddress, out SearchNetworkDeviceInfo deviceInfo)
        {
            bool result = false;
            deviceInfo = new SearchNetworkDeviceInfo();

            //打开网络搜索
            IntPtr hTcpSearchConnect = KonNaDAPI.CreateTcpConnectW(deviceIPAddress, 21678, 0, null, IntPtr.Zero, 0, null, IntPtr.Zero, 0);
            // The search connection is closed right after the single query, before its result is
            // checked, so no path leaks it.
            if (KonNaDAPI.DravaZoHandleIsTrue(hTcpSearchConnect))
            {
                SearchNetworkDeviceInfo[] deviceInfoArr = new SearchNetworkDeviceInfo[1];
                // Capacity 1 is enough here because the connection is made directly to the
                // device's own address, and the method returns true only when at least one record
                // comes back.
                int sendResult = KonNaDAPI.C2000_SearchNetworkDevice(hTcpSearchConnect, deviceInfoArr, 1, 1000);//搜索设备

                KonNaDAPI.CloseKndHandle(hTcpSearchConnect);

                if (sendResult > 0)
                {
                    deviceInfo = deviceInfoArr[0];

                    result = true;
                }

            }

            return result;
        }

        private bool UDPSearchDevice(string deviceIPAddress, out SearchNetworkDeviceInfo deviceInfo)
        {
            bool result = false;
            deviceInfo = new SearchNetworkDeviceInfo();

            var ipAddresses = GetAllIPAddress();
            if (ipAddresses.Count > 0) //有网络连接
            {
                foreach (var ipAddress in ipAddresses)
                {
                    SearchNetworkDeviceInfo[] deviceInfoArr = new SearchNetworkDeviceInfo[255];
                    int num = 0;
                    // 打开UDP连接
                    try
                    {
                        int iOption = 0;
                        IntPtr hConnect = KonNaDAPI.CreateUdpConnectW(21677, 21678, ipAddress, null, 0);
                        if (hConnect != IntPtr.Zero)
                        {
                            // 设置超时时间
                            string strOption = string.Format("T:{0}", SyvoRo.Common.DeviceSettingAbout.SearchParamManager.Single.GetNetWorkSearchParam());
                            // The search runs only when the option is accepted (a return of 0);
                            // otherwise num stays 0 and this adapter yields no match.
                            iOption = KonNaDAPI.SetConnectOptW(hConnect, strOption);
                            if (0 == iOption)
                            {
                                num = KonNaDAPI.C2000_SearchNetworkDevice(hConnect, deviceInfoArr, deviceInfoArr.Length, 200); // 搜索设备
                            }
                            // 关闭UDP连接
                            KonNaDAPI.CloseKndHandle(hConnect);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one adapter is logged and the loop moves on to the next
                        // adapter rather than ending the search.
                        WelneTro.TestHelper.OutputMsg(string.Format("搜索网络设备出错，网卡IP：{0}，原因：{1}", ipAddress, ex.Message), true);
                    }
                    if (num > 0)
                    {
                        for (int i = 0; i < num; i++)
                        {
                            // The Length check keeps the index inside the 255-slot buffer even if
                            // the native call reports a larger count. Records are matched by
                            // converting their numeric dwIP to a dotted string and comparing it
                            // with the target text.
                            if (deviceInfoArr.Length > i && DeviceDataParse.UIntToIPString(deviceInfoArr[i].dwIP) == deviceIPAddress)
                            {
                                deviceInfo = deviceInfoArr[i];

                                result = true;
                                break;
                            }
                        }
                    }

                    if (result)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        private byte[] GetDeviceMACAddress(string deviceIPAddress, IntPtr hConnect)
        {
            byte[] macBytes = null;

            byte[] macValueBytes = new byte[6];

            int valueSize = 0;
            //打开网络搜索
            IntPtr hModbusConnection = KonNaDAPI.CreateNetworkDeviceW(0x10000, IntPtr.Zero, null);

            if (KonNaDAPI.DravaZoHandleIsTrue(hModbusConnection))
            {
                KonNaDAPI.BindDeviceAndConnect(hModbusConnection, hConnect, 1);

                int setResult = 0;

                // The read is tried first with option "A:255" and, only if SyncModbusCmd does not
                // return 0, once more with "A:1". The same 6-byte buffer is reused, and it is
                // returned only after a read that returned 0.
                setResult = KonNaDAPI.SetConnectOptW(hModbusConnection, "A:255");
                int sendResult = KonNaDAPI.SyncModbusCmd(hModbusConnection, 3, 100, 3, macValueBytes, macValueBytes.Length, ref valueSize, 2000);//读取MAC
                if (sendResult == 0)
                {
                    macBytes = macValueBytes;
                    
                }
                else
                {
                    setResult = KonNaDAPI.SetConnectOptW(hModbusConnection, "A:1");
                    sendResult = KonNaDAPI.SyncModbusCmd(hModbusConnection, 3, 100, 3, macValueBytes, macValueBytes.Length, ref valueSize, 2000);//读取MAC
                    if (sendResult == 0)
                    {
                        macBytes = macValueBytes;
                    }
                }

                KonNaDAPI.BindDeviceAndConnect(hModbusConnection, hConnect, -1);

                KonNaDAPI.CloseKndHandle(hModbusConnection);

                

            }

            // The result is null when the device handle could not be created or both reads failed.
            return macBytes;
        }
        public static NetWorkClientCommunication GetCommunication(byte[] macBytes)
        {
            NetWorkClientCommunication netClient = null;

            // Entries are matched by the MAC string of their stored search record, not by the
            // bytes read at connect time. Among matches, the first whose connection handle still
            // passes DravaZoHandleIsTrue is returned, and null if none does.
            string macValue = DeviceDataParse.BytesToMACString(macBytes);
            lock (m_NetWorkCommunicationInfoListLock)
            {
                foreach (var item in m_NetWorkCommunicationInfoList)
                {
                    if (macValue == DeviceDataParse.BytesToMACString(item.Value.Value.byMac))
                    {
                        var net = item.Value;
                        if (KonNaDAPI.DravaZoHandleIsTrue(net.Key.m_ConnectHandle))
                        {
                            netClient = item.Value.Key;
                            break;
                        }
                    }
                }
            }

            return netClient;
        }

        public static void DisposeClientCommunication(NetWorkClientCommunication communication)
        {
            try
            {
                lock (m_NetWorkCommunicationInfoListLock)
                {
                    foreach (var item in m_NetWorkCommunicationInfoList)
                    {
                        // Entries are compared with ==. The loop breaks right after Remove,
                        // because continuing to enumerate a Dictionary after changing it throws
                        // InvalidOperationException. The communication object itself is not
                        // disposed here.
                        if (item.Value.Key == communication)
                        {
                            m_NetWorkCommunicationInfoList.Remove(item.Key);
                            break;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// TCP连接断开时执行
        /// </summary>
        /// <param name="hConnect">通讯句柄</param>
        /// <param name="pParam"></param>
        private void OnTcpClose(IntPtr hConnect, IntPtr pParam)
        {
            lock (m_NetWorkCommunicationInfoListLock)
            {
                // Only the table entry is removed; the NetWorkClientCommunication it held is not
                // disposed here.
                if (m_NetWorkCommunicationInfoList.ContainsKey(hConnect))
                {
                    m_NetWorkCommunicationInfoList.Remove(hConnect);
                }
            }

            if (this.DeviceDisconnected != null)
            {
                // Task.Run runs the handlers on a thread-pool thread so the native close
                // callback does not wait on them.
                System.Threading.Tasks.Task.Run(() => this.DeviceDisconnected(hConnect));
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {

            WelneTro.TestHelper.OutputMsg(string.Concat("释放监听句柄：", this.m_CurrentHandle), true);
            // The handle check makes a second Dispose call a no-op. Because the table is static,
            // the clear below also drops the entries of every other instance.
            if (this.m_CurrentHandle != IntPtr.Zero)
            {
                KonNaDAPI.StopTcpListen(this.m_CurrentHandle);
                this.m_CurrentHandle = IntPtr.Zero;

                lock (m_NetWorkCommunicationInfoListLock)
                {
                    //关闭所有正在连接的句柄
                    foreach (var item in m_NetWorkCommunicationInfoList)
                    {
                        // Every stored connection handle is closed before the table is cleared,
                        // unlike ClearStaticData, which only empties it.
                        KonNaDAPI.CloseKndHandle(item.Key);
                    }

                    m_NetWorkCommunicationInfoList.Clear();
                }
            }
        }

        /// <summary>
        /// 获取所有IP地址
        /// </summary>
        /// <returns></returns>
        private List<string> GetAllIPAddress()
        {
            List<string> ipAddressList = new List<string>();
            try
            {
                var interfaces = NetworkInterface.GetAllNetworkInterfaces();

                foreach (NetworkInterface ni in interfaces)
                {
                    IPInterfaceProperties ipProps = ni.GetIPProperties();
                    UnicastIPAddressInformationCollection uniCast = ipProps.UnicastAddresses;
                    foreach (UnicastIPAddressInformation ip in uniCast)
                    {
                        // Only IPv4 unicast addresses are kept, taken from every interface
                        // whatever its status. An exception part-way through is swallowed and
                        // returns the addresses gathered so far, possibly none.
                        if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            ipAddressList.Add(ip.Address.ToString());
                        }
                    }
                }
            }
            catch
            {
            }
            return ipAddressList;
        }

        /// <summary>
        /// 清除静态数据
        /// </summary>
        public static void ClearStaticData()
        {
            lock (m_NetWorkCommunicationInfoListLock)
            {
                // The table is emptied without closing any native handles or disposing the stored
                // clients.
                m_NetWorkCommunicationInfoList.Clear();
            }
        }
        /// <summary>
        /// 获取所有网络设备信息列表
        /// </summary>
        /// <returns></returns>
        public static List<SearchNetworkDeviceInfo> GetNetworkDeviceInfoList()
        {
            var result = new List<SearchNetworkDeviceInfo>();

          
            lock (m_NetWorkCommunicationInfoListLock)
            {
                // A new list is filled under the lock, so callers can enumerate the result while
                // connections open and close.
                foreach (var item in m_NetWorkCommunicationInfoList)
                {
                    result.Add(item.Value.Value);
                }
            }

            return result;
        }
    }
}
