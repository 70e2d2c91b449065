/*
 * Runs the login path end to end. A workstation session creates a collection server, a door device
 * under it and the door's point on a StandIn server, and then ServerCommunication.Single logs in
 * with ServerInfo. It loads its devices, polls the door and uploads the point's value, which the
 * test reads back through GetDevicePointValue. A 0x20003 device action then sets the point, and
 * the door's register is read directly to confirm the write. The two helpers are internal so that
 * other tests can reuse them.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;
using SyvoRo.ModbusCollectionServer;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiObject;
using WelneTro.UiServer;
using TestSupport;
using Xunit;

namespace Modbus.Tests
{
    public class ServerCommunicationTests
    {
        /// <summary>
        /// 启动服务器替身并以操作员登录
        /// </summary>
        internal static UiServerTcpCommunication StartServerAndLogin(out UiServerStandIn server, out int port)
        {
            // The application path and serializer must be set before the client session is made.
            UiMessageBag.ApplicationPath = AppContext.BaseDirectory;
            SerializerManager.Manager = new SerializerManager();
            // Start hands back both the port to connect to and the server to stop in cleanup.
            port = StandIn.Start(out server);
            UiServerTcpCommunication communication = StandIn.Client(port);
            Assert.True(communication.OpenWait());
            return communication;
        }

        /// <summary>
        /// 点在服务器上的值, 由采集服务的会话读取
        /// </summary>
        internal static int? GetPointValue(int deviceId, int index)
        {
            int? result = null;
            ManualResetEvent got = new ManualResetEvent(false);
            // The value arrives through a callback, so the result is captured and the thread waits
            // up to 5 seconds. On timeout the WaitOne result is ignored and null is returned.
            ServerCommunication.Single.GetDevicePointValue(deviceId, index, value =>
            {
                result = value;
                got.Set();
            });
            got.WaitOne(5000);
            return result;
        }

        [Fact]
        public void LogsInLoadsItsDevicesAndCarriesOutASetPointAction()
        {
            // First use of DoorDevice runs its static constructor, which writes the point config
            // files before the collection server reads them.
            UiModbusTcpDeviceBase door = DoorDevice.NewDevice(2);
            UiServerStandIn server;
            int port;
            // the workstation's device manager adds the collection server, its device and the device's point
            UiServerTcpCommunication workStation = StartServerAndLogin(out server, out port);
            UiNameObject collectServer = UiNameObject.CreateObject(UiClassID.ModbusCollectServer);
            collectServer.FullName = "Modbus";
            // Each insert returns the object as the server stored it, and that object's Id becomes
            // the parent identity of the next insert.
            collectServer = StandIn.Insert(workStation, new UiObjectIdentity(UiClassID.Server, UiServerStandIn.TOP_LEVEL_SERVER_NODE_ID), collectServer);
            door = (UiModbusTcpDeviceBase)StandIn.Insert(workStation, new UiObjectIdentity(collectServer.ObjectClassId, collectServer.Id), door);
            UiDevicePoint point = (UiDevicePoint)UiNameObject.CreateObject(UiClassID.UD_TYPE_LONG);
            point.ParentDeviceID = door.Id;
            point.Index = 1;
            StandIn.Insert(workStation, new UiObjectIdentity(door.ObjectClassId, door.Id), point);

            // Presetting the register to 3 makes the uploaded value distinguishable from both the
            // default and the later write of 7.
            DoorDevice.WriteValue(2, 3);
            ServerInfo serverInfo = ServerInfo.GetInstance();
            serverInfo.IPAddress = "127.0.0.1";
            serverInfo.Port = port;
            serverInfo.UserName = "admin";
            serverInfo.Password = "secret";
            // The login goes on in the background; the loop below waits for its upload.
            ServerCommunication.Single.StartLogin(serverInfo);
            try
            {
                // the collection server loads its device, polls it and uploads the door point's value
                int? uploaded = null;
                // Polls up to 100 times, 100 ms apart, and stops early once the server holds 3.
                for (int i = 0; i < 100 && uploaded != 3; i++)
                {
                    Thread.Sleep(100);
                    uploaded = GetPointValue(door.Id, 1);
                }
                Assert.Equal(3, uploaded);

                // the device's set-point action, as the device point control sends it
                byte[] param = Encoding.Unicode.GetBytes(string.Format("{{\"DeviceId\":{0},\"DevicePointIndex\":1,\"DevicePointValue\":7}}", door.Id));
                // The data items go in the order device id, action id, 1, parameter bytes, then an
                // empty byte array.
                UiMessageBag action = new UiMessageBag(0x20003, workStation.TopLevelServerNO);
                action.MessageData.Add(door.Id);
                action.MessageData.Add((int)ModbusDeviceAction.ModbusDeviceDevicePointSet);
                action.MessageData.Add(1);
                action.MessageData.Add(param);
                action.MessageData.Add(new byte[0]);
                ActionResultInfo result = null;
                ManualResetEvent done = new ManualResetEvent(false);
                workStation.Send20003MessageBag(action, null, (comm, actionInfo, rndMsg, sndMsg) =>
                {
                    result = actionInfo;
                    done.Set();
                });
                Assert.True(done.WaitOne(5000));
                // The reply must report success and carry the set-point action id.
                Assert.True(result.IsActionOK);
                Assert.Equal((int)ModbusDeviceAction.ModbusDeviceDevicePointSet, result.ActionID);
                // Reading the register directly proves the write reached the device rather than
                // only the server.
                Assert.Equal(7, DoorDevice.ReadValue(2));
            }
            finally
            {
                workStation.Close();
                server.Stop();
            }
        }
    }
}
