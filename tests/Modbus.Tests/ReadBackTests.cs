using System;
using System.Collections.Generic;
using System.Threading;
using SyvoRo.ModbusCollectionServer.DeviceCommunication;
using VCom.DeviceAPI;
using WelneTro.UiObject;
using Xunit;

namespace Modbus.Tests
{
    public class ReadBackTests
    {
        /// <summary>
        /// After a set-point write the device is read again and the value handed on (as the collection
        /// server uploads it) is decoded as the poll decodes it: the value written.
        /// </summary>
        [Fact]
        public void AWritesReadBackHandsOnTheWrittenValue()
        {
            NetWorkClientCommunication communication = new NetWorkClientCommunication(DoorDevice.NewDevice(3));
            List<KeyValuePair<int, object>> readBack = null;
            communication.ReceivedDevicePointData += args => readBack = args.DevicePointValueList;
            ManualResetEvent connected = new ManualResetEvent(false);
            communication.StartInit(result => connected.Set());
            try
            {
                Assert.True(connected.WaitOne(10000));
                Assert.True(communication.SetDevicePoint(1, 12));
                Assert.Equal(12, Assert.Single(readBack).Value);
            }
            finally
            {
                communication.Dispose();
            }
        }

        /// <summary>
        /// A cascaded device behind a main device, with an address offset, is written at the register
        /// its poll reads: the point's address plus the offset.
        /// </summary>
        [Fact]
        public void ACascadedDevicesWriteGoesToTheOffsetRegister()
        {
            DoorDevice.NewDevice(1); // loads the object classes and the door's point config
            UiComDeviceBase sub = (UiComDeviceBase)UiNameObject.CreateObject(UiClassID.ComDeviceBase);
            sub.ComDeviceType = DoorDevice.Model;
            sub.Address = 9;
            IntPtr connect = KonNaDAPI.CreateTcpConnectW("127.0.0.1", 502, 0, null, IntPtr.Zero, 0, null, IntPtr.Zero, 0);
            IntPtr main = KonNaDAPI.CreateNetworkDeviceW(DoorDevice.Model, connect, "00-11-22-33-44-01");
            SerialPortCommunication communication = new SerialPortCommunication(sub, connect, main, 100);
            communication.StartCollectData(sub);
            IntPtr device = KonNaDAPI.CreateSerialPortDevice(DoorDevice.Model, 9, IntPtr.Zero);
            try
            {
                Assert.True(communication.SetDevicePoint(1, 12));
                byte[] data = new byte[4];
                int length = 0;
                Assert.Equal(0, KonNaDAPI.SyncModbusCmd(device, 3, DoorDevice.Register + 100, 2, data, data.Length, ref length, 1000));
                Assert.Equal(12, data[3]);
            }
            finally
            {
                communication.Dispose();
                KonNaDAPI.CloseKndHandle(device);
                KonNaDAPI.CloseKndHandle(main);
                KonNaDAPI.CloseKndHandle(connect);
            }
        }
    }
}
