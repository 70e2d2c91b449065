// Stands in for the platform server that the workstation, the collection server and the
// reports log in to. It speaks 042's protocol through the project's own classes (034's
// TCPServer, MessageHead, SerializerManager and the serializer DLLs) and answers what the
// project sends: login (0x40001), insert/delete/get/modify objects (1, 2, 7, 13), moves to
// another parent (3), sub objects (8, 9), parents (11), all objects of a class (12), custom
// alarm conditions of devices (0x20001 build, 0x20002 set) and point values (0x20021 upload,
// 0x2000F read) from an in-memory store, keeps the cells of each map object (0xA0007 list, 0xA0008 one cell,
// 0xA0009 save; a save with no data deletes the cell), remembers per client the point classes it
// subscribes to (0x20011) and pushes uploaded values of such points to it (0x2F001), forwards
// device actions (0x20003) to the collection server and its action records (0x2F003) back, and pushes the
// add/delete/modify notices (0xF001/0xF003/0xF004; a move is a delete and an add of the moved
// objects), ahead of the reply, to every logged-in client, the one that made the change too (its
// tree and lists follow the notices). It stamps
// the modify time of each object it saves, as the clients' caches compare it.
// Like the platform server, the store always holds the server's own object (the top-level
// server node the login reply names), under which the clients add their objects; a helper
// server's login (the Modbus collection server) is answered with the node of the collection
// server object it serves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using WelneTro.MessageCommonStruct;
using WelneTro.TCPCommunication;
using WelneTro.UiMessage;
using WelneTro.UiObject;

namespace WelneTro.UiServer
{
    public partial class UiServerStandIn
    {
        public const int DEFAULT_PORT = 22110;

        /// <summary>
        /// 对象树中顶层服务器节点的ID
        /// </summary>
        public const int TOP_LEVEL_SERVER_NODE_ID = 1;

        private class ClientInfo
        {
            public StateObject State;
            public bool IsLogin;
            public int OperatorId;
            /// <summary>
            /// 订阅了点值上报的类(0x20011)
            /// </summary>
            public List<GetSpecialSubObjectsType> ReportClasses = new List<GetSpecialSubObjectsType>();
        }

        private class StoredCell
        {
            public byte[] Key;
            public long IndexID;
            public byte[] Data;
            public DateTime EditTime;
        }

        private class StoredObject
        {
            public UiNameObject NameObject;
            public UiObjectIdentity Parent;
        }

        private readonly object m_lock = new object();
        private readonly TCPServer m_server;
        private readonly Dictionary<string, string> m_users;
        private readonly Dictionary<Socket, ClientInfo> m_clients = new Dictionary<Socket, ClientInfo>();
        private readonly Dictionary<UiObjectIdentity, StoredObject> m_objects = new Dictionary<UiObjectIdentity, StoredObject>();
        private readonly UiServerNO m_serverNO = new UiServerNO(1);
        private readonly byte[] m_machineCode;
        public byte[] MachineCode { get { return m_machineCode; } }
        private readonly Dictionary<UiObjectIdentity, List<StoredCell>> m_cells = new Dictionary<UiObjectIdentity, List<StoredCell>>();
        private int m_maxObjectId = 1000;

        /// <summary>
        /// 报警产生、确认或结束之后调用(报警记录按它保存, 供SQL查询)
        /// </summary>
        partial void OnAlarmChanged(UiAlarm alarm);
        private long m_maxCellIndex = 0;

