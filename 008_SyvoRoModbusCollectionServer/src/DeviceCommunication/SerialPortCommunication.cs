/*
 * Polls one Modbus device over a serial line and writes single points back to it. The device is
 * either cascaded behind a main device or reached through a port connection shared via
 * SerialPortConnectManager. StartInit and StartCollectData each bump m_CurrentIndex and queue a
 * thread-pool loop that retries Init every cycle, and each loop stops once the counter changes or
 * the object is disposed. Each collection cycle reads every command block, cuts each configured
 * point's bytes out of the block replies, applies the byte-order conversion, parses the value and
 * raises ReceivedDevicePointData on a task. SetDevicePoint relies on the bit-register bytes cached
 * by collection for bit points, and m_SerialPortLock serializes handle use and bus traffic.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using WelneTro.UiObject;
using WelneTro;

namespace SyvoRo.ModbusCollectionServer.DeviceCommunication
{
    /// <summary>
    /// There are two construction modes. With the main handles given, the device is bound behind a
    /// main device. Without them, the main handles stay IntPtr.Zero and collection reads go through
    /// SerialPortConnectManager.
    /// </summary>
    public class SerialPortCommunication : BaseDeviceCommunication
    {
        /// <summary>
        /// Raised with the point values of each collection cycle and with the read-back value after
        /// a successful write. It also carries an empty list when Init fails in a cycle, and on
        /// Dispose. Except in Dispose it is raised on a Task.Run task, so handlers run off the
        /// polling thread and may overlap each other.
        /// </summary>
        public event Action<ReceivedDevicePointArgs> ReceivedDevicePointData;
        /// <summary>
        /// 设备对象
        /// </summary>
        private WelneTro.UiObject.UiComDeviceBase m_DeviceObject;

        /// <summary>
        /// Nonzero only when built with the four-argument constructor; Init tests it together with
        /// m_MainDeviceHandle to choose cascade mode. A nonzero value also makes collection reads
        /// and write-protection writes call SyncModbusCmd directly instead of
        /// SerialPortConnectManager.SendMessage.
        /// </summary>
        private IntPtr m_MainDeviceConnectHandle = IntPtr.Zero;
        /// <summary>
        /// The main device that Init binds the device handle to, and that CloseHandle and Dispose
        /// unbind it from by passing port -1.
        /// </summary>
        private IntPtr m_MainDeviceHandle = IntPtr.Zero;
        /// <summary>
        /// Set only by Dispose. Init and both loops check it, so no handle is created again and no
        /// loop goes on after disposal.
        /// </summary>
        private bool m_IsDisposed = false;

        /// <summary>
        /// Generation counter that StartInit, StartCollectData and Dispose each increment. A worker
        /// loop runs only while the value it read at its start is still current, so any later call
        /// ends the earlier loop after its current pass.
        /// </summary>
        private int m_CurrentIndex;
             /// <summary>
             /// Point configuration keyed by device point index, the key SetDevicePoint looks up
             /// and the key sent back in value lists. GetDevicePointRelation replaces the whole
             /// dictionary, and readers take m_DevicePointRelationInfoListLock.
             /// </summary>
             Dictionary<int, VCom.Windows.Common.DevicePointRelationInfo> m_DevicePointRelationInfoList = new Dictionary<int, VCom.Windows.Common.DevicePointRelationInfo>();
        /// <summary>
        /// 点值关联信息列表的线程锁对象
        /// </summary>
        private readonly object m_DevicePointRelationInfoListLock = new object();
        /// <summary>
        /// 命令块信息列表
        /// </summary>
        List<CommandBlockInfo> m_CommandBlockInfoList = new List<CommandBlockInfo>();

        /// <summary>
        /// 串口数据锁
        /// </summary>
        private readonly object m_SerialPortLock = new object();

        /// <summary>
        /// 该字典主要用作存储设置点值的时候，根据写保护信息的需要，先读出寄存器的数据，然后根据要设置位的信息设置相应的值
        /// </summary>
        private Dictionary<int, byte[]> m_BitAddressData = new Dictionary<int, byte[]>();
        /// <summary>
        /// 位地址数据字典的线程锁
        /// </summary>
        private readonly object m_BitAddressDataLock = new object();

        /// <summary>
        /// 地址偏移量
        /// </summary>
        private ushort m_AddressOffset = 0;

        /// <summary>
        /// 构造锁定采集存储的串口通讯类
        /// </summary>
        /// <param name="deviceObject"></param>
        /// <param name="mainDeviceConnectHandle"></param>
        /// <param name="mainDeviceHandle"></param>
        /// <param name="addressOffset"></param>
        public SerialPortCommunication(UiComDeviceBase deviceObject,
            IntPtr mainDeviceConnectHandle, IntPtr mainDeviceHandle, ushort addressOffset)
        {
            m_MainDeviceConnectHandle = mainDeviceConnectHandle;
            m_MainDeviceHandle = mainDeviceHandle;
            m_DeviceObject = deviceObject;
            // The offset is added to every read and write address after the 10000 reduction; for
            // example, start 40005 with offset 1 becomes 6.
            m_AddressOffset = addressOffset;
        }

        /// <summary>
        /// 构造非锁定采集存储的串口通讯类
        /// </summary>
        /// <param name="deviceObject"></param>
        public SerialPortCommunication(UiComDeviceBase deviceObject)
        {
            // The main handles keep their IntPtr.Zero defaults here, so collection reads and
            // write-protection writes go through SerialPortConnectManager.SendMessage.
            m_DeviceObject = deviceObject;
        }

        /// <summary>
        /// 创建串口通讯句柄
        /// </summary>
        /// <param name="deviceObject"></param>
        /// <returns></returns>
        private IntPtr CreateConnectHandle(WelneTro.UiObject.UiComDeviceBase deviceObject, IntPtr deviceHandle)
        {
            // Requests a connection on the device's COM port with its rate, parity letter, data
            // bits and stop bit. The device handle is passed along, and CloseHandle and Dispose
            // later call DeleteHandleRelation with the same port and device handle.
            return SerialPortConnectManager.Single.GetSerialPortConnectHandle(deviceHandle, deviceObject.Com, m_DeviceObject.Rate
                , GetParityString(m_DeviceObject.Parity), m_DeviceObject.DataBits, m_DeviceObject.StopBit);
        }

        /// <summary>
        /// 创建设备句柄
        /// </summary>
        /// <param name="deviceObject"></param>
        /// <returns></returns>
        private IntPtr CreateDeviceHandle(UiComDeviceBase deviceObject, IntPtr connectHandle)
        {
            // Creates the device handle from the device type and bus address. Init always passes
            // IntPtr.Zero as the connection and, in standalone mode, creates the connection
            // afterwards.
            return VCom.DeviceAPI.KonNaDAPI.CreateSerialPortDevice(deviceObject.ComDeviceType, deviceObject.Address, connectHandle);
        }



        /// <summary>
        /// Brings the handles into a usable state and returns true only when they are ready. It
        /// runs at the start of every collection cycle and every write, so existing handles are
        /// reused rather than rebuilt. Exceptions are logged and give false.
        /// </summary>
        private bool Init(WelneTro.UiObject.UiNameObject obj = null)
        {
            bool result = false;
            try
            {
                // A UiComDeviceBase argument replaces the stored device settings; any other object
                // is ignored.
                if (obj != null)
                {
                    var deviceObj = obj as WelneTro.UiObject.UiComDeviceBase;
                    if (deviceObj != null)
                    {
                        m_DeviceObject = deviceObj;
                    }
                }

                // Handle creation and binding share m_SerialPortLock with bus traffic.
                // SetDevicePoint calls Init while already holding this lock, which Monitor allows
                // on the same thread.
                lock (m_SerialPortLock)
                {
                    // After Dispose no handle is created again, so the retry loops and writes get
                    // false.
                    if (m_IsDisposed)
                    {
                        return false;
                    }
                    // Cascade mode binds the device handle to the main device on this COM port,
                    // and SetConnectOptW sets its line settings; no connection of its own is made.
                    if (VCom.DeviceAPI.KonNaDAPI.KanNaDHandleIsTrue(m_MainDeviceConnectHandle) && VCom.DeviceAPI.KonNaDAPI.KanNaDHandleIsTrue(m_MainDeviceHandle))
                    {
                        // An existing device handle is reused; only one that fails
                        // KanNaDHandleIsTrue is recreated.
                        if (!VCom.DeviceAPI.KonNaDAPI.KanNaDHandleIsTrue(m_DeviceHandle))
                        {
                            m_DeviceHandle = CreateDeviceHandle(m_DeviceObject, IntPtr.Zero);
                        }
                        if (VCom.DeviceAPI.KonNaDAPI.KanNaDHandleIsTrue(m_DeviceHandle))
                        {
                            // Binding and the option string are repeated on every call, even when
                            // the handle already existed. A nonzero error leaves result false and
                            // logs nothing.
                            int err = VCom.DeviceAPI.KonNaDAPI.BindCascadeDevice(m_MainDeviceHandle, m_DeviceHandle, m_DeviceObject.Com);
                            if (err == 0)
                            {
                                // With rate 9600, parity 2, 8 data bits and stop bit 1, the option
                                // string is "S:9600,E,8,1".
                                VCom.DeviceAPI.KonNaDAPI.SetConnectOptW(m_DeviceHandle, string.Format("S:{0},{1},{2},{3}", new object[] { m_DeviceObject.Rate, GetParityString(m_DeviceObject.Parity), m_DeviceObject.DataBits, m_DeviceObject.StopBit }));
                                result = true;
                            }
                        }
                        else
                        {
                            TestHelper.OutputMsg("创建设备句柄失败:" + m_DeviceHandle, true);
                        }
                    }
                    else
                    {
                        // Standalone mode creates the device handle first, then a shared port
                        // connection for it, and both must pass KanNaDHandleIsTrue to return true.
                        if (!VCom.DeviceAPI.KonNaDAPI.KanNaDHandleIsTrue(m_DeviceHandle))
                        {
                            m_DeviceHandle = CreateDeviceHandle(m_DeviceObject, IntPtr.Zero);
                        }
                        if (VCom.DeviceAPI.KonNaDAPI.KanNaDHandleIsTrue(m_DeviceHandle))
                        {
                            m_ConnectHandle = CreateConnectHandle(m_DeviceObject, m_DeviceHandle);
                            if (VCom.DeviceAPI.KonNaDAPI.KanNaDHandleIsTrue(m_ConnectHandle))
                            {
                                result = true;
                            }
                            else
                            {
                                TestHelper.OutputMsg("创建通讯句柄失败:" + m_ConnectHandle, true);
                            }
                        }
                        else
                        {
                            TestHelper.OutputMsg("创建设备句柄失败:" + m_DeviceHandle, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg("初始化网络通讯对象出错，原因：" + ex.Message, true);
            }
            return result;
        }

        /// <summary>
        /// Waits for the handles in the background. It retries Init once per second until it
        /// succeeds, the object is disposed, or a later start or Dispose changes m_CurrentIndex.
        /// Success is reported once through action; failure is never reported, the callback is
        /// simply not invoked.
        /// </summary>
        public override void StartInit(Action<bool> action, UiNameObject nameObject = null)
        {
            // Incrementing first ends any earlier init or collection loop, since both kinds share
            // this counter.
            m_CurrentIndex++;

            if (nameObject != null)
            {
                var deviceObj = nameObject as WelneTro.UiObject.UiComDeviceBase;
                if (deviceObj != null)
                {
                    m_DeviceObject = deviceObj;
                }
            }

            System.Threading.ThreadPool.QueueUserWorkItem((obj) =>
            {
                // The generation is read when the pool thread starts running, and any increment
                // after that ends the loop.
                int currentIndex = m_CurrentIndex;
                while (currentIndex == m_CurrentIndex)
                {
                    if (this.m_IsDisposed)
                    {
                        break;
                    }
                    if (Init())
                    {
                        if (action != null)
                        {
                            // The callback runs on its own task, so a slow handler does not hold
                            // this pool thread.
                            System.Threading.Tasks.Task.Run(() => action(true));
                        }
                        break;
                    }
                    // One-second pause between attempts.
                    System.Threading.Thread.Sleep(1000);
                }
            });
        }

        /// <summary>
        /// Starts polling by reloading the point and command-block configuration, then queuing a
        /// loop that repeats each cycle. Each cycle runs Init, reads every block, turns the replies
        /// into point values, raises ReceivedDevicePointData and sleeps the sampling interval. The
        /// loop ends when m_CurrentIndex changes, on Dispose, or when the device handle turns
        /// invalid in the middle of a cycle.
        /// </summary>
        public override void StartCollectData(UiNameObject obj = null)
        {
            m_CurrentIndex++;
            TestHelper.OutputMsg("开始采集数据:" + this.GetHashCode() + " LastIndex:" + m_CurrentIndex, true);
            // The argument is used only when no device object is set yet; unlike StartInit, a
            // device that is already set is not replaced here.
            if (m_DeviceObject == null)
            {
                m_DeviceObject = obj as WelneTro.UiObject.UiComDeviceBase;
            }
            if (m_DeviceObject != null)
            {
                // Per-request timeout taken from ResponseTime and raised to at least 100, so 50
                // becomes 100.
                uint collectTimeout = (uint)m_DeviceObject.ResponseTime;
                if (collectTimeout < 100)
                {
                    collectTimeout = 100;
                }
                // Configuration is reloaded on the calling thread before the loop is queued, so
                // the first cycle already sees the new command blocks.
                GetDevicePointRelation();
                System.Threading.ThreadPool.QueueUserWorkItem((state) =>
                {
                    int interType;
                    // Cycle interval in milliseconds from the device's SamplingFrequency extra
                    // data, 1000 when absent and at least 10. It is read once per loop, so a
                    // change needs a new start.
                    if (!m_DeviceObject.ObjectExtData.ExtData_Get("SamplingFrequency", out interType))
                    {
                        interType = 1000;
                    }
                    if (interType < 10)
                    {
                        interType = 10;
                    }

                    VCom.DeviceAPI.KonNaDAPI.KND_GetCurrentThread(-1);
                    int currentIndex = m_CurrentIndex;
                    // The port number is captured once for the SendMessage path, so a later change
                    // of device settings does not reach this loop.
                    int com = m_DeviceObject.Com;
                    TestHelper.OutputMsg(string.Format("采集数据线程开始 CurrentIndex:{0} LastIndex:{1} IsDispose:{2} HashCode:{3}"
                        , currentIndex, m_CurrentIndex, m_IsDisposed, this.GetHashCode().ToString()), true);
                    while (currentIndex == m_CurrentIndex)
                    {
                        if (this.m_IsDisposed)
                        {
                            break;
                        }
                        if (Init())
                        {
                            // A new list is made each cycle, so a point missing from the replies
                            // is absent rather than carrying an old value.
                            List<KeyValuePair<int, object>> devicePointValueList = new List<KeyValuePair<int, object>>();
                            if (m_CommandBlockInfoList != null && m_CommandBlockInfoList.Count > 0)
                            {
                                try
                                {
                                    // Pairs each successfully read block with its reply bytes.
                                    // Failed blocks are logged and left out, so their points get
                                    // no value this cycle.
                                    List<KeyValuePair<CommandBlockInfo, byte[]>> readAddressList = new List<KeyValuePair<CommandBlockInfo, byte[]>>();
                                    foreach (CommandBlockInfo commandBlockInfo in m_CommandBlockInfoList)
                                    {
                                        // Blocks with ReadCommand 0 are not read.
                                        if (commandBlockInfo.ReadCommand != 0)
                                        {
                                            // Returning here ends the worker thread altogether,
                                            // not just this cycle, and also skips the
                                            // end-of-thread log line.
                                            if (this.m_IsDisposed || !VCom.DeviceAPI.KonNaDAPI.KanNaDHandleIsTrue(m_DeviceHandle))
                                            {
                                                return;
                                            }
                                            int returnLen = 0;
                                            int startAdd = commandBlockInfo.StartAddress;
                                            int addCount = commandBlockInfo.AddressCount;
                                            // Addresses above 10000 keep only their remainder, so
                                            // 40005 becomes 5 and 10001 becomes 1, while 10000
                                            // itself stays. The offset is added afterwards.
                                            if (startAdd > 10000)
                                            {
                                                startAdd = startAdd % 10000;
                                            }
                                            startAdd += m_AddressOffset;   //点表的地址加上偏移量
                                            // Sized at two bytes per address, the size of a
                                            // register read; bit reads fill fewer bytes and are
                                            // unpacked below.
                                            byte[] data = new byte[addCount * 2]; ;
                                            // Starts nonzero, so a handle found invalid inside the
                                            // lock counts as a failed read and gets logged.
                                            int result = 65543;
                                            // The handle check and the transfer happen under the
                                            // same lock as Init, CloseHandle and Dispose, so the
                                            // handle cannot be closed during a request.
                                            lock (m_SerialPortLock)
                                            {
                                                if (VCom.DeviceAPI.KonNaDAPI.KanNaDHandleIsTrue(m_DeviceHandle))
                                                {
                                                    // A nonzero main connect handle sends directly on
                                                    // the device handle; otherwise the request goes
                                                    // through the shared port manager by COM number.
                                                    if (m_MainDeviceConnectHandle != IntPtr.Zero)
                                                    {
                                                        result = VCom.DeviceAPI.KonNaDAPI.SyncModbusCmd(m_DeviceHandle, commandBlockInfo.ReadCommand, startAdd, addCount, data, data.Length, ref returnLen, collectTimeout);
                                                    }
                                                    else
                                                    {
                                                        result = SerialPortConnectManager.Single.SendMessage(com, m_DeviceHandle, commandBlockInfo.ReadCommand, startAdd, addCount, data, data.Length, ref returnLen, collectTimeout);
                                                    }
                                                }
                                            }

                                            if (result == 0)
                                            {
                                                // Commands 1 and 2 are the Modbus bit reads. Their
                                                // packed reply is expanded to one two-byte word per
                                                // bit, so the point slicing below can treat every
                                                // block alike.
                                                if (commandBlockInfo.ReadCommand == 1 || commandBlockInfo.ReadCommand == 2)    //如果是按位读取的，那么反转数据，并解析
                                                {
                                                    // Only a reply shorter than the
                                                    // two-bytes-per-address buffer is taken as packed
                                                    // bits; a full-length reply falls through and is
                                                    // stored as is. For example, AddressCount 10 gives a
                                                    // 20-byte buffer, and a 2-byte bit reply is
                                                    // expanded.
                                                    if (returnLen < data.Length)
                                                    {
                                                        List<byte> receiveData = new List<byte>();
                                                        string bitStr = "";
                                                        if (commandBlockInfo.ConversionType == VCom.Windows.Common.DataConversionType.Float_InvertByte_InvertWord ||
                                                            commandBlockInfo.ConversionType == VCom.Windows.Common.DataConversionType.Float_NoChange_InvertWord)
                                                        {
                                                            // For the two word-inverting conversion types the
                                                            // received bytes are reversed first, so the last
                                                            // received byte supplies bit 0 onward.
                                                            Array.Reverse(data, 0, returnLen);
                                                        }
                                                        for (int c = 0; c < returnLen; c++)
                                                        {
                                                            // Each byte becomes eight characters, most
                                                            // significant bit first, put in front of the bytes
                                                            // before it, so the last character of the string
                                                            // holds bit 0 of the first byte. Example: bytes
                                                            // 0x05,0x01 give "0000000100000101", whose last
                                                            // character is bit 0 of the first byte.
                                                            bitStr = Convert.ToString(data[c], 2).PadLeft(8, '0') + bitStr;
                                                        }
                                                        // Address i takes bit i counted from bit 0 of the
                                                        // first byte, and bits beyond the reply read as 0.
                                                        // Each bit becomes two bytes by reversing the
                                                        // BitConverter output, which on a little-endian
                                                        // machine gives 00 01 for 1 and 00 00 for 0. For
                                                        // example, first byte 0x05 with addCount 3 gives
                                                        // words 1, 0, 1.
                                                        for (int bitIndex = 0; bitIndex < addCount; bitIndex++)
                                                        {
                                                            ushort bitValue = 0;
                                                            if (bitStr.Length > bitIndex)
                                                            {
                                                                bitValue = Convert.ToUInt16(bitStr[bitStr.Length - 1 - bitIndex].ToString());
                                                            }
                                                            var bytes2 = BitConverter.GetBytes(bitValue);
                                                            Array.Reverse(bytes2);
                                                            receiveData.AddRange(bytes2);
                                                        }
                                                        // The expanded words, addCount times two bytes,
                                                        // stand in for the raw reply, and continue skips the
                                                        // generic add below.
                                                        readAddressList.Add(new KeyValuePair<CommandBlockInfo, byte[]>(commandBlockInfo, receiveData.ToArray()));
                                                        continue;
                                                    }
                                                }
                                                readAddressList.Add(new KeyValuePair<CommandBlockInfo, byte[]>(commandBlockInfo, data));
                                            }
                                            else
                                            {
                                                TestHelper.OutputMsg(string.Format("串口读取寄存器数据失败，串口号：{0} 地址：{1} 错误码：{2} 命令：{3} 起始地址：{4} 地址个数：{5}", m_DeviceObject.Com, m_DeviceObject.Address, result.ToString("X"), commandBlockInfo.ReadCommand, startAdd, addCount), true);
                                            }
                                        }
                                    }

                                    // The point dictionary is walked under its lock, the same lock
                                    // SetDevicePoint and GetDevicePointRelation take.
                                    lock (m_DevicePointRelationInfoListLock)
                                    {
                                        // Per-cycle cache of raw register bytes by start address
                                        // for bit points, so several bits of one register share a
                                        // single slice.
                                        Dictionary<int, byte[]> bitAddress = new Dictionary<int, byte[]>();   //字典键对应位寄存器的起始地址，键值对应的是反转数据后的内容。

                                        foreach (var pair in m_DevicePointRelationInfoList)
                                        {
                                            byte[] getData = null;
                                            foreach (var pair2 in readAddressList)
                                            {
                                                // A point belongs to the first read block with the
                                                // same read command whose address range contains it.
                                                // Addresses here are raw point-table values, before
                                                // the 10000 reduction and the offset.
                                                if ((pair.Value.StartAddress >= pair2.Key.StartAddress && pair.Value.ReadCommand == pair2.Key.ReadCommand) &&
                                                     pair.Value.StartAddress + pair.Value.AddressCount <= pair2.Key.StartAddress + pair2.Key.AddressCount)
                                                {
                                                    // A later bit point on a register already sliced
                                                    // this cycle gets a copy of the cached raw bytes, so
                                                    // the byte-order change below never alters the
                                                    // cache.
                                                    if (pair.Value.Bit > 0 && bitAddress.ContainsKey((int)pair.Value.StartAddress))
                                                    {
                                                        byte[] cacheData = bitAddress[(int)pair.Value.StartAddress];
                                                        getData = new byte[cacheData.Length];
                                                        Array.Copy(cacheData, getData, getData.Length);
                                                        break;
                                                    }

                                                    // Byte slice of the point within the block reply:
                                                    // block start 100 and point start 104 with two
                                                    // addresses give bytes 8 to 11.
                                                    int startIndex = (pair.Value.StartAddress - pair2.Key.StartAddress) * 2;
                                                    int lenth = (pair.Value.AddressCount) * 2;    //长度等于需要采集的地址数量乘以2。(因为一个地址对应着两个字节)
                                                    // A reply shorter than the point's slice leaves
                                                    // getData null, so the point is skipped this cycle,
                                                    // and the search also stops at this block.
                                                    if (pair2.Value.Length < startIndex + lenth)   //若命令块对应的数据长度小于实际的点所存储的数据长度，则退出本次循环
                                                    {
                                                        break;
                                                    }
                                                    getData = new byte[lenth];
                                                    Array.Copy(pair2.Value, startIndex, getData, 0, getData.Length);
                                                    // Raw bytes of a bit register are cached before any
                                                    // byte-order change, both for this cycle and in
                                                    // m_BitAddressData. SetDevicePoint takes the
                                                    // m_BitAddressData copy as the current register
                                                    // content when it changes one bit.
                                                    if (pair.Value.Bit > 0)
                                                    {
                                                        byte[] data2 = new byte[getData.Length];
                                                        Array.Copy(getData, data2, data2.Length);
                                                        bitAddress.Add((int)pair.Value.StartAddress, data2);

                                                        lock (m_BitAddressDataLock)
                                                        {
                                                            if (m_BitAddressData.ContainsKey((int)pair.Value.StartAddress))
                                                            {
                                                                m_BitAddressData[(int)pair.Value.StartAddress] = data2;
                                                            }
                                                            else
                                                            {
                                                                m_BitAddressData.Add((int)pair.Value.StartAddress, data2);
                                                            }
                                                        }
                                                    }
                                                    // Only the first matching block is used.
                                                    break;
                                                }
                                            }

                                            if (getData != null)
                                            {
                                                // Float_InvertByte_InvertWord swaps the two bytes
                                                // inside each register, so 12 34 56 78 becomes 34 12
                                                // 78 56.
                                                if (pair.Value.ConversionType == VCom.Windows.Common.DataConversionType.Float_InvertByte_InvertWord)    //如果是先按照单元反转，再按照字反转
                                                {
                                                    for (int readAdd = 0; readAdd < pair.Value.AddressCount; readAdd++)
                                                    {
                                                        Array.Reverse(getData, readAdd * 2, 2);  //只反转按位
                                                    }
                                                }
                                                else if (pair.Value.ConversionType == VCom.Windows.Common.DataConversionType.Float_NoChange_InvertWord)   //如果是不反转单元，而反转字
                                                {
                                                    // Float_NoChange_InvertWord reverses the whole
                                                    // slice, so 12 34 56 78 becomes 78 56 34 12.
                                                    Array.Reverse(getData, 0, pair.Value.AddressCount * 2);   //反转按字节
                                                }
                                                int indexTmp = 0;

                                                // The slice, now in parse order, is decoded by point
                                                // type and ratio; a null result drops the point.
                                                object value = VCom.Windows.Common.DeviceDataParse.BytesToObject(getData, pair.Value.AddressCount * 2, ref indexTmp, pair.Value.DevicePointType, false, pair.Value.Ratio, false);
                                                if (value != null)
                                                {
                                                    // A bit point reports one bit of the decoded value,
                                                    // written as 32 binary digits, with Bit counting
                                                    // from 1 at the lowest bit. For example, value 5
                                                    // gives 1 for Bit 1, 0 for Bit 2 and 1 for Bit 3. A
                                                    // value that does not convert to UInt32, such as a
                                                    // negative one, throws and the point is skipped.
                                                    if (pair.Value.Bit > 0)
                                                    {
                                                        try
                                                        {
                                                            string s = Convert.ToString(Convert.ToUInt32(value.ToString()), 2).PadLeft(32, '0');
                                                            if (s.Length >= pair.Value.Bit)
                                                            {
                                                                devicePointValueList.Add(new KeyValuePair<int, object>(pair.Key, Convert.ToInt32(s[s.Length - pair.Value.Bit].ToString())));
                                                            }
                                                        }
                                                        catch { }
                                                        // Skips the whole-value add below, so a bit point
                                                        // yields only its bit.
                                                        continue;
                                                    }
                                                    devicePointValueList.Add(new KeyValuePair<int, object>(pair.Key, value));
                                                }
                                            }
                                        }
                                    }

                                    // Values go to subscribers on a separate task, so handlers do
                                    // not hold up the next cycle; the list is not touched again by
                                    // this loop.
                                    if (ReceivedDevicePointData != null)
                                    {
                                        ReceivedDevicePointArgs args = new ReceivedDevicePointArgs();
                                        args.DeviceNameObject = m_DeviceObject;
                                        args.DevicePointValueList = devicePointValueList;
                                        System.Threading.Tasks.Task.Run(() => ReceivedDevicePointData(args));
                                    }
                                }
                                catch (Exception ex)
                                {
                                    TestHelper.OutputMsg("采集数据出错，原因：" + ex.Message, true);
                                }
                            }
                            else
                            {
                                TestHelper.OutputMsg("命令集合为0", true);
                            }
                        }
                        else
                        {
                            // A failed Init still raises an empty list each cycle, so subscribers
                            // see that no data arrived.
                            TestHelper.OutputMsg("串口初始化失败", true);
                            if (this.ReceivedDevicePointData != null)
                            {
                                ReceivedDevicePointArgs args = new ReceivedDevicePointArgs();
                                args.DeviceNameObject = m_DeviceObject;
                                args.DevicePointValueList = new List<KeyValuePair<int, object>>();
                                System.Threading.Tasks.Task.Run(() => ReceivedDevicePointData(args));
                            }
                        }
                        // The interval is slept after every cycle, successful or not, and the
                        // generation check comes after the sleep, so a stopped loop exits up to
                        // one interval later.
                        System.Threading.Thread.Sleep(interType);
                    }

                    TestHelper.OutputMsg(string.Format("采集线程结束 currentIndex:{0} LastIndex:{1} IsDispose:{2} HashCode:{3}", currentIndex, m_CurrentIndex, m_IsDisposed, this.GetHashCode().ToString()), true);
                });
            }
            else
            {
                TestHelper.OutputMsg("设备对象为空!", true);
            }
        }

        /// <summary>
        /// Releases the device handles without disposing. It unbinds a cascaded device with port
        /// -1, drops the manager relation of a standalone connection and closes the device handle.
        /// m_IsDisposed stays false, so running loops keep calling Init.
        /// </summary>
        public void CloseHandle()
        {
            lock (m_SerialPortLock)
            {
                if (VCom.DeviceAPI.KonNaDAPI.KanNaDHandleIsTrue(m_MainDeviceHandle))
                {
                    VCom.DeviceAPI.KonNaDAPI.BindCascadeDevice(m_MainDeviceHandle, m_DeviceHandle, -1);
                }
                // The connect handle is not closed here; it is only zeroed after
                // DeleteHandleRelation for this port and device handle.
                if (m_ConnectHandle != IntPtr.Zero)
                {
                    if (m_DeviceObject != null)
                    {
                        SerialPortConnectManager.Single.DeleteHandleRelation(m_DeviceObject.Com, this.m_DeviceHandle);
                    }
                    m_ConnectHandle = IntPtr.Zero;
                }

                if (m_DeviceHandle != IntPtr.Zero)
                {
                    VCom.DeviceAPI.KonNaDAPI.CloseKndHandle(m_DeviceHandle);
                    m_DeviceHandle = IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// Maps a System.IO.Ports.Parity number to the first letter of its name: 0 gives N, 1 O, 2
        /// E, 3 M and 4 S. An undefined number prints as digits, so 7 gives "7".
        /// </summary>
        private string GetParityString(int parity)
        {
            string result = "N";
            string parityStr = ((System.IO.Ports.Parity)parity).ToString();
            if (!string.IsNullOrEmpty(parityStr))
            {
                result = parityStr[0].ToString();
            }
            return result;
        }

        #region 写入设备点值

        /// <summary>
        /// Writes one point and returns true when the device accepts the write. Points that are not
        /// found, have no write command, or produce no data give false. An optional
        /// write-protection write, the point write and a read-back that republishes the point all
        /// run under m_SerialPortLock, so collection reads wait for the whole sequence.
        /// </summary>
        public override bool SetDevicePoint(int devicePointIndex, object value)
        {
            if (value == null)
            {
                return false;
            }
            bool result = false;
            VCom.Windows.Common.DevicePointRelationInfo devicePointRelationInfo = null;
            lock (this.m_DevicePointRelationInfoListLock)
            {
                if (!this.m_DevicePointRelationInfoList.TryGetValue(devicePointIndex, out devicePointRelationInfo))
                {
                    devicePointRelationInfo = null;
                }
            }
            // WriteMultipleCommand 0 leaves the point unwritable and the method returns false.
            if (devicePointRelationInfo != null && devicePointRelationInfo.WriteMultipleCommand > 0)
            {
                DateTime startTime = DateTime.Now;
                // The device-type configuration supplies the write-protection settings; without it
                // nothing is written.
                VCom.Windows.Common.DevicePointConfigInfo deviceConfigInfo = VCom.Windows.Common.DevicePointConfigManager.Single.GetDevicePointConfigInfo(this.m_DeviceObject.ComDeviceType);
                if (deviceConfigInfo != null)
                {
                    lock (m_SerialPortLock)
                    {
                        // Init runs with the serial lock already held; if it fails, the method
                        // returns false without a log line.
                        if (Init())
                        {
                            byte[] setData = null;
                            // A bit write modifies the register bytes cached by the last
                            // collection cycle. Until a cycle has read that register there is
                            // nothing to modify, and the write returns false.
                            if (devicePointRelationInfo.Bit > 0)   //若果为位设置
                            {
                                try
                                {
                                    byte[] existData = null;
                                    lock (m_BitAddressDataLock)
                                    {
                                        if (!m_BitAddressData.TryGetValue(devicePointRelationInfo.StartAddress, out existData))
                                        {
                                            existData = null;
                                        }
                                    }
                                    if (existData != null)
                                    {
                                        // Bit is 1-based as in collection, so Bit - 1 is passed.
                                        // The value is read as an integer and any nonzero number
                                        // sets the bit, so "2" sets it, while "abc" throws and the
                                        // method gives false.
                                        setData = SetBit(existData, (devicePointRelationInfo.Bit - 1), Convert.ToBoolean(Convert.ToInt32(value.ToString())));
                                    }
                                }
                                catch { }
                            }
                            else
                            {
                                // Other points are encoded from the value by type, value length
                                // and ratio.
                                setData = VCom.Windows.Common.DeviceDataParse.ObjectToBytes(value, devicePointRelationInfo.DevicePointType, false, devicePointRelationInfo.ValueLength, devicePointRelationInfo.Ratio);
                            }

                            if (setData == null)
                            {
                                return false;
                            }


                            int returnLen = 0;
                            int startAdd = devicePointRelationInfo.StartAddress;
                            // Same address reduction and offset as collection, so a write targets
                            // the register the point is read from.
                            if (startAdd > 10000)
                            {
                                startAdd = startAdd % 10000;
                            }
                            startAdd += m_AddressOffset;   //点表的地址加上偏移量

                            // Multi-byte whole-value writes get the same swaps that collection
                            // undoes. Float_InvertByte_InvertWord turns 12 34 into 34 12 per
                            // register, and Float_NoChange_InvertWord reverses the whole array; an
                            // odd trailing byte stays in place.
                            if (setData.Length > 1 && devicePointRelationInfo.Bit == 0)
                            {
                                if (devicePointRelationInfo.ConversionType == VCom.Windows.Common.DataConversionType.Float_InvertByte_InvertWord)
                                {
                                    for (int add = 0; add < setData.Length; add += 2)
                                    {
                                        if (setData.Length > add + 1)
                                        {
                                            Array.Reverse(setData, add, 2); //如果是整数，那么反转数据
                                        }
                                    }
                                }
                                else if (devicePointRelationInfo.ConversionType == VCom.Windows.Common.DataConversionType.Float_NoChange_InvertWord)
                                {
                                    Array.Reverse(setData);
                                }
                            }
                            byte[] sendData;
                            // The frame holds exactly AddressCount registers: longer encoded data
                            // is cut after that many bytes, and shorter data is padded with zeros
                            // at the end.
                            sendData = new byte[devicePointRelationInfo.AddressCount * 2];



                            if (setData.Length >= sendData.Length)
                            {
                                Array.Copy(setData, sendData, sendData.Length);
                            }
                            else
                            {
                                Array.Copy(setData, sendData, setData.Length);
                                // Byte points get the swap again on the padded frame, because a
                                // one-byte value skipped the first swap. For example, 0x12 becomes
                                // 12 00 and, with Float_InvertByte_InvertWord, 00 12.
                                if (devicePointRelationInfo.DevicePointType == VCom.Windows.Common.FieldType.Byte)
                                {
                                    if (sendData.Length > 1 && devicePointRelationInfo.Bit == 0)
                                    {
                                        if (devicePointRelationInfo.ConversionType == VCom.Windows.Common.DataConversionType.Float_InvertByte_InvertWord)
                                        {
                                            for (int add = 0; add < sendData.Length; add += 2)
                                            {
                                                if (sendData.Length > add + 1)
                                                {
                                                    Array.Reverse(sendData, add, 2); //如果是整数，那么反转数据
                                                }
                                            }
                                        }
                                        else if (devicePointRelationInfo.ConversionType == VCom.Windows.Common.DataConversionType.Float_NoChange_InvertWord)
                                        {
                                            Array.Reverse(sendData);
                                        }
                                    }
                                }
                            }

                            TestHelper.OutputMsg(string.Format("处理点值耗时：{0}", (DateTime.Now - startTime).TotalMilliseconds), true);
                            startTime = DateTime.Now;
                            // A Dispose during encoding stops the write before anything is sent.
                            if (m_IsDisposed)
                            {
                                return false;
                            }
                            int returnValue = 0;

                            //1、如果开启写保护，那么需要先写写保护寄存器
                            if (devicePointRelationInfo.IsWriteProtection && deviceConfigInfo.WriteProtectionAddress > 0 && deviceConfigInfo.WriteProtectionAddressCount > 0
                                && deviceConfigInfo.WriteProtectionCommand > 0 && deviceConfigInfo.WriteProtectionData != null)
                            {
                                // The configured write-protection bytes are sent from a copy with
                                // a 2000 timeout. A failed write-protection write is only logged,
                                // and the point write still goes ahead.
                                byte[] wpData = new byte[deviceConfigInfo.WriteProtectionData.Length];
                                Array.Copy(deviceConfigInfo.WriteProtectionData, wpData, wpData.Length);
                                if (m_MainDeviceConnectHandle != IntPtr.Zero)
                                {
                                    returnValue = VCom.DeviceAPI.KonNaDAPI.SyncModbusCmd(this.m_DeviceHandle, deviceConfigInfo.WriteProtectionCommand, deviceConfigInfo.WriteProtectionAddress, deviceConfigInfo.WriteProtectionAddressCount, wpData, wpData.Length, ref returnLen, 2000);
                                }
                                else
                                {
                                    returnValue = SerialPortConnectManager.Single.SendMessage(this.m_DeviceObject.Com, m_DeviceHandle, deviceConfigInfo.WriteProtectionCommand, deviceConfigInfo.WriteProtectionAddress, deviceConfigInfo.WriteProtectionAddressCount, wpData, wpData.Length, ref returnLen, 2000);
                                }

                                if (returnValue != 0)
                                {
                                    TestHelper.OutputMsg("写保护寄存器返回结果：" + returnValue, true);
                                }
                            }

                            //2、设置写入命令
                            if (devicePointRelationInfo.WriteMultipleCommand == 15)  //如果是按位设置，那么只写一个数据。
                            {
                                // Modbus function 15 writes coils, and here its data is a single
                                // byte built from the value.
                                byte bitByte = 0;
                                returnValue = 65543;   // A value that is not a byte sends nothing and counts as failed.
                                if (byte.TryParse(value.ToString(), out bitByte))
                                {
                                    // Zero minus the value wraps into a byte, so 0 gives 0x00 and
                                    // 1 gives 0xFF.
                                    byte c = (byte)(0x00 - bitByte);
                                    sendData = new byte[] { c };

                                    if (VCom.DeviceAPI.KonNaDAPI.KanNaDHandleIsTrue(m_MainDeviceConnectHandle))
                                    {
                                        returnValue = VCom.DeviceAPI.KonNaDAPI.SyncModbusCmd(this.m_DeviceHandle, devicePointRelationInfo.WriteMultipleCommand, startAdd, (int)devicePointRelationInfo.AddressCount, sendData, sendData.Length, ref returnLen, 2000);
                                    }
                                    else
                                    {
                                        returnValue = SerialPortConnectManager.Single.SendMessage(this.m_DeviceObject.Com, m_DeviceHandle, devicePointRelationInfo.WriteMultipleCommand, startAdd, devicePointRelationInfo.AddressCount, sendData, sendData.Length, ref returnLen, 2000);
                                    }
                                }
                            }
                            else
                            {
                                if (VCom.DeviceAPI.KonNaDAPI.KanNaDHandleIsTrue(m_MainDeviceConnectHandle))
                                {
                                    returnValue = VCom.DeviceAPI.KonNaDAPI.SyncModbusCmd(this.m_DeviceHandle, devicePointRelationInfo.WriteMultipleCommand, startAdd, (int)devicePointRelationInfo.AddressCount, sendData, sendData.Length, ref returnLen, 2000);
                                }
                                else
                                {
                                    returnValue = SerialPortConnectManager.Single.SendMessage(this.m_DeviceObject.Com, m_DeviceHandle, devicePointRelationInfo.WriteMultipleCommand, startAdd, devicePointRelationInfo.AddressCount, sendData, sendData.Length, ref returnLen, 2000);
                                }
                            }

                            // Success is decided by the write alone; the read-back below only
                            // republishes the point and cannot turn the result to false.
                            if (returnValue == 0)
                            {
                                TestHelper.OutputMsg(string.Format("设置点值耗时：{0} 结果：{1}", (DateTime.Now - startTime).TotalMilliseconds, returnValue.ToString("X")), true);
                                result = true;
                                //发送成功，那么等待100毫秒后再读取点值，重新发送命令读取该点值
                                System.Threading.Thread.Sleep(100);
                                // Fresh buffer sized for AddressCount registers, read with
                                // ReadCommand after the fixed 100 ms wait and with a 1000 timeout.
                                sendData = new byte[devicePointRelationInfo.AddressCount * 2];
                                startTime = DateTime.Now;
                                if (VCom.DeviceAPI.KonNaDAPI.KanNaDHandleIsTrue(m_MainDeviceConnectHandle))
                                {
                                    returnValue = VCom.DeviceAPI.KonNaDAPI.SyncModbusCmd(this.m_DeviceHandle, devicePointRelationInfo.ReadCommand, startAdd, devicePointRelationInfo.AddressCount, sendData, sendData.Length, ref returnLen, 1000);
                                }
                                else
                                {
                                    returnValue = SerialPortConnectManager.Single.SendMessage(this.m_DeviceObject.Com, this.m_DeviceHandle, devicePointRelationInfo.ReadCommand, startAdd, devicePointRelationInfo.AddressCount, sendData, sendData.Length, ref returnLen, 1000);
                                }
                                var tsp = (DateTime.Now - startTime);
                                TestHelper.OutputMsg(string.Format("设置后重新读取点值耗时：{0} 结果：{1}", tsp.TotalMilliseconds, returnValue.ToString("X")), true);
                                if (returnValue == 0 && returnLen > 0)
                                {
                                    // Only the bytes actually returned are kept.
                                    byte[] getData = new byte[returnLen];
                                    Array.Copy(sendData, 0, getData, 0, getData.Length);
                                    if (getData.Length > 1)
                                    {
                                        if (devicePointRelationInfo.ConversionType == VCom.Windows.Common.DataConversionType.Float_InvertByte_InvertWord)    //如果是先按照单元反转，再按照字反转
                                        {
                                            for (int readAdd = 0; readAdd < devicePointRelationInfo.AddressCount; readAdd++)
                                            {
                                                Array.Reverse(getData, readAdd * 2, 2);  //只反转按位
                                            }
                                        }
                                        else if (devicePointRelationInfo.ConversionType == VCom.Windows.Common.DataConversionType.Float_NoChange_InvertWord)
                                        {
                                            Array.Reverse(getData, 0, devicePointRelationInfo.AddressCount * 2);   //反转按字节
                                        }
                                    }

                                    List<KeyValuePair<int, object>> devicePointValueList = new List<KeyValuePair<int, object>>();
                                    int indexTmp = 0;
                                    // Decoded and, for bit points, reduced to one bit exactly as
                                    // in a collection cycle, then published under the point's own
                                    // Index rather than the dictionary key.
                                    object value2 = VCom.Windows.Common.DeviceDataParse.BytesToObject(getData, devicePointRelationInfo.AddressCount * 2, ref indexTmp, devicePointRelationInfo.DevicePointType, false, devicePointRelationInfo.Ratio, false);
                                    if (value2 != null)
                                    {
                                        if (devicePointRelationInfo.Bit > 0)
                                        {
                                            try
                                            {
                                                string s = Convert.ToString(Convert.ToUInt32(value2.ToString()), 2).PadLeft(32, '0');
                                                if (s.Length >= devicePointRelationInfo.Bit)
                                                {
                                                    devicePointValueList.Add(new KeyValuePair<int, object>(devicePointRelationInfo.Index, Convert.ToInt32(s[s.Length - devicePointRelationInfo.Bit].ToString())));
                                                }
                                            }
                                            catch { }
                                        }
                                        else
                                        {
                                            devicePointValueList.Add(new KeyValuePair<int, object>(devicePointRelationInfo.Index, value2));
                                        }
                                        if (ReceivedDevicePointData != null)
                                        {
                                            ReceivedDevicePointArgs args = new ReceivedDevicePointArgs();
                                            args.DeviceNameObject = m_DeviceObject;
                                            args.DevicePointValueList = devicePointValueList;
                                            System.Threading.Tasks.Task.Run(() => ReceivedDevicePointData(args));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                result = false;
                                TestHelper.OutputMsg(string.Format("写寄存器{0}返回结果：{1}", startAdd, returnValue.ToString("X")), true);
                            }
                        }
                    }
                }
            }
            return result;
        }

        #endregion

        /// <summary>
        /// Stops this object for good. The counter bump ends running loops after their current
        /// pass, and m_IsDisposed makes Init, and with it every later write, return false. Handles
        /// are released as in CloseHandle, and subscribers get a final empty value list.
        /// </summary>
        public override void Dispose()
        {
            TestHelper.OutputMsg("释放资源:" + this.GetHashCode().ToString(), true);
            TestHelper.OutputStackTraceMsg("释放资源:" + this.GetHashCode().ToString(), true);

            // Both are set before waiting for m_SerialPortLock, so loops and Init calls that run
            // afterwards see the object as disposed even while a transfer still holds the lock.
            this.m_CurrentIndex++;
            this.m_IsDisposed = true;

            lock (m_SerialPortLock)
            {
                if (m_ConnectHandle != IntPtr.Zero)
                {
                    if (m_DeviceObject != null)
                    {
                        SerialPortConnectManager.Single.DeleteHandleRelation(m_DeviceObject.Com, this.m_DeviceHandle);
                    }
                    m_ConnectHandle = IntPtr.Zero;
                }

                if (m_DeviceHandle != IntPtr.Zero)
                {
                    if (VCom.DeviceAPI.KonNaDAPI.KanNaDHandleIsTrue(m_MainDeviceHandle))
                    {
                        // A cascaded device is unbound from the main device, as in CloseHandle.
                        VCom.DeviceAPI.KonNaDAPI.BindCascadeDevice(m_MainDeviceHandle, m_DeviceHandle, -1);
                    }
                    VCom.DeviceAPI.KonNaDAPI.CloseKndHandle(m_DeviceHandle);
                    m_DeviceHandle = IntPtr.Zero;
                }
            }

            if (this.ReceivedDevicePointData != null)
            {
                ReceivedDevicePointArgs args = new ReceivedDevicePointArgs();
                args.DeviceNameObject = m_DeviceObject;
                args.DevicePointValueList = new List<KeyValuePair<int, object>>();
                // Unlike the other raises, this one is synchronous on the calling thread, so an
                // exception from a handler propagates out of Dispose.
                ReceivedDevicePointData.Invoke(args);
            }
        }

        /// <summary>
        /// 获取设备的点值关联信息集合
        /// </summary>
        private void GetDevicePointRelation()
        {
            // The dictionary is cleared under its lock, and the reload then replaces the reference
            // outside the lock. If no configuration is found, points stay empty while
            // m_CommandBlockInfoList keeps its previous blocks; exceptions during loading are
            // swallowed.
            bool lockTaken = false;
            try
            {
                Monitor.Enter(m_DevicePointRelationInfoListLock, ref lockTaken);
                this.m_DevicePointRelationInfoList.Clear();
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(m_DevicePointRelationInfoListLock);
                }
            }
            if (this.m_DeviceObject != null)
            {
                try
                {
                    VCom.Windows.Common.DevicePointConfigInfo deviceConfigInfo = VCom.Windows.Common.DevicePointConfigManager.Single.GetDevicePointConfigInfo(this.m_DeviceObject.ComDeviceType);
                    if (deviceConfigInfo != null)
                    {
                        this.m_DevicePointRelationInfoList = VCom.Windows.Common.DevicePointConfigManager.Single.GetDevicePointRelationInfoList(deviceConfigInfo);

                        // Blocks are built from the freshly loaded points, so the blocks and the
                        // points they serve come from the same configuration.
                        this.m_CommandBlockInfoList = GetCommandBlockInfoList(m_DevicePointRelationInfoList);
                    }
                }
                catch { }
            }
        }
    }
}
