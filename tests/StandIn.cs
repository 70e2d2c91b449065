using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using WelneTro.UiServer;

namespace TestSupport
{
    /// <summary>
    /// The server stand-in, started in the test process on a free loopback port, with one operator
    /// (admin / secret); linked into the test projects that talk to it.
    /// </summary>
    internal static class StandIn
    {
        internal static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        internal static int Start(out UiServerStandIn server)
        {
            int port = FreePort();
            server = new UiServerStandIn(port, new Dictionary<string, string>() { { "admin", "secret" } });
            server.Start();
            return port;
        }

        internal static int Start()
        {
            UiServerStandIn server;
            return Start(out server);
        }

        /// <summary>
        /// A client of the stand-in on this port for the operator admin, not yet logged in
        /// </summary>
        internal static UiServerTcpCommunication Client(int port, string password = "secret")
        {
            UiServerInfo info = new UiServerInfo();
            info.ServerAddress = "127.0.0.1";
            info.ServerPort = port;
            info.m_strOperatorName = "admin";
            info.m_strPassword = password;
            return new UiServerTcpCommunication(info);
        }
    
        /// <summary>
        /// Inserts the object under its parent (1) and returns it as the stand-in stored it
        /// </summary>
        internal static UiNameObject Insert(UiServerTcpCommunication comm, UiObjectIdentity parent, UiNameObject nameObject)
        {
            UiMessageBag insert = new UiMessageBag(1, comm.TopLevelServerNO);
            insert.MessageData.Add(parent);
            insert.MessageData.Add(nameObject);
            return (UiNameObject)comm.SendMessageBagWait(insert).MessageData[1];
        }
    }
}
