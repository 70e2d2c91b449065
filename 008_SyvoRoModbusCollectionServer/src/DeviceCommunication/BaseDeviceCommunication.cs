/*
 * Base device-communication class: it holds a native connection handle and a device handle, and
 * its virtual hooks either do nothing or return fixed values unless a subclass overrides them. It
 * does three real jobs. It reads a MAC through a synchronous Modbus call on the device handle. It
 * sets single bits in byte arrays. It groups a point table into Modbus read blocks that a
 * collector can then request one by one.
 */
using WelneTro.UiObject;
using VCom.Windows.Common;
using System.Collections.Generic;
using System;
using System.Linq;
using WelneTro;

namespace SyvoRo.ModbusCollectionServer.DeviceCommunication
{
    public class BaseDeviceCommunication
    {
        internal IntPtr m_ConnectHandle = IntPtr.Zero;
        internal IntPtr m_DeviceHandle = IntPtr.Zero;

         
        /// <summary>
        /// The base StartInit never invokes the callback, so a caller waiting on it only hears back
        /// from an override.
        /// </summary>
        public virtual void StartInit(Action<bool> action, UiNameObject obj = null)
        {

        }

        public virtual void StartCollectData (UiNameObject obj = null)
        {
        }

        public virtual IntPtr GetCurrentConnectHandle()
        {
            return m_ConnectHandle;
        }

        public virtual IntPtr GetCurrentDeviceHandle()
        {
            return m_DeviceHandle;
        }

        /// <summary>
        /// 获取设备MAC
        /// </summary>
        /// <returns>数据</returns>
        public virtual byte[] GetDeviceMAC()
        {
            List<Byte> result = new List<byte>();
            byte[] bytestr = new byte[6];

            int pnGetDataBytes = 0;

            // Reads three registers starting at 100 with command 0x03 into the six-byte buffer,
            // with a 2000 timeout. Any nonzero return leaves result empty, so failure yields a
            // zero-length array.
            if (VCom.DeviceAPI.KonNaDAPI.SyncModbusCmd(m_DeviceHandle, 0x03, 100, 3, bytestr, bytestr.Length, ref pnGetDataBytes, 2000) == 0
                && bytestr != null)
            {
                for (int i = 0; i < bytestr.Length; i += 2)
                {
                    if (bytestr.Length > i + 1)
                    {
                        // Swaps each byte pair, so a reply a,b,c,d,e,f is returned as b,a,d,c,f,e.
                        byte[] newbytes = new byte[] { bytestr[i + 1], bytestr[i] };
                        result.AddRange(newbytes);
                    }
                }
            }

            return result.ToArray();
        }

        public virtual bool SetDevicePoint(int devicePointIndex, object value)
        {

            return true;
        }

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// 获取子设备地址偏移
        /// </summary>
        /// <returns></returns>
        public virtual ushort GetSubDeviceAddressOffset()
        {
            return 0;
        }

        protected byte[] SetBit(byte[] data, int bitIndex, bool value)
        {
            // Bits are counted from the last byte of the array. With four bytes, bitIndex 10 gives
            // index 1, so data[2] is changed at bit 2. An index past the array leaves data
            // untouched, and the same array is modified in place and returned.
            int index = bitIndex / 8;
            if (data.Length > index)
            {
                byte oldValue = data[data.Length - index - 1];

                int bitflag = bitIndex % 8;

                if (value)
                {
                    oldValue =(byte)( oldValue | (1 << bitflag));
                }
                else
                {
                    oldValue =(byte)( oldValue & ~(1 << bitflag));
                }

                data[data.Length - index - 1] = oldValue;
            }

            return data;
        }

