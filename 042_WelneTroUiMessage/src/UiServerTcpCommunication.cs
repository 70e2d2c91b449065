/*
 * Keeps one TCP session to a server. Open connects and sends a login bag. Received bytes are cut
 * into packets, checked and parsed into UiMessageBag objects, and replies are matched to pending
 * requests by serial number. The shared state is the pending-request table under m_lock and the
 * State property. Events and callbacks run later through Dispatch, either via a delegate installed
 * in AsyncProcessCommMethod or on a background thread fed by a queue. Open must run before any
 * send, because Send refuses while there is no client or the state is Disconnect. A disconnect
 * releases synchronous waiters and raises Closed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using WelneTro.MessageCommonStruct;
using WelneTro.TCPCommunication;
using WelneTro.UiObject;

namespace WelneTro.UiMessage
{
    /// <summary>
    /// 与平台服务器的TCP通信: 连接, 登录, 按MessageHead组包/拆包, 通过SerializerManager把MessageData与字节互转,
    /// 按序号把应答与请求对应起来, 其余收到的包以MessageBagReceived事件通知.
    /// </summary>
    public class UiServerTcpCommunication : IDisposable
    {
        /// <summary>
        /// 登录请求与应答的命令号
        /// </summary>
        public const int LOGIN_REQUEST_CMD = 0x00040001;
        /// <summary>
        /// This equals LOGIN_REQUEST_CMD plus RESPONSE_MASK: 0x40001 + 0x10000 = 0x50001.
        /// </summary>
        public const int LOGIN_RESPONSE_CMD = 0x00050001;

        /// <summary>
        /// 应答命令号 = 请求命令号 + 0x10000
        /// </summary>
        public const int RESPONSE_MASK = 0x00010000;

        /// <summary>
        /// 界面线程上执行回调的方法(由BaseService设置), 为空时在通信自己的派发线程上执行
        /// </summary>
        public static AsyncProcessCommCallBack AsyncProcessCommMethod;

        /// <summary>
        /// 同步等待应答时处理界面消息的方法(由BaseService设置)
        /// </summary>
        public static Action DoEventsCallback;

        /// <summary>
        /// 同步等待应答的超时(毫秒)
        /// </summary>
        public static int WaitTimeout = 30000;

        /// <summary>
        /// There is one entry per sent bag that expects a reply, kept in m_pendingRequests under
        /// its serial number. Callback serves asynchronous sends, WaitEvent and WaitResult serve
        /// SendMessageBagWait, and GroupedBag accumulates a multi-packet reply that the serializer
        /// can merge.
        /// </summary>
        private class PendingRequest
        {
            public UiMessageBag SendedBag;
            public SendBagCallback Callback;
            public UiMessageBag GroupedBag;
            public ManualResetEvent WaitEvent;
            public UiMessageBag WaitResult;
        }

        private readonly object m_lock = new object();
        /// <summary>
        /// Guarded by m_lock. Senders add entries, the receive path reads and prunes them, and
        /// OnClosed empties the table.
        /// </summary>
        private readonly Dictionary<int, PendingRequest> m_pendingRequests = new Dictionary<int, PendingRequest>();
        /// <summary>
        /// Feeds DispatchLoop when no AsyncProcessCommMethod is installed; the actions run one at a
        /// time in the order they were added.
        /// </summary>
        private readonly BlockingCollection<Action> m_dispatchQueue = new BlockingCollection<Action>();
        private TCPClient m_client;
        private Thread m_dispatchThread;
        /// <summary>
        /// Incremented atomically for each bag and then masked to stay non-negative after
        /// wraparound. For example, int.MaxValue plus one wraps to int.MinValue, which masks to 0.
        /// </summary>
        private int m_serialNumber;
        /// <summary>
        /// Set by Close and cleared by Open, so handlers of Closed can tell whether the disconnect
        /// was requested.
        /// </summary>
        private bool m_isManualClose;

        public UiServerTcpCommunication(UiServerInfo serverInfo)
        {
            this.ServerInfo = serverInfo;
            this.UserName = serverInfo.m_strOperatorName;
            this.Password = serverInfo.m_strPassword;
            this.TopLevelServerNO = serverInfo.ServerNO;
            this.MachineCode = new byte[16];
            this.RemoteStringMachineCode = "";
            // Starting in Disconnect makes Send reject bags until Open has run.
            this.State = CommunicationState.Disconnect;
        }

        #region 事件

        /// <summary>
        /// 收到一个消息包(应答和服务器主动推送的包)
        /// </summary>
        public event EventHandler<MessageBagEventArgs> MessageBagReceived;

        /// <summary>
        /// 登录成功
        /// </summary>
        public event EventHandler<CommunicationEventArgs> Opened;

        /// <summary>
        /// 连接断开
        /// </summary>
        public event EventHandler<CommunicationEventArgs> Closed;

        #endregion

        #region 属性

        public UiServerInfo ServerInfo { get; private set; }

        public string UserName { get; private set; }

        public string Password { get; private set; }

        public CommunicationState State { get; private set; }

        /// <summary>
        /// 登录时的工作站类型 (Open 的参数)
        /// </summary>
        public WorkStationType WorkStationType { get; private set; }

        /// <summary>
        /// 已登录
        /// </summary>
        public bool IsOpen
        {
            get { return this.State == CommunicationState.Connected; }
        }

        /// <summary>
        /// 是否是调用Close关闭的
        /// </summary>
        public bool IsManualClose
        {
            get { return m_isManualClose; }
        }

        /// <summary>
        /// 登录的顶层服务器编号
        /// </summary>
        public UiServerNO TopLevelServerNO { get; private set; }

        /// <summary>
        /// 顶层服务器在对象树中的节点ID
        /// </summary>
        public int TopLevelServerNodeID { get; private set; }

        /// <summary>
        /// 服务器的机器码(登录应答中带回)
        /// </summary>
        public byte[] MachineCode { get; private set; }

        public string RemoteStringMachineCode { get; private set; }

        /// <summary>
        /// 登录结果
        /// </summary>
        public ResponseError LoginError { get; private set; }

        #endregion

        #region 连接与登录

        /// <summary>
        /// 连接服务器并发送登录请求; 登录结果以0x50001包通知(MessageBagReceived), 成功时触发Opened
        /// </summary>
        public bool Open(LoginType loginType = LoginType.WorkStation, WorkStationType workStationType = WorkStationType.MonitoringWorkStation)
        {
            // A shared SerializerManager is created on first use; both Send and ParseMessageBag
            // depend on it.
            if (SerializerManager.Manager == null)
            {
                SerializerManager.Manager = new SerializerManager();
            }
            this.WorkStationType = workStationType;
            m_isManualClose = false;
            this.State = CommunicationState.Connecting;
            // Started before connecting, so a reply or disconnect that arrives early already has a
            // consumer when no UI delegate is installed.
            StartDispatch();
            m_client = new TCPClient(64 * 1024);
            m_client.ServerAddress = this.ServerInfo.ServerAddress;
            m_client.Port = this.ServerInfo.ServerPort;
            m_client.ReceiveMessage += client_ReceiveMessage;
            m_client.DisConnected += client_DisConnected;
            // A failed connect sets Disconnect directly instead of calling OnClosed, so Closed is
            // not raised.
            if (!m_client.Connect())
            {
                this.State = CommunicationState.Disconnect;
                return false;
            }
            this.State = CommunicationState.UnLogin;
            this.ServerInfo.m_bConnected = true;
            this.ServerInfo.m_bLogining = true;

            // The payload holds the user name, password, login type, workstation type, then a
            // 16-byte MD5 of this machine's name. The reply is handled in OnMessageBagReceived.
            UiMessageBag loginBag = new UiMessageBag(LOGIN_REQUEST_CMD, this.TopLevelServerNO);
            loginBag.MessageData.Add(this.UserName);
            loginBag.MessageData.Add(this.Password);
            loginBag.MessageData.Add((int)loginType);
            loginBag.MessageData.Add((int)workStationType);
            loginBag.MessageData.Add(GetLocalMachineCode());
            // Registered as pending with no callback, so the reply is still matched and removed
            // from the table. The result reaches callers only through OnLoginResponse and
            // MessageBagReceived.
            return Send(loginBag, new PendingRequest() { SendedBag = loginBag, Callback = null });
        }

        /// <summary>
        /// 登录并等待结果
        /// </summary>
        public bool OpenWait(LoginType loginType = LoginType.WorkStation, WorkStationType workStationType = WorkStationType.MonitoringWorkStation)
        {
            // Either the login response or a disconnect sets this event, so the wait ends early in
            // both cases. Otherwise WaitWithDoEvents gives up after WaitTimeout.
            using (ManualResetEvent loginDone = new ManualResetEvent(false))
            {
                // MessageBagReceived is raised through Dispatch. When dispatch runs on the UI
                // thread and OpenWait is called there, this handler can only run because
                // DoEventsCallback pumps messages during the wait.
                EventHandler<MessageBagEventArgs> onLogin = (s, e) =>
                {
                    if (e.MessageBag.Head.CommandID == LOGIN_RESPONSE_CMD) loginDone.Set();
                };
                EventHandler<CommunicationEventArgs> onClosed = (s, e) => loginDone.Set();
                this.MessageBagReceived += onLogin;
                this.Closed += onClosed;
                try
                {
                    if (!Open(loginType, workStationType))
                    {
                        return false;
                    }
                    WaitWithDoEvents(loginDone);
                }
                finally
                {
                    // Detached even when Open fails or throws, so repeated OpenWait calls do not
                    // stack handlers.
                    this.MessageBagReceived -= onLogin;
                    this.Closed -= onClosed;
                }
            }
            // OnLoginResponse runs on the receive thread before the dispatched handler sets
            // loginDone, so a successful login is already visible here. A timeout returns false
            // unless that login has been recorded.
            return this.IsOpen;
        }

        public void Close()
        {
            // Marked before the client is stopped, so a Closed raised by the client's own
            // disconnect notice already reports a manual close.
            m_isManualClose = true;
            TCPClient client = m_client;
            if (client != null)
            {
                client.StopConnect();
            }
            // OnClosed is also called directly, and its state check makes sure only the first of
            // this call and the client's disconnect notice acts.
            OnClosed();
        }

        public void Dispose()
        {
            Close();
        }

        private static byte[] GetLocalMachineCode()
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                // MD5 of the machine name's UTF-16 bytes: always 16 bytes, and the same for the
                // same machine name.
                return md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(Environment.MachineName));
            }
        }

        private void OnLoginResponse(UiMessageBag bag)
        {
            // Runs on the receive thread before the bag is dispatched. A failing error code, or
            // fewer than eight data items, only records LoginError and leaves State unchanged.
            this.ServerInfo.m_bLogining = false;
            this.LoginError = bag.Head.ErrorCode;
            if (ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode) && bag.MessageData.Count >= 8)
            {
                this.ServerInfo.OperatorId = (int)bag.MessageData[0];
                this.ServerInfo.IsSysOperatorGroup = (bool)bag.MessageData[3];
                this.TopLevelServerNO = bag.Head.ServerNO;
                // Item 6 must be an int array, and its first element is taken as the node id;
                // items 1, 2, 4 and 5 are not read here.
                this.TopLevelServerNodeID = ((int[])bag.MessageData[6])[0];
                this.MachineCode = (byte[])bag.MessageData[7];
                this.RemoteStringMachineCode = this.MachineCode.ConvertMachineCodeToString();
                this.ServerInfo.m_bHasLogin = true;
                this.ServerInfo.MainCommunication = this;
                this.State = CommunicationState.Connected;
            }
        }

        #endregion

        #region 发送

        /// <summary>
        /// 发送消息包, 应答(包括后续包)到达时调用callback; 返回包的事务号, 发送失败时返回-1
        /// </summary>
        public int SendMessageBag(UiMessageBag bag, SendBagCallback callback = null)
        {
            // OrderID is read after Send has filled it. A non-zero OrderID from the caller is
            // kept; otherwise it equals the new serial number.
            return Send(bag, new PendingRequest() { SendedBag = bag, Callback = callback }) ? bag.Head.OrderID : -1;
        }

        /// <summary>
        /// 发送消息包, 不等待应答
        /// </summary>
        public bool SendMessage(UiMessageBag bag)
        {
            // With no PendingRequest, a reply to this bag finds no table entry and reaches only
            // MessageBagReceived.
            return Send(bag, null);
        }

        /// <summary>
        /// 发送消息包并等待应答; 超时或断开时返回一个只带错误码的包
        /// </summary>
        public UiMessageBag SendMessageBagWait(UiMessageBag bag)
        {
            // Because the entry has a WaitEvent, OnMessageBagReceived stores each delivered reply
            // in WaitResult and signals when the last packet arrives.
            PendingRequest request = new PendingRequest() { SendedBag = bag, WaitEvent = new ManualResetEvent(false) };
            if (Send(bag, request))
            {
                WaitWithDoEvents(request.WaitEvent);
            }
            // Removed here because a timeout leaves the entry in the table; after a complete reply
            // the entry is already gone and this does nothing.
            lock (m_lock)
            {
                m_pendingRequests.Remove(bag.Head.SerialNumber);
            }
            request.WaitEvent.Dispose();
            // A failed send, timeout or disconnect with nothing stored yields a head-only failed
            // reply. If packets were delivered one by one before a timeout, the last of them is
            // returned.
            return request.WaitResult ?? FailedReply(bag);
        }

        /// <summary>
        /// 没有发出或没有收到应答的请求的应答: 只带错误码
        /// </summary>
        private static UiMessageBag FailedReply(UiMessageBag bag)
        {
            // Built as a reply to the request, with the same server and serial number. For
            // example, a request with command 0x40001 gives a reply with 0x50001.
            MessageHead head = new MessageHead(bag.Head.Property, true) { CommandID = bag.Head.CommandID + RESPONSE_MASK, ServerNO = bag.Head.ServerNO, SerialNumber = bag.Head.SerialNumber };
            head.ErrorCode = ResponseError.ErrorCode_UnknownCommand;
            return new UiMessageBag(head);
        }

        /// <summary>
        /// 依次发送消息包, 收到前一个的应答后再发下一个
        /// </summary>
        /// <param name="bags">消息包</param>
        /// <param name="callback">每个应答的回调</param>
        /// <param name="isContinueWhenFailed">某个应答失败后是否继续发送后面的包</param>
        /// <param name="completedAction">全部发送完成后的回调</param>
        public void SendMessageBagInSequence(List<UiMessageBag> bags, SendBagCallback callback, bool isContinueWhenFailed = true, Action completedAction = null)
        {
            SendInSequence(bags, 0, callback, isContinueWhenFailed, completedAction);
        }

        /// <summary>
        /// Each step is started from the previous reply's callback, so a bag goes out only after
        /// the last packet of the previous reply. A null or empty list runs completedAction at
        /// once.
        /// </summary>
        private void SendInSequence(List<UiMessageBag> bags, int index, SendBagCallback callback, bool isContinueWhenFailed, Action completedAction)
        {
            if (bags == null || index >= bags.Count)
            {
                if (completedAction != null)
                {
                    completedAction();
                }
                return;
            }
            SendBagCallback replied = (comm, rndMsg, sndMsg) =>
            {
                if (callback != null)
                {
                    callback(comm, rndMsg, sndMsg);
                }
                // Follow-up packets are passed to the caller but do not advance the sequence.
                if (!rndMsg.Head.HasFollowMsg)
                {
                    // When isContinueWhenFailed is false, the first failed reply stops the run and
                    // still calls completedAction. For example, with three bags and the second
                    // failing, only two are sent.
                    if (isContinueWhenFailed || ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode))
                    {
                        SendInSequence(bags, index + 1, callback, isContinueWhenFailed, completedAction);
                    }
                    else if (completedAction != null)
                    {
                        completedAction();
                    }
                }
            };
            // 没有发出的包按失败的应答处理
            if (-1 == SendMessageBag(bags[index], replied))
            {
                // This runs synchronously, so a run of unsendable bags recurses on the caller's
                // stack, one level per bag.
                replied(this, FailedReply(bags[index]), bags[index]);
            }
        }

        private bool Send(UiMessageBag bag, PendingRequest request)
        {
            TCPClient client = m_client;
            // Rejected before numbering, so a refused bag keeps its old serial number.
            if (bag == null || client == null || this.State == CommunicationState.Disconnect)
            {
                return false;
            }
            // Every send gets a new serial number, even for a bag object sent again. OrderID is
            // set only while it is zero, so a resent bag keeps its first OrderID.
            bag.Head.SerialNumber = Interlocked.Increment(ref m_serialNumber) & 0x7FFFFFFF;
            if (bag.Head.OrderID == 0)
            {
                bag.Head.OrderID = bag.Head.SerialNumber;
            }
            // A null result means there is no serializer for this command, so the bag is logged
            // and dropped.
            byte[] bytes = SerializerManager.Manager.ToBytes(bag);
            if (bytes == null)
            {
                TestHelper.OutputMsg(string.Format("没有0x{0:X}号消息的序列化器", bag.Head.CommandID), true);
                return false;
            }
            // Registered before the bytes go out, so a reply that arrives right after sending
            // already finds its entry.
            if (request != null)
            {
                lock (m_lock)
                {
                    m_pendingRequests[bag.Head.SerialNumber] = request;
                }
            }
            // Locking the client keeps concurrent senders from writing the bytes of two packets at
            // the same time.
            lock (client)
            {
                if (client.SendMessage(bytes))
                {
                    return true;
                }
            }
            // A failed write removes the registration again, so the table holds only requests that
            // were actually sent.
            lock (m_lock)
            {
                m_pendingRequests.Remove(bag.Head.SerialNumber);
            }
            return false;
        }

        private static void WaitWithDoEvents(WaitHandle waitHandle)
        {
            // Polls in 10 ms steps while pumping through DoEventsCallback, or in 100 ms steps
            // without it. It stops when signalled or once the deadline has passed, so the wait can
            // run up to one step, plus pump time, beyond WaitTimeout.
            DateTime endTime = DateTime.Now.AddMilliseconds(WaitTimeout);
            while (!waitHandle.WaitOne(DoEventsCallback == null ? 100 : 10))
            {
                if (DoEventsCallback != null)
                {
                    DoEventsCallback();
                }
                if (DateTime.Now > endTime)
                {
                    break;
                }
            }
        }

        #endregion

        #region 接收

        private void client_ReceiveMessage(object sender, NetEventArgs e)
        {
            // The client's receive buffer is consumed in place. Each complete packet is removed
            // from its front, and a trailing partial packet stays for the next notice.
            List<byte> data = e.Data.ReceiveDataList;
            while (true)
            {
                byte[] packet = TakePacket(data);
                if (packet == null)
                {
                    break;
                }
                // A packet that fails the head or check-code test is dropped, and the loop goes on
                // with the next one.
                UiMessageBag bag = ParseMessageBag(packet);
                if (bag != null)
                {
                    OnMessageBagReceived(bag);
                }
            }
        }

        /// <summary>
        /// 从接收缓冲中取出一个完整的包(头+体+校验码), 不足一个包时返回null; 包头不对时丢弃缓冲
        /// </summary>
        public static byte[] TakePacket(List<byte> data)
        {
            // The layout read here is a fixed id in the first four bytes, the body length in the
            // last four bytes of the head, then the body, then a four-byte check code.
            if (data.Count < MessageHead.HeadLength)
            {
                return null;
            }
            if (ParseUtility.ToInt32(data.GetRange(0, 4).ToArray(), 0) != MessageHead.FixedHeadID)
            {
                TestHelper.OutputMsg("收到的数据包头错误, 丢弃接收缓冲", true);
                data.Clear();
                return null;
            }
            int bodyLength = ParseUtility.ToInt32(data.GetRange(MessageHead.HeadLength - 4, 4).ToArray(), 0);
            // For example, with a head of H bytes and a body length of 10, the packet takes H + 10
            // + 4 bytes.
            int packetLength = MessageHead.HeadLength + bodyLength + 4;
            // After a negative length, no later packet boundary can be found, so the whole buffer
            // is dropped, as it is for a wrong head id.
            if (bodyLength < 0)
            {
                data.Clear();
                return null;
            }
            // When there are not enough bytes yet, nothing is removed, and the next receive tries
            // again on the longer buffer.
            if (data.Count < packetLength)
            {
                return null;
            }
            byte[] packet = data.GetRange(0, packetLength).ToArray();
            data.RemoveRange(0, packetLength);
            return packet;
        }

        /// <summary>
        /// 解析一个完整的包: 校验码不对或包头不对时返回null; 没有序列化器的包只带包头
        /// </summary>
        public static UiMessageBag ParseMessageBag(byte[] packet)
        {
            byte[] headBytes = new byte[MessageHead.HeadLength];
            Buffer.BlockCopy(packet, 0, headBytes, 0, headBytes.Length);
            MessageHead head = MessageHead.ParseV3(headBytes);
            if (head == null)
            {
                return null;
            }
            // The body is everything between the head and the trailing four-byte check code.
            byte[] body = new byte[packet.Length - MessageHead.HeadLength - 4];
            Buffer.BlockCopy(packet, MessageHead.HeadLength, body, 0, body.Length);
            uint checkCode = ParseUtility.ToUInt32(packet, packet.Length - 4);
            // The check code covers the head bytes and the body as received, before any
            // decompression.
            if (checkCode != ParseUtility.CalcCheckCode(headBytes, body))
            {
                TestHelper.OutputMsg(string.Format("消息校验码错误: {0}", head), true);
                return null;
            }
            // Bit 0 of the head's Property marks a compressed body, which is expanded only after
            // the check code has passed.
            if (((int)head.Property & 1) == 1 && body.Length > 0)
            {
                body = CommonUtility.Uncompress(body);
            }
            UiMessageBag bag = null;
            try
            {
                bag = SerializerManager.Manager.ParseBody(head, body);
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg(string.Format("解析消息{0}失败: {1}", head, ex.Message), true);
            }
            // A parse failure is handled like a missing serializer: the bag keeps the head, with
            // the raw body in SourceBodyData. It is still routed and can still complete a pending
            // request.
            if (bag == null)
            {
                bag = new UiMessageBag(head);
                bag.SourceBodyData = body;
            }
            bag.CheckCode = checkCode;
            return bag;
        }

        private void OnMessageBagReceived(UiMessageBag bag)
        {
            // The login reply updates state here, on the receive thread and before anything is
            // dispatched, so IsOpen is already current when the handlers run.
            if (bag.Head.CommandID == LOGIN_RESPONSE_CMD)
            {
                OnLoginResponse(bag);
            }

            PendingRequest request = null;
            UiMessageBag replyBag = bag;
            bool deliverReply = true;
            // Only commands with the response bit are matched against pending requests. Any other
            // message goes only to MessageBagReceived.
            if ((bag.Head.CommandID & RESPONSE_MASK) != 0)
            {
                lock (m_lock)
                {
                    if (m_pendingRequests.TryGetValue(bag.Head.SerialNumber, out request))
                    {
                        // The entry is kept while more packets follow, so every packet of a
                        // multi-packet reply finds the same request.
                        if (!bag.Head.HasFollowMsg)
                        {
                            m_pendingRequests.Remove(bag.Head.SerialNumber);
                        }
                        // 多包应答: 能合并的合并到最后一包再通知, 不能合并的逐包通知
                        if (request.GroupedBag != null)
                        {
                            // If GroupMessageBag returns null, the earlier group is kept. A middle
                            // packet is then not delivered at all, and a last packet is delivered
                            // on its own.
                            UiMessageBag grouped = SerializerManager.Manager.GroupMessageBag(request.GroupedBag, bag);
                            if (grouped != null)
                            {
                                // The merged bag takes this packet's HasFollowMsg, so it reads as
                                // complete only once the final packet has been merged.
                                grouped.Head.HasFollowMsg = bag.Head.HasFollowMsg;
                                request.GroupedBag = grouped;
                                replyBag = grouped;
                            }
                        }
                        else if (bag.Head.HasFollowMsg && SerializerManager.Manager.CanGroupMessageBag(bag.Head.CommandID))
                        {
                            // The first packet of a mergeable reply starts the group, and later
                            // packets are merged into it.
                            request.GroupedBag = bag;
                        }
                        // For example, a mergeable reply in three packets is delivered once, after
                        // the third, as the merged bag; a reply that cannot be merged is delivered
                        // as three separate packets.
                        deliverReply = !bag.Head.HasFollowMsg || request.GroupedBag == null;
                        if (request.WaitEvent != null && deliverReply)
                        {
                            request.WaitResult = replyBag;
                            // Each delivered packet replaces WaitResult, but only a packet with no
                            // follow-ups releases the waiter.
                            if (!replyBag.Head.HasFollowMsg)
                            {
                                request.WaitEvent.Set();
                            }
                        }
                    }
                }
            }

            // MessageBagReceived always receives the raw packet, while the request callback
            // receives replyBag, which may be the merged group.
            Dispatch(new Action(() =>
            {
                EventHandler<MessageBagEventArgs> handler = this.MessageBagReceived;
                if (handler != null)
                {
                    handler(this, new MessageBagEventArgs(this, bag));
                }
                if (request != null && request.Callback != null && deliverReply)
                {
                    request.Callback(this, replyBag, request.SendedBag);
                }
                // Fires only while State is Connected, which OnLoginResponse sets earlier on this
                // path after a successful login.
                if (bag.Head.CommandID == LOGIN_RESPONSE_CMD && this.IsOpen && this.Opened != null)
                {
                    this.Opened(this, new CommunicationEventArgs(this));
                }
            }));
        }

        private void client_DisConnected(object sender, NetEventArgs e)
        {
            OnClosed();
        }

        private void OnClosed()
        {
            List<PendingRequest> waiting;
            lock (m_lock)
            {
                // The state is checked and set under m_lock, so when Close and the client's
                // disconnect notice both arrive, only the first acts. Before any Open the state is
                // already Disconnect, and nothing happens.
                if (this.State == CommunicationState.Disconnect)
                {
                    return;
                }
                this.State = CommunicationState.Disconnect;
                // The table is copied and cleared under the lock. Waiters are signalled outside
                // it, and their SendMessageBagWait calls return a failed reply unless a packet
                // already set WaitResult.
                waiting = new List<PendingRequest>(m_pendingRequests.Values);
                m_pendingRequests.Clear();
            }
            this.ServerInfo.m_bConnected = false;
            this.ServerInfo.m_bHasLogin = false;
            this.ServerInfo.m_bLogining = false;
            // Pending requests that have only a callback are dropped without being called.
            foreach (PendingRequest request in waiting)
            {
                if (request.WaitEvent != null)
                {
                    request.WaitEvent.Set();
                }
            }
            Dispatch(new Action(() =>
            {
                if (this.Closed != null)
                {
                    this.Closed(this, new CommunicationEventArgs(this));
                }
            }));
        }

        #endregion

        #region 派发

        private void StartDispatch()
        {
            // Started at most once per instance, and only when no UI dispatch delegate is
            // installed.
            if (m_dispatchThread == null && AsyncProcessCommMethod == null)
            {
                m_dispatchThread = new Thread(DispatchLoop) { IsBackground = true, Name = "UiServerTcpCommunication" };
                m_dispatchThread.Start();
            }
        }

        /// <summary>
        /// 回调在界面线程(AsyncProcessCommMethod)或本通信的派发线程上按收到的顺序执行, 不占用接收线程
        /// </summary>
        private void Dispatch(Action action)
        {
            AsyncProcessCommCallBack asyncMethod = AsyncProcessCommMethod;
            if (asyncMethod != null)
            {
                asyncMethod(action);
            }
            else if (!m_dispatchQueue.IsAddingCompleted)
            {
                m_dispatchQueue.Add(action);
            }
        }

        private void DispatchLoop()
        {
            // Blocks on the queue between actions. An exception in one action is logged and the
            // loop goes on with the next. The thread is a background thread, so it does not keep
            // the process alive.
            foreach (Action action in m_dispatchQueue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    TestHelper.OutputMsg(string.Format("处理消息异常: {0}", ex), true);
                }
            }
        }

        #endregion
    }
}
