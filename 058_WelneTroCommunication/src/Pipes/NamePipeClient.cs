/*
 * Exchanges message bags over a named pipe, either as the connecting end built from a pipe name or
 * as the wrapped server end of an accepted connection. Open starts a background thread that
 * connects if needed and reads; chunks go to MessagePackager, whose PackageSucceeded event hands
 * head, body and check code to the subclass's ParseMessageBag. SendMessageBag stamps an OrderID
 * and can register a pending request with a one-shot timer; the response with that OrderID, or the
 * timer, removes the entry and invokes the callback once. Packets without a pending entry go to
 * MessageBagReceived.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using WelneTro.MessagePackaging;

namespace WelneTro.Communication.Pipes
{
    /// <summary>
    /// 发送包后得到应答(或超时)的回调; 超时时 msgRnd 为 null
    /// </summary>
    public delegate void MessageBagResponseCallback<THead, TBag>(NamePipeClient<THead, TBag> comm, TBag msgRnd, TBag msgRst, bool isTimeout, object userData)
        where THead : MessageBagHead
        where TBag : MessageBag<THead>;

    /// <summary>
    /// 收到的非应答包
    /// </summary>
    public class MessageBagReceivedEventArgs<TBag> : EventArgs
    {
        public MessageBagReceivedEventArgs(TBag messageBag)
        {
            this.MessageBag = messageBag;
        }

        public TBag MessageBag { get; private set; }
    }

    /// <summary>
    /// 命名管道消息客户端: 收到的字节经 MessagePackager 拆成包, 由 ParseMessageBag 解析;
    /// 请求按 OrderID 配应答. 按管道名构造的一端由 Open 连接, 可自动重连; 服务端接入的一端包装服务端管道流.
    /// </summary>
    public abstract class NamePipeClient<THead, TBag>
        where THead : MessageBagHead
        where TBag : MessageBag<THead>
    {
        private class PendingRequest
        {
            public TBag Request;
            public MessageBagResponseCallback<THead, TBag> Callback;
            public object UserData;
            public Timer TimeOutTimer;
        }

        /// <summary>
        /// Static, so numbers are shared by all instances of the same closed generic type;
        /// Interlocked.Increment makes the first one 1.
        /// </summary>
        private static int s_OrderID = 0;

        private readonly string m_ServerName = ".";
        private PipeStream m_PipeStream;
        /// <summary>
        /// True only for the NamedPipeServerStream constructor; such an instance never reconnects
        /// and its PipeName stays null.
        /// </summary>
        private readonly bool m_IsServerSide;
        private volatile bool m_IsDisposed = false;
        private readonly object m_WriteLock = new object();
        private readonly Dictionary<int, PendingRequest> m_PendingList = new Dictionary<int, PendingRequest>();
        private readonly object m_PendingListLock = new object();

        protected NamePipeClient(string pipeName)
        {
            this.PipeName = pipeName;
            // A virtual call from the constructor: an override runs before the derived
            // constructor's body.
            this.InitMessagePacker();
        }

        protected NamePipeClient(string uri, string pipeName)
            : this(pipeName)
        {
            m_ServerName = string.IsNullOrEmpty(uri) ? "." : uri;
        }

        protected NamePipeClient(NamedPipeServerStream pipeStream)
        {
            m_PipeStream = pipeStream;
            m_IsServerSide = true;
            this.InitMessagePacker();
        }

        #region Properties
        public string PipeName { get; private set; }

        public bool AutoReconnectEnabled { get; set; }

        /// <summary>
        /// 重连间隔(毫秒)
        /// </summary>
        public virtual int ReconnectInterval
        {
            get { return 1000; }
        }

        public MessagePackager<THead> MessagePackager { get; private set; }

        public bool IsConnected
        {
            get
            {
                PipeStream stream = m_PipeStream;
                return stream != null && stream.IsConnected;
            }
        }
        #endregion

        public event EventHandler<MessageBagReceivedEventArgs<TBag>> MessageBagReceived;

        public event EventHandler Disconnected;

        #region Methods
        /// <summary>
        /// Subclasses override this to call the three-argument overload; otherwise MessagePackager
        /// stays null and reading stops at the first chunk with a logged error.
        /// </summary>
        protected virtual void InitMessagePacker()
        {
        }

        protected void InitMessagePacker(int headLength, int checkCodeLength, CheckCodePosition checkCodePosition)
        {
            this.MessagePackager = new MessagePackager<THead>(headLength, checkCodeLength, checkCodePosition);
            this.MessagePackager.PackageSucceeded += new EventHandler<MessagePackagSuceededEventArgs<THead>>(MessagePackager_PackageSucceeded);
        }

        protected abstract TBag ParseMessageBag(THead messageHead, byte[] bodyByteArray, byte[] checkCodeArray);

        /// <summary>
        /// 开始连接(按管道名构造的一端)或开始读(服务端接入的一端)
        /// </summary>
        public void Open()
        {
            m_IsDisposed = false;
            Thread thread = new Thread(ConnectAndRead);
            thread.IsBackground = true;
            thread.Start();
        }

        private void ConnectAndRead()
        {
            do
            {
                // Each attempt waits up to ReconnectInterval ms; on failure the thread sleeps as
                // long and continue jumps to the loop condition, so without AutoReconnectEnabled
                // one failed attempt ends the thread without raising Disconnected.
                if (!m_IsServerSide)
                {
                    try
                    {
                        NamedPipeClientStream stream = new NamedPipeClientStream(m_ServerName, PipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
                        stream.Connect(ReconnectInterval);
                        m_PipeStream = stream;
                    }
                    catch (Exception)
                    {
                        Thread.Sleep(ReconnectInterval);
                        continue;
                    }
                }

                ReadLoop(m_PipeStream);

                // Raised after every read loop that ran, including on the server side, where the
                // loop condition is false and the thread then ends.
                if (Disconnected != null)
                {
                    Disconnected(this, EventArgs.Empty);
                }
                if (!m_IsDisposed && AutoReconnectEnabled && !m_IsServerSide)
                {
                    Thread.Sleep(ReconnectInterval);
                }
            } while (!m_IsDisposed && AutoReconnectEnabled && !m_IsServerSide);
        }

        private void ReadLoop(PipeStream stream)
        {
            byte[] buffer = new byte[4096];
            try
            {
                while (!m_IsDisposed && stream != null)
                {
                    // Read blocks until data arrives and returns 0 once the other end closes;
                    // Close or Dispose ends the loop through an exception, which is logged.
                    int count = stream.Read(buffer, 0, buffer.Length);
                    if (count <= 0)
                    {
                        break;
                    }
                    // A fresh array of exactly count bytes is passed on because buffer is reused
                    // by the next read.
                    byte[] bytes = new byte[count];
                    Buffer.BlockCopy(buffer, 0, bytes, 0, count);
                    this.MessagePackager.PackageMessage(bytes);
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg(string.Format("命名管道({0})读取中断: {1}", PipeName, ex.Message), true);
            }
        }

        private void MessagePackager_PackageSucceeded(object sender, MessagePackagSuceededEventArgs<THead> e)
        {
            TBag bag;
            try
            {
                // Runs on the reading thread; a parse exception drops that packet and a null
                // result is ignored, so reading continues.
                bag = ParseMessageBag(e.MessageHead, e.MessageBody, e.CheckCode);
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg(string.Format("命名管道({0})解析消息失败: {1}", PipeName, ex.Message), true);
                return;
            }
            if (bag == null)
            {
                return;
            }

            PendingRequest pending = null;
            lock (m_PendingListLock)
            {
                // Taking the entry out under the lock means either this response or TimeOut gets
                // it, never both.
                if (m_PendingList.TryGetValue(bag.MessageBagHead.OrderID, out pending))
                {
                    m_PendingList.Remove(bag.MessageBagHead.OrderID);
                }
            }
            if (pending != null)
            {
                pending.TimeOutTimer.Dispose();
                bag.IsResponseMsg = true;
                pending.Callback(this, bag, pending.Request, false, pending.UserData);
            }
            else if (MessageBagReceived != null)
            {
                MessageBagReceived(this, new MessageBagReceivedEventArgs<TBag>(bag));
            }
        }

        /// <summary>
        /// 发送消息包; 非应答包取新的 OrderID. 有回调时等应答, 超过 timeOutInterval 毫秒回调超时.
        /// 返回 0 表示已发出, -1 表示未连接或写失败
        /// </summary>
        public int SendMessageBag(TBag messageBag, MessageBagResponseCallback<THead, TBag> responseCallback, int timeOutInterval, object userData = null)
        {
            // A response keeps the OrderID it carries so the peer can pair it with its request;
            // anything else gets a new number. Example: the third request sent gets OrderID 3, and
            // a reply built with IsResponseMsg true and OrderID 3 goes out unchanged.
            if (!messageBag.IsResponseMsg)
            {
                messageBag.MessageBagHead.OrderID = Interlocked.Increment(ref s_OrderID);
            }
            byte[] bytes = messageBag.ToBytes();

            int orderID = messageBag.MessageBagHead.OrderID;
            if (responseCallback != null)
            {
                PendingRequest pending = new PendingRequest();
                pending.Request = messageBag;
                pending.Callback = responseCallback;
                pending.UserData = userData;
                // One-shot timer, due after timeOutInterval ms. The entry is stored before writing
                // so a fast response finds it; if the write then returns -1 the entry still waits
                // for its timer.
                pending.TimeOutTimer = new Timer(obj => TimeOut(orderID), null, timeOutInterval, Timeout.Infinite);
                lock (m_PendingListLock)
                {
                    m_PendingList[orderID] = pending;
                }
            }

            try
            {
                PipeStream stream = m_PipeStream;
                if (stream == null || !stream.IsConnected)
                {
                    return -1;
                }
                // Writes are serialized so the bytes of packets sent from different threads never
                // interleave.
                lock (m_WriteLock)
                {
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Flush();
                }
                return 0;
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg(string.Format("命名管道({0})发送失败: {1}", PipeName, ex.Message), true);
                return -1;
            }
        }

        private void TimeOut(int orderID)
        {
            PendingRequest pending = null;
            lock (m_PendingListLock)
            {
                if (m_PendingList.TryGetValue(orderID, out pending))
                {
                    m_PendingList.Remove(orderID);
                }
            }
            if (pending != null)
            {
                // The callback gets null as the response and isTimeout true.
                pending.TimeOutTimer.Dispose();
                pending.Callback(this, null, pending.Request, true, pending.UserData);
            }
        }

        /// <summary>
        /// 断开当前连接; 自动重连的一端随后重新连接
        /// </summary>
        public void Close()
        {
            try
            {
                PipeStream stream = m_PipeStream;
                if (stream != null)
                {
                    // Closing the stream ends ReadLoop on the reader thread, which then raises
                    // Disconnected and, unless disposed, may reconnect.
                    stream.Close();
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg(ex.Message, true);
            }
        }

        /// <summary>
        /// 断开且不再重连
        /// </summary>
        public void Dispose()
        {
            // The flag is set before closing so the reader thread sees it and does not reconnect.
            m_IsDisposed = true;
            Close();
        }
        #endregion
    }
}
