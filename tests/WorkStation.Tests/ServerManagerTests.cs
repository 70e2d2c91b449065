using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SyvoRo.Data;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using WelneTro.UiServer;
using Xunit;

namespace WorkStation.Tests
{
    public class ServerManagerTests
    {
        static ServerManagerTests()
        {
            UiAccessInitClass.InitDllAllClass();
            UiDeviceInitClass.InitDllAllClass();
            UiMessageBag.ApplicationPath = AppContext.BaseDirectory;
            SerializerManager.Manager = new SerializerManager();
        }

        private static int StartServer()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            new UiServerStandIn(port, new Dictionary<string, string>() { { "admin", "secret" } }).Start();
            return port;
        }

        [Fact]
        public void WrongPasswordFailsTheLoginAndDropsTheCommunication()
        {
            int port = StartServer();
            ServerManager serverManager = new ServerManager("WorkStation");
            LoginOutEventArgs result = null;
            ManualResetEvent completed = new ManualResetEvent(false);
            serverManager.LoginCompleted += (sender, e) =>
            {
                result = e;
                completed.Set();
            };

            serverManager.StartLogin("PlatformServer", "127.0.0.1", port, "admin", "wrong", LoginType.WorkStation, WorkStationType.MonitoringWorkStation);

            Assert.True(completed.WaitOne(5000));
            Assert.True(ResultCodeEnumJudgeHelper.IsFailed(result.ResultCode));
            Assert.Empty(serverManager.Communications);
            Assert.Empty(serverManager.ServerInfos);
        }
    }
}
