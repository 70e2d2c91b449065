/*
 * Serves one named-pipe client at a time, cutting framed packets out of the byte stream and
 * sending framed packets back. Init sets the pipe name and calls Start, which waits for a client
 * on a pool thread; Read then chains asynchronous reads into the shared receive buffer, and
 * DealBag lets AnalyseData extract each complete frame. RecieveBack completes any SendMessage
 * callback stored under the packet's transaction number and then raises MessageBagReceived. A
 * timer fails callbacks with null after 20 seconds, and read or write errors return control to
 * Start to await a new client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using WelneTro.Communication;

namespace WelneTro.ProcessWatcher.Communication
{
    /// <summary>
    /// 新协议的服务端
    /// </summary>
    public class PwNewServer : IDisposable
    {
        /// <summary>
        /// 校验码长度
        /// </summary>
        private const int CHECK_CODE_LENGTH = 4;
        /// <summary>
        /// 管道
        /// </summary>
        private NamedPipeServerStream m_NamedPipeServerStream = null;
        /// <summary>
        /// 管道名称
        /// </summary>
        private string m_pipeName = "";
        /// <summary>
        /// Guards the check-and-set of m_IsConnecting in Start, so only one reconnect loop is
        /// started at a time.
        /// </summary>
        private object m_lockConnect = new object();
        /// <summary>
        /// Guards m_StateObject.ReceiveDataList, which the read callback appends to and AnalyseData
        /// consumes from different threads.
        /// </summary>
        private object m_lock = new object();
        /// <summary>
        /// 状态
        /// </summary>
        private StateObject m_StateObject = new StateObject();
        /// <summary>
        /// 是否销毁
        /// </summary>
        private bool m_IsDisposed = false;
        /// <summary>
        /// 已连接
        /// </summary>
        private bool m_IsConnected = false;
        /// <summary>
        /// 正在连接
        /// </summary>
        private bool m_IsConnecting = false;
        /// <summary>
        /// 消息队列：等着Back的消息
        /// </summary>
        private Dictionary<int, MessageArgs> m_MessageActionList = new Dictionary<int, MessageArgs>();
        /// <summary>
        /// 消息队列锁
        /// </summary>
        private readonly object m_MessageActionListLock = new object();
        /// <summary>
        /// 超时的计时器
        /// </summary>
        private System.Timers.Timer m_TimeOutTimer = new System.Timers.Timer();

        /// <summary>
        /// Raised on a pool thread for every parsed packet, including packets that also completed a
        /// SendMessage callback.
        /// </summary>
        public event EventHandler<PwNewProcessMessageBagEventArgs> MessageBagReceived;

        /// <summary>
        /// The timeout timer starts here, before Init, and fires every 200 ms.
        /// </summary>
        public PwNewServer()
        {
            m_TimeOutTimer.Interval = 200;
            m_TimeOutTimer.Elapsed += m_TimeOutTimer_Elapsed;
            m_TimeOutTimer.Start();
        }

        /// <summary>
        /// 超时的计时器
        /// </summary>
        void m_TimeOutTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopping the timer during the scan keeps a slow pass from overlapping the next tick;
            // the finally block restarts it even if the pass throws.
            m_TimeOutTimer.Stop();
            try
            {
                lock (m_MessageActionListLock)
                {

                    // Expired keys are collected first because removing from the dictionary inside
                    // the foreach would invalidate its enumerator.
                    List<int> removeIds = new List<int>();
                    foreach (var item in m_MessageActionList)
                    {
                        var time = DateTime.Now - item.Value.SendTime;
                        // A request is failed on the first tick after 20 seconds have passed, so
                        // with the 200 ms interval the real timeout falls between 20 and about
                        // 20.2 seconds.
                        if (time.TotalSeconds > 20)
                        {
                            removeIds.Add(item.Key);
                            try
                            {
                                if (item.Value.SendBackAction != null)
                                {
                                    // Passing null tells the caller that no reply arrived; an
                                    // exception from the callback is swallowed so the other
                                    // expired entries are still handled.
                                    item.Value.SendBackAction(null);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    foreach (var item in removeIds)
                    {
                        m_MessageActionList.Remove(item);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                m_TimeOutTimer.Start();
            }
        }

        /// <summary>
        /// 启动
        /// </summary>
        private void Start()
        {
            //不允许重复连接
            lock (m_lockConnect)
            {
                // A second call while a connect loop is still waiting returns at once;
                // m_IsConnecting is cleared only after a client has connected.
                if (m_IsConnecting)
                    return;
                m_IsConnected = false;
                m_IsConnecting = true;
            }
            //断开之前管道的链接
            try
            {
                // The old stream is closed before a new one is created, since each server stream
                // is created with a maximum of one instance for this pipe name.
                if (m_NamedPipeServerStream != null)
                {
                    m_NamedPipeServerStream.Close();
                    m_NamedPipeServerStream = null;
                }
                lock (m_lock)
                {
                    // Leftover partial bytes from the dropped client are discarded so they are not
                    // joined with the new client's data.
                    m_StateObject.ReceiveDataList.Clear();
                }
            }
            catch (Exception msg)
            {
                TestHelper.OutputMsg(msg.ToString(), true);
            }

            //开始重新监听和连接
            ThreadPool.QueueUserWorkItem(obj =>
            {
                while (!m_IsDisposed)
                {
                    try
                    {
                        // If creating or connecting fails, the stream is closed and the loop
                        // retries after 1000 ms until Dispose sets m_IsDisposed.
                        m_NamedPipeServerStream = new NamedPipeServerStream(m_pipeName, PipeDirection.InOut, 1);
                        m_NamedPipeServerStream.WaitForConnection();//等待客户端连接
                        m_NamedPipeServerStream.ReadMode = PipeTransmissionMode.Byte;//设置报文方式为Byte,基于流的方式
                        m_IsConnected = true;
                        m_IsConnecting = false;
                        // Read only posts the first asynchronous read and returns, so the loop
                        // breaks and the pool thread is freed.
                        Read();
                        break;
                    }
                    catch (Exception msg)
                    {
                        TestHelper.OutputMsg(msg.ToString(), true);
                        if (m_NamedPipeServerStream != null)
                        {
                            m_NamedPipeServerStream.Close();
                            m_NamedPipeServerStream = null;
                        }
                        Thread.Sleep(1000);
                    }
                }
            });
        }

        /// <summary>
        /// 异步读取数据
        /// </summary>
        private void Read()
        {
            //异步读取
            try
            {
                // At most 50 bytes are taken per read; longer packets arrive over several reads
                // and are joined in the receive buffer.
                byte[] buf = new byte[50];
                m_NamedPipeServerStream.BeginRead(buf, 0, buf.Length, result =>
                {
                    try
                    {
                        int data = m_NamedPipeServerStream.EndRead(result);
                        // A zero count means the stream has ended, so Start waits for a new client
                        // instead of posting another read.
                        if (data == 0)//客户端关闭的连接,我们也关闭了连接，该Stream不可用
                        {
                            Start();
                            return;
                        }
                        // Only the first data bytes of buf hold received data, so just those are
                        // appended.
                        byte[] bufCopy = new byte[data];
                        Buffer.BlockCopy(buf, 0, bufCopy, 0, data);
                        lock (m_lock)
                        {
                            m_StateObject.ReceiveDataList.AddRange(bufCopy);
                        }
                        DealBag();
                        // The next read is posted only after this chunk has been appended and
                        // parsed, so chunks enter the buffer in arrival order.
                        Read();//重新挂一个等待触发的异步任务上去
                    }
                    catch (Exception msg)
                    {
                        TestHelper.OutputMsg(msg.ToString(), true);
                        // Any failure while ending the read or handling the chunk drops the
                        // connection and restarts listening.
                        Start();
                        return;
                    }
                }, null);
            }
            catch (Exception)
            {
                Start();
            }

        }

        /// <summary>
        /// 处理包，可能一个包分多次收，也可能粘包收
        /// </summary>
        private void DealBag()
        {
            //分析并处理消息包,并不断递归分析（避免粘包情况）
            bool hasBag = false;
            PwNewProcessMessageBag msgBag = null;
            do
            {
                lock (m_lock)
                {
                    // AnalyseData returns true whenever it consumed bytes, whether it produced a
                    // packet or discarded a bad frame, so the loop runs until no complete frame is
                    // left.
                    hasBag = this.AnalyseData(m_StateObject.ReceiveDataList, out msgBag);
                }
                if (msgBag != null)
                {
                    // Delivery happens outside m_lock and on a pool thread, so handling a packet
                    // does not hold up the reader appending new bytes.
                    RecieveBack(msgBag);
                }
            } while (hasBag);
        }

        /// <summary>
        /// 收到包
        /// </summary>
        private void RecieveBack(PwNewProcessMessageBag msgBag)
        {
            ThreadPool.QueueUserWorkItem(obj =>
            {
                lock (m_MessageActionListLock)
                {
                    MessageArgs msgArgs;
                    // Only a packet whose TransactionNo matches a pending request completes a
                    // callback. The entry is then removed, so the timer cannot also fail it.
                    if (m_MessageActionList.TryGetValue(msgBag.Head.TransactionNo, out msgArgs))
                    {
                        if (msgArgs.SendBackAction != null)
                        {
                            msgArgs.SendBackAction(msgBag);
                        }
                        m_MessageActionList.Remove(msgBag.Head.TransactionNo);
                    }
                }
                //分发请求信息
                if (MessageBagReceived != null)
                {
                    // The event is raised for every packet, whether or not it matched a pending
                    // request.
                    MessageBagReceived(this, new PwNewProcessMessageBagEventArgs(msgBag));
                }
            });
        }

        //解析数据
        private bool AnalyseData(List<byte> receiveData, out PwNewProcessMessageBag msgBag)
        {
            msgBag = null;

            //确保是消息头
            if (!IsValidMessageBag(receiveData))
                return false;
            // After realignment the buffer starts with the fixed marker, but a full header is
            // still needed before the length can be read.
            if (receiveData.Count < PwNewProcessMessageHead.HeaderLength)
                return false;

            PwNewProcessMessageHead head = PwNewProcessMessageHead.ParseHeader(receiveData.GetRange(0, PwNewProcessMessageHead.HeaderLength).ToArray());
            //包长度不合法，跳过这个头，继续找下一个头包
            if (head.DataLenght < 0 || head.DataLenght > int.MaxValue - PwNewProcessMessageHead.HeaderLength - CHECK_CODE_LENGTH)
            {
                // Only the marker bytes are dropped, so the search for the next marker begins just
                // after this one.
                receiveData.RemoveRange(0, PwNewProcessMessageHead.FixHeaderLenth);
                return true;
            }
            //包数据还没有收全
            if (receiveData.Count < head.DataLenght + PwNewProcessMessageHead.HeaderLength + CHECK_CODE_LENGTH)
                return false;

            //校验
            int checkCode = BitConverter.ToInt32(receiveData.ToArray(), head.DataLenght + PwNewProcessMessageHead.HeaderLength);
            // With a 10-byte body the frame is HeaderLength + 10 + 4 bytes long. The checksum is
            // the Int32 in the last 4 bytes and covers the HeaderLength + 10 bytes before it.
            byte[] calcArray = receiveData.GetRange(0, head.DataLenght + PwNewProcessMessageHead.HeaderLength).ToArray();
            if (checkCode != CalcCheckCode(calcArray))
            {
                // A frame that fails the checksum is dropped whole, and true is returned so
                // parsing continues with whatever follows.
                receiveData.RemoveRange(0, PwNewProcessMessageHead.HeaderLength + head.DataLenght + CHECK_CODE_LENGTH); //把这个包删掉
                return true;
            }

            //解析出数据
            byte[] bodyByteArray = receiveData.GetRange(PwNewProcessMessageHead.HeaderLength, head.DataLenght).ToArray();
            // The frame leaves the buffer before its body is parsed, so the same bytes are never
            // analysed twice.
            receiveData.RemoveRange(0, PwNewProcessMessageHead.HeaderLength + head.DataLenght + CHECK_CODE_LENGTH); //把这个包删掉

            //解析包
            PwNewMessageBag msgBagService = new PwNewMessageBag();
            msgBag = msgBagService.ParseBody(head, bodyByteArray);
            return true;
        }

        /// <summary>
        /// 检查是不是合法的包
        /// </summary>
        private bool IsValidMessageBag(List<byte> bytes)
        {
            //头数据还没收全,不能分析这个包是不是合法的包,先跳过
            if (bytes.Count < PwNewProcessMessageHead.FixHeaderLenth)
                return false;
            //是否为头包
            int fixHeader = BitConverter.ToInt32(bytes.ToArray(), 0);
            // The buffer is shortened in steps of FixHeaderLenth bytes until it starts with
            // FixHeader. If fewer than FixHeaderLenth bytes remain, false is returned and the rest
            // waits for more data.
            while (fixHeader != PwNewProcessMessageHead.FixHeader)//不是头包，清除掉上个包的几个字节
            {
                bytes.RemoveRange(0, PwNewProcessMessageHead.FixHeaderLenth);
                if (bytes.Count >= PwNewProcessMessageHead.FixHeaderLenth)
                    fixHeader = BitConverter.ToInt32(bytes.ToArray(), 0);
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        private void Send(byte[] data)
        {
            // Data is dropped silently when no client is connected; SendMessage has already
            // reported that case to its callback.
            if (!m_IsConnected)
                return;
            ThreadPool.QueueUserWorkItem(obj =>
                {
                    try
                    {
                        if (m_NamedPipeServerStream != null && !m_IsDisposed)
                        {
                            // The write is started from a pool thread and ended in its callback. A
                            // failure in either place restarts listening.
                            m_NamedPipeServerStream.BeginWrite(data, 0, data.Length, result =>
                                {
                                    try
                                    {
                                        m_NamedPipeServerStream.EndWrite(result);
                                    }
                                    catch
                                    {
                                        Start();
                                    }
                                }, null);
                        }
                    }
                    catch (Exception)
                    {
                        Start();
                    }
                });
        }

        /// <summary>
        /// int 2 byte[]
        /// </summary>
        private byte[] GetBytes(int data)
        {
            return BitConverter.GetBytes(data);
        }

        /// <summary>
        /// 计算校验码
        /// </summary>
        private int CalcCheckCode(byte[] buffers)
        {
            // Each byte is added as an unsigned value, so bytes 0x01, 0x02 and 0xFF give 1 + 2 +
            // 255 = 258.
            int sum = 0;
            for (int i = 0; i < buffers.Length; i++)
            {
                sum += buffers[i];
            }
            return sum;
        }

        ////////////////////////////////////////////////////////////////////////////////////////
        ///公开的成员

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init(string pipename)
        {
            // Start returns right away and the connect loop runs on a pool thread, so SendMessage
            // reports not-connected until a client has attached.
            m_pipeName = pipename;
            Start();
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        public void SendMessage(PwNewProcessMessageBag msgBag, Action<PwNewProcessMessageBag> action = null)
        {
            // With no client, the callback gets null at once, the same value the timeout uses.
            if (!m_IsConnected)
            {
                if (action != null)
                {
                    action(null);
                }
                return;
            }
            //编辑包
            var msgBagService = new PwNewMessageBag();
            MemoryStream stream = new MemoryStream();
            // The header is written first with its old length, which is overwritten below once the
            // body size is known.
            stream.Write(msgBag.Head.ToBytes(), 0, PwNewProcessMessageHead.HeaderLength);
            msgBagService.ToBytes(msgBag, stream);
            // A 10-byte body makes the stream HeaderLength + 10 bytes long, so DataLenght becomes
            // 10. That value is then written into the four bytes at offset 16.
            msgBag.Head.DataLenght = (int)stream.Length - PwNewProcessMessageHead.HeaderLength;
            stream.Seek(16, SeekOrigin.Begin);
            byte[] dataRst = GetBytes(msgBag.Head.DataLenght);
            stream.Write(dataRst, 0, dataRst.Length);
            stream.Seek(0, SeekOrigin.End);
            // The checksum covers header and body after the length has been written in, which
            // matches what AnalyseData recomputes on receipt.
            msgBag.CheckCode = CalcCheckCode(stream.ToArray());
            BaseParseUtility.WriteObject(stream, msgBag.CheckCode);

            if (action != null)
            {
                lock (m_MessageActionListLock)
                {
                    // The callback is stored before sending so a fast reply can find it. If a
                    // request with the same TransactionNo is still pending, the new callback is
                    // not stored.
                    if (!m_MessageActionList.ContainsKey(msgBag.Head.TransactionNo))
                    {
                        MessageArgs msgArgs = new MessageArgs();
                        msgArgs.SendTime = DateTime.Now;
                        msgArgs.SendBackAction = action;
                        m_MessageActionList.Add(msgBag.Head.TransactionNo, msgArgs);
                    }
                }
            }
            Send(stream.ToArray());
        }

        public void Dispose()
        {
            // Setting this first ends the retry loop in Start and keeps Send from starting new
            // writes.
            m_IsDisposed = true;
            try
            {
                if (m_NamedPipeServerStream != null)
                {
                    m_NamedPipeServerStream.Close();
                    m_NamedPipeServerStream = null;
                }
                m_StateObject.ReceiveDataList.Clear();
                m_TimeOutTimer.Close();
                m_TimeOutTimer.Dispose();
                // Pending callbacks are removed here without being called.
                m_MessageActionList.Clear();
            }
            catch (Exception e)
            {
                TestHelper.OutputMsg(e.ToString(), true);
            }
        }
    }
}
