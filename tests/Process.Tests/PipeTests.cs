/*
 * Tests two named-pipe request and answer round trips. In the first, PwNewServer answers a
 * PwNewClient heartbeat (command 2) with command 0x00010002, which carries the same transaction
 * number. In the second, PWServer attaches a handler to each connected PWClient, records the
 * request and returns a response bag with the request's OrderID. Each test builds a fresh pipe
 * name from a Guid so that runs cannot meet one another's pipes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using WelneTro.Communication.Pipes;
using WelneTro.ProcessWatcher.Communication;
using Xunit;

namespace Process.Tests
{
    public class PipeTests
    {
        [Fact]
        public void NewPipeClientGetsHeartbeatAnswerFromItsServer()
        {
            string pipeName = "pw" + Guid.NewGuid().ToString("N");
            PwNewServer server = new PwNewServer();
            // Only command 2 is answered, and the copied TransactionNo is what lets the client
            // route the answer to the callback of that send.
            server.MessageBagReceived += (s, e) =>
            {
                if (e.MessageBag.CmdID == 2)
                {
                    PwNewProcessMessageBag answer = new PwNewProcessMessageBag(0x00010002);
                    answer.Head.TransactionNo = e.MessageBag.Head.TransactionNo;
                    server.SendMessage(answer);
                }
            };
            // The server is set up on the name before the client connects to it.
            server.Init(pipeName);
            PwNewClient client = new PwNewClient();
            client.Init(pipeName);
            try
            {
                PwNewProcessMessageBag reply = null;
                PwNewProcessMessageBag heartbeat = new PwNewProcessMessageBag(2);
                heartbeat.MessageData.Add("watcher");
                DateTime until = DateTime.Now.AddSeconds(15);
                ManualResetEventSlim got = new ManualResetEventSlim();
                // until the pipe is connected SendMessage answers null at once
                while (reply == null && DateTime.Now < until)
                {
                    // The event is reset on each try so that a set left over from an earlier null
                    // answer does not end the wait early.
                    got.Reset();
                    client.SendMessage(heartbeat, r => { reply = r; got.Set(); });
                    // Each try waits up to 1 second for an answer and then pauses 200 ms before
                    // the next try, for at most 15 seconds in all.
                    got.Wait(1000);
                    if (reply == null) Thread.Sleep(200);
                }
                Assert.NotNull(reply);
                Assert.Equal(0x00010002, reply.CmdID);
                // The reply must carry the heartbeat's own transaction number.
                Assert.Equal(heartbeat.Head.TransactionNo, reply.Head.TransactionNo);
            }
            finally
            {
                client.Dispose();
                server.Dispose();
            }
        }

        [Fact]
        public void OldPipeMessageIsParsedByItsParserAndAnswered()
        {
            string pipeName = "pws" + Guid.NewGuid().ToString("N");
            PWServer server = new PWServer(pipeName);
            PWMessageBag received = null;
            server.ClientConnected += (s, e) =>
            {
                // ClientConnected hands over the server-side end of each connection, and the reply
                // handler is attached to that end.
                PWClient serverSide = e.Client;
                serverSide.MessageBagReceived += (s2, e2) =>
                {
                    received = e2.MessageBag;
                    PWMessageBag answer = new PWMessageBag(PWMessageID.PWM_0x00010001);
                    answer.MessageData.Add(7);
                    // The copied OrderID and the response flag are what mark the bag as the answer
                    // to the pending request.
                    answer.MessageBagHead.OrderID = e2.MessageBag.MessageBagHead.OrderID;
                    answer.IsResponseMsg = true;
                    serverSide.SendMessageBag(answer);
                };
            };
            server.Start();
            PWClient client = new PWClient(pipeName);
            client.Open();
            try
            {
                PWMessageBag request = new PWMessageBag(PWMessageID.PWM_0x00000001);
                request.MessageData.Add(0x1234);
                request.MessageData.Add("Alarm list");
                PWMessageBag reply = null;
                ManualResetEventSlim got = new ManualResetEventSlim();
                DateTime until = DateTime.Now.AddSeconds(15);
                while (!client.IsConnected && DateTime.Now < until) Thread.Sleep(100);
                client.SendMessageBag(request, (comm, rnd, rst) => { reply = rnd; got.Set(); }, 10000);
                Assert.True(got.Wait(12000));

                // The int and the string must arrive in order and with their types kept.
                Assert.Equal(new List<object> { 0x1234, "Alarm list" }, received.MessageData);
                Assert.True(reply.IsResponseMsg);
                Assert.Equal(PWResultCode.OK, reply.MessageBagHead.ResultCode);
                Assert.Equal(new List<object> { 7 }, reply.MessageData);
            }
            finally
            {
                client.Dispose();
                server.Stop();
            }
        }
    }
}
