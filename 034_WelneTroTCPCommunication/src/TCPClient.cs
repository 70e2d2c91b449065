/*
 * Maintains one outgoing IPv4 TCP connection to ServerAddress:Port and turns its socket activity
 * into events. One StateObject is shared by every path: StartConnect or Connect creates its
 * socket, and a successful connect starts ReceiveData. Each ReceiveCallBack then appends bytes,
 * raises ReceiveMessage and posts the next read, a loop that runs until a read fails. Receive
 * failures and asynchronous send failures go through OnDisConnected. A failed asynchronous connect
 * instead raises ConnectFail and retries after ReconnetInterval, until StopConnect clears the
 * retry flag under m_LockObject.
 */
namespace WelneTro.TCPCommunication
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Net;
    using System.Net.Sockets;

    public class TCPClient
    {
        #region 内部字段

        /// <summary>
        /// 接收到或发送数据状态对象。
        /// </summary>
        private StateObject m_StateObject = new StateObject();

        /// <summary>
        /// 是否为重新连接保护对象。
        /// </summary>
        private bool m_IsReConnected = true;

        /// <summary>
        /// Rebuilt from ServerAddress and Port on every attempt, so changes to those properties
        /// take effect on the next retry.
        /// </summary>
        private IPEndPoint m_IPEndPoint;

        private bool m_IsConnected = false;

        private int m_BufferSize;
        /// <summary>
        /// 同步锁
        /// </summary>
        private object m_LockObject = new object();

        /// <summary>
        /// 用于超时的对象。
        /// </summary>
        private ManualResetEvent m_TimeoutObject = new ManualResetEvent(false);

        /// <summary>
        /// 重新连接的时间间隔。单位ms
        /// </summary>
        private int m_ReconnetInterval = 200;
        #endregion

        #region 构造函数
        public TCPClient(int bufferSize)
        {
            m_BufferSize = bufferSize;
            // A size of zero or less keeps the default StateObject, whose buffer is 1024 bytes;
            // with 4096, each read callback can deliver up to 4096 bytes.
            if (bufferSize > 0)
            {
                m_StateObject = new StateObject(bufferSize);
            }
        }

        public TCPClient()
        {
        }
        #endregion
        #region 事件
        /// <summary>
        /// 连接断开事件。
        /// </summary>
        public event EventHandler<NetEventArgs> DisConnected;


        /// <summary>
        /// 接收到消息事件
        /// </summary>
        public event EventHandler<NetEventArgs> ReceiveMessage;

        /// <summary>
        /// 连接成功事件。
        /// </summary>
        public event EventHandler<EventArgs> ConnectSucceed;

        /// <summary>
        /// 连接失败事件。
        /// </summary>
        public event EventHandler<EventArgs> ConnectFail;
        #endregion

        #region 属性
        /// <summary>
        /// 主服务端口。
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// 服务端IP地址。
        /// </summary>
        public string ServerAddress { get; set; }

        /// <summary>
        /// 自动重连的时间间隔。默认为200ms
        /// </summary>
        public int ReconnetInterval
        {
            get { return m_ReconnetInterval; }
            // No lower bound is enforced; with zero, a failed connect is retried without pausing.
            set { m_ReconnetInterval = value; }
        }
        #endregion
        #region 主要方法
        /// <summary>
        /// 开启异步连接服务端。
        /// </summary>
        public void StartConnect()
        {
            // A failure before BeginConnect returns is swallowed here, such as a missing or
            // malformed ServerAddress. In that case no ConnectFail is raised and no retry is
            // scheduled, which also ends a retry chain started from ConnectCallBack.
            try
            {
                //1 完成超时设置
                m_TimeoutObject.Reset();
                //设置自动重连标识
                m_IsReConnected = true;
                IPAddress ip = IPAddress.Parse(ServerAddress);
                m_IPEndPoint = new IPEndPoint(ip, Port);
                // A fresh socket is needed for each attempt because ConnectCallBack closes and
                // discards the socket of a failed connect.
                m_StateObject.WorkSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                m_StateObject.WorkSocket.BeginConnect(m_IPEndPoint, new AsyncCallback(ConnectCallBack), m_StateObject);
            }
            catch (Exception ex)
            {
                
            }
        }
        /// <summary>
        /// 回调函数。
        /// </summary>
        /// <param name="iAResult">异步操作。</param>
        private void ConnectCallBack(IAsyncResult iAResult)
        {
            //正常连接完成后，则完成该对象的操作。
            this.m_TimeoutObject.Set();
            // The lock serialises this callback with StopConnect, so the retry decision below sees
            // the cleared flag from any StopConnect that took the lock first.
            lock (m_LockObject)
            {
                if (m_StateObject.WorkSocket != null)
                {

                    try
                    {
                        //异常捕获，出现异常时则重新连接。
                        m_StateObject.WorkSocket.EndConnect(iAResult);
                        // Subscribers run before receiving starts, so their setup finishes before
                        // the first ReceiveMessage can fire.
                        if (ConnectSucceed != null)
                        {
                            ConnectSucceed(this, new EventArgs());
                        }

                        //开启异步接收功能。
                        this.ReceiveData(m_StateObject);
                    }
                    catch (Exception ex)
                    {
                        // Nulling the socket makes BeginSendMessage and SendMessage return false
                        // while the retry is pending, instead of using a socket that never
                        // connected.
                        m_StateObject.WorkSocket.Close();
                        m_StateObject.WorkSocket = null;
                        if (ConnectFail != null)
                        {
                            ConnectFail(this, new EventArgs());
                        }
                        //连接失败后重新尝试连接服务器
                        if (m_IsReConnected)
                        {
                            // The sleep runs on the callback thread while m_LockObject is still
                            // held, so a StopConnect made during the pause waits for it. With the
                            // default 200 ms, a server that refuses at once is retried roughly
                            // five times a second.
                            Thread.Sleep(ReconnetInterval);
                            this.StartConnect();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 连接到主服务端。
        /// </summary>
        public bool Connect()
        {
            // Parsing sits before the try, so a null or malformed ServerAddress throws to the
            // caller instead of returning false.
            IPAddress ip = IPAddress.Parse(ServerAddress);
            m_IPEndPoint = new IPEndPoint(ip, Port);
            m_StateObject.WorkSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                // Unlike StartConnect, this path raises neither ConnectSucceed nor ConnectFail and
                // never retries.
                m_StateObject.WorkSocket.Connect(m_IPEndPoint);
                // ReceiveData absorbs its own exceptions, so true means the connect succeeded and
                // the receive loop was attempted.
                ReceiveData(m_StateObject);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 停止连接。
        /// </summary>
        public void StopConnect()
        {
            //设置是否自动重连的标识，防止自动重连。
            try
            {
                // Clearing the flag under the callback's lock stops further retries. A socket that
                // is still connecting does not report Connected, so it is left open here.
                lock (m_LockObject)
                {
                    m_IsReConnected = false;
                    if (m_StateObject.WorkSocket != null && m_StateObject.WorkSocket.Connected)
                    {
                        m_StateObject.WorkSocket.Close();
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 异步发送消息
        /// </summary>
        /// <param name="bytes">待发送的消息</param>
        public Boolean BeginSendMessage(byte[] bytes)
        {
            // The send completes in SendCallBack, which works on m_StateObject because no async
            // state is passed. True only means BeginSend reported Success; later failures surface
            // through DisConnected.
            if (m_StateObject.WorkSocket != null && m_StateObject.WorkSocket.Connected)
            {
                try
                {
                    SocketError errcode;

                    // A null array throws on bytes.Length inside the try, so it becomes false.
                    m_StateObject.WorkSocket.BeginSend(bytes, 0, bytes.Length, SocketFlags.None, out errcode, new AsyncCallback(SendCallBack), null);
                    if (errcode == SocketError.Success)
                    {
                        return true;
                    }
                }
                catch
                {
                    return false;
                }

            }
            return false;
        }

        /// <summary>
        /// 同步发送消息
        /// </summary>
        /// <param name="bytes">待发送的消息字节流</param>
        /// <returns>成功发送到服务器端返回True，否则返回False</returns>
        public bool SendMessage(byte[] bytes)
        {
            if (m_StateObject.WorkSocket != null && m_StateObject.WorkSocket.Connected)
            {
                try
                {
                    // The call blocks until Send returns. Errors come back through errcode and
                    // give false, and unlike the asynchronous path they raise no DisConnected.
                    SocketError errcode = SocketError.SocketError;
                    m_StateObject.WorkSocket.Send(bytes, 0, bytes.Length, SocketFlags.None, out errcode);
                    if (errcode == SocketError.Success)
                    {
                        return true;
                    }
                }
                catch
                {
                    return false;
                }

            }
            return false;
        }
        #endregion

        #region 消息发送回调


        /// <summary>
        /// 异步发送回调函数
        /// </summary>
        /// <param name="ar"></param>
        private void SendCallBack(IAsyncResult ar)
        {
            try
            {
                SocketError errcode;
                // Any send error or exception is treated as a lost connection, and OnDisConnected
                // also closes the socket.
                m_StateObject.WorkSocket.EndSend(ar, out errcode);
                if (errcode != SocketError.Success)
                {

                    this.OnDisConnected(m_StateObject);
                }

            }
            catch
            {
                this.OnDisConnected(m_StateObject);
            }
        }

        #endregion

        #region 消息异步接收

        /// <summary>
        /// 异步接收数据。
        /// </summary>
        /// <param name="stateObject">状态对象。</param>
        private void ReceiveData(StateObject stateObject)
        {
            // If the socket no longer reports Connected, nothing is posted and no event fires, so
            // the receive loop just stops.
            try
            {
                SocketError errorCode;
                //接收数据
                Boolean connected = stateObject.WorkSocket.Connected;
                if (connected)
                {
                    // With this overload, immediate socket errors arrive in errorCode instead of
                    // as a SocketException. Success and IOPending both leave ReceiveCallBack to
                    // run later.
                    stateObject.WorkSocket.BeginReceive(stateObject.Buffer, 0,
                     stateObject.Buffer.Length, SocketFlags.None, out errorCode,
                     new AsyncCallback(ReceiveCallBack), stateObject);
                    switch (errorCode)
                    {
                        case SocketError.Success:
                        case SocketError.IOPending:
                            //SYSTEM_NORMAL
                            break;
                        default:
                            this.OnDisConnected(stateObject);
                            break;
                    }
                }
            }
            catch (SocketException ex)
            {
                // 10054 is the Windows Sockets code for a connection reset by the peer. Any other
                // exception ends the loop without raising an event.
                if (10054 == ex.ErrorCode)
                {
                    this.OnDisConnected(stateObject);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 异步接收回调函数。
        /// </summary>
        /// <param name="ar"></param>
        private void ReceiveCallBack(IAsyncResult ar)
        {
            // The async state is the StateObject that ReceiveData passed to BeginReceive.
            StateObject state = (StateObject)ar.AsyncState;
            Socket handler = state.WorkSocket;
            SocketError errorCode = SocketError.Success;
            int bytesRead = 0;

            try
            {
                // If the socket has already disconnected, EndReceive is skipped and bytesRead
                // stays 0 with errorCode Success. That falls to the zero-byte branch and raises
                // DisConnected.
                if (handler.Connected)
                {
                    bytesRead = handler.EndReceive(ar, out errorCode);
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                this.OnDisConnected(state);
                return;
            }

            if ((errorCode == SocketError.Success))
            {
                // A successful zero-byte read is TCP's signal that the peer closed its side, so it
                // ends the connection.
                if (bytesRead > 0)
                {
                    // Only the bytes actually read are copied. With a 1024-byte buffer and a
                    // 300-byte read, exactly 300 bytes are appended and the rest of Buffer is
                    // ignored.
                    byte[] bytes = new byte[bytesRead];
                    System.Buffer.BlockCopy(state.Buffer, 0, bytes, 0, bytesRead);
                    state.ReceiveDataList.AddRange(bytes);
                    // Handlers run on this thread before the next read is posted, so Buffer is not
                    // overwritten while they run, and a slow handler delays further reads. Nothing
                    // in this class removes entries from ReceiveDataList.
                    this.OnReceiveMessage(handler, state);
                    //还原缓冲区数据
                    this.ReceiveData(state);
                }
                else
                {
                    this.OnDisConnected(state);
                }
            }
            else
            {
                this.OnDisConnected(state);
            }
        }

        #endregion

        #region OnDisConnected
        /// <summary>
        /// 触发OnDisConnected事件
        /// </summary>
        /// <param name="stateObject">状态对象</param>
        protected virtual void OnDisConnected(StateObject stateObject)
        {
            //调用OnDisConnected方法断开节点。
            try
            {
                if (DisConnected != null)
                {
                    // Subscribers are notified before the socket is closed. Any exception,
                    // including one thrown by a handler, is swallowed, and no reconnect is started
                    // from here.
                    DisConnected(this, new NetEventArgs(stateObject));
                }

                stateObject.WorkSocket.Close();
            }
            catch
            {
            }
        }
        #endregion

        #region OnReceiveMessage
        /// <summary>
        /// 触发OnReceiveMessage事件
        /// </summary>
        /// <param name="socket"></param>
        /// <param name="obj"></param>
        protected virtual void OnReceiveMessage(Socket socket, StateObject obj)
        {
            if (ReceiveMessage != null)
            {
                // The event carries the shared state, not the new bytes; those are already at the
                // end of its ReceiveDataList.
                this.ReceiveMessage(this, new NetEventArgs(obj));
            }
        }
        #endregion
    }
}
