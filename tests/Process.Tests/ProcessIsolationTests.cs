/*
 * Tests the process-isolation message layer over TCP. HelperSide listens on a free port and
 * answers every message it processes with command 0x60001, echoing the first data item and keeping
 * the last message in Received. MainSide is started with a helper program path and that port, then
 * sends a long speak message and a keep-alive. Each reply must come back with its request's
 * transaction number. A second test feeds ProcessMessageParserManager a byte list holding junk, a
 * corrupted frame and a good frame, and expects only the good frame out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using WelneTro.BaseProcessIsolationManage;
using WelneTro.BaseProcessIsolationMessage;
using Xunit;

namespace Process.Tests
{
    public class ProcessIsolationTests
    {
        class HelperSide : BaseProcessMessageManage
        {
            public ProcessMessageBag Received;

            /// <summary>
            /// The reply goes back through the supplied action, and Received lets the test check
            /// exactly what arrived.
            /// </summary>
            public override void ProcessMessage(ProcessMessageBag receiveMsg, Action<ProcessMessageBag> action)
            {
                Received = receiveMsg;
                ProcessMessageBag done = new ProcessMessageBag(0x60001);
                done.MessageData.Add(receiveMsg.MessageData[0]);
                action(done);
            }
        }

        class MainSide : BaseWorkStationMessageManage
        {
        }

        internal static int FreePort()
        {
            // Binding port 0 makes the system pick a free loopback port, which is read and then
            // released.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        static ProcessMessageBag SendAndWait(BaseWorkStationMessageManage main, ProcessMessageBag bag)
        {
            ProcessMessageBag reply = null;
            ManualResetEventSlim got = new ManualResetEventSlim();
            // The reply arrives on a callback, so the thread waits up to 10 seconds and the test
            // fails on timeout.
            main.SendMessage(bag, r => { reply = r; got.Set(); });
            Assert.True(got.Wait(10000));
            return reply;
        }

        [Fact]
        public void MainSideSendsSpeakRequestAndHelperAnswersKeepAlive()
        {
            HelperSide helper = new HelperSide();
            int port = FreePort();
            // closeTime so long the helper never ends the test process
            Assert.True(helper.StartListen(ref port, int.MaxValue, false));

            // the main side starts (or adopts) the helper program; here a program that only exits
            string exePath = Path.Combine(Path.GetTempPath(), "ProcessTests" + Guid.NewGuid().ToString("N") + ".sh");
            File.WriteAllText(exePath, "#!/bin/sh\nexit 0\n");
            if (!OperatingSystem.IsWindows())
            {
                File.SetUnixFileMode(exePath, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            }

            MainSide main = new MainSide();
            try
            {
                bool? initResult = null;
                ManualResetEventSlim inited = new ManualResetEventSlim();
                // Init reports through its callback, and the test waits up to 10 seconds for a
                // true result before sending anything.
                main.Init(exePath, port, 3, result => { initResult = result; inited.Set(); });
                Assert.True(inited.Wait(10000));
                Assert.True(initResult);

                // a text longer than one TCP read, so the helper joins the frame from pieces
                string text = string.Concat(System.Linq.Enumerable.Repeat("Door 3 forced open. ", 100));
                ProcessMessageBag speak = new ProcessMessageBag(0x50001);
                speak.MessageData.AddRange(new object[] { "alarm-1", 2, text, 1 });
                ProcessMessageBag done = SendAndWait(main, speak);

                // All four items must arrive intact and in order, including the long text.
                Assert.Equal(new List<object> { "alarm-1", 2, text, 1 }, helper.Received.MessageData);
                Assert.Equal(0x60001, done.CmdID);
                Assert.Equal(speak.Head.TransactionNo, done.Head.TransactionNo);
                Assert.Equal("alarm-1", done.MessageData[0]);

                ProcessMessageBag keepAlive = new ProcessMessageBag((int)ProcessMessageCmdDefine.KEEP_ALIVE_CMD);
                ProcessMessageBag alive = SendAndWait(main, keepAlive);
                // The keep-alive is answered with RESPONSE_MASK joined to the keep-alive command
                // rather than with the 0x60001 that HelperSide builds.
                Assert.Equal((int)ProcessMessageCmdResponseDefine.RESPONSE_MASK | (int)ProcessMessageCmdDefine.KEEP_ALIVE_CMD, alive.CmdID);
                Assert.Equal(keepAlive.Head.TransactionNo, alive.Head.TransactionNo);
            }
            finally
            {
                // main is disposed and the script deleted even when an assertion fails.
                main.Dispose();
                File.Delete(exePath);
            }
        }

        [Fact]
        public void ReceiverSkipsJunkAndABrokenFrameAndReadsTheNext()
        {
            ProcessMessageParserManager parser = ProcessMessageParserManager.SingleInstance;
            ProcessMessageBag broken = new ProcessMessageBag(0x60001);
            broken.MessageData.Add("broken");
            byte[] brokenBytes = parser.ToBytes(broken);
            // Flips the lowest bit of the byte six from the end, so that frame must no longer be
            // accepted.
            brokenBytes[brokenBytes.Length - 6] ^= 0x01;
            ProcessMessageBag good = new ProcessMessageBag(0x60001);
            good.MessageData.Add("alarm-2");

            // Three junk bytes come before the frames, so the parser has to skip them first.
            List<byte> received = new List<byte> { 0x00, 0x33, 0x07 };
            received.AddRange(brokenBytes);
            received.AddRange(parser.ToBytes(good));

            List<ProcessMessageBag> bags = new List<ProcessMessageBag>();
            ProcessMessageBag bag;
            // AnalyseData keeps returning true while it consumes input; a null bag means that
            // bytes were dropped without a message.
            while (parser.AnalyseData(received, out bag))
            {
                if (bag != null) bags.Add(bag);
            }

            Assert.Single(bags);
            Assert.Equal(good.Head.TransactionNo, bags[0].Head.TransactionNo);
            Assert.Equal("alarm-2", bags[0].MessageData[0]);
            // Junk, the broken frame and the good frame are all consumed, leaving the list empty.
            Assert.Empty(received);
        }
    }
}