        /// <summary>
        /// 根据点表数据转换出ModBus命令请求Block数量
        /// </summary>
        /// <param name="devicePointRelationInfo">点表数据</param>
        /// <returns>子命令Block</returns>
        internal List<CommandBlockInfo> GetCommandBlockInfoList(Dictionary<int, DevicePointRelationInfo> devicePointRelationInfoList)
        {
            // Walks the points in the dictionary's enumeration order, so merging depends on
            // neighbouring entries also being neighbouring addresses. Example: points at 0 (count
            // 2), 2 (count 2) and 10 (count 1), all command 3 and not auto-upload, give blocks {0,
            // 4} and {10, 1}.
            List<CommandBlockInfo> result = new List<CommandBlockInfo>();

            bool bFirstInit = false;
            int startAddress = 0;
            int readCommand = 0;
            int addressCount = 0;
            int nextStartAddress = 0;
            DataConversionType conversionType = 0;
            bool isAuto = false;

            // -1 matches no address, so the first point is always handled. A later point repeating
            // the last handled StartAddress is skipped entirely.
            int curStartAddress = -1;

            foreach (KeyValuePair<int, DevicePointRelationInfo> pointPair in devicePointRelationInfoList)
            {
                DevicePointRelationInfo curRelationInfo = pointPair.Value;
                if (curStartAddress != curRelationInfo.StartAddress)
                {
                    // When both the open block and this point are auto-upload, the flush and
                    // restart are bypassed, so consecutive auto-upload points fold into one block
                    // whatever their addresses or sizes.
                    if (!isAuto || !curRelationInfo.IsAutoUploadData)
                    {
                        curStartAddress = curRelationInfo.StartAddress;
                        // Closes the open block when this point is not directly after it, uses
                        // another read command, would push the count past 120, or has a different
                        // auto-upload flag.
                        if (bFirstInit
                            && ((curRelationInfo.StartAddress != nextStartAddress || readCommand != curRelationInfo.ReadCommand || addressCount + curRelationInfo.AddressCount > 120)
                            || isAuto != curRelationInfo.IsAutoUploadData))
                        {
                            CommandBlockInfo block = new CommandBlockInfo();
                            block.StartAddress = startAddress;
                            block.ReadCommand = readCommand;
                            block.AddressCount = addressCount;
                            block.ConversionType = conversionType;
                            block.IsAutoUploadData = isAuto;
                            result.Add(block);

                            bFirstInit = false;
                            startAddress = 0;
                            readCommand = 0;
                            addressCount = 0;
                            nextStartAddress = 0;
                            conversionType = 0;
                            isAuto = false;
                        }

                        // A block keeps the conversion type of the last point merged into it.
                        conversionType = pointPair.Value.ConversionType;
                        if (!bFirstInit)
                        {
                            bFirstInit = true;
                            startAddress = curRelationInfo.StartAddress;
                            readCommand = curRelationInfo.ReadCommand;
                        }
                    }
                    nextStartAddress = curRelationInfo.StartAddress + curRelationInfo.AddressCount;
                    addressCount += curRelationInfo.AddressCount;
                    isAuto = curRelationInfo.IsAutoUploadData;
                }
            }

            // Emits the last open block. Empty input leaves readCommand at 0 and returns an empty
            // list.
            if (readCommand > 0)
            {
                CommandBlockInfo block = new CommandBlockInfo();
                block.StartAddress = startAddress;
                block.ReadCommand = readCommand;
                block.AddressCount = addressCount;
                block.ConversionType = conversionType;
                block.IsAutoUploadData = isAuto;
                result.Add(block);
            }

            return result;
        }
    }

    /// <summary>
    /// One read request produced by GetCommandBlockInfoList.
    /// </summary>
    class CommandBlockInfo
    {
        private int m_ReadCommand;
        public bool IsFirst
        {
            get { return m_IsFirst; }
            set { m_IsFirst = value; }
        }
        private bool m_IsFirst = true;
        public int ReadCommand
        {
            get { return m_ReadCommand; }
            set { m_ReadCommand = value; }
        }

        private int m_StartAddress;
        public int StartAddress
        {
            get { return m_StartAddress; }
            set { m_StartAddress = value; }
        }

        private int m_AddressCount;
        public int AddressCount
        {
            get { return m_AddressCount; }
            set { m_AddressCount = value; }
        }
        private DataConversionType m_ConversionType;
        public DataConversionType ConversionType
        {
            get { return m_ConversionType; }
            set { m_ConversionType = value; }
        }

        private bool m_IsAutoUploadData;
        public bool IsAutoUploadData
        {
            get { return m_IsAutoUploadData; }
            set { m_IsAutoUploadData = value; }
        }
    }
}
