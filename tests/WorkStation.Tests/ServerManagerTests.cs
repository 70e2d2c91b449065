/*
 * Logs in to the StandIn server, which each test starts itself, then exercises
 * UiNameObjectInfoManager.GetNameObject. The tests cover fetching objects of a class, serving
 * repeated lookups from its cache, fetching again after modify pushes and answering null for
 * deleted objects. Two helpers turn the event-driven login and the callback-driven fetch into
 * blocking calls that wait up to five seconds, so each test reads top to bottom. Objects are added
 * with StandIn.Insert or with raw message bags sent through SendMessageBagWait, and each reply's
 * error code is checked before going on.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SyvoRo.Data;
using WelneTro.Common;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using TestSupport;
using Xunit;

namespace WorkStation.Tests
{
    /// <summary>
    /// ServerManager's login and UiNameObjectInfoManager.GetNameObject against the server stand-in.
    /// The tree ServerManager fills after a good login is a WPF DependencyObject (UiTreeData), which
    /// does not load on Linux, so LoginCompleted after a good login is not reached here.
    /// </summary>
    public class ServerManagerTests
    {
        /// <summary>
        /// Runs once, before the first test of the class. It calls InitDllAllClass for the access,
        /// device and workstation layers and sets the message bag's application path and the
        /// serializer manager. These are statics shared by every test here.
        /// </summary>
        static ServerManagerTests()
        {
            UiAccessInitClass.InitDllAllClass();
            UiDeviceInitClass.InitDllAllClass();
            UiWorkStationInitClass.InitDllAllClass();
            UiMessageBag.ApplicationPath = AppContext.BaseDirectory;
            SerializerManager.Manager = new SerializerManager();
        }

        /// <summary>
        /// 登录, 返回登录成功的通讯
        /// </summary>
        private static UiServerTcpCommunication Login(ServerManager serverManager, int port)
        {
            // The handlers are attached before StartLogin, so the Opened event of the
            // communication ServerManager creates cannot be missed. The wait ends when the
            // connection opens, not when LoginCompleted fires.
            ManualResetEvent opened = new ManualResetEvent(false);
            serverManager.CommunicationCreated += (sender, e) => e.Communication.Opened += (s, a) => opened.Set();
            serverManager.StartLogin("PlatformServer", "127.0.0.1", port, "admin", "secret", LoginType.WorkStation, WorkStationType.MonitoringWorkStation);
            // StartLogin returns at once; if the connection has not opened within five seconds,
            // the test fails.
            Assert.True(opened.WaitOne(5000));
            // Each test logs a ServerManager in only once, so its first communication is the one
            // just opened.
            return serverManager.Communications[0];
        }

        /// <summary>
        /// Blocks until the callback runs and returns what it was given, which is null for a
        /// deleted device.
        /// </summary>
        private static T GetNameObject<T>(UiServerTcpCommunication comm, UiClassID classId, int id) where T : UiNameObject
        {
            T result = null;
            ManualResetEvent got = new ManualResetEvent(false);
            UiNameObjectInfoManager.GetNameObjectInfoManager().GetNameObject<T>(comm, comm.TopLevelServerNO, classId, id, obj =>
            {
                result = obj;
                got.Set();
            });
            Assert.True(got.WaitOne(5000));
            return result;
        }

        /// <summary>
        /// Server > SearchDevice by IP (012 ServerShowObjectType): the nodes whose class derives from
        /// UiClassID.UiObject are fetched as UiModbusTcpDeviceBase; a group or a sub-device in that
        /// walk fails the cast inside GetNameObject.
        /// </summary>
        [Fact]
        public void DeviceSearchFetchesOnlyModbusDevicesAndFindsTheOneWithTheIp()
        {
            int port = StandIn.Start();
            UiServerTcpCommunication comm = Login(new ServerManager("WorkStation"), port);
            // The tree built here is server, then group, then Modbus TCP device, then sub-device,
            // so the walk below meets one node of each kind.
            UiNameObject group = StandIn.Insert(comm, new UiObjectIdentity(UiClassID.Server, comm.TopLevelServerNodeID), UiNameObject.CreateObject(UiClassID.UiDeviceGroup));
            UiModbusTcpDeviceBase device = (UiModbusTcpDeviceBase)UiNameObject.CreateObject(UiClassID.UiModbusTcpDevice);
            device.NetAddress = "127.0.0.15";
            // The object Insert returns is kept, because its Id is the one compared at the end.
            device = (UiModbusTcpDeviceBase)StandIn.Insert(comm, new UiObjectIdentity(group.ObjectClassId, group.Id), device);
            UiNameObject subDevice = StandIn.Insert(comm, new UiObjectIdentity(device.ObjectClassId, device.Id), UiNameObject.CreateObject(UiClassID.SubDevice));

            List<UiModbusTcpDeviceBase> found = new List<UiModbusTcpDeviceBase>();
            foreach (UiNameObject node in new UiNameObject[] { group, device, subDevice })
            {
                // The test expects this check to pass only for the device, so neither the group
                // nor the sub-device reaches GetNameObject.
                if (UiNameObject.IsDerivedFrom(node.ObjectClassId, UiClassID.UiObject))
                {
                    UiModbusTcpDeviceBase fetched = GetNameObject<UiModbusTcpDeviceBase>(comm, node.ObjectClassId, node.Id);
                    if (fetched.NetAddress.Contains("0.15"))
                    {
                        found.Add(fetched);
                    }
                }
            }
            // Exactly one match, and it is the inserted device.
            Assert.Equal(device.Id, Assert.Single(found).Id);
        }

        [Fact]
        public void WrongPasswordFailsTheLoginAndDropsTheCommunication()
        {
            int port = StandIn.Start();
            ServerManager serverManager = new ServerManager("WorkStation");
            LoginOutEventArgs result = null;
            ManualResetEvent completed = new ManualResetEvent(false);
            // Attached before StartLogin, so a quick failure cannot complete unseen.
            serverManager.LoginCompleted += (sender, e) =>
            {
                result = e;
                completed.Set();
            };

            serverManager.StartLogin("PlatformServer", "127.0.0.1", port, "admin", "wrong", LoginType.WorkStation, WorkStationType.MonitoringWorkStation);

            Assert.True(completed.WaitOne(5000));
            // After a failed login, ServerManager keeps neither the communication nor a server
            // entry.
            Assert.True(ResultCodeEnumJudgeHelper.IsFailed(result.ResultCode));
            Assert.Empty(serverManager.Communications);
            Assert.Empty(serverManager.ServerInfos);
        }

        [Fact]
        public void GoodLoginKeepsTheCommunicationAndNamesTheTopLevelServerObject()
        {
            int port = StandIn.Start();
            ServerManager serverManager = new ServerManager("WorkStation");

            UiServerTcpCommunication comm = Login(serverManager, port);

            Assert.True(comm.IsOpen);
            Assert.Single(serverManager.ServerInfos);
            // The top-level server object is fetched by the node id the login reported. Its
            // machine code must match the one the communication received from the remote side.
            UiServer server = GetNameObject<UiServer>(comm, UiClassID.Server, comm.TopLevelServerNodeID);
            Assert.NotNull(server);
            Assert.Equal(comm.RemoteStringMachineCode, server.StringMachineCode);
        }

        [Fact]
        public void GetNameObjectFetchesOnceThenServesTheCacheUntilAModifyPush()
        {
            int port = StandIn.Start();
            UiServerTcpCommunication comm = Login(new ServerManager("WorkStation"), port);
            // Registered so that the manager handles what arrives on comm, including the modify
            // push awaited below.
            UiNameObjectInfoManager.GetNameObjectInfoManager().RegisterCommunicator(comm);
            int fetches = 0;
            ManualResetEvent modifyPushed = new ManualResetEvent(false);
            // Replies whose command id is 7 with the response bit set are counted as fetches, and
            // command id 0xF004 marks the modify push. Interlocked is used because the handler may
            // run on a thread other than the test's.
            comm.MessageBagReceived += (sender, e) =>
            {
                if (e.MessageBag.Head.CommandID == (7 | UiServerTcpCommunication.RESPONSE_MASK))
                {
                    Interlocked.Increment(ref fetches);
                }
                else if (e.MessageBag.Head.CommandID == 0xF004)
                {
                    modifyPushed.Set();
                }
            };

            UiServer first = GetNameObject<UiServer>(comm, UiClassID.Server, comm.TopLevelServerNodeID);
            UiServer cached = GetNameObject<UiServer>(comm, UiClassID.Server, comm.TopLevelServerNodeID);
            // The second call is served from the cache: two calls, one fetch.
            Assert.Equal(1, fetches);
            Assert.Equal(first.FullName, cached.FullName);

            // 另一个客户端修改了服务器对象
            UiServerInfo info = new UiServerInfo();
            info.ServerAddress = "127.0.0.1";
            info.ServerPort = port;
            info.m_strOperatorName = "admin";
            info.m_strPassword = "secret";
            UiServerTcpCommunication other = new UiServerTcpCommunication(info);
            Assert.True(other.OpenWait());
            // The fetched object is renamed and sent with command 13, so the server stores the
            // change and pushes it to comm.
            first.FullName = "renamed";
            UiMessageBag modify = new UiMessageBag(13, other.TopLevelServerNO);
            modify.MessageData.Add(new List<UiNameObject>() { first });
            Assert.True(ResultCodeEnumJudgeHelper.IsSucceeded(other.SendMessageBagWait(modify).Head.ErrorCode));
            Assert.True(modifyPushed.WaitOne(5000));

            UiServer renamed = GetNameObject<UiServer>(comm, UiClassID.Server, comm.TopLevelServerNodeID);
            Assert.Equal("renamed", renamed.FullName);
            // At least two fetches: the first one and the one after the push. When exactly the
            // second fetch happens is not pinned down.
            Assert.True(fetches >= 2);
        }

        /// <summary>
        /// A modify push for a cached device fetches it again into the cache, so the next
        /// GetNameObject is served from the cache.
        /// </summary>
        [Fact]
        public void AModifyPushFetchesTheObjectAgainIntoTheCache()
        {
            int port = StandIn.Start();
            UiServerTcpCommunication comm = Login(new ServerManager("WorkStation"), port);
            UiNameObjectInfoManager.GetNameObjectInfoManager().RegisterCommunicator(comm);
            // The device is inserted directly under the server and fetched once, so it is cached
            // before the push.
            UiNameObject device = StandIn.Insert(comm, new UiObjectIdentity(UiClassID.Server, comm.TopLevelServerNodeID), UiNameObject.CreateObject(UiClassID.UiModbusTcpDevice));
            UiModbusTcpDeviceBase first = GetNameObject<UiModbusTcpDeviceBase>(comm, device.ObjectClassId, device.Id);
            // Counting starts after the device is cached, so its first fetch is left out.
            int fetches = 0;
            ManualResetEvent fetchedAgain = new ManualResetEvent(false);
            comm.MessageBagReceived += (sender, e) =>
            {
                if (e.MessageBag.Head.CommandID == (7 | UiServerTcpCommunication.RESPONSE_MASK))
                {
                    Interlocked.Increment(ref fetches);
                    fetchedAgain.Set();
                }
            };

            first.FullName = "renamed";
            // This time the modify is sent over comm itself; the test expects comm to receive the
            // push too and fetch the device again.
            UiMessageBag modify = new UiMessageBag(13, comm.TopLevelServerNO);
            modify.MessageData.Add(new List<UiNameObject>() { first });
            Assert.True(ResultCodeEnumJudgeHelper.IsSucceeded(comm.SendMessageBagWait(modify).Head.ErrorCode));
            Assert.True(fetchedAgain.WaitOne(5000));
            // replies are handled in order: once this one is, the fetch after the push is saved
            GetNameObject<UiServer>(comm, UiClassID.Server, comm.TopLevelServerNodeID);
            // This records the fetches so far; the lookup below must not add one.
            int before = fetches;

            Assert.Equal("renamed", GetNameObject<UiModbusTcpDeviceBase>(comm, device.ObjectClassId, device.Id).FullName);
            // No fetch was added, yet the name read is the renamed one, so the cache holds the
            // object fetched after the push.
            Assert.Equal(before, fetches);
        }

        /// <summary>
        /// A device deleted meanwhile: the server answers with no object, and the caller gets null.
        /// </summary>
        [Fact]
        public void GetNameObjectOfADeletedDeviceAnswersNull()
        {
            int port = StandIn.Start();
            UiServerTcpCommunication comm = Login(new ServerManager("WorkStation"), port);
            UiNameObject device = StandIn.Insert(comm, new UiObjectIdentity(UiClassID.Server, comm.TopLevelServerNodeID), UiNameObject.CreateObject(UiClassID.UiModbusTcpDevice));
            // Command 2 with the device's identity deletes it, and the success code is checked
            // before the lookup.
            UiMessageBag delete = new UiMessageBag(2, comm.TopLevelServerNO);
            delete.MessageData.Add(new UiObjectIdentity(device.ObjectClassId, device.Id));
            Assert.True(ResultCodeEnumJudgeHelper.IsSucceeded(comm.SendMessageBagWait(delete).Head.ErrorCode));

            // The device was never fetched before the delete, so this lookup goes to the server,
            // which has no object to return.
            Assert.Null(GetNameObject<UiModbusTcpDeviceBase>(comm, device.ObjectClassId, device.Id));
        }

        /// <summary>
        /// The tree's device nodes carry the logged-in operator's rights as the server sends them;
        /// setting a point's value (005) tests the device node for STA_DEVICE 117452801.
        /// </summary>
        [Fact]
        public void DevicesTheTreeLoadsGrantTheRightToSetTheirPointValues()
        {
            int port = StandIn.Start();
            UiServerTcpCommunication comm = Login(new ServerManager("WorkStation"), port);
            UiNameObject device = UiNameObject.CreateObject(UiClassID.UiModbusTcpDevice);
            device.FullName = "door";
            // Command 1 inserts the object under the identity placed before it, here the top-level
            // server node.
            UiMessageBag insert = new UiMessageBag(1, comm.TopLevelServerNO);
            insert.MessageData.Add(new UiObjectIdentity(UiClassID.Server, comm.TopLevelServerNodeID));
            insert.MessageData.Add(device);
            Assert.True(ResultCodeEnumJudgeHelper.IsSucceeded(comm.SendMessageBagWait(insert).Head.ErrorCode));

            // as ServerManager loads the server node's children into the tree
            UiMessageBag load = new UiMessageBag(8, comm.TopLevelServerNO);
            // The load request holds, in order, save mode Header, the parent's identity and an
            // empty list of special sub-object types.
            load.MessageData.Add(UiObjectSaveMode.Header);
            load.MessageData.Add(new UiObjectIdentity(UiClassID.Server, comm.TopLevelServerNodeID));
            load.MessageData.Add(new List<GetSpecialSubObjectsType>());
            // The reply's third data item is the list of children, and the device is picked out by
            // the name set above.
            UiNameObject node = ((List<UiNameObject>)comm.SendMessageBagWait(load).MessageData[2]).Find(o => o.FullName == "door");

            // The node's NameObjectAttribute holds the rights as the server sent them, and the
            // value asked for under STA_DEVICE must be present.
            Assert.True(new ItemDisplayerAttribute(node.NameObjectAttribute).TestAttribute(UiClassID.STA_DEVICE, 117452801));
        }
    }
}
