/*
 * Keeps one TCP communication per server login and mirrors each server's objects into a shared
 * object tree. StartLogin opens a communication. The login reply, handled in
 * Communication_MessageBagReceived, either removes it or starts LoadServerData, which fetches the
 * top-level server, adds it under the tree root and walks its children with chained requests,
 * raising LoginCompleted once all have answered. Later add, delete and update notifications change
 * matching tree nodes, but only once the tree exists. Logout, failed logins and unexpected closes
 * all go through RemoveCommunication.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using WelneTro.MessageCommonStruct;
using WelneTro.Tree;
using WelneTro.UiMessage;
using WelneTro.UiObject;

namespace SyvoRo.Data
{
    /// <summary>
    /// 管理与服务器组的通讯: 登录, 注销, 断线; 登录成功后把服务器上的对象加载到对象树中.
    /// 程序中第一个创建的实例为GlobalServerManager.
    /// </summary>
    public class ServerManager
    {
        /// <summary>
        /// 工作站加载对象的配置文件名(在工位配置目录下)
        /// </summary>
        private const string NameObjectConfigFileName = "NameObjectConfig.xml";

        private readonly string m_workStationName;
        private readonly List<UiServerInfo> m_serverInfos = new List<UiServerInfo>();
        private UiTreeData m_treeData;
        /// <summary>
        /// True only once TreeData has built the tree; removal and notification handling check it
        /// so they never create the tree as a side effect.
        /// </summary>
        private bool m_isTreeDataCreated;
        private NameObjectConfig m_nameObjectConfig;

        /// <summary>
        /// Set by the first ServerManager constructed and not replaced by later ones.
        /// </summary>
        public static ServerManager GlobalServerManager { get; private set; }

        public ServerManager(string workStationName)
        {
            m_workStationName = workStationName;
            Communications = new List<UiServerTcpCommunication>();
            if (GlobalServerManager == null)
            {
                GlobalServerManager = this;
            }
        }

        #region 属性

        /// <summary>
        /// 已建立的服务器组通讯
        /// </summary>
        public List<UiServerTcpCommunication> Communications { get; private set; }

        public ReadOnlyCollection<UiServerInfo> ServerInfos
        {
            get { return m_serverInfos.AsReadOnly(); }
        }

        /// <summary>
        /// 对象树, 第一次使用时创建
        /// </summary>
        public UiTreeData TreeData
        {
            get
            {
                if (m_treeData == null)
                {
                    m_treeData = new UiTreeData(m_workStationName);
                    m_isTreeDataCreated = true;
                }
                return m_treeData;
            }
        }

        #endregion

        #region 事件

        public event EventHandler<CommunicationEventArgs> CommunicationCreated;

        public event EventHandler<CommunicationEventArgs> CommunicationRemoved;

        /// <summary>
        /// 登录结束(成功时对象树已加载), 结果在ResultCode中
        /// </summary>
        public event EventHandler<LoginOutEventArgs> LoginCompleted;

        public event EventHandler<LoginOutEventArgs> LogOutCompleted;

        public event EventHandler<CommunicationEventArgs> LostConnection;

        #endregion

        #region 登录, 注销

        /// <summary>
        /// 连接服务器并登录; 通讯立即加入Communications, 登录失败时移除. 结果以LoginCompleted通知.
        /// </summary>
        public void StartLogin(string serverName, string ip, int port, string userName, string password, LoginType loginType, WorkStationType workStationType)
        {
            UiServerInfo serverInfo = new UiServerInfo(new UiServerNO(0));
            serverInfo.ServerName = serverName;
            serverInfo.ServerAddress = ip;
            serverInfo.ServerPort = port;
            serverInfo.m_strOperatorName = userName;
            serverInfo.m_strPassword = password;

            UiServerTcpCommunication communication = new UiServerTcpCommunication(serverInfo);
            communication.MessageBagReceived += Communication_MessageBagReceived;
            communication.Closed += Communication_Closed;
            // The communication is registered and announced before Open, so listeners see it even
            // when opening fails and it is removed again below.
            m_serverInfos.Add(serverInfo);
            Communications.Add(communication);
            OnEvent(CommunicationCreated, new CommunicationEventArgs(communication));

            // When Open succeeds the outcome is reported later, from the login reply; here only an
            // Open failure is reported, as ErrorCode_LoginFailed.
            if (!communication.Open(loginType, workStationType))
            {
                RemoveCommunication(communication);
                OnEvent(LoginCompleted, new LoginOutEventArgs(communication, null) { ResultCode = ResponseError.ErrorCode_LoginFailed });
            }
        }

        /// <summary>
        /// 注销指定服务器上该用户的登录
        /// </summary>
        public void Logout(string serverName, string userName, string password)
        {
            // Matches on server name and user name; with duplicate logins only the first match is
            // logged out.
            UiServerTcpCommunication communication = Communications.FirstOrDefault(c => c.ServerInfo.ServerName == serverName && c.UserName == userName);
            if (communication != null)
            {
                RemoveCommunication(communication);
                OnEvent(LogOutCompleted, new LoginOutEventArgs(communication, null));
            }
        }

        private void RemoveCommunication(UiServerTcpCommunication communication)
        {
            // Handlers are detached before Close so this manager does not see the close again
            // through Communication_Closed, nor handle messages for a communication it is
            // dropping.
            communication.MessageBagReceived -= Communication_MessageBagReceived;
            communication.Closed -= Communication_Closed;
            communication.Close();
            Communications.Remove(communication);
            m_serverInfos.Remove(communication.ServerInfo);
            // Checks the flag rather than TreeData so a removal before any tree exists does not
            // create one.
            if (m_isTreeDataCreated)
            {
                RemoveServerNode(communication);
            }
            OnEvent(CommunicationRemoved, new CommunicationEventArgs(communication));
        }

        private void Communication_Closed(object sender, CommunicationEventArgs e)
        {
            // Ignores closes this program requested and communications already removed, so
            // LostConnection fires once, after removal.
            if (!e.Communication.IsManualClose && Communications.Contains(e.Communication))
            {
                RemoveCommunication(e.Communication);
                OnEvent(LostConnection, e);
            }
        }

        private void Communication_MessageBagReceived(object sender, MessageBagEventArgs e)
        {
            switch (e.MessageBag.Head.CommandID)
            {
                case UiServerTcpCommunication.LOGIN_RESPONSE_CMD:
                    // A successful login is not reported yet, because LoginCompleted follows
                    // loading of the tree data; a failed one removes the communication and reports
                    // the reply.
                    if (ResultCodeEnumJudgeHelper.IsSucceeded(e.MessageBag.Head.ErrorCode))
                    {
                        LoadServerData(e.Communication, e.MessageBag);
                    }
                    else
                    {
                        RemoveCommunication(e.Communication);
                        OnEvent(LoginCompleted, new LoginOutEventArgs(e.Communication, e.MessageBag));
                    }
                    break;
                case UiLinkNameObjectCommandId.AddNameObjectRspCmdId: // 添加对象的通知: 父对象标识, 新对象
                    // Notifications are applied only to an existing tree and only when the payload
                    // has the expected shape; any others are dropped.
                    if (m_isTreeDataCreated && e.MessageBag.MessageData.Count > 1 && e.MessageBag.MessageData[0] is UiObjectIdentity)
                    {
                        AddNameObjectNode(e.Communication, (UiObjectIdentity)e.MessageBag.MessageData[0], e.MessageBag.MessageData[1] as UiNameObject);
                    }
                    break;
                case UiLinkNameObjectCommandId.DelNameObjectRspCmdId: // 删除对象的通知: 对象标识
                    if (m_isTreeDataCreated && e.MessageBag.MessageData.Count > 0 && e.MessageBag.MessageData[0] is UiObjectIdentity)
                    {
                        RemoveNameObjectNodes(e.Communication, (UiObjectIdentity)e.MessageBag.MessageData[0]);
                    }
                    break;
                case UiLinkNameObjectCommandId.UpdateNameObjectRspCmdId: // 修改对象的通知: 保存方式, 保存方式, 修改后的对象
                    if (m_isTreeDataCreated && e.MessageBag.MessageData.Count > 2 && e.MessageBag.MessageData[2] is UiNameObject)
                    {
                        ModifyNameObjectNodes(e.Communication, (UiNameObject)e.MessageBag.MessageData[2]);
                    }
                    break;
            }
        }

        private void OnEvent<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        #region 对象树

        private NameObjectConfig GetNameObjectConfig()
        {
            if (m_nameObjectConfig == null)
            {
                m_nameObjectConfig = new NameObjectConfig(NameObjectConfigFileName);
            }
            return m_nameObjectConfig;
        }

        /// <summary>
        /// 登录成功后: 取服务器对象, 把顶层服务器(ID为登录应答中的顶层服务器节点ID)加入树中, 再逐层取其下的对象;
        /// 全部取完后通知LoginCompleted.
        /// </summary>
        private void LoadServerData(UiServerTcpCommunication communication, UiMessageBag loginBag)
        {
            // Requests Server objects under the top-level server number; the reply may span
            // several messages, all collected into servers.
            UiMessageBag msgRnd = new UiMessageBag(12, communication.TopLevelServerNO);
            msgRnd.MessageData.Add(UiObjectSaveMode.Header);
            msgRnd.MessageData.Add(UiClassID.Server);
            msgRnd.MessageData.Add(false);
            msgRnd.MessageData.Add(communication.TopLevelServerNO);
            List<UiNameObject> servers = new List<UiNameObject>();
            int sended = communication.SendMessageBag(msgRnd, delegate(UiServerTcpCommunication comm, UiMessageBag msgRnd_, UiMessageBag msgRst_)
            {
                // Each reply message carries its objects at MessageData[6]; a message without that
                // list adds nothing.
                if (ResultCodeEnumJudgeHelper.IsSucceeded(msgRnd_.Head.ErrorCode) && msgRnd_.MessageData.Count > 6 && msgRnd_.MessageData[6] is List<UiNameObject>)
                {
                    servers.AddRange((List<UiNameObject>)msgRnd_.MessageData[6]);
                }
                if (msgRnd_.Head.HasFollowMsg)
                {
                    return;
                }
                // After the last message only the server whose Id equals the login's top-level
                // node ID is used; if none matches, LoginCompleted is raised without adding a tree
                // node.
                UiServer server = servers.OfType<UiServer>().FirstOrDefault(s => s.Id == comm.TopLevelServerNodeID);
                if (server == null)
                {
                    OnEvent(LoginCompleted, new LoginOutEventArgs(comm, loginBag));
                    return;
                }
                UiTreeServerDataNode serverNode = new UiTreeServerDataNode(comm.TopLevelServerNodeID, server);
                serverNode.Communication = comm;
                serverNode.Address = comm.ServerInfo.ServerAddress;
                TreeData.OnBeginLoadData(new ServerNodeEventArgs(serverNode));
                TreeData.AddNodeChildLast(TreeData.RootNode, serverNode);
                // A one-element array so every nested callback shares and changes the same count
                // of unanswered requests.
                int[] pending = new int[1];
                LoadSubObjects(comm, serverNode, serverNode, pending, () =>
                {
                    serverNode.IsDataLoadedCompleted = true;
                    TreeData.OnEndLoadData(new ServerNodeEventArgs(serverNode));
                    OnEvent(LoginCompleted, new LoginOutEventArgs(comm, loginBag));
                });
            });
            // A send result of -1 is treated as a failed send, and LoginCompleted is raised at
            // once without a tree node.
            if (sended == -1)
            {
                OnEvent(LoginCompleted, new LoginOutEventArgs(communication, loginBag));
            }
        }

        /// <summary>
        /// 取父节点对象下的对象(按配置的加载与排除类型)加入树中, 并继续取其下的对象; pending为未应答的请求数, 为0时调用completed
        /// </summary>
        private void LoadSubObjects(UiServerTcpCommunication communication, UiTreeServerDataNode serverNode, UiTreeDataNode parentNode, int[] pending, Action completed)
        {
            NameObjectConfig config = GetNameObjectConfig();
            // Uses command 9 (GetSpecialSubObjectsReqCmdId) with the configured include classes
            // when any are configured, else command 8.
            UiMessageBag msgRnd = new UiMessageBag(config.IncludeClassIDList.Count > 0 ? 9 : 8, communication.TopLevelServerNO);
            msgRnd.MessageData.Add(UiObjectSaveMode.Header);
            msgRnd.MessageData.Add(new UiObjectIdentity(parentNode.ObjectInfo.ObjectClassId, parentNode.ObjectInfo.Id));
            msgRnd.MessageData.Add(config.IncludeClassIDList);
            // Incremented before sending, so this request is counted until its last reply message.
            // Trace: the root request makes it 1; its reply adds two children whose requests raise
            // it to 3; the root's last message drops it to 2, and the children's last messages to
            // 1 and 0, which runs completed.
            pending[0]++;
            int sended = communication.SendMessageBag(msgRnd, delegate(UiServerTcpCommunication comm, UiMessageBag msgRnd_, UiMessageBag msgRst_)
            {
                List<UiNameObject> subObjects = ResultCodeEnumJudgeHelper.IsSucceeded(msgRnd_.Head.ErrorCode) && msgRnd_.MessageData.Count > 2 ? msgRnd_.MessageData[2] as List<UiNameObject> : null;
                if (subObjects != null)
                {
                    foreach (UiNameObject subObject in subObjects)
                    {
                        // Skips objects whose class is an excluded class, or derives from an
                        // excluded class marked IsDerivedClass.
                        if (!config.ExcludeClassIDList.Any(t => subObject.ObjectClassId == t.ClassID || (t.IsDerivedClass && UiNameObject.IsDerivedFrom(subObject.ObjectClassId, t.ClassID))))
                        {
                            UiTreeDataNode node = new UiTreeDataNode(subObject, serverNode);
                            TreeData.AddNodeChildLast(parentNode, node);
                            // Children are requested only for a node the tree actually attached
                            // under this parent.
                            if (node.ParentNode == parentNode)
                            {
                                LoadSubObjects(comm, serverNode, node, pending, completed);
                            }
                        }
                    }
                }
                // Only a reply's final message counts down, so follow-up messages keep the request
                // pending.
                if (!msgRnd_.Head.HasFollowMsg && --pending[0] == 0)
                {
                    completed();
                }
            });
            // A failed send undoes its own increment; if no other request is outstanding,
            // completed runs now.
            if (sended == -1 && --pending[0] == 0)
            {
                completed();
            }
        }

        private void RemoveServerNode(UiServerTcpCommunication communication)
        {
            UiTreeServerDataNode serverNode = TreeData.GetServerNodeByCommunication(communication);
            if (serverNode != null)
            {
                serverNode.Remove();
            }
        }

        private void AddNameObjectNode(UiServerTcpCommunication communication, UiObjectIdentity parentIdentity, UiNameObject nameObject)
        {
            UiTreeServerDataNode serverNode = TreeData.GetServerNodeByCommunication(communication);
            // GetNodes can return several nodes for one identity, and each matching parent node
            // gets its own new child node.
            UiTreeDataNode[] parentNodes = TreeData.GetNodes(communication.TopLevelServerNodeID, parentIdentity.ClassId, parentIdentity.Id);
            // Nothing is added when the server node, the object or the parent nodes are missing.
            if (serverNode != null && nameObject != null && parentNodes != null)
            {
                foreach (UiTreeDataNode parentNode in parentNodes)
                {
                    TreeData.AddNodeChildLast(parentNode, new UiTreeDataNode(nameObject, serverNode));
                }
            }
        }

        private void ModifyNameObjectNodes(UiServerTcpCommunication communication, UiNameObject nameObject)
        {
            UiTreeDataNode[] nodes = TreeData.GetNodes(communication.TopLevelServerNodeID, nameObject.ObjectClassId, nameObject.Id);
            if (nodes != null)
            {
                foreach (UiTreeDataNode node in nodes)
                {
                    // Only the full name is copied onto each existing node's object; DisplayText
                    // and the tree's change event are raised so views refresh.
                    node.ObjectInfo.FullName = nameObject.FullName;
                    node.OnPropertyChanged("DisplayText");
                    TreeData.OnNodeChanged(new DataNodeEventArgs(node));
                }
            }
        }

        private void RemoveNameObjectNodes(UiServerTcpCommunication communication, UiObjectIdentity identity)
        {
            UiTreeDataNode[] nodes = TreeData.GetNodes(communication.TopLevelServerNodeID, identity.ClassId, identity.Id);
            if (nodes != null)
            {
                foreach (UiTreeDataNode node in nodes)
                {
                    // Each node found for this identity under this server is removed.
                    node.Remove();
                }
            }
        }

        #endregion
    }
}
