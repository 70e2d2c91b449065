/*
 * Starts a TCPServer and a TCPClient on a free loopback port. The server's ReceiveMessage handler
 * sends back the bytes it got in reverse order. The test waits on one event per side for both
 * handlers to run.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using WelneTro.TCPCommunication;
using Xunit;

namespace Foundation.Tests
{
    public class TcpCommunicationTests
    {
        [Fact]
        public void ClientAndServerExchangeBytesOnLoopback()
        {
            // Port 0 lets the system pick a free port; the listener is stopped at once so that
            // TCPServer can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var server = new TCPServer { Port = port };
            var serverGot = new ManualResetEventSlim();
            byte[] serverBytes = null;
            server.ReceiveMessage += (s, e) =>
            {
                serverBytes = e.Data.ReceiveDataList.ToArray();
                // The reply goes back on the socket the data came in on, reversed, so the client's
                // bytes can be told apart from its own request.
                server.SendMessage(e.Data.WorkSocket, serverBytes.Reverse().ToArray());
                serverGot.Set();
            };
            server.StartListern();

            var client = new TCPClient { ServerAddress = "127.0.0.1", Port = port };
            var clientGot = new ManualResetEventSlim();
            byte[] clientBytes = null;
            client.ReceiveMessage += (s, e) => { clientBytes = e.Data.ReceiveDataList.ToArray(); clientGot.Set(); };
            try
            {
                Assert.True(client.Connect());
                Assert.True(client.SendMessage(new byte[] { 1, 2, 3 }));

                // Each side gets up to 5 seconds, because the handlers run off the test thread.
                Assert.True(serverGot.Wait(5000));
                Assert.True(clientGot.Wait(5000));
                Assert.Equal(new byte[] { 1, 2, 3 }, serverBytes);
                Assert.Equal(new byte[] { 3, 2, 1 }, clientBytes);
            }
            finally
            {
                // Both sockets are closed here even when an assert has failed.
                client.StopConnect();
                server.StopListern();
            }
        }
    }
}
