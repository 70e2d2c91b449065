using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SyvoRo.ModbusCollectionServer.DeviceCommunication;
using VCom.DeviceAPI;
using WelneTro.UiObject;
using Xunit;

namespace Modbus.Tests
{
    /// <summary>A coil device cascaded behind door 1, as the collection server polls and writes it.</summary>
    public class CoilDeviceTests : IDisposable
    {
        private readonly IntPtr m_Connect = KonNaDAPI.CreateTcpConnectW("127.0.0.1", 502, 0, null, IntPtr.Zero, 0, null, IntPtr.Zero, 0);
        private readonly IntPtr m_Main;

        public CoilDeviceTests()
        {
            m_Main = KonNaDAPI.CreateNetworkDeviceW(DoorDevice.Model, m_Connect, "00-11-22-33-44-01");
        }

        public void Dispose()
        {
            KonNaDAPI.CloseKndHandle(m_Main);
            KonNaDAPI.CloseKndHandle(m_Connect);
        }

        /// <summary>The coil device at that 485 address behind the main device.</summary>
        private SerialPortCommunication Cascaded(int address)
        {
            DoorDevice.NewDevice(1); // loads the object classes and the point configs
            UiComDeviceBase sub = (UiComDeviceBase)UiNameObject.CreateObject(UiClassID.ComDeviceBase);
            sub.ComDeviceType = DoorDevice.CoilModel;
            sub.Address = address;
            return new SerialPortCommunication(sub, m_Connect, m_Main, 0);
        }

        /// <summary>
        /// A poll of nine coils (two reply bytes) gives each point its own coil: coil 0 on sets point 1 alone.
        /// </summary>
        [Fact]
        public void ANineCoilBlockGivesEachPointItsOwnCoil()
        {
            SerialPortCommunication communication = Cascaded(21);
            IntPtr device = KonNaDAPI.CreateSerialPortDevice(DoorDevice.CoilModel, 21, IntPtr.Zero);
            int length = 0;
            Assert.Equal(0, KonNaDAPI.SyncModbusCmd(device, 5, 0, 1, new byte[] { 1 }, 1, ref length, 1000));
            List<KeyValuePair<int, object>> values = null;
            ManualResetEvent polled = new ManualResetEvent(false);
            communication.ReceivedDevicePointData += args =>
            {
                if (args.DevicePointValueList.Count > 0 && Interlocked.CompareExchange(ref values, args.DevicePointValueList, null) == null)
                {
                    polled.Set();
                }
            };
            communication.StartCollectData();
            try
            {
                Assert.True(polled.WaitOne(10000));
                Assert.Equal("1,0,0,0,0,0,0,0,0", string.Join(",", values.OrderBy(v => v.Key).Select(v => v.Value)));
            }
            finally
            {
                communication.Dispose();
                KonNaDAPI.CloseKndHandle(device);
            }
        }

        /// <summary>A coil write of a value that is not a byte string, a boolean, sends nothing and is not reported as done.</summary>
        [Fact]
        public void ACoilWriteOfABooleanIsNotReportedAsDone()
        {
            SerialPortCommunication communication = Cascaded(22);
            communication.StartCollectData();
            try
            {
                Assert.False(communication.SetDevicePoint(1, true));
            }
            finally
            {
                communication.Dispose();
            }
        }

        /// <summary>A cascaded device that is disposed is no longer bound to its main device.</summary>
        [Fact]
        public void ADisposedCascadedDeviceIsUnboundFromTheMainDevice()
        {
            SerialPortCommunication communication = Cascaded(23);
            ManualResetEvent bound = new ManualResetEvent(false);
            communication.StartInit(result => bound.Set());
            Assert.True(bound.WaitOne(10000));
            Assert.Contains(23, CascadedAddresses());
            communication.Dispose();
            Assert.DoesNotContain(23, CascadedAddresses());
        }

        private int[] CascadedAddresses()
        {
            SearchCascadeDeviceInfo info = new SearchCascadeDeviceInfo();
            int count = KonNaDAPI.C2000_SearchCascadeDevice(m_Connect, m_Main, ref info, 255, 1000);
            return info.CascadeDevice.Take(count).Select(device => device.nAddress485).ToArray();
        }
    }
}
