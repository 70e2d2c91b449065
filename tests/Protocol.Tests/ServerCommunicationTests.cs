/*
 * Integration tests that start a server with StandIn.Start and connect UiServerTcpCommunication
 * clients with a password. They cover login, inserting and reading objects, uploading and reading
 * point values, sequenced sends and login rules. Replies are awaited either with
 * SendMessageBagWait or with a callback plus a ManualResetEvent waited up to five seconds. Pushes
 * to another client arrive through its MessageBagReceived event.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiObject;
using WelneTro.UiServer;
using TestSupport;
using Xunit;

namespace Protocol.Tests
{
    public class ServerCommunicationTests
    {
        /// <summary>
        /// Reading ProtocolSetup.Manager runs ProtocolSetup's static constructor, so object classes
        /// and serializers exist before any bag is encoded. The port comes from StandIn.Start.
        /// </summary>
        internal static int StartServer()
        {
            SerializerManager manager = ProtocolSetup.Manager;
            return StandIn.Start();
        }

        internal static UiServerTcpCommunication Connect(int port, string password)
        {
            return StandIn.Client(port, password);
        }

        [Fact]
        public void SavedObjectCanBeReadBackAndIsPushedToOtherClient()
        {
            int port = StartServer();
            UiServerTcpCommunication first = Connect(port, "secret");
            UiServerTcpCommunication second = Connect(port, "secret");
            Assert.True(first.OpenWait());
            Assert.True(second.OpenWait());
            // After login the client knows the top-level server node, and the machine code sent by
            // the remote side is not empty.
            Assert.Equal(UiServerStandIn.TOP_LEVEL_SERVER_NODE_ID, first.TopLevelServerNodeID);
            Assert.NotEqual("", first.RemoteStringMachineCode);

            UiMessageBag pushed = null;
            ManualResetEvent pushArrived = new ManualResetEvent(false);
            // Keeps only pushes of command 0xF001 and signals the event. The test waits on that
            // event after its own reads are done.
            second.MessageBagReceived += (sender, e) =>
            {
                if (e.MessageBag.Head.CommandID == 0xF001)
                {
                    pushed = e.MessageBag;
                    pushArrived.Set();
                }
            };

            UiOperator op = (UiOperator)UiNameObject.CreateObject(UiClassID.Operator);
            op.FullName = "operator one";
            // Insert (command 1) takes a parent identity with ID 0 and the new object. Slot 1 of
            // the reply is the stored object, carrying the positive ID the server assigned.
            UiMessageBag insert = new UiMessageBag(1, first.TopLevelServerNO);
            insert.MessageData.Add(new UiObjectIdentity(UiClassID.Operator, 0));
            insert.MessageData.Add(op);
            UiMessageBag inserted = first.SendMessageBagWait(insert);
            Assert.True(ResultCodeEnumJudgeHelper.IsSucceeded(inserted.Head.ErrorCode));
            UiNameObject created = Assert.IsAssignableFrom<UiNameObject>(inserted.MessageData[1]);
            Assert.True(created.Id > 0);

            List<UiMessageBag> replies = new List<UiMessageBag>();
            ManualResetEvent got = new ManualResetEvent(false);
            UiMessageBag get = new UiMessageBag(7, first.TopLevelServerNO);
            get.MessageData.Add(UiObjectSaveMode.FullSaveMode);
            get.MessageData.Add(new List<UiObjectIdentity>() { new UiObjectIdentity(created.ObjectClassId, created.Id) });
            // SendMessageBag returns the order ID at once and later calls back with the reply. The
            // reply head carries the same order ID, which is how a reply is matched to its
            // request.
            int orderID = first.SendMessageBag(get, (comm, reply, request) =>
            {
                replies.Add(reply);
                got.Set();
            });
            Assert.True(got.WaitOne(5000));
            Assert.Equal(orderID, replies[0].Head.OrderID);
            // Slot 1 of the reply holds the list of objects read, here the single operator
            // inserted above.
            List<UiNameObject> objects = Assert.IsType<List<UiNameObject>>(replies[0].MessageData[1]);
            Assert.Equal("operator one", Assert.IsType<UiOperator>(Assert.Single(objects)).FullName);

            Assert.True(pushArrived.WaitOne(5000));
            // The push to the second client carries the inserted object at slot 1, with the same
            // ID the first client got back.
            Assert.Equal(created.Id, ((UiNameObject)pushed.MessageData[1]).Id);
            first.Close();
            second.Close();
        }

        [Fact]
        public void UploadedPointValueIsReadBack()
        {
            int port = StartServer();
            UiServerTcpCommunication collector = Connect(port, "secret");
            Assert.True(collector.OpenWait());

            // The point is stored under device 8 at index 4. The upload below names device class
            // and ID 8, and each entry gives the point's class, ID, index and the four bytes of
            // 1234.
            UiNumericPoint point = (UiNumericPoint)UiNameObject.CreateObject(UiClassID.NumericPoint);
            point.ParentDeviceID = 8;
            point.Index = 4;
            UiMessageBag insert = new UiMessageBag(1, collector.TopLevelServerNO);
            insert.MessageData.Add(new UiObjectIdentity(UiClassID.NumericPoint, 0));
            insert.MessageData.Add(point);
            UiNameObject created = (UiNameObject)collector.SendMessageBagWait(insert).MessageData[1];

            UiMessageBag upload = new UiMessageBag(0x00020021, collector.TopLevelServerNO);
            upload.MessageData.Add(UiClassID.NumericPoint);
            upload.MessageData.Add(8);
            upload.MessageData.Add(new List<DevicePointValueUploadStruct>()
            {
                new DevicePointValueUploadStruct() { DevicePointClassID = created.ObjectClassId, DevicePointID = created.Id, DevicePointIndex = 4, DevicePointValue = System.BitConverter.GetBytes(1234) }
            });
            Assert.True(ResultCodeEnumJudgeHelper.IsSucceeded(collector.SendMessageBagWait(upload).Head.ErrorCode));

            UiMessageBag read = new UiMessageBag(0x0002000F, collector.TopLevelServerNO);
            // The read asks by device ID and point index. Each entry of the answer has an error
            // code and the point object, whose Value holds the uploaded number.
            read.MessageData.Add(new List<DevicePointMsg>() { new DevicePointMsg() { DeviceID = 8, PointIndex = 4, Mask = 0xFFFFFF } });
            UiMessageBag values = collector.SendMessageBagWait(read);
            DevicePointMsgReturn value = Assert.Single(Assert.IsType<List<DevicePointMsgReturn>>(values.MessageData[0]));
            Assert.Equal(ResponseError.ErrorCode_OK, value.ErrorCode);
            Assert.Equal(1234, Assert.IsType<UiNumericPoint>(value.NameObject).Value);
            collector.Close();
        }

        [Fact]
        public void ReadOfMissingPointKeepsItsPlaceInTheAnswer()
        {
            int port = StartServer();
            UiServerTcpCommunication comm = Connect(port, "secret");
            Assert.True(comm.OpenWait());
            UiMessageBag read = new UiMessageBag(0x0002000F, comm.TopLevelServerNO);
            // Device 4711 was never stored, yet the answer still has one entry for it, carrying
            // ErrorCode_ObjectNotExist instead of leaving a gap.
            read.MessageData.Add(new List<DevicePointMsg>() { new DevicePointMsg() { DeviceID = 4711, PointIndex = 1, Mask = 0xFFFFFF } });
            List<DevicePointMsgReturn> values = Assert.IsType<List<DevicePointMsgReturn>>(comm.SendMessageBagWait(read).MessageData[0]);
            Assert.Equal(ResponseError.ErrorCode_ObjectNotExist, Assert.Single(values).ErrorCode);
            comm.Close();
        }

        [Theory]
        [InlineData(true, 2)]
        [InlineData(false, 1)]
        public void SequenceStopsAtFailedReplyOnlyWhenAsked(bool isContinueWhenFailed, int expectedReplies)
        {
            int port = StartServer();
            UiServerTcpCommunication comm = Connect(port, "secret");
            Assert.True(comm.OpenWait());
            List<UiMessageBag> deletes = new List<UiMessageBag>();
            // Both deletes name operators that were never stored, so the first reply fails with
            // ErrorCode_ObjectNotExist.
            foreach (int id in new[] { 4711, 4712 })
            {
                UiMessageBag delete = new UiMessageBag(2, comm.TopLevelServerNO);
                delete.MessageData.Add(new UiObjectIdentity(UiClassID.Operator, id));
                deletes.Add(delete);
            }
            List<UiMessageBag> replies = new List<UiMessageBag>();
            ManualResetEvent done = new ManualResetEvent(false);
            // With isContinueWhenFailed true both requests go out and two replies arrive. With
            // false the sequence stops after the first failed reply, leaving one. In both cases
            // the last delegate signals the end.
            comm.SendMessageBagInSequence(deletes, (c, reply, request) => replies.Add(reply), isContinueWhenFailed, () => done.Set());
            Assert.True(done.WaitOne(5000));
            Assert.Equal(expectedReplies, replies.Count);
            Assert.Equal(ResponseError.ErrorCode_ObjectNotExist, replies[0].Head.ErrorCode);
            comm.Close();
        }

        /// <summary>
        /// A collection server logs in as an assist server: its node is the collection server whose
        /// machine code its login carries, not the first one stored.
        /// </summary>
        [Fact]
        public void CollectionServerLoginGetsTheCollectionServerOfItsMachineCode()
        {
            int port = StartServer();
            UiServerTcpCommunication workStation = Connect(port, "secret");
            Assert.True(workStation.OpenWait());
            // GetLocalMachineCode is private and static, so it is called by reflection to get the
            // code this client sends at login.
            byte[] localMachineCode = (byte[])typeof(UiServerTcpCommunication).GetMethod("GetLocalMachineCode", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            int id = 0;
            // Stores two collection servers, the first with 16 zero bytes and the second with this
            // machine's code. After the loop, id holds the second one's ID.
            foreach (byte[] machineCode in new[] { new byte[16], localMachineCode })
            {
                UiModbusCollectServer collectServer = (UiModbusCollectServer)UiNameObject.CreateObject(UiClassID.ModbusCollectServer);
                collectServer.MachineCode = machineCode;
                UiMessageBag insert = new UiMessageBag(1, workStation.TopLevelServerNO);
                insert.MessageData.Add(new UiObjectIdentity(UiClassID.Server, UiServerStandIn.TOP_LEVEL_SERVER_NODE_ID));
                insert.MessageData.Add(collectServer);
                id = ((UiNameObject)workStation.SendMessageBagWait(insert).MessageData[1]).Id;
            }

            UiServerTcpCommunication collection = Connect(port, "secret");
            Assert.True(collection.OpenWait(LoginType.LoginHighLevel, WorkStationType.TemporaryDevice));
            // Logging in as LoginHighLevel with TemporaryDevice must yield the node stored last in
            // the loop, not the first one.
            Assert.Equal(id, collection.TopLevelServerNodeID);
            workStation.Close();
            collection.Close();
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            int port = StartServer();
            // With a wrong password OpenWait returns false, LoginError holds ErrorCode_LoginFailed
            // and m_bHasLogin stays false. Close is still called on the connection.
            UiServerTcpCommunication comm = Connect(port, "wrong");
            Assert.False(comm.OpenWait());
            Assert.Equal(ResponseError.ErrorCode_LoginFailed, comm.LoginError);
            Assert.False(comm.ServerInfo.m_bHasLogin);
            comm.Close();
        }
    }
}
