using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using SyvoRo.ModbusCollectionServer;
using SyvoRo.ModbusCollectionServer.DeviceCommunication;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using WelneTro.UiServer;
using TestSupport;
using Xunit;

namespace Modbus.Tests
{
    public class DeviceReportTests
    {
        private static UiDevicePoint NewPoint(UiClassID classId, int deviceId, int index)
        {
            // ParentDeviceID and Index tie the new point to its device and to its place in the
            // device's readings.
            UiDevicePoint point = (UiDevicePoint)UiNameObject.CreateObject(classId);
            point.ParentDeviceID = deviceId;
            point.Index = index;
            return point;
        }

        [Fact]
        public void AReadingReportsTheDevicesOnlineStatusAndVersionToTheServer()
        {
            UiModbusTcpDeviceBase door = DoorDevice.NewDevice(3);
            // The Id is set before the insert, but door is then replaced by the server's answer,
            // so later ids come from the server.
            door.Id = 613;
            UiServerStandIn server;
            UiServerTcpCommunication communication = ServerCommunicationTests.StartServerAndLogin(out server, out _);
            try
            {
                // the device, its online point (as 012 adds it) and its version point
                door = (UiModbusTcpDeviceBase)StandIn.Insert(communication, new UiObjectIdentity(UiClassID.Server, UiServerStandIn.TOP_LEVEL_SERVER_NODE_ID), door);
                StandIn.Insert(communication, new UiObjectIdentity(door.ObjectClassId, door.Id), NewPoint(UiClassID.UiNumericPoint, door.Id, 9999));
                UiDevicePoint versionPoint = (UiDevicePoint)StandIn.Insert(communication, new UiObjectIdentity(door.ObjectClassId, door.Id), NewPoint(UiClassID.UD_TYPE_LONG, door.Id, 2));

                // what the login answer sets up: the session and the device's points
                typeof(ServerCommunication).GetField("m_communication", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ServerCommunication.Single, communication);
                Dictionary<int, Dictionary<int, UiDevicePoint>> pointList = (Dictionary<int, Dictionary<int, UiDevicePoint>>)typeof(ServerCommunication)
                    .GetField("m_DevicePointList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ServerCommunication.Single);
                lock (pointList)
                {
                    // Only index 2 is mapped, so the reading's single value goes to versionPoint.
                    pointList[door.Id] = new Dictionary<int, UiDevicePoint>() { { 2, versionPoint } };
                }
                // the device answers a poll with its version 2.3
                ReceivedDevicePointArgs reading = new ReceivedDevicePointArgs() { DeviceNameObject = door };
                // The value 0x0203 (515) is the version 2.3 that the device reports.
                reading.DevicePointValueList.Add(new KeyValuePair<int, object>(2, 0x0203));
                typeof(ServerCommunication).GetMethod("Single_ReceivedDevicePointData", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ServerCommunication.Single, new object[] { reading });

                int? online = null;
                int version = 0;
                // The loop stops after 50 tries of 100 ms, about 5 seconds, or sooner once both
                // values have arrived; the asserts then name whichever one did not arrive.
                for (int i = 0; i < 50 && (online != 1 || version != 0x0203); i++)
                {
                    Thread.Sleep(100);
                    // The value stays null until the server holds a value for the 9999 point.
                    online = ServerCommunicationTests.GetPointValue(door.Id, 9999);
                    UiMessageBag get = new UiMessageBag(7, communication.TopLevelServerNO);
                    get.MessageData.Add(UiObjectSaveMode.All);
                    get.MessageData.Add(new List<UiObjectIdentity>() { new UiObjectIdentity(door.ObjectClassId, door.Id) });
                    // The object list comes back at MessageData[1]; an answer that is not a
                    // UiDeviceBase counts as version 0.
                    version = ((List<UiNameObject>)communication.SendMessageBagWait(get).MessageData[1])[0] is UiDeviceBase device ? device.Version : 0;
                }
                Assert.Equal(1, online);
                Assert.Equal(0x0203, version);
            }
            finally
            {
                communication.Close();
                server.Stop();
            }
        }
    }
}
