/*
 * Checks that a point reading reaches the HTTP door status. A point is created on the server
 * through a StandIn session, and that session and the point map are then put into the
 * ServerCommunication singleton through its private fields. One reading is fed through its private
 * data handler. GetDeviceStatus is then polled on an OpenDoorHttpServer configured for door point
 * 503_1 until the door reports status true. Parallel runs are turned off for the whole assembly
 * because the tests share singletons and the same Config\HttpServerConfig.xml file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json.Linq;
using SyvoRo.ModbusCollectionServer;
using SyvoRo.ModbusCollectionServer.DeviceCommunication;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using TestSupport;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Modbus.Tests
{
    public class DeviceStatusTests
    {
        [Fact]
        public void ReadingIsUploadedToTheServerAndGetDeviceStatusReportsIt()
        {
            // The object classes and the serializer are set up before any
            // UiNameObject.CreateObject call or message bag below.
            UiAccessInitClass.InitDllAllClass();
            UiDeviceInitClass.InitDllAllClass();
            UiMessageBag.ApplicationPath = AppContext.BaseDirectory;
            SerializerManager.Manager = new SerializerManager();
            // StandIn.Start returns the port that StandIn.Client connects to, and OpenWait must
            // succeed before the session can carry messages.
            UiServerTcpCommunication communication = StandIn.Client(StandIn.Start());
            Assert.True(communication.OpenWait());

            UiDevicePoint point = (UiDevicePoint)UiNameObject.CreateObject(UiClassID.UD_TYPE_LONG);
            point.ParentDeviceID = 503;
            point.Index = 1;
            // Command 1 carries an identity (the point's class, id 0) followed by the point, and
            // the reply's second data item is taken as the point as the server stored it.
            UiMessageBag insert = new UiMessageBag(1, communication.TopLevelServerNO);
            insert.MessageData.Add(new UiObjectIdentity(point.ObjectClassId, 0));
            insert.MessageData.Add(point);
            UiDevicePoint created = (UiDevicePoint)communication.SendMessageBagWait(insert).MessageData[1];

            // what the login answer sets up: the session and the device's points
            typeof(ServerCommunication).GetField("m_communication", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ServerCommunication.Single, communication);
            // m_DevicePointList maps device id to a map of point index to point, which is how the
            // reading handler finds the point behind a reading's index.
            Dictionary<int, Dictionary<int, UiDevicePoint>> pointList = (Dictionary<int, Dictionary<int, UiDevicePoint>>)typeof(ServerCommunication)
                .GetField("m_DevicePointList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ServerCommunication.Single);
            lock (pointList)
            {
                // Replaces any earlier entry for device 503, so index 1 of a reading from device
                // 503 resolves to the point created above.
                pointList[503] = new Dictionary<int, UiDevicePoint>() { { 1, created } };
            }
            UiNameObject device = UiNameObject.CreateObject(UiClassID.UiModbusTcpDevice);
            device.Id = 503;
            ReceivedDevicePointArgs reading = new ReceivedDevicePointArgs() { DeviceNameObject = device };
            reading.DevicePointValueList.Add(new KeyValuePair<int, object>(1, 1));
            // The reading (point 1, value 1) is passed straight to the private handler, just as a
            // device communication's ReceivedDevicePointData event would pass it.
            typeof(ServerCommunication).GetMethod("Single_ReceivedDevicePointData", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ServerCommunication.Single, new object[] { reading });

            int httpPort = StandIn.FreePort();
            string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config");
            Directory.CreateDirectory(configPath);
            // The config must exist before Start, which reads it; the door's Point key is device
            // id and point index joined by an underscore.
            File.WriteAllText(Path.Combine(configPath, "HttpServerConfig.xml"), string.Format(
                "<Config><Enabled>True</Enabled><Port>{0}</Port><Doors><Item Name=\"door\" ControlType=\"1\" Point=\"503_1\" /></Doors></Config>", httpPort));
            OpenDoorHttpServer.Single.Start();
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    JObject door = null;
                    // The upload and the status lookup run in the background, so the status is
                    // polled up to 50 times, 100 ms apart (about 5 seconds).
                    for (int i = 0; i < 50; i++)
                    {
                        string text = client.PostAsync(string.Format("http://127.0.0.1:{0}/GetDeviceStatus", httpPort), new StringContent("{}")).Result.Content.ReadAsStringAsync().Result;
                        JObject answer = JObject.Parse(text);
                        Assert.Equal(0, (int)answer["resultCode"]);
                        // An empty data array leaves door null and the loop goes on waiting.
                        door = ((JArray)answer["data"]).Count > 0 ? (JObject)answer["data"][0] : null;
                        if (door != null && (bool)door["status"])
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }
                    Assert.Equal("503_1", (string)door["key"]);
                    Assert.True((bool)door["status"]);
                    Assert.True((bool)door["online"]);
                }
            }
            finally
            {
                // Stopping the singleton server and closing the session in finally lets the other
                // tests start them again.
                OpenDoorHttpServer.Single.Stop();
                communication.Close();
            }
        }
    }
}