        public UiServerStandIn(int port, Dictionary<string, string> users)
        {
            m_users = users;
            m_server = new TCPServer(64 * 1024);
            m_server.Port = port;
            m_server.NewConnected += server_NewConnected;
            m_server.DisConnected += server_DisConnected;
            m_server.ReceiveMessage += server_ReceiveMessage;
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                m_machineCode = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes("WelneTro.UiServer:" + Environment.MachineName + ":" + port));
            }
        }

        public void Start()
        {
            UiAccessInitClass.InitDllAllClass();
            UiDeviceInitClass.InitDllAllClass();
            UiWorkStationInitClass.InitDllAllClass();
            if (UiMessageBag.ApplicationPath == null)
            {
                UiMessageBag.ApplicationPath = AppContext.BaseDirectory;
            }
            if (SerializerManager.Manager == null)
            {
                SerializerManager.Manager = new SerializerManager();
            }
            lock (m_lock)
            {
                // 服务器自己的对象: 顶层服务器节点
                UiObject.UiServer server = (UiObject.UiServer)UiNameObject.CreateObject(UiClassID.Server);
                server.Id = TOP_LEVEL_SERVER_NODE_ID;
                server.FullName = "WelneTro.UiServer";
                server.ServerNO = m_serverNO;
                server.MachineCode = m_machineCode;
                server.ModifyTime = DateTime.Now;
                m_objects[new UiObjectIdentity(server.ObjectClassId, server.Id)] = new StoredObject() { NameObject = server };
                LoadAlarmTemplates();
            }
            m_server.StartListern();
        }

        public void Stop()
        {
            m_server.StopListern();
        }

        #region 连接

        private void server_NewConnected(object sender, NetEventArgs e)
        {
            lock (m_lock)
            {
                m_clients[e.Data.WorkSocket] = new ClientInfo() { State = e.Data };
            }
        }

        private void server_DisConnected(object sender, NetEventArgs e)
        {
            lock (m_lock)
            {
                m_clients.Remove(e.Data.WorkSocket);
            }
        }

        private void server_ReceiveMessage(object sender, NetEventArgs e)
        {
            lock (m_lock)
            {
                ClientInfo client;
                if (!m_clients.TryGetValue(e.Data.WorkSocket, out client))
                {
                    return;
                }
                byte[] packet;
                while ((packet = UiServerTcpCommunication.TakePacket(e.Data.ReceiveDataList)) != null)
                {
                    UiMessageBag bag = UiServerTcpCommunication.ParseMessageBag(packet);
                    if (bag != null)
                    {
                        try
                        {
                            Handle(client, bag);
                        }
                        catch (Exception ex)
                        {
                            Console.Error.WriteLine("0x{0:X}: {1}", bag.Head.CommandID, ex);
                            Reply(client, bag, ResponseError.ErrorCode_UnknownCommand);
                        }
                    }
                }
            }
        }

        #endregion

        #region 处理请求

        private void Handle(ClientInfo client, UiMessageBag bag)
        {
            if ((bag.Head.CommandID & UiServerTcpCommunication.RESPONSE_MASK) != 0)
            {
                return;
            }
            if (bag.Head.CommandID == UiServerTcpCommunication.LOGIN_REQUEST_CMD)
            {
                Login(client, bag);
                return;
            }
            if (!client.IsLogin)
            {
                Reply(client, bag, ResponseError.ErrorCode_LoginFailed);
                return;
            }
            byte[] body = bag.SourceBodyData ?? new byte[0];
            int offset = 0;
            switch (bag.Head.CommandID)
            {
                case 1:
                    {
                        UiObjectIdentity parent = body.ReadUiObjectIdentity(ref offset);
                        UiNameObject nameObject = body.ReadUiNameObject(ref offset, body.Length - offset);
                        InsertObject(client, bag, parent, nameObject);
                    }
                    break;
                case 2:
                    DeleteObject(client, bag, body.ReadUiObjectIdentity(ref offset));
                    break;
                case 7:
                    {
                        body.ReadInt32(ref offset);
                        int count = body.ReadInt32(ref offset);
                        List<OperatingResultsStruct> results = new List<OperatingResultsStruct>();
                        List<byte[]> objects = new List<byte[]>();
                        for (int i = 0; i < count; i++)
                        {
                            UiObjectIdentity identity = body.ReadUiObjectIdentity(ref offset);
                            StoredObject stored;
                            bool found = m_objects.TryGetValue(identity, out stored);
                            results.Add(Result(identity, found ? ResponseError.ErrorCode_OK : ResponseError.ErrorCode_ObjectNotExist));
                            if (found)
                            {
                                objects.Add(stored.NameObject.ToBytes());
                            }
                        }
                        Reply(client, bag, ResponseError.ErrorCode_OK, 0, results, objects);
                    }
                    break;
                case 8:
                case 9:
                    {
                        int saveMode = body.ReadInt32(ref offset);
                        UiObjectIdentity identity = body.ReadUiObjectIdentity(ref offset);
                        int count = body.ReadInt32(ref offset);
                        List<GetSpecialSubObjectsType> types = new List<GetSpecialSubObjectsType>();
                        for (int i = 0; i < count; i++)
                        {
                            types.Add(new GetSpecialSubObjectsType() { ClassID = body.ReadUiClassID(ref offset), IsDerivedClass = body.ReadBoolean(ref offset) });
                        }
                        List<UiNameObject> children = new List<UiNameObject>();
                        foreach (StoredObject stored in m_objects.Values)
                        {
                            if (stored.Parent.Equals(identity) && IsOfTypes(stored.NameObject.ObjectClassId, types))
                            {
                                children.Add(stored.NameObject);
                            }
                        }
                        Reply(client, bag, ResponseError.ErrorCode_OK, saveMode, identity, children);
                    }
                    break;
                case 11:
                    {
                        int saveMode = body.ReadInt32(ref offset);
                        UiObjectIdentity identity = body.ReadUiObjectIdentity(ref offset);
                        UiClassID parentClassID = body.ReadUiClassID(ref offset);
                        List<UiNameObject> parents = new List<UiNameObject>();
                        StoredObject stored;
                        UiObjectIdentity current = identity;
                        while (m_objects.TryGetValue(current, out stored) && m_objects.ContainsKey(stored.Parent))
                        {
                            current = stored.Parent;
                            UiNameObject parent = m_objects[current].NameObject;
                            if (IsOfTypes(parent.ObjectClassId, new List<GetSpecialSubObjectsType>() { new GetSpecialSubObjectsType() { ClassID = parentClassID, IsDerivedClass = true } }))
                            {
                                parents.Add(parent);
                            }
                        }
                        Reply(client, bag, ResponseError.ErrorCode_OK, saveMode, identity, parents);
                    }
                    break;
                case 0x0000A002:
                case 12:
                    {
                        int saveMode = body.ReadInt32(ref offset);
                        UiClassID classID = body.ReadUiClassID(ref offset);
                        bool sort = body.ReadBoolean(ref offset);
                        List<UiNameObject> objects = ObjectsOfClass(classID, true);
                        if (sort)
                        {
                            objects.Sort((a, b) => a.Id.CompareTo(b.Id));
                        }
                        Reply(client, bag, ResponseError.ErrorCode_OK, saveMode, classID, sort, m_serverNO, objects.Count, objects.Count, objects);
                    }
                    break;
                case 13:
                    {
                        // 修改对象: 结果表只列出修改失败的对象(空表即全部成功)
                        int count = body.ReadInt32(ref offset);
                        List<OperatingResultsStruct> results = new List<OperatingResultsStruct>();
                        List<UiNameObject> modified = new List<UiNameObject>();
                        for (int i = 0; i < count; i++)
                        {
                            int length = body.ReadInt32(ref offset);
                            UiNameObject nameObject = body.ReadUiNameObject(ref offset, length);
                            UiObjectIdentity identity = new UiObjectIdentity(nameObject.ObjectClassId, nameObject.Id);
                            StoredObject stored;
                            if (m_objects.TryGetValue(identity, out stored))
                            {
                                nameObject.ModifyTime = DateTime.Now;
                                GrantRights(nameObject);
                                SetParentDevice(nameObject as UiDevicePoint, stored.Parent);
                                stored.NameObject = nameObject;
                                modified.Add(nameObject);
                            }
                            else
                            {
                                results.Add(Result(identity, ResponseError.ErrorCode_ObjectNotExist));
                            }
                        }
                        foreach (UiNameObject nameObject in modified)
                        {
                            LogOperation(client, nameObject, "修改");
                            Push(0xF004, (int)nameObject.SaveMode, (int)nameObject.SaveMode, nameObject);
                        }
                        Reply(client, bag, ResponseError.ErrorCode_OK, results, modified.Count > 0 ? modified[0] : null, modified);
                    }
                    break;
                case 0x00020021:
                    {
                        // 上传设备点值: 设备类ID, 设备ID, 点数, (点类ID, 点ID, 点索引, 值长度, 值)
                        int deviceClassID = body.ReadInt32(ref offset);
                        int deviceID = body.ReadInt32(ref offset);
                        int count = body.ReadInt32(ref offset);
                        List<KeyValuePair<UiDevicePoint, byte[]>> values = new List<KeyValuePair<UiDevicePoint, byte[]>>();
                        for (int i = 0; i < count; i++)
                        {
                            UiObjectIdentity identity = body.ReadUiObjectIdentity(ref offset);
                            body.ReadInt32(ref offset);
                            byte[] value = body.ReadByteArray(ref offset, body.ReadInt32(ref offset));
                            StoredObject stored;
                            UiDevicePoint point = m_objects.TryGetValue(identity, out stored) ? stored.NameObject as UiDevicePoint : null;
                            if (point != null && point.SetValue(value))
                            {
                                values.Add(new KeyValuePair<UiDevicePoint, byte[]>(point, value));
                            }
                        }
                        PushPointValues(deviceClassID, deviceID, values);
                        SavePointValues(values);
                        RaiseAlarms(values);
                        PushValueReport(deviceClassID, deviceID, values);
                        Reply(client, bag, ResponseError.ErrorCode_OK);
                    }
                    break;
                case 0x0002000F:
                    {
                        // 取设备点值: 点数, (设备ID, 点索引, 掩码); 应答每个点: 错误码, 点对象长度, 点对象, 最新报警数
                        List<UiDevicePoint> points = ReadRequestedPoints(body);
                        MemoryStream reply = new MemoryStream();
                        reply.WriteObject(points.Count);
                        foreach (UiDevicePoint found in points)
                        {
                            reply.WriteObject((int)(found == null ? ResponseError.ErrorCode_ObjectNotExist : ResponseError.ErrorCode_OK));
                            if (found != null)
                            {
                                reply.WriteObjectWithLength(found);
                                reply.WriteObject(0);
                            }
                        }
                        UiMessageBag replyBag = new UiMessageBag(ReplyHead(bag, ResponseError.ErrorCode_OK));
                        replyBag.SourceBodyData = reply.ToArray();
                        Send(client, replyBag);
                    }
                    break;
                case 0x00020011:
                    {
                        // 订阅点值上报: 类数, 类ID; 之后这些类(及派生类)的点值上传时推送0x2F001
                        int count = body.ReadInt32(ref offset);
                        client.ReportClasses.Clear();
                        for (int i = 0; i < count; i++)
                        {
                            client.ReportClasses.Add(new GetSpecialSubObjectsType() { ClassID = body.ReadUiClassID(ref offset), IsDerivedClass = true });
                        }
                        Reply(client, bag, ResponseError.ErrorCode_OK);
                    }
                    break;
                case 0x000A0007:
                    {
                        // 取地图的图元列表: 地图类ID, 地图ID; 应答: 类ID, ID, 图元数, (图元键16字节, 图元编号, 修改时间)
                        UiObjectIdentity map = body.ReadUiObjectIdentity(ref offset);
                        List<StoredCell> cells = GetCells(map);
                        MemoryStream reply = new MemoryStream();
                        reply.WriteObject(map);
                        reply.WriteObject(cells == null ? 0 : cells.Count);
                        foreach (StoredCell cell in cells ?? new List<StoredCell>())
                        {
                            reply.WriteObject(cell.Key);
                            reply.WriteObject(cell.IndexID);
                            reply.WriteObject(cell.EditTime);
                        }
                        ReplyBody(client, bag, cells == null ? ResponseError.ErrorCode_ObjectNotExist : ResponseError.ErrorCode_OK, reply.ToArray());
                    }
                    break;
                case 0x000A0008:
                    {
                        // 取一个图元: 地图类ID, 地图ID, 图元键16字节, 图元编号;
                        // 应答: 类ID, ID, 图元键, 图元编号, 数据长度, 数据, 修改时间
                        UiObjectIdentity map = body.ReadUiObjectIdentity(ref offset);
                        body.ReadByteArray(ref offset, 16);
                        long indexID = body.ReadInt64(ref offset);
                        List<StoredCell> cells = GetCells(map);
                        StoredCell cell = cells == null ? null : cells.Find(c => c.IndexID == indexID);
                        MemoryStream reply = new MemoryStream();
                        if (cell != null)
                        {
                            reply.WriteObject(map);
                            reply.WriteObject(cell.Key);
                            reply.WriteObject(cell.IndexID);
                            reply.WriteObject(cell.Data.Length);
                            reply.WriteObject(cell.Data);
                            reply.WriteObject(cell.EditTime);
                        }
                        ReplyBody(client, bag, cell == null ? ResponseError.ErrorCode_ObjectNotExist : ResponseError.ErrorCode_OK, reply.ToArray());
                    }
                    break;
                case 0x000A0009:
                    {
                        // 保存一个图元: 地图类ID, 地图ID, 图元键16字节, 图元编号(0为新图元), 数据长度, 数据; 没有数据即删除该图元
                        UiObjectIdentity map = body.ReadUiObjectIdentity(ref offset);
                        byte[] key = body.ReadByteArray(ref offset, 16);
                        long indexID = body.ReadInt64(ref offset);
                        int length = body.Length - offset >= 4 ? body.ReadInt32(ref offset) : 0;
                        byte[] data = body.ReadByteArray(ref offset, Math.Min(Math.Max(length, 0), body.Length - offset));
                        List<StoredCell> cells = GetCells(map);
                        if (cells == null)
                        {
                            ReplyBody(client, bag, ResponseError.ErrorCode_ObjectNotExist, new byte[0]);
                            break;
                        }
                        StoredCell cell = cells.Find(c => c.IndexID == indexID);
                        if (data.Length == 0)
                        {
                            cells.Remove(cell);
                        }
                        else
                        {
                            if (cell == null)
                            {
                                cell = new StoredCell() { IndexID = ++m_maxCellIndex };
                                cells.Add(cell);
                            }
                            cell.Key = key;
                            cell.Data = data;
                            cell.EditTime = DateTime.Now;
                        }
                        ReplyBody(client, bag, ResponseError.ErrorCode_OK, new byte[0]);
                    }
                    break;
                case 0x000A000A:
                    DeleteCell(client, bag, body);
                    break;
                case 0x00080001:
                    AnswerSql(client, bag, body.ReadString(ref offset));
                    break;
                case 0x00020013:
                    AnswerPointDegrees(client, bag, body);
                    break;
                case 3:
                    MoveObjects(client, bag, (List<MoveObjectIdentityInfo>)bag.MessageData[0]);
                    break;
                case 0x00020001:
                case 0x00020002:
                    SaveAlarmCondition(client, bag, (List<UiObjectIdentity>)bag.MessageData[0], bag.MessageData[1] as UiAlarmCondition);
                    break;
                case 0x00020003:
                    // 设备动作: 转给采集服务执行(设备的设点动作即采集服务的设点动作), 动作数据与扩展参数原样带去
                    Reply(client, bag, ResponseError.ErrorCode_OK, 0, bag.MessageData[1], 1, new byte[0], new byte[0]);
                    Push(0x00020003, bag.MessageData[0], MapAction((int)bag.MessageData[1], false), bag.MessageData[2], bag.MessageData[4], bag.MessageData[6]);
                    break;
                case 0x0002F003:
                    // 采集服务的动作执行记录: 转给客户端(发起动作的客户端按事务号认领)
                    Reply(client, bag, ResponseError.ErrorCode_OK);
                    bag.MessageData[2] = MapAction((int)bag.MessageData[2], true);
                    Push(0x0002F003, bag.MessageData.ToArray());
                    break;
                case 0x0002000A:
                    GetSinglePoint(client, bag, body);
                    break;
                case 0x0002001B:
                    GetClassObjectKeys(client, bag, body);
                    break;
                case 0x00020018:
                    GetContainerObjects(client, bag, body);
                    break;
                case 0x000EF00D:
                    SetAlarmReceiver(client, bag);
                    break;
                case 0x000EF00A:
                case 0x000EF00B:
                    Reply(client, bag, ResponseError.ErrorCode_OK);
                    break;
                case 0x000EF0E1:
                case 0x000EF0E2:
                    ConfirmOrEndAlarm(client, bag);
                    break;
                case 0x000EF0E3:
                    SendHistoryAlarms(client, bag);
                    break;
                case 0x0002001D:
                    SetDeviceOnlineStatus(client, bag, body);
                    break;
                case 0x0002001E:
                    SetDeviceVersion(client, bag, body);
                    break;
                default:
                    Reply(client, bag, ResponseError.ErrorCode_UnknownCommand);
                    break;
            }
        }

        private void Login(ClientInfo client, UiMessageBag bag)
        {
            byte[] body = bag.SourceBodyData ?? new byte[0];
            int offset = 0;
            string userName = body.ReadString(ref offset);
            string password = body.ReadString(ref offset);
            int loginType = body.ReadInt32(ref offset);
            int workStationType = body.ReadInt32(ref offset);
            byte[] machineCode = offset + 16 <= body.Length ? body.ReadByteArray(ref offset, 16) : new byte[0];
            string expected;
            client.IsLogin = userName != null && m_users.TryGetValue(userName, out expected) && expected == password;
            client.OperatorId = client.IsLogin ? new List<string>(m_users.Keys).IndexOf(userName) + 1 : 0;
            if (client.IsLogin) LogOperation(client, null, "登录");

            // 辅助服务器(如Modbus采集服务)登录时, 节点为它所服务的采集服务对象(机器码为登录带来的机器码者, 没有时为存储中第一个), 没有时与工作站一样为服务器自己
            int nodeID = TOP_LEVEL_SERVER_NODE_ID;
            if (loginType == (int)LoginType.AssistServer)
            {
                foreach (StoredObject stored in m_objects.Values.OrderBy(candidate => candidate.NameObject is UiDeviceCollectServer collectServer && machineCode.SequenceEqual(collectServer.MachineCode ?? new byte[0]) ? 0 : 1))
                {
                    if (IsOfTypes(stored.NameObject.ObjectClassId, new List<GetSpecialSubObjectsType>() { new GetSpecialSubObjectsType() { ClassID = UiClassID.DeviceCollectServer, IsDerivedClass = true } }))
                    {
                        nodeID = stored.NameObject.Id;
                        break;
                    }
                }
            }

            // 操作员ID, 操作员组ID, 登录类型, 是否系统操作员组, 工作站类型, 服务器编号,
            // 顶层服务器节点ID及保留值, 服务器机器码(16字节), 剩余条数
            MemoryStream reply = new MemoryStream();
            reply.WriteObject(client.OperatorId);
            reply.WriteObject(client.IsLogin ? 1 : 0);
            reply.WriteObject(loginType);
            reply.WriteObject(client.IsLogin ? 1 : 0);
            reply.WriteObject(workStationType);
            reply.WriteObject(m_serverNO.Value);
            reply.WriteObject(client.IsLogin ? nodeID : 0);
            reply.WriteObject(0);
            reply.WriteObject(m_machineCode);
            reply.WriteObject(0);

            UiMessageBag replyBag = new UiMessageBag(ReplyHead(bag, client.IsLogin ? ResponseError.ErrorCode_OK : ResponseError.ErrorCode_LoginFailed));
            replyBag.SourceBodyData = reply.ToArray();
            Send(client, replyBag);
        }

        private void InsertObject(ClientInfo client, UiMessageBag bag, UiObjectIdentity parent, UiNameObject nameObject)
        {
            if (nameObject == null)
            {
                Reply(client, bag, ResponseError.ErrorCode_ObjectNotExist);
                return;
            }
            if (nameObject.Id <= 0)
            {
                nameObject.Id = ++m_maxObjectId;
            }
            else
            {
                m_maxObjectId = Math.Max(m_maxObjectId, nameObject.Id);
            }
            nameObject.ServerNO = m_serverNO;
            nameObject.ModifyTime = DateTime.Now;
            GrantRights(nameObject);
            SetParentDevice(nameObject as UiDevicePoint, parent);
            UiObjectIdentity identity = new UiObjectIdentity(nameObject.ObjectClassId, nameObject.Id);
            m_objects[identity] = new StoredObject() { NameObject = nameObject, Parent = parent };
            LogOperation(client, nameObject, "添加");
            Push(0xF001, parent, nameObject);
            Reply(client, bag, ResponseError.ErrorCode_OK,
                new List<OperatingResultsStruct>() { Result(identity, ResponseError.ErrorCode_OK) },
                nameObject, new List<UiNameObject>() { nameObject });
        }

        private void DeleteObject(ClientInfo client, UiMessageBag bag, UiObjectIdentity identity)
        {
            if (!m_objects.ContainsKey(identity))
            {
                Reply(client, bag, ResponseError.ErrorCode_ObjectNotExist,
                    new List<OperatingResultsStruct>() { Result(identity, ResponseError.ErrorCode_ObjectNotExist) }, null, new List<UiNameObject>());
                return;
            }
            List<UiObjectIdentity> deleted = SubTree(identity);
            LogOperation(client, m_objects[identity].NameObject, "删除");
            foreach (UiObjectIdentity deletedIdentity in deleted)
            {
                m_objects.Remove(deletedIdentity);
                m_cells.Remove(deletedIdentity);
            }
            foreach (UiObjectIdentity deletedIdentity in deleted)
            {
                Push(0xF003, deletedIdentity);
            }
            Reply(client, bag, ResponseError.ErrorCode_OK,
                new List<OperatingResultsStruct>() { Result(identity, ResponseError.ErrorCode_OK) }, null, new List<UiNameObject>());
        }

        /// <summary>
        /// 对象及其下所有对象, 上层在前
        /// </summary>
        private List<UiObjectIdentity> SubTree(UiObjectIdentity identity)
        {
            List<UiObjectIdentity> subTree = new List<UiObjectIdentity>() { identity };
            for (int i = 0; i < subTree.Count; i++)
            {
                foreach (KeyValuePair<UiObjectIdentity, StoredObject> pair in m_objects)
                {
                    if (pair.Value.Parent.Equals(subTree[i]))
                    {
                        subTree.Add(pair.Key);
                    }
                }
            }
            return subTree;
        }

        /// <summary>
        /// 把对象移到新的父对象下, 每项回答结果码; 对客户端来说移动即从旧父对象删除(0xF003)、在新父对象下添加(0xF001),
        /// 对象下的对象随之重新添加
        /// </summary>
        private void MoveObjects(ClientInfo client, UiMessageBag bag, List<MoveObjectIdentityInfo> infos)
        {
            foreach (MoveObjectIdentityInfo info in infos)
            {
                UiObjectIdentity identity = info.DraggingObjectInfo.ObjectIdentity;
                UiObjectIdentity parent = info.MoveToParentObjectInfo.ObjectIdentity;
                StoredObject stored;
                if (!m_objects.TryGetValue(identity, out stored) || !m_objects.ContainsKey(parent))
                {
                    info.ReturnError = ResponseError.ErrorCode_ObjectNotExist;
                    continue;
                }
                List<UiObjectIdentity> moved = SubTree(identity);
                if (moved.Contains(parent))
                {
                    // 不能移到自己或自己下面的对象下
                    info.ReturnError = ResponseError.ErrorCode_UnknownCommand;
                    continue;
                }
                stored.Parent = parent;
                stored.NameObject.ModifyTime = DateTime.Now;
                info.ReturnError = ResponseError.ErrorCode_OK;
                Push(0xF003, identity);
                foreach (UiObjectIdentity movedIdentity in moved)
                {
                    Push(0xF001, m_objects[movedIdentity].Parent, m_objects[movedIdentity].NameObject);
                }
            }
            Reply(client, bag, ResponseError.ErrorCode_OK, infos);
        }

        /// <summary>
        /// 创建(0x20001)或修改(0x20002)报警条件: 所列设备都要存在; 新条件存到它的区域(创建它的树节点)下,
        /// 没有时存到第一个设备下; 应答服务器保存的条件
        /// </summary>
        private void SaveAlarmCondition(ClientInfo client, UiMessageBag bag, List<UiObjectIdentity> devices, UiAlarmCondition condition)
        {
            List<UiObjectIdentity> found = new List<UiObjectIdentity>();
            foreach (UiObjectIdentity device in devices)
            {
                foreach (StoredObject stored in m_objects.Values)
                {
                    if (stored.NameObject.Id == device.Id && IsOfTypes(stored.NameObject.ObjectClassId, new List<GetSpecialSubObjectsType>() { new GetSpecialSubObjectsType() { ClassID = device.ClassId, IsDerivedClass = true } }))
                    {
                        found.Add(new UiObjectIdentity(stored.NameObject.ObjectClassId, stored.NameObject.Id));
                        break;
                    }
                }
            }
            UiObjectIdentity identity = condition == null ? new UiObjectIdentity() : new UiObjectIdentity(condition.ObjectClassId, condition.Id);
            bool create = bag.Head.CommandID == 0x00020001;
            if (condition == null || found.Count < devices.Count || (!create && !m_objects.ContainsKey(identity)))
            {
                Reply(client, bag, ResponseError.ErrorCode_ObjectNotExist);
                return;
            }
            condition.ServerNO = m_serverNO;
            condition.ModifyTime = DateTime.Now;
            if (create)
            {
                UiObjectIdentity parent = found.Count > 0 ? found[0] : new UiObjectIdentity(UiClassID.Server, TOP_LEVEL_SERVER_NODE_ID);
                foreach (StoredObject stored in m_objects.Values)
                {
                    if (condition.AreaIDs.Contains(stored.NameObject.Id))
                    {
                        parent = new UiObjectIdentity(stored.NameObject.ObjectClassId, stored.NameObject.Id);
                        break;
                    }
                }
                condition.Id = ++m_maxObjectId;
                m_objects[new UiObjectIdentity(condition.ObjectClassId, condition.Id)] = new StoredObject() { NameObject = condition, Parent = parent };
                Push(0xF001, parent, condition);
            }
            else
            {
                m_objects[identity].NameObject = condition;
                Push(0xF004, (int)condition.SaveMode, (int)condition.SaveMode, condition);
            }
            Reply(client, bag, ResponseError.ErrorCode_OK, condition);
        }

        /// <summary>
        /// 地图对象的图元; 对象不存在时为null
        /// </summary>
        private List<StoredCell> GetCells(UiObjectIdentity map)
        {
            if (!m_objects.ContainsKey(map))
            {
                return null;
            }
            List<StoredCell> cells;
            if (!m_cells.TryGetValue(map, out cells))
            {
                cells = new List<StoredCell>();
                m_cells[map] = cells;
            }
            return cells;
        }

        private static int MapAction(int actionID, bool back)
        {
            int deviceAction = (int)ModbusDeviceAction.ModbusDeviceDevicePointSet;
            int collectAction = (int)ModbusCollectAssistantServerAction.ModbusCollectDevicePointSet;
            if (actionID == (back ? collectAction : deviceAction))
            {
                return back ? deviceAction : collectAction;
            }
            return actionID;
        }

        /// <summary>
        /// 某类(是否含派生类)的全部对象
        /// </summary>
        private List<UiNameObject> ObjectsOfClass(UiClassID classID, bool isDerivedClass)
        {
            List<UiNameObject> objects = new List<UiNameObject>();
            foreach (StoredObject stored in m_objects.Values)
            {
                if (IsOfTypes(stored.NameObject.ObjectClassId, new List<GetSpecialSubObjectsType>() { new GetSpecialSubObjectsType() { ClassID = classID, IsDerivedClass = isDerivedClass } }))
                {
                    objects.Add(stored.NameObject);
                }
            }
            return objects;
        }

        private static bool IsOfTypes(UiClassID classID, List<GetSpecialSubObjectsType> types)
        {
            if (types == null || types.Count == 0)
            {
                return true;
            }
            foreach (GetSpecialSubObjectsType type in types)
            {
                if (classID == type.ClassID || (type.IsDerivedClass && UiNameObject.IsDerivedFrom(classID, type.ClassID)))
                {
                    return true;
                }
            }
            return false;
        }

        private OperatingResultsStruct Result(UiObjectIdentity identity, ResponseError error)
        {
            return new OperatingResultsStruct() { ObjectIdentity = identity, nServerID = m_serverNO.Value, OperationResult = error };
        }

        #endregion

        #region 发送

        private MessageHead ReplyHead(UiMessageBag request, ResponseError error)
        {
            MessageHead head = new MessageHead(MsgProperty.None, true);
            head.CommandID = request.Head.CommandID | UiServerTcpCommunication.RESPONSE_MASK;
            head.SerialNumber = request.Head.SerialNumber;
            head.OrderID = request.Head.OrderID;
            head.ServerNO = m_serverNO;
            head.ErrorCode = error;
            return head;
        }

        private void Reply(ClientInfo client, UiMessageBag request, ResponseError error, params object[] data)
        {
            UiMessageBag reply = new UiMessageBag(ReplyHead(request, error));
            reply.MessageData.AddRange(data);
            Send(client, reply);
        }

        /// <summary>
        /// 推送给所有已登录的客户端, 包括发起修改的客户端(它的对象树和列表也靠推送更新); 在应答之前发送
        /// </summary>
        private void Push(int commandID, params object[] data)
        {
            UiMessageBag push = new UiMessageBag(commandID, m_serverNO);
            push.MessageData.AddRange(data);
            foreach (ClientInfo client in new List<ClientInfo>(m_clients.Values))
            {
                if (client.IsLogin)
                {
                    Send(client, push);
                }
            }
        }

        private void ReplyBody(ClientInfo client, UiMessageBag request, ResponseError error, byte[] body)
        {
            UiMessageBag reply = new UiMessageBag(ReplyHead(request, error));
            reply.SourceBodyData = body;
            Send(client, reply);
        }

        /// <summary>
        /// 把上传的点值推送给订阅了这些点的类的客户端(0x2F001): 设备类ID, 设备ID, 点数, (点索引, 点类ID, 点ID, 值)
        /// </summary>
        private void PushPointValues(int deviceClassID, int deviceID, List<KeyValuePair<UiDevicePoint, byte[]>> values)
        {
            foreach (ClientInfo client in new List<ClientInfo>(m_clients.Values))
            {
                List<KeyValuePair<UiDevicePoint, byte[]>> reported = values.FindAll(v => client.IsLogin && client.ReportClasses.Count > 0 && IsOfTypes(v.Key.ObjectClassId, client.ReportClasses));
                if (reported.Count == 0)
                {
                    continue;
                }
                UiMessageBag push = new UiMessageBag(0x0002F001, m_serverNO);
                push.SourceBodyData = PointValuesBody(deviceClassID, deviceID, reported);
                Send(client, push);
            }
        }

        private void Send(ClientInfo client, UiMessageBag bag)
        {
            byte[] bytes = null;
            try
            {
                bytes = SerializerManager.Manager.ToBytes(bag);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("0x{0:X}: {1}", bag.Head.CommandID, ex.Message);
            }
            if (bytes == null)
            {
                // 没有序列化器的应答只带包头
                byte[] body = bag.SourceBodyData ?? new byte[0];
                bag.Head.BodyLength = body.Length;
                byte[] head = bag.Head.ToBytesV3();
                bytes = new byte[head.Length + body.Length + 4];
                Buffer.BlockCopy(head, 0, bytes, 0, head.Length);
                Buffer.BlockCopy(body, 0, bytes, head.Length, body.Length);
                Buffer.BlockCopy(ParseUtility.GetBytes(ParseUtility.CalcCheckCode(head, body)), 0, bytes, bytes.Length - 4, 4);
            }
            m_server.SendMessage(client.State.WorkSocket, bytes);
        }

        #endregion
    }
}
