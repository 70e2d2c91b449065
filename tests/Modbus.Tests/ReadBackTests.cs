using System.Collections.Generic;
using System.Threading;
using SyvoRo.ModbusCollectionServer.DeviceCommunication;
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
    }
}
