/*
 * Runs a named-pipe client that frames outgoing PwNewProcessMessageBag objects and reassembles
 * incoming ones. Init stores the pipe name and calls Connect, whose background loop retries until
 * the pipe opens and then starts a chain of 50-byte reads. Received bytes pile up in a shared
 * list, which DealBag and AnalyseData cut into frames made of a 20-byte head, the body and a
 * 4-byte byte-sum check code. Each parsed bag goes first to the callback registered under its
 * TransactionNo and then to MessageBagReceived. A 200 ms timer fails callbacks that have waited
 * more than 20 seconds, and read or write errors lead back to Connect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.IO.Pipes;
using System.Security.Principal;
using System.Threading;
using System.Timers;
using WelneTro.Communication;

namespace WelneTro.ProcessWatcher.Communication
{
    public class PwNewClient : IDisposable
    {        
        private NamedPipeClientStream m_NamedPipeClientStream = null;

        private string m_pipeName = "";
        /// <summary>
        /// Guards only the m_IsConnecting test-and-set, so one reconnect runs at a time while the
        /// slow pipe work happens outside the lock.
        /// </summary>
        private object m_lockConnect = new object();
        private object m_lock = new object();

        private const int CHECK_CODE_LENGTH = 4;
        private StateObject m_StateObject = new StateObject();
        private bool m_IsDisposed = false;
        private bool m_IsConnected = false;
        private bool m_IsConnecting = false;

        /// <summary>
        /// <see cref="PwNewClient"/> 消息收到事件
        /// </summary>
        public event EventHandler<PwNewProcessMessageBagEventArgs> MessageBagReceived;

        /// <summary>
        /// Pending reply callbacks keyed by TransactionNo. An entry leaves when a bag with that
        /// number arrives or when the timer expires it.
        /// </summary>
        private Dictionary<int, MessageArgs> m_MessageActionList = new Dictionary<int, MessageArgs>();
        private readonly object m_MessageActionListLock = new object();

        private System.Timers.Timer m_TimeOutTimer = new System.Timers.Timer();

        /// <summary>
        /// 初始化<see cref="PwNewClient"/>客户端
        /// </summary>
        public PwNewClient()
        {
            m_TimeOutTimer.Interval = 200;
            m_TimeOutTimer.Elapsed += this.m_TimeOutTimer_Elapsed;
            m_TimeOutTimer.Start();
        }

        private void m_TimeOutTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer is stopped during the sweep and restarted in finally, so sweeps never
            // overlap even when one runs long.
            m_TimeOutTimer.Stop();
            try
            {
                lock (m_MessageActionListLock)
                {
                    List<int> removeList = new List<int>();
                    foreach (KeyValuePair<int, MessageArgs> kv in m_MessageActionList)
                    {
                        TimeSpan ts = System.DateTime.Now - kv.Value.SendTime;
                        // An expired callback receives null, the same signal SendMessage gives
                        // when the pipe is not connected. The callback's own exceptions are
                        // swallowed, so one bad callback cannot stop the sweep.
                        if (ts.TotalSeconds > 20)
                        {
                            removeList.Add(kv.Key);
                            try
                            {
                                if (kv.Value.SendBackAction != null) { kv.Value.SendBackAction.Invoke(null); }
                            }
                            catch { }
                        }
                    }
                    foreach (int key in removeList)
                    {
                        m_MessageActionList.Remove(key);
                    }
                }
            }
            catch { }
            finally { m_TimeOutTimer.Start(); }
        }

        /// <summary>
        /// Closes the old pipe, drops any buffered partial frame and reopens the pipe in the
        /// background. The caller returns at once, and m_IsConnected stays false until the retry
        /// loop succeeds.
        /// </summary>
        private void Connect()
        {            
            lock (m_lockConnect)
            {
                // A caller arriving while an attempt is in progress does nothing, so a read
                // failure and a write failure that both call Connect do not start two loops.
                if (m_IsConnecting) { return; }
                else
                {
                    m_IsConnected = false;
                    m_IsConnecting = true;
                }
            }

            try
            {
                if (m_NamedPipeClientStream != null)
                {
                    m_NamedPipeClientStream.Close();
                    m_NamedPipeClientStream = null;
                }

                lock (m_lock)
                {
                    m_StateObject.ReceiveDataList.Clear();
                }
            }
            catch { }
            m_NamedPipeClientStream = new NamedPipeClientStream(".", this.m_pipeName, PipeDirection.InOut, PipeOptions.Asynchronous, TokenImpersonationLevel.None);
            ThreadPool.QueueUserWorkItem((obj =>
            {
                // Each attempt waits up to 5000 ms and then sleeps 1000 ms before retrying. The
                // loop ends only on success or after Dispose sets m_IsDisposed.
                while (!m_IsDisposed)
                {
                    try
                    {
                        m_NamedPipeClientStream.Connect(5000);
                        m_IsConnected = true;
                        m_IsConnecting = false;
                        Read();
                        return;
                    }
                    catch
                    {
                        Thread.Sleep(1000);
                        continue;
                    }
                }
            }));
        }
     
        /// <summary>
        /// Reads up to 50 bytes at a time and starts the next read from the completion callback, so
        /// a longer frame simply accumulates over several reads.
        /// </summary>
        private void Read()
        {
            try
            {
                byte[] buf = new byte[50];
                this.m_NamedPipeClientStream.BeginRead(buf, 0, buf.Length, (result =>
                {
                    try
                    {
                        int reads = this.m_NamedPipeClientStream.EndRead(result);
                        // A zero-byte read means the other end closed the pipe, so the client
                        // reconnects instead of reading again.
                        if (reads == 0)
                        {
                            //没有接收到任何数据，说明读取完毕
                            this.Connect();
                        }
                        else
                        {
                            byte[] receiveBytes = new byte[reads];
                            Buffer.BlockCopy(buf, 0, receiveBytes, 0, reads);
                            lock (m_lock)
                            {
                                m_StateObject.ReceiveDataList.AddRange(receiveBytes);
                            }
                            this.DealBag();

                            this.Read();
                        }
                    }
                    catch(Exception ex)
                    {
                        TestHelper.OutputMsg( ex.ToString(), true );
                        this.Connect();
                    }
                }), null);
            }
            catch(System.Exception)
            {
                Connect();
            }
        }

        /// <summary>
        /// Keeps calling AnalyseData while it reports consumed bytes, because one read can complete
        /// several frames. A true result with a null bag means a bad frame was dropped, and the
        /// loop just tries again.
        /// </summary>
        private void DealBag()
        {
            bool hasMore = false;
            PwNewProcessMessageBag bag;
            do
            {
                lock (m_lock)
                {
                    hasMore = AnalyseData(this.m_StateObject.ReceiveDataList, out bag);
                }

                if (bag != null)
                {
                    RecieveBack(bag);
                }

            } while (hasMore);
        }

        /// <summary>
        /// Runs on the thread pool so callbacks and event handlers cannot stall the read chain. The
        /// matching callback runs under m_MessageActionListLock, and MessageBagReceived is raised
        /// afterward for every bag, matched or not.
        /// </summary>
        private void RecieveBack(PwNewProcessMessageBag msgBag)
        {
            ThreadPool.QueueUserWorkItem((obj =>
            {
                lock (m_MessageActionListLock)
                {
                    MessageArgs ma;
                    if (m_MessageActionList.TryGetValue(msgBag.Head.TransactionNo, out ma))
                    {
                        if (ma.SendBackAction != null) { ma.SendBackAction.Invoke(msgBag); }
                        m_MessageActionList.Remove(msgBag.Head.TransactionNo);
                    }
                }
                if (this.MessageBagReceived != null)
                {
                    this.MessageBagReceived(this, new PwNewProcessMessageBagEventArgs(msgBag));
                }
            }));
        }

        /// <summary>
        /// Returns true when bytes were consumed and another pass may find more, and false when
        /// more data must arrive. msgBag is set only for a frame whose check code matches. Example:
        /// a DataLenght of 3 needs 20 + 3 + 4 = 27 buffered bytes, with the check code at index 23.
        /// </summary>
        private bool AnalyseData( List<byte> receiveData, out PwNewProcessMessageBag msgBag)
        {
            msgBag = null;

            if (!IsValidMessageBag(receiveData)) return false;
            if (receiveData.Count < PwNewProcessMessageHead.HeaderLength) return false;

            PwNewProcessMessageHead pmh = PwNewProcessMessageHead.ParseHeader(
                receiveData.GetRange(0, PwNewProcessMessageHead.HeaderLength).ToArray());

            // A negative length cannot describe a frame, so only the 4-byte marker is dropped, and
            // the next pass looks for the next marker.
            if (pmh.DataLenght < 0)
            {
                receiveData.RemoveRange(0, PwNewProcessMessageHead.FixHeaderLenth);
                return true;
            }

            // The long cast keeps the sum from overflowing int when DataLenght is near
            // int.MaxValue.
            if (receiveData.Count < (long)pmh.DataLenght + PwNewProcessMessageHead.HeaderLength + 4) return false;

            int checkCode = BitConverter.ToInt32(receiveData.ToArray(), pmh.DataLenght + PwNewProcessMessageHead.HeaderLength);
            byte[] verifyArray = receiveData.GetRange(0, pmh.DataLenght + PwNewProcessMessageHead.HeaderLength).ToArray();

            // A mismatched frame is dropped whole and no bag is produced, so any callback waiting
            // on that TransactionNo stays pending until the timer expires it.
            if (checkCode != this.CalcCheckCode(verifyArray))
            {
                receiveData.RemoveRange(0, PwNewProcessMessageHead.HeaderLength + pmh.DataLenght + 4);
                return true;
            }

            //拿出一笔数据体，并删除无用数据
            byte[] bodyByteArray = receiveData.GetRange(PwNewProcessMessageHead.HeaderLength, pmh.DataLenght).ToArray();
            receiveData.RemoveRange(0, PwNewProcessMessageHead.HeaderLength + pmh.DataLenght + 4);

            PwNewMessageBag bag = new PwNewMessageBag();

            msgBag = bag.ParseBody(pmh, bodyByteArray);

            return true;
        }

        /// <summary>
        /// Drops leading bytes in 4-byte steps until the buffer starts with FixHeader, and returns
        /// false once fewer than 4 bytes remain. It only finds a marker that begins a multiple of 4
        /// bytes from the current front.
        /// </summary>
        private bool IsValidMessageBag(List<byte> bytes)
        {
            if (bytes.Count < PwNewProcessMessageHead.FixHeaderLenth) return false;

            int fixHeader = BitConverter.ToInt32(bytes.ToArray(), 0);
            while ( fixHeader != PwNewProcessMessageHead.FixHeader )
            {
                bytes.RemoveRange(0, PwNewProcessMessageHead.FixHeaderLenth);

                if (bytes.Count < PwNewProcessMessageHead.FixHeaderLenth) return false;

                fixHeader = BitConverter.ToInt32(bytes.ToArray(), 0);
            }

            return true;
        }

        /// <summary>
        /// Drops the data silently when not connected. Otherwise the write is queued on the thread
        /// pool, and any write failure calls Connect.
        /// </summary>
        private void Send(byte[] data)
        {            
            if (!m_IsConnected ) { return; }

            ThreadPool.QueueUserWorkItem((obj=>
            {
                try
                {
                    if ( m_NamedPipeClientStream != null && !m_IsDisposed )
                    {
                        this.m_NamedPipeClientStream.BeginWrite(data, 0, data.Length, (result =>
                        {
                            try { this.m_NamedPipeClientStream.EndWrite(result); }
                            catch { this.Connect(); }
                        }), null);
                    }
                }
                catch(System.Exception)
                {
                    this.Connect();
                }
            }));
        }

        private byte[] GetBytes(int data)
        {
            return BitConverter.GetBytes(data);
        }

        /// <summary>
        /// The check code is the plain sum of all bytes taken as unsigned values: for 0x01, 0xFF
        /// and 0x10 it is 1 + 255 + 16 = 272.
        /// </summary>
        private int CalcCheckCode(byte[] buffers)
        {
            int code = 0;
            for (int index = 0; index < buffers.Length; ++index) { code = code + buffers[index]; }
            return code;
        }

        /// <summary>
        /// 初始化<see cref="PwNewClient"/>客户端
        /// </summary>
        /// <param name="pipename">命名管道名称</param>
        public void Init( string pipename )
        {
            this.m_pipeName = pipename;
            Connect();
        }

        /// <summary>
        /// 发送<see cref="PwNewProcessMessageBag"/>消息
        /// </summary>
        /// <param name="msgBag"><see cref="PwNewProcessMessageBag"/></param>
        /// <param name="action"></param>
        public void SendMessage(PwNewProcessMessageBag msgBag, Action<PwNewProcessMessageBag> action = null)
        {   
            // With no connection, the callback is told at once by receiving null, and nothing is
            // sent.
            if (!m_IsConnected)
            { 
                if (action != null) { action.Invoke(null); }
                return; 
            }

            PwNewMessageBag parser = new PwNewMessageBag();

            MemoryStream ms = new MemoryStream();

            ms.Write(msgBag.Head.ToBytes(), 0, PwNewProcessMessageHead.HeaderLength);
            parser.ToBytes(msgBag, ms);

            // The head was written before the body length was known. Example: a 6-byte body makes
            // ms 26 bytes long, so DataLenght becomes 6 and is written over bytes 16–19, where the
            // head's DataLenght field lies.
            msgBag.Head.DataLenght = (int)ms.Length - PwNewProcessMessageHead.HeaderLength;
            ms.Seek(16, System.IO.SeekOrigin.Begin);
            byte[] dataLenBuf = this.GetBytes(msgBag.Head.DataLenght);
            ms.Write(dataLenBuf, 0, dataLenBuf.Length);
            ms.Seek(0, System.IO.SeekOrigin.End);
            // The sum covers the head and the body, including the corrected length. The check code
            // is then appended after them, where AnalyseData looks for it.
            msgBag.CheckCode = this.CalcCheckCode(ms.ToArray());
            BaseParseUtility.WriteObject(ms, msgBag.CheckCode);

            if ( action != null )
            {
                lock (m_MessageActionListLock)
                {
                    // If a callback is already pending for this TransactionNo, the new one is not
                    // stored and will never be called.
                    if (!m_MessageActionList.ContainsKey(msgBag.Head.TransactionNo))
                    {
                        MessageArgs ma = new MessageArgs();
                        ma.SendTime = System.DateTime.Now;
                        ma.SendBackAction = action;
                        m_MessageActionList.Add(msgBag.Head.TransactionNo, ma);
                    }
                }
            }

            this.Send( ms.ToArray() );
        }

        /// <summary>
        /// 销毁资源
        /// </summary>
        public void Dispose()
        {
            // Setting this flag first ends the connect retry loop and stops queued writes. Pending
            // callbacks are cleared without being invoked.
            this.m_IsDisposed = true;

            try
            {
                if ( this.m_NamedPipeClientStream != null )
                {
                    this.m_NamedPipeClientStream.Close();
                    this.m_NamedPipeClientStream = null;
                }                
                this.m_StateObject.ReceiveDataList.Clear();

                m_TimeOutTimer.Close();
                m_TimeOutTimer.Dispose();
                m_MessageActionList.Clear();
            }
            catch(Exception ex)
            {
                TestHelper.OutputMsg(ex.ToString(), true);
            }
        }
    }

    /// <summary>
    /// One pending reply: the time it was registered, which drives the 20-second expiry, and the
    /// action to call with the reply or with null.
    /// </summary>
    internal class MessageArgs
    {
        private DateTime m_SendTime = DateTime.Now;
        public DateTime SendTime { get { return m_SendTime; } set { m_SendTime = value; } }
        public Action<PwNewProcessMessageBag> SendBackAction { get; set; }
    }
}
