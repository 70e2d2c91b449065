using System;
using System.Reflection;
using SyvoRo.ModbusCollectionServer.DeviceCommunication;
using VCom.DeviceAPI;
using Xunit;

namespace Modbus.Tests
{
    public class DeviceConnectTests
    {
        /// <summary>
        /// A device that dials in before it is added is kept under its MAC, so that adding it later
        /// (server mode) finds its connection.
        /// </summary>
        [Fact]
        public void ADeviceThatConnectsBeforeItIsAddedIsFoundByItsMAC()
        {
            NetWorkServerCommunication server = new NetWorkServerCommunication();
            server.DeviceConnected += (communication, mac, action) => action(DeviceConnectedResult.DeviceNotFound);
            IntPtr connect = KonNaDAPI.CreateTcpConnectW("127.0.0.1", 502, 0, null, IntPtr.Zero, 0, null, IntPtr.Zero, 0);
            // as the listener reports the connection
            typeof(NetWorkServerCommunication).GetMethod("OnTcpOpen", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(server, new object[] { new IntPtr(1), connect, IntPtr.Zero });

            NetWorkClientCommunication found = NetWorkServerCommunication.GetCommunication(BitConverter.GetBytes(DoorDevice.NewDevice(1).MACAddress));
            Assert.NotNull(found);
            NetWorkServerCommunication.DisposeClientCommunication(found);
            found.Dispose();
        }
    }
}
