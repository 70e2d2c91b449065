/*
 * Listens for IPv4 TCP clients on every local address at Port and keeps one StateObject per
 * accepted socket in m_SocketList, guarded by m_LockObject. AcceptSocket re-posts the accept,
 * raises NewConnected, registers the connection and starts its receive loop. ReceiveCallBack
 * appends each read to that connection's ReceiveDataList, raises ReceiveMessage and posts the next
 * read. Sends look the target socket up in the dictionary, so only registered connections can be
 * written to. Receive errors and asynchronous send errors go through OnDisConnected, which raises
 * DisConnected and drops the entry.
 */
namespace WelneTro.TCPCommunication
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;

    public class TCPServer
    {
        #region 内部字段
        private Socket m_Socket;
        #endregion

        #region 构造函数
        public TCPServer(int bufferSize)
        {
            m_BufferSize = bufferSize;
        }

        public TCPServer()
        {
        }     
        #endregion

        #region 事件
        /// <summary>
        /// 连接断开事件。
        /// </summary>
       public event EventHandler<NetEventArgs> DisConnected;

        /// <summary>
        /// 接收到新连接事件
        /// </summary>
       public event EventHandler<NetEventArgs> NewConnected;

        /// <summary>
        /// 接收到消息事件
        /// </summary>
       public event EventHandler<NetEventArgs> ReceiveMessage;
        #endregion

        #region 属性
         /// <summary>
         /// Socket列表
         /// </summary>
        private Dictionary<Socket, StateObject> m_SocketList= new Dictionary<Socket,StateObject>();
        /// <summary>
        /// 同步锁
        /// </summary>
        private object m_LockObject = new object();
        /// <summary>
        /// Listern状态
        /// </summary>
        private bool m_IsListern = true;
        /// <summary>
        /// 主服务端口。
        /// </summary>
        public int Port { get; set; }

        private int m_BufferSize;

        #endregion
        #region 主要方法
        /// <summary>
        /// 开启异步监听线程
        /// </summary>
        public void StartListern()
        {
            m_IsListern = true;
            IPAddress ip = IPAddress.Parse("0.0.0.0");//服务器ip地址
            System.Net.IPEndPoint endpoint = new IPEndPoint(ip, Port);//端口
            m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            m_Socket.Bind(endpoint);
            // Only one BeginAccept is outstanding at a time, and each AcceptSocket call posts the
            // next one.
            m_Socket.Listen(1000);
            //开启异步监听
            m_Socket.BeginAccept(new AsyncCallback(AcceptSocket), m_Socket);     
        }
        /// <summary>
        /// 关闭Listern
        /// </summary>
        public void StopListern()
        {
            try
            {
                // Closing the listener completes the pending accept, whose callback sees
                // m_IsListern false and stops. Client sockets are closed, but the dictionary is
                // not cleared here; entries leave it through OnDisConnected. Holding the lock
                // keeps the callbacks from changing the key collection during the loop.
                lock (m_LockObject)
                {
                    m_IsListern = false;
                    if (m_Socket != null)
                    {
                        m_Socket.Close();       
                    }
                    foreach (Socket w in m_SocketList.Keys)
                    {
                        w.Close();
                    }                
                }
            }
            catch { }
        }

        /// <summary>
        /// 异步接收客户端连接。
        /// </summary>
        /// <param name="iAResult"></param>
        private void AcceptSocket(IAsyncResult iAResult)
        {
            // The flag is read under the lock, so an accept that completes after StopListern
            // returns without calling EndAccept or posting another accept.
            lock (m_LockObject)
            {
                if (!m_IsListern)
                {
                    return;    
                }          
            }
            try
            {
                Socket serverSocket = (Socket)iAResult.AsyncState;      
                Socket handler = null;
                try
                {
                    // Only SocketException is caught here. Any other exception skips the re-post
                    // below, lands in the outer catch, and accepting stops.
                    handler = serverSocket.EndAccept(iAResult);
                }
                catch (SocketException)
                {
                }
                //重新开启异步监听线程
                serverSocket.BeginAccept(new AsyncCallback(AcceptSocket), serverSocket); 
                // The next accept is already posted, so returning after a failed accept keeps the
                // server listening.
                if (handler == null)
                {
                    return;
                }
                // With m_BufferSize zero or less, which the parameterless constructor leaves, each
                // connection gets StateObject's default 1024-byte buffer.
                StateObject stateObject = new StateObject(m_BufferSize);
                stateObject.WorkSocket = handler;
                if (NewConnected != null)
                {
                    // NewConnected fires before the socket is added to m_SocketList. A SendMessage
                    // or BeginSendMessage made inside the handler therefore finds no entry and
                    // returns false.
                    this.NewConnected(this, new NetEventArgs(stateObject));
                }
                lock (m_LockObject)
                {
                    // The guard stops a socket that is already present from throwing on a
                    // duplicate Add.
                    if (!m_SocketList.ContainsKey(handler))
                    {
                        m_SocketList.Add(handler, stateObject);
                    }
                }
                    //开启接收线程
                    this.ReceiveData(stateObject);
            }
            catch
            {
            }       
        }


        /// <summary>
        /// 异步接收数据。
        /// </summary>
        /// <param name="stateObject">状态对象。</param>
        private void ReceiveData(StateObject stateObject)
        {
            // Unlike the client there is no Connected check here. Any exception, such as one from
            // a socket closed by StopListern, goes to OnDisConnected.
            try
            {
                SocketError errorCode;
                //接收数据
                stateObject.WorkSocket.BeginReceive(stateObject.Buffer, 0,
                 stateObject.Buffer.Length, SocketFlags.None, out errorCode,
                 new AsyncCallback(ReceiveCallBack), stateObject);
                // Immediate errors arrive in errorCode; only Success and IOPending leave the read
                // pending.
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
            catch
            {
                this.OnDisConnected(stateObject);
            }            
        }

        /// <summary>
        /// 触发OnDisConnected事件
        /// </summary>
        /// <param name="stateObject">状态对象</param>
        protected virtual void OnDisConnected(StateObject stateObject)
        {
            //调用OnDisConnected方法断开节点。
            try
            {
                // One connection can reach here more than once, for example from a failed send and
                // a failed receive. DisConnected fires each time, while the ContainsKey guard
                // turns later removals into no-ops. The socket itself is not closed here.
                if (DisConnected != null)
                {
                    DisConnected(this, new NetEventArgs(stateObject));
                }
                lock (m_LockObject)
                {
                    if (m_SocketList.ContainsKey(stateObject.WorkSocket))
                    {
                        m_SocketList.Remove(stateObject.WorkSocket);
                    }
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// 触发OnReceiveMessage事件
        /// </summary>
        /// <param name="socket"></param>
        /// <param name="obj"></param>
        protected virtual void OnReceiveMessage(Socket socket, StateObject obj)
        {
            // Subscribers get the connection's state, and the newly read bytes are at the end of
            // its ReceiveDataList.
            if (ReceiveMessage != null)
            {
                this.ReceiveMessage(this, new NetEventArgs(obj));
            }
        }

        #endregion

        #region 消息发送


        /// <summary>
        /// 异步发送消息
        /// </summary>
        /// <param name="socket">指定Socket</param>
        /// <param name="bytes">待发送的消息</param>
        public Boolean BeginSendMessage(Socket socket,byte[] bytes)
        {
            // The dictionary is read under the lock, as accept and disconnect callbacks may
            // change it concurrently.
            StateObject state = null;
            lock (m_LockObject)
            {
                if (m_SocketList.ContainsKey(socket))
                {
                    state = m_SocketList[socket];
                }
            }
            // A socket that was never registered, or was already removed by OnDisConnected, yields
            // false without being touched.
            if (state != null)
            {
                if (state.WorkSocket.Connected)
                {
                    try
                    {
                        SocketError errcode;

                        // Passing the state lets SendCallBack handle errors for this connection.
                        // True only means BeginSend reported Success.
                        state.WorkSocket.BeginSend(bytes, 0, bytes.Length, SocketFlags.None, out errcode, new AsyncCallback(SendCallBack), state);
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
            }
            return false;
        }

        /// <summary>
        /// 同步发送消息
        /// </summary>
        /// <param name="socket">指定Socket</param>
        /// <param name="bytes">待发送的消息字节流</param>
        /// <returns>成功发送到客户端返回True，否则返回False</returns>
        public bool SendMessage(Socket socket,byte[] bytes)
        {
            StateObject state = null;
            lock (m_LockObject)
            {
                if (m_SocketList.ContainsKey(socket))
                {
                    state = m_SocketList[socket];
                }
            }
            if (state != null)
            {
                if (state.WorkSocket.Connected)
                {
                    try
                    {
                        SocketError errcode;
                        // The call blocks until Send returns. Errors reported in errcode give
                        // false, but unlike the asynchronous path they neither raise DisConnected
                        // nor remove the entry.
                        state.WorkSocket.Send(bytes, 0, bytes.Length, SocketFlags.None, out errcode);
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
            }
            return false;
        }

        /// <summary>
        /// 发送回调函数
        /// </summary>
        /// <param name="ar"></param>
        private void SendCallBack(IAsyncResult ar)
        {
            StateObject state = (StateObject)ar.AsyncState;
            try
            {
                SocketError errcode;
                // Any error completing the send is treated as a dropped client.
                state.WorkSocket.EndSend(ar, out errcode);
                if (errcode != SocketError.Success)
                {

                    this.OnDisConnected(state);
                }

            }
            catch
            {
                this.OnDisConnected(state);
            }

        }


        /// <summary>
        /// 异步接收回调函数。
        /// </summary>
        /// <param name="ar"></param>
        private void ReceiveCallBack(IAsyncResult ar)
        {
            StateObject state = (StateObject)ar.AsyncState;
            Socket handler = state.WorkSocket;
            SocketError errorCode = SocketError.Success;
            int bytesRead = 0;

            try
            {
                // When a socket is closed while a read is pending, EndReceive throws, so client
                // sockets closed by StopListern are removed through this catch.
                bytesRead = handler.EndReceive(ar, out errorCode);
            }
            catch
            {
                this.OnDisConnected(state);
                return;
            }
            // A zero-byte read is the peer's orderly close.
            if (bytesRead == 0)
            {
                this.OnDisConnected(state);
                return;
            }

            // If a positive read arrives on a socket that no longer reports Connected, it is
            // treated as a disconnect and its bytes are not delivered.
            if (errorCode == SocketError.Success && handler.Connected)
            {
                if (bytesRead > 0)
                {
                    byte[] bytes = new byte[bytesRead];
                    // Only bytesRead bytes are copied, so a 200-byte read into a 1024-byte buffer
                    // appends exactly 200 bytes.
                    System.Buffer.BlockCopy(state.Buffer, 0, bytes, 0, bytesRead);
                    state.ReceiveDataList.AddRange(bytes);
                    // Handlers run before the next read is posted, so Buffer stays unchanged while
                    // they run, and a slow handler delays this connection's reads.
                    this.OnReceiveMessage(handler,state);
                    //还原缓冲区数据
                    this.ReceiveData(state);
                }
            }
            else
            {
                this.OnDisConnected(state);
            }
        }
        #endregion
    }
}
