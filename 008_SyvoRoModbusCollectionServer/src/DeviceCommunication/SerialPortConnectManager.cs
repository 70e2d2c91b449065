/*
 * Lets several device handles share one native serial connection per COM number. The singleton
 * keeps a dictionary from COM number to a shared connection entry that records which device
 * handles are bound to it. Callers first get or create the shared handle, then send Modbus
 * commands through it by COM number, and finally release their device. The entry is closed once no
 * devices remain, or it can be dropped outright. One static lock guards both singleton creation
 * and the dictionary, while each entry has its own lock around native sends and closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelneTro.UiMessageCommonStruct;
using WelneTro.Common;
using WelneTro;
using System.Net.NetworkInformation;
using System.Threading;

namespace SyvoRo.ModbusCollectionServer.DeviceCommunication
{
    // 串口管理类
    public class SerialPortConnectManager
    {
        /// <summary>
        /// 单例实例
        /// </summary>
        private static SerialPortConnectManager s_Manager = null;
        private static readonly object m_SerialPortConnectHandleListLock = new object();
        /// <summary>
        /// Double-checked creation on the same lock the dictionary uses.
        /// </summary>
        public static SerialPortConnectManager Single
        {
            get
            {
                if (s_Manager == null)
                {
                    lock (m_SerialPortConnectHandleListLock)
                    {
                        if (s_Manager == null)
                            s_Manager = new SerialPortConnectManager();
                    }
                }
                return s_Manager;
            }
        }

        private Dictionary<int, SerialPortConnectHandle> m_SerialPortConnectHandleList = new Dictionary<int, SerialPortConnectHandle>();
        private IntPtr m_LastHandle = IntPtr.Zero;

        private SerialPortConnectManager()
        {
            DeviceCommunicationManager.Single.HandleClosed += Single_HandleClosed;
        }

        void Single_HandleClosed(IntPtr obj)
        {
        }

        /// <summary>
        /// Returns the shared connection handle for this COM port, or IntPtr.Zero if creation or
        /// option setup fails. The device is bound to the connection once, whether the entry is new
        /// or already existed.
        /// </summary>
        public IntPtr GetSerialPortConnectHandle(IntPtr deviceHandle, int com, int rate, string parity, int databit, int stopbit)
        {
            IntPtr retHandle = IntPtr.Zero;

            lock (m_SerialPortConnectHandleListLock)
            {
                SerialPortConnectHandle connectHandle = null;
                if (!m_SerialPortConnectHandleList.TryGetValue(com, out connectHandle))
                {
                    retHandle = VCom.DeviceAPI.KonNaDAPI.CreateSerialPortConnect(com, 1000);//创建连接句柄

                    if (!VCom.DeviceAPI.KonNaDAPI.KanNaDHandleIsTrue(retHandle))
                    {
                        TestHelper.OutputMsg(string.Format("串口:{0}创建通讯句柄失败，返回码：{1}", com, retHandle.ToInt32()),true);
                        // After a failed creation, the most recently created handle is closed and
                        // its entry removed, so the next call for that port builds a fresh
                        // connection.
                        if (m_LastHandle != IntPtr.Zero)
                        {
                            var lastEntry = m_SerialPortConnectHandleList.FirstOrDefault(p => p.Value.Handle == m_LastHandle);
                            if (lastEntry.Value != null)
                            {
                                m_SerialPortConnectHandleList.Remove(lastEntry.Key);
                                lastEntry.Value.CloseHandle();
                            }
                            TestHelper.OutputMsg("关闭上一次串口句柄:" + m_LastHandle.ToString(), true);
                            m_LastHandle = IntPtr.Zero;
                        }
                    }
                    else
                    {
                        // Builds the option string from the arguments; for example, 9600, "N", 8,
                        // 1 gives "S:9600,N,8,1".
                        string strConnectOptW = string.Format("S:{0},{1},{2},{3}", rate, parity, databit, stopbit);
                        int setConnectRet = VCom.DeviceAPI.KonNaDAPI.SetConnectOptW(retHandle, strConnectOptW);

                        if (setConnectRet == 0)
                        {
                            connectHandle = new SerialPortConnectHandle();
                            connectHandle.Handle = retHandle;
                            connectHandle.DeviceHandleList.Add(deviceHandle);
                            m_SerialPortConnectHandleList.Add(com, connectHandle);
                            VCom.DeviceAPI.KonNaDAPI.BindDeviceAndConnect(deviceHandle, retHandle, 1);
                            TestHelper.OutputMsg("创建串口句柄:" + retHandle.ToString(), true);
                            m_LastHandle = retHandle;
                        }
                        else
                        {
                            // A handle whose options could not be set is closed and not stored, so
                            // a later call retries from scratch.
                            VCom.DeviceAPI.KonNaDAPI.CloseKndHandle(retHandle);
                            retHandle = IntPtr.Zero;
                            TestHelper.OutputMsg(string.Format("设置通讯参数失败，错误码：{0} 参数: {1}", setConnectRet, strConnectOptW), true);

                        }
                    }
                }
                else
                {
                    retHandle = connectHandle.Handle;
                    // The Contains check keeps a device from being listed or bound twice.
                    if (!connectHandle.DeviceHandleList.Contains(deviceHandle))
                    {
                        connectHandle.DeviceHandleList.Add(deviceHandle);
                        VCom.DeviceAPI.KonNaDAPI.BindDeviceAndConnect(deviceHandle, retHandle, 1);
                    }
                }
            }


            return retHandle;
        }

        /// <summary>
        /// Looks up the entry under the manager lock but sends outside it. A slow command on one
        /// port therefore does not block other ports, while sends on the same port are serialized
        /// by the entry's own lock. 65543 is returned when no entry exists for the port.
        /// </summary>
        public int SendMessage(int com,IntPtr deviceHandle, int nCmd, int nRegStart, int nRegCount, byte[] lpBuffer, int nBufferCount, ref int pnGetDataBytes, uint dwTimeout = 3600000)
        {
            int retCode = 65543;
            SerialPortConnectHandle connectHandle = null;
            lock (m_SerialPortConnectHandleListLock)
            {
                if (!m_SerialPortConnectHandleList.TryGetValue(com, out connectHandle))
                    connectHandle = null;
            }
            if (connectHandle != null)
            {
                retCode = connectHandle.SendMessage(nCmd, deviceHandle, nRegStart, nRegCount, lpBuffer, nBufferCount, ref pnGetDataBytes, dwTimeout);
            }

            return retCode;
        }

        /// <summary>
        /// Unbinds one device. Once the list is empty, the native handle is closed and the port
        /// entry removed, so the next GetSerialPortConnectHandle creates a new connection.
        /// Exceptions are swallowed.
        /// </summary>
        public void DeleteHandleRelation(int com, IntPtr deviceHandle)
        {
            try
            {
                lock (m_SerialPortConnectHandleListLock)
                {
                    SerialPortConnectHandle connectHandle = null;
                    if (m_SerialPortConnectHandleList.TryGetValue(com, out connectHandle))
                    {
                        if (connectHandle.DeviceHandleList.Contains(deviceHandle))
                        {
                            connectHandle.DeviceHandleList.Remove(deviceHandle);
                        }

                        if (connectHandle.DeviceHandleList.Count == 0)
                        {
                            connectHandle.CloseHandle();
                            m_SerialPortConnectHandleList.Remove(com);
                        }
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Drops the port entry regardless of how many devices are still bound. The callback and
        /// the 50 ms pause both run while the lock is held, so other calls on this manager wait
        /// until they finish. Exceptions are swallowed.
        /// </summary>
        public void DeleteComHandle(int com,Action action= null)
        {
            try
            {
                lock (m_SerialPortConnectHandleListLock)
                {
                    SerialPortConnectHandle connectHandle = null;

                    if (m_SerialPortConnectHandleList.TryGetValue(com, out connectHandle))
                    {
                        m_SerialPortConnectHandleList.Remove(com);
                        connectHandle.CloseHandle();
                    }
                    if(action!=null)
                    {
                        action.Invoke();
                    }
                    Thread.Sleep(50);
                }
            }
            catch
            { }
        }
    }

    /// <summary>
    /// One shared serial connection and the device handles bound to it. Its lock keeps a send and a
    /// close on the same connection from overlapping.
    /// </summary>
    class SerialPortConnectHandle
    {
        private readonly Object m_HandleLock = new Object();
        public IntPtr Handle
        {
            get { return m_Handle; }
            set { m_Handle = value; }
        }
        private IntPtr m_Handle = IntPtr.Zero;

        public List<IntPtr> DeviceHandleList
        {
            get { return m_DeviceHandleList; }
            set { m_DeviceHandleList = value; }
        }
        private List<IntPtr> m_DeviceHandleList = new List<IntPtr>();

        public int SendMessage(int nCmd, IntPtr deviceHandle, int nRegStart, int nRegCount, byte[] lpBuffer, int nBufferCount, ref int pnGetDataBytes, uint dwTimeout = 3600000)
        {
            int retCode = 65543;
            lock (m_HandleLock)
            {
                // Both handles are checked inside the lock. Otherwise the default code 65543 is
                // returned without touching the device.
                if (VCom.DeviceAPI.KonNaDAPI.KanNaDHandleIsTrue(m_Handle)
                    && VCom.DeviceAPI.KonNaDAPI.KanNaDHandleIsTrue(deviceHandle))
                {
                    retCode = VCom.DeviceAPI.KonNaDAPI.SyncModbusCmd(deviceHandle, nCmd, nRegStart, nRegCount, lpBuffer, nBufferCount, ref pnGetDataBytes, dwTimeout);
                }
            }
            return retCode;
        }

        public void CloseHandle()
        {
            lock (m_HandleLock)
            {
                if (VCom.DeviceAPI.KonNaDAPI.KanNaDHandleIsTrue(m_Handle))
                {
                    VCom.DeviceAPI.KonNaDAPI.CloseKndHandle(m_Handle);
                    TestHelper.OutputMsg("关闭串口句柄:" + m_Handle.ToString(), true);
                    // Zeroing the handle makes repeated closes and later sends see an invalid
                    // handle rather than reuse a closed one.
                    m_Handle = IntPtr.Zero;
                }
            }
        }
    }
}
