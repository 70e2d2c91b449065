/*
 * Tests the JSON POST interface of OpenDoorHttpServer and the door config that
 * RemoteOpenDoorHelper loads. OpenDoor must write the point of a device that
 * DeviceCommunicationManager collects, and must answer error messages for a malformed key, for a
 * device nobody collects, and for an unknown action. Each HTTP test writes
 * Config\HttpServerConfig.xml with a free port before starting the singleton server, and stops the
 * server in finally so the next test can start it again.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using System.Threading;
using SyvoRo.ModbusCollectionServer;
using SyvoRo.ModbusCollectionServer.DeviceCommunication;
using WelneTro.UiObject;
using Xunit;

namespace Modbus.Tests
{
    public class OpenDoorHttpTests
    {
        /// <summary>
        /// Errors come back as HTTP 200 too, with resultCode and msg in the JSON body, so every
        /// answer is parsed and checked there.
        /// </summary>
        private static JObject Post(HttpClient client, int port, string action, string content)
        {
            HttpResponseMessage response = client.PostAsync(string.Format("http://127.0.0.1:{0}/{1}", port, action), new StringContent(content)).Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return JObject.Parse(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// A free loopback port is found by binding port 0 and releasing it, and is then written
        /// into a config with no doors before the server starts.
        /// </summary>
        private static int StartHttpServer()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config");
            Directory.CreateDirectory(configPath);
            File.WriteAllText(Path.Combine(configPath, "HttpServerConfig.xml"),
                string.Format("<Config><Enabled>True</Enabled><Port>{0}</Port><Doors /></Config>", port));
            OpenDoorHttpServer.Single.Start();
            return port;
        }

        [Fact]
        public void OpenDoorWritesTheDoorPointOfACollectedDevice()
        {
            // DoorDevice number 1 is collected by MAC in client mode; id 611 makes its door key
            // "611_1".
            UiModbusTcpDeviceBase device = DoorDevice.NewDevice(1);
            device.Id = 611;
            // as the login's device loading hands it on
            DeviceCommunicationManager.Single.AddDevice(device);
            int port = StartHttpServer();
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    JObject answer = null;
                    // the device connects in the background
                    for (int i = 0; i < 50; i++)
                    {
                        answer = Post(client, port, "OpenDoor", "{\"key\":\"611_1\",\"value\":true,\"controlType\":1}");
                        if ((int)answer["resultCode"] == 0)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }
                    Assert.Equal(0, (int)answer["resultCode"]);
                    // The JSON value true arrives on the device as 1 in the door register.
                    Assert.Equal(1, DoorDevice.ReadValue(1));
                }
            }
            finally
            {
                OpenDoorHttpServer.Single.Stop();
                // The device is removed so its collection does not run on into later tests.
                DeviceCommunicationManager.Single.DeleteDevice(611);
            }
        }

        [Fact]
        public void OpenDoorAnswersAnErrorForABadKeyAndForAPointNoDeviceCollects()
        {
            int port = StartHttpServer();
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    // "door" is not in the deviceId_index form, so the request fails at parameter
                    // checking.
                    JObject answer = Post(client, port, "OpenDoor", "{\"key\":\"door\",\"value\":true,\"controlType\":0}");
                    Assert.Equal((int)ErrorCode.Failed, (int)answer["resultCode"]);
                    Assert.Equal("参数不正确", (string)answer["msg"]);

                    // The key is well formed, but no device 9999 is collected, so the failure
                    // comes from the set-point step and carries a different message.
                    answer = Post(client, port, "OpenDoor", "{\"key\":\"9999_1\",\"value\":true,\"controlType\":0}");
                    Assert.Equal((int)ErrorCode.Failed, (int)answer["resultCode"]);
                    Assert.Equal("设置点值失败", (string)answer["msg"]);

                    // An action name the server does not know gets its own message.
                    answer = Post(client, port, "Nothing", "{}");
                    Assert.Equal("接口不存在", (string)answer["msg"]);
                }
            }
            finally
            {
                OpenDoorHttpServer.Single.Stop();
            }
        }

        [Fact]
        public void ConfigWithAStatusPointWithoutUnitOrValueDescLoadsEveryDoor()
        {
            string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config");
            Directory.CreateDirectory(configPath);
            // Only LoadConfig runs here, so port 7850 is never opened. The first item has a nested
            // StatusPoint with no unit or value description, and the second has none at all.
            File.WriteAllText(Path.Combine(configPath, "HttpServerConfig.xml"), "<Config><Enabled>True</Enabled><Port>7850</Port><Doors>"
                + "<Item Name=\"front\" Point=\"611_1\"><StatusPoint Name=\"lock\" StatusPoint=\"611_2\" /></Item>"
                + "<Item Name=\"back\" Point=\"612_1\" /></Doors></Config>");
            OpenDoorConfig config = RemoteOpenDoorHelper.Single.LoadConfig();
            // Both items must load even though the first one's status point lacks those
            // attributes.
            Assert.Equal(2, config.OpenDoorPointInfoList.Count);
            Assert.Equal("611_2", config.OpenDoorPointInfoList[0].StatusPointList[0].StatusPoint);
        }
    }
}
