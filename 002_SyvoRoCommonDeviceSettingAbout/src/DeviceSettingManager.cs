/*
 * Reads and writes device setting blocks through the KonNaDAPI native calls, and finds a networked
 * device by its MAC. The public network read and write methods get the local IPv4 addresses from
 * GetLocalIPList and try a private overload once per address until one succeeds. Each overload
 * creates a device handle from the model ID and MAC, then falls back through several connections,
 * closing each connection handle before opening the next. A read tries UDP broadcast, then UDP to
 * the device IP, then TCP; a write tries UDP to the device IP, then broadcast, then TCP.
 * Exceptions are swallowed, so callers only ever see null or false on failure.
 */
using System;
using System.Collections.Generic;
using VCom.DeviceAPI;
using VCom.Windows.Common;
using WelneTro;
using System.Windows;
using System.Management;
using System.Net.Sockets;
using System.Net;

namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// 管理设备设置的类
    /// </summary>
    public class DeviceSettingManager
    {
        /// <summary>
        /// Backing field for Single; it stays null until Single is first read.
        /// </summary>
        private static DeviceSettingManager s_Manager;

        /// <summary>
        /// 单件模式，全局唯一的管理器
        /// </summary>
        public static DeviceSettingManager Single
        {
            // The instance is created lazily on the first read, and no lock guards the creation.
            get
            {
                if (s_Manager == null)
                {
                    s_Manager = new DeviceSettingManager();
                }
                return s_Manager;
            }
        }

        /// <summary>
        /// Private, so the only way to get an instance is through Single.
        /// </summary>
        private DeviceSettingManager()
        {

        }

        /// <summary>
        /// 根据MAC获取连接信息
        /// </summary>
        /// <param name="mac">MAC地址字符串</param>
        /// <param name="info">连接信息结果值</param>
        /// <returns>获取是否成功</returns>
        public bool GetNetWorkDeviceData(string mac, ref SearchNetworkDeviceInfo info)
        {
            // Stays false unless a device with a matching MAC is found.
            bool ret = false;

            try
            {
                //使用所有网卡和网段
                //创建搜索设备用UDP监听
                IntPtr hSnUdp = KonNaDAPI.CreateUdpConnectW(21677, 21678, null, null, 0);
                // A zero handle means the UDP connection was not created, so the method returns
                // false without searching.
                if (hSnUdp != IntPtr.Zero)
                {
                    //设备信息缓冲区大小 500 个
                    SearchNetworkDeviceInfo[] infoArr = new SearchNetworkDeviceInfo[500];
                    // The call fills infoArr and returns a count that the loop below treats as the
                    // number of filled entries; zero or a negative value skips the loop.
                    int iSearchValue = KonNaDAPI.C2000_SearchNetworkDevice(hSnUdp, infoArr, infoArr.Length, 1000);//等待1000ms搜索
                    if (iSearchValue > 0)
                    {
                        for (int index = 0; index < iSearchValue; index++)
                        {
                            // The length check keeps a reported count larger than the buffer from
                            // indexing past it. The MAC is compared as an exact string, so the
                            // caller's format must match what BytesToMACString produces, and the
                            // first match wins.
                            if (infoArr.Length > index && DeviceDataParse.BytesToMACString(infoArr[index].byMac) == mac)
                            {
                                info = infoArr[index];
                                ret = true;
                                break;
                            }
                        }
                    }

                    // The search handle is closed whether or not a match was found.
                    KonNaDAPI.CloseKndHandle(hSnUdp);
                }
            }
            catch
            {
            }

            return ret;
        }

        /// <summary>
        /// 获取设备设置
        /// </summary>
        /// <param name="modelId">设备型号ID</param>
        /// <param name="mac">设备MAC字符串</param>
        /// <param name="ip">设备IP地址字符串</param>
        /// <returns>读取到的结果，如果没有读取到返回null</returns>
        public byte[] GetNetWorkDeviceSettingData(int modelId, string mac, string ip)
        {
            // GetLocalIPList always returns at least one entry, an empty string when no address is
            // found, so this loop runs at least once.
            List<string> ipList = GetLocalIPList();
            foreach (var localIP in ipList)
            {
                // The first non-null result wins, and the remaining local addresses are not tried.
                byte[] data = GetNetWorkDeviceSettingData(localIP, modelId, mac, ip);
                if (data != null)
                {
                    return data;
                }
            }
            // Reached only when every local address failed to return data.
            return null;
        }

        /// <summary>
        /// 获取设备设置
        /// </summary>
        /// <param name="localIP">本地IP地址</param>
        /// <param name="modelId">设备型号ID</param>
        /// <param name="mac">设备MAC字符串</param>
        /// <param name="ip">设备IP地址字符串</param>
        /// <returns>读取到的结果，如果没有读取到返回null</returns>
        private byte[] GetNetWorkDeviceSettingData(string localIP, int modelId, string mac, string ip)
        {
            // Stays null until one of the C2000_GetSetting calls returns 0.
            byte[] retData = null;

            try
            {
                // This device handle, built from the model ID and MAC, is reused by every attempt
                // below and closed once at the end.
                IntPtr netHandle = KonNaDAPI.CreateNetworkDeviceW(modelId, IntPtr.Zero, mac);
                if (KonNaDAPI.DravaZoHandleIsTrue(netHandle))
                {
                    //首先尝试广播方式，这个对设备IP能正确响应搜索设备的情况，比如新设备或者软件改过MAC的设备，都能够正确读到数据
                    IntPtr connectHandle = KonNaDAPI.CreateUdpConnectW(21677, 21678, localIP, null/*广播*/, 0);
                    if (KonNaDAPI.DravaZoHandleIsTrue(connectHandle))
                    {
                        // The model info supplies the buffer size. An unknown model skips the read
                        // entirely, and the connection handle is closed in the else branch.
                        DeviceModelInfo info = DeviceModelManager.Single.GetDeviceModelInfo(modelId);
                        if (info != null)
                        {
                            byte[] readData = new byte[info.SetttingInfoByteCount];
                            // retLength goes in as the buffer capacity and comes back as the
                            // length actually read; for example, a 256-byte buffer with 200 bytes
                            // returned yields a 200-byte retData.
                            int retLength = readData.Length;
                            int retVal = KonNaDAPI.C2000_GetSetting(connectHandle, netHandle, readData, ref retLength);
                            if (retVal == 0)
                            {
                                // Copies only the bytes that were read, so the result is trimmed
                                // to retLength rather than the model's full byte count.
                                retData = new byte[retLength];
                                Array.Copy(readData, retData, retLength);
                                KonNaDAPI.CloseKndHandle(connectHandle);
                            }
                            else
                            {
                                TestHelper.OutputMsg("UDP方式C2000_GetSetting失败，错误码：" + retVal.ToString(), true);
                                KonNaDAPI.CloseKndHandle(connectHandle);
                                //第一次尝试失败，这里使用目标IP地址再次读取，由这个IP地址搜索到设备后GET设置信息
                                connectHandle = KonNaDAPI.CreateUdpConnectW(21677, 21678, localIP, ip, 0);
                                if (KonNaDAPI.DravaZoHandleIsTrue(connectHandle))
                                {
                                    // Resets the capacity, because the failed call may have
                                    // changed retLength through its ref parameter.
                                    retLength = readData.Length;
                                    retVal = KonNaDAPI.C2000_GetSetting(connectHandle, netHandle, readData, ref retLength);
                                    if (retVal == 0)
                                    {
                                        retData = new byte[retLength];
                                        Array.Copy(readData, retData, retLength);
                                        KonNaDAPI.CloseKndHandle(connectHandle);
                                        //第一次UDP尝试失败，第二次UDP尝试成功
                                    }
                                    else
                                    {
                                        TestHelper.OutputMsg("UDP方式C2000_GetSetting失败，错误码：" + retVal.ToString(), true);
                                        KonNaDAPI.CloseKndHandle(connectHandle);
                                        //再次尝试失败，使用TCP方式连接到设备，发送GET设置的报文
                                        connectHandle = KonNaDAPI.CreateTcpConnectW(ip, 21678, 0, null, IntPtr.Zero, 0, null, IntPtr.Zero, 0);
                                        if (KonNaDAPI.DravaZoHandleIsTrue(connectHandle))
                                        {
                                            retLength = readData.Length;
                                            retVal = KonNaDAPI.C2000_GetSetting(connectHandle, netHandle, readData, ref retLength);
                                            if (retVal == 0)
                                            {
                                                retData = new byte[retLength];
                                                Array.Copy(readData, retData, retLength);
                                                //TCP方式成功
                                            }
                                            else
                                            {
                                                TestHelper.OutputMsg("TCP方式C2000_GetSetting失败，错误码：" + retVal.ToString(), true);
                                            }
                                            // The TCP handle is closed whether the read succeeded
                                            // or failed.
                                            KonNaDAPI.CloseKndHandle(connectHandle);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            KonNaDAPI.CloseKndHandle(connectHandle);
                        }
                    }
                    // The device handle is released only after all connection attempts have
                    // finished.
                    KonNaDAPI.CloseKndHandle(netHandle);
                }
            }
            catch
            {
            }

            return retData;
        }

        /// <summary>
        /// 设置网口设备设置
        /// </summary>
        /// <param name="modelId">设备型号ID</param>
        /// <param name="mac">设备MAC字符串</param>
        /// <param name="ip">设备IP地址字符串</param>
        /// <param name="data">要设置的数据</param>
        /// <returns>设置是否成功</returns>
        public bool SetNetWorkDeviceData(int modelId, string mac, string ip, byte[] data)
        {
            List<string> ipList = GetLocalIPList();
            foreach (var localIP in ipList)
            {
                // Same pattern as the read: the local addresses are tried in order and the first
                // success returns true.
                bool ret = SetNetWorkDeviceData(localIP,modelId, mac, ip, data);
                if (ret)
                {
                    return ret;
                }
            }
            return false;
        }
        
        /// <summary>
        /// 设置网口设备设置
        /// </summary>
        /// <param name="localIP">本地IP地址</param>
        /// <param name="modelId">设备型号ID</param>
        /// <param name="mac">设备MAC字符串</param>
        /// <param name="ip">设备IP地址字符串</param>
        /// <param name="data">要设置的数据</param>
        /// <returns>设置是否成功</returns>
        private bool SetNetWorkDeviceData(string localIP,int modelId, string mac, string ip, byte[] data)
        {
            // Becomes true as soon as any of the three C2000_SetSetting attempts returns 0.
            bool ret = false;

            try
            {
                IntPtr netHandle = KonNaDAPI.CreateNetworkDeviceW(modelId, IntPtr.Zero, mac);
                if (KonNaDAPI.DravaZoHandleIsTrue(netHandle))
                {
                    //首先尝试使用目标IP地址方式，失败后再尝试广播方式
                    IntPtr connectHandle = KonNaDAPI.CreateUdpConnectW(21677, 21678, localIP, ip, 0);
                    if (KonNaDAPI.DravaZoHandleIsTrue(connectHandle))
                    {
                        // The whole data array is sent. A null array throws here, and the catch
                        // turns that into a false result.
                        int retVal = KonNaDAPI.C2000_SetSetting(connectHandle, netHandle, data, data.Length);
                        if (retVal == 0)
                        {
                            ret = true;
                            KonNaDAPI.CloseKndHandle(connectHandle);
                        }
                        else
                        {
                            KonNaDAPI.CloseKndHandle(connectHandle);
                            // Second attempt on the same local address, this time by broadcast.
                            connectHandle = KonNaDAPI.CreateUdpConnectW(21677, 21678, localIP, null/*广播*/, 0);
                            if (KonNaDAPI.DravaZoHandleIsTrue(connectHandle))
                            {
                                retVal = KonNaDAPI.C2000_SetSetting(connectHandle, netHandle, data, data.Length);
                                if (retVal == 0)
                                {
                                    ret = true;
                                    KonNaDAPI.CloseKndHandle(connectHandle);
                                }
                                else
                                {
                                    TestHelper.OutputMsg(string.Format("UDP方式C2000_SetSetting失败，错误码：{0} 数据长度:{1} MAC:{2}", retVal.ToString(), data.Length, mac), true);
                                    // Last attempt over TCP, again addressed only by the device IP
                                    // and port 21678.
                                    IntPtr tcpHandle = KonNaDAPI.CreateTcpConnectW(ip, 21678, 0, null, IntPtr.Zero, 0, null, IntPtr.Zero, 0);
                                    if (KonNaDAPI.DravaZoHandleIsTrue(tcpHandle))
                                    {
                                        retVal = KonNaDAPI.C2000_SetSetting(tcpHandle, netHandle, data, data.Length);
                                        if (retVal == 0)
                                        {
                                            ret = true;
                                        }
                                        else
                                        {
                                            TestHelper.OutputMsg("TCP方式C2000_SetSetting失败，错误码：" + retVal.ToString(), true);
                                        }
                                        KonNaDAPI.CloseKndHandle(tcpHandle);
                                    }
                                }
                            }
                        }
                    }
                    // The device handle is closed after whichever attempt ended the sequence.
                    KonNaDAPI.CloseKndHandle(netHandle);
                }
            }
            catch
            {
            }

            return ret;
        }

        /// <summary>
        /// 获取本机网卡IP地址信息
        /// </summary>
        /// <returns>IP地址串列表</returns>
        public List<string> GetLocalIPList()
        {
            List<string> ipList = new List<string>();

            try
            {
                // Queries the WMI class Win32_NetworkAdapterConfiguration, which returns one
                // instance per adapter configuration.
                ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                //获取所有网卡
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    // Adapters whose ipEnabled is false are skipped.
                    if (Convert.ToBoolean(mo["ipEnabled"]))
                    {
                        // Only the first address of each adapter is taken. If IPAddress is
                        // missing, this line throws, and the catch ends the enumeration while
                        // keeping the addresses already collected.
                        string addr = (mo["IPAddress"] as string[])[0].ToString();
                        IPAddress address;
                        if(!ipList.Contains(addr) && addr.Trim() != "0.0.0.0"
                            && IPAddress.TryParse(addr,out address)
                            && address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            ipList.Add(addr.Trim());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; the method still returns whatever addresses were
                // gathered before the error.
                TestHelper.OutputMsg("获取本机IP地址出错：" + ex.Message, true);
            }

            // The empty-string placeholder makes the callers' loops run once, passing "" as
            // localIP to CreateUdpConnectW.
            if (ipList.Count == 0)
            {
                ipList.Add("");
            }

            return ipList;
        }

        /// <summary>
        /// 获取连接的串口设备的设置
        /// </summary>
        /// <param name="com">COM口ID</param>
        /// <param name="modelId">型号ID，比如K系列的串口设备，此ID需要使用子设备ID</param>
        /// <param name="baudrate">波特率</param>
        /// <param name="addr485">485地址，少量K系列设备会使用</param>
        /// <returns>本次获取的结果，如果获取不到，将具有值NULL</returns>
        public byte[] GetSerialPortDeviceSettingData(int com, int modelId, int addr485, int baudrate)
        {
            byte[] resultBuffer = null;

            // Without model info there is no buffer size, so the method returns null without
            // opening the port.
            DeviceModelInfo infoPara = DeviceModelManager.Single.GetSubDeviceModelInfo(modelId); //获取型号信息，K系列使用，其他系列在C2000 DLL内部获取的型号并转化成子设备型号
            if (infoPara != null)
            {
                try
                {
                    //打开串口
                    IntPtr hSerialPort = KonNaDAPI.CreateSerialPortConnect(com, 10);
                    if (hSerialPort != IntPtr.Zero)
                    {
                        //设置串口通信参数
                        int iSetParam = KonNaDAPI.SetConnectOptW(hSerialPort, string.Format("S:{0},{1}", baudrate, SearchParamManager.Single.GetSerialPortSearchParam()));
                        if (iSetParam == 0)
                        {
                            IntPtr pDevice = KonNaDAPI.CreateSerialPortDevice(modelId, addr485, hSerialPort); //创建设备句柄
                            if (pDevice != IntPtr.Zero)
                            {
                                // Same in/out length convention as the network read: the model's
                                // byte count goes in, and the bytes actually read come out.
                                int length = infoPara.SetttingInfoByteCount;
                                byte[] buffer = new byte[length];
                                int iRead = KonNaDAPI.C2000_GetSetting(hSerialPort, pDevice, buffer, ref length);
                                if (iRead == 0)
                                {
                                    resultBuffer = new byte[length];
                                    Array.Copy(buffer, resultBuffer, length);
                                }
                            }
                            // The device handle is closed before the port handle it was created
                            // on.
                            KonNaDAPI.CloseKndHandle(pDevice); //关闭设备句柄
                        }
                        // The port is closed even when setting the options failed.
                        KonNaDAPI.CloseKndHandle(hSerialPort);//关闭连接句柄
                    }
                }
                catch
                {
                }
            }
            return resultBuffer;
        }
    }
}
