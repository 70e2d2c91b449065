/*
 * Tests that uploaded point values raise alarms, and that AlarmEventManageCenter receives,
 * confirms and ends them without running its constructor. Connect sets up classes and serializers
 * and logs a client in to a fresh server. NewCenter and ReceivingCenter build a center and hook it
 * to that connection, and Upload sends values one at a time. WaitForAlarm polls what the center
 * received, and SQL queries then check the stored alarm rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using WelneTro.Alarm.AlarmEventsList.Config;
using WelneTro.Alarm.AlarmEventsList.Utility;
using WelneTro.Alarm.AlarmEventsList.WizarUserControl;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiObject;
using TestSupport;
using Xunit;

namespace Reports.Tests
{
    [Collection("AlarmEventConfig")]
    public class AlarmRaisingTests
    {
        /// <summary>
        /// Class setup runs on each call, but the serializer manager is created only if none exists
        /// yet. Each call starts a new server and returns a client that is already logged in.
        /// </summary>
        internal static UiServerTcpCommunication Connect()
        {
            UiAccessInitClass.InitDllAllClass();
            UiDeviceInitClass.InitDllAllClass();
            UiMessageBag.ApplicationPath = AppContext.BaseDirectory;
            if (SerializerManager.Manager == null)
            {
                SerializerManager.Manager = new SerializerManager();
            }
            UiServerTcpCommunication comm = StandIn.Client(StandIn.Start());
            Assert.True(comm.OpenWait());
            return comm;
        }

        private static object Call(object target, string name, params object[] args)
        {
            // GetMethod returns null for an unknown name, so a wrong name fails with a
            // NullReferenceException here.
            return typeof(AlarmEventManageCenter).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
        }

        /// <summary>
        /// The alarm list's center as far as it runs without WPF: its message handlers on the
        /// connection, without the drain thread that hands alarms to the WPF dispatcher.
        /// </summary>
        private static AlarmEventManageCenter NewCenter(out Dictionary<int, List<UiAlarm>> received)
        {
            // GetUninitializedObject runs no constructor, so every field starts null or zero. The
            // two list fields are set by reflection before RegisterMessageBagHandler runs.
            AlarmEventManageCenter center = (AlarmEventManageCenter)RuntimeHelpers.GetUninitializedObject(typeof(AlarmEventManageCenter));
            received = new Dictionary<int, List<UiAlarm>>();
            // The caller gets this same dictionary, so it can see each alarm the center files.
            typeof(AlarmEventManageCenter).GetField("m_receivedAlarmList", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(center, received);
            // the received lists are locked on the dictionary itself here
            typeof(AlarmEventManageCenter).GetField("m_receivedAlarmListLock", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(center, received);
            Call(center, "RegisterMessageBagHandler");
            return center;
        }

        /// <summary>
        /// The center receiving the alarms of the connection, as after the workstation's login.
        /// </summary>
        private static AlarmEventManageCenter ReceivingCenter(UiServerTcpCommunication comm, out Dictionary<int, List<UiAlarm>> received)
        {
            AlarmEventManageCenter center = NewCenter(out received);
            // Hooks the center to the connection. IsReceiveAlarm is set on the config singleton
            // before IsLoginEventAndAlarm runs for the logged-in connection.
            Call(center, "RegisterCommunicationEvent", comm);
            AlarmEventConfig.SingleInstance.AlarmCnfg.IsReceiveAlarm = true;
            Call(center, "IsLoginEventAndAlarm", comm);
            // the settings are read anew, from the workstation's folder, by the next that asks
            typeof(AlarmEventConfig).GetField("s_alarmEventConfig", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            return center;
        }

        /// <summary>
        /// The collection server's upload (0x20021) of each value in turn to the point.
        /// </summary>
        private static void Upload(UiServerTcpCommunication comm, UiNameObject device, UiDevicePoint point, params int[] values)
        {
            foreach (int value in values)
            {
                // Each value goes in its own bag and must succeed before the next is sent, so the
                // server sees the values in order.
                UiMessageBag upload = new UiMessageBag(131105, comm.TopLevelServerNO);
                upload.MessageData.Add(device.ObjectClassId);
                upload.MessageData.Add(device.Id);
                upload.MessageData.Add(new List<DevicePointValueUploadStruct>() { new DevicePointValueUploadStruct()
                    { DevicePointClassID = point.ObjectClassId, DevicePointID = point.Id, DevicePointIndex = point.Index, DevicePointValue = BitConverter.GetBytes(value) } });
                Assert.True(ResultCodeEnumJudgeHelper.IsSucceeded(comm.SendMessageBagWait(upload).Head.ErrorCode));
            }
        }

        /// <summary>
        /// Polls up to 100 times with 50 ms sleeps, about five seconds, under the dictionary's
        /// lock. It returns the last match in list order, or null when time runs out.
        /// </summary>
        private static UiAlarm WaitForAlarm(Dictionary<int, List<UiAlarm>> received, Func<UiAlarm, bool> match)
        {
            for (int i = 0; i < 100; i++)
            {
                lock (received)
                {
                    UiAlarm alarm = received.Values.SelectMany(list => list).LastOrDefault(match);
                    if (alarm != null)
                    {
                        return alarm;
                    }
                }
                Thread.Sleep(50);
            }
            return null;
        }

        [Fact]
        public void UploadedValueMeetingAConditionRaisesAnAlarmThatIsConfirmedAndEnded()
        {
            UiServerTcpCommunication comm = Connect();
            // A device under the top-level server and a long point at index 1 under that device.
            // StandIn.Insert returns the stored objects with their IDs.
            UiNameObject device = UiNameObject.CreateObject(UiClassID.UiModbusTcpDevice);
            device.FullName = "meter";
            device = StandIn.Insert(comm, new UiObjectIdentity(UiClassID.Server, comm.TopLevelServerNodeID), device);
            UiDevicePoint point = (UiDevicePoint)UiNameObject.CreateObject(UiClassID.UD_TYPE_LONG);
            point.Index = 1;
            point = (UiDevicePoint)StandIn.Insert(comm, new UiObjectIdentity(device.ObjectClassId, device.Id), point);

            // a template the server brings, and a condition over it as 012's custom alarm condition list builds it
            UiMessageBag getTemplates = new UiMessageBag(12, comm.TopLevelServerNO);
            // Command 12 asks for all AlarmTemplate objects of this server, and the answer's
            // objects are at slot 6.
            getTemplates.MessageData.Add((int)UiObjectSaveMode.All);
            getTemplates.MessageData.Add(UiClassID.AlarmTemplate);
            getTemplates.MessageData.Add(true);
            getTemplates.MessageData.Add(comm.TopLevelServerNO);
            UiAlarmTemplate template = ((List<UiNameObject>)comm.SendMessageBagWait(getTemplates).MessageData[6]).OfType<UiAlarmTemplate>().First();
            Assert.Equal("Value {0} {1}", template.GetExpression());
            UiAlarmCondition condition = (UiAlarmCondition)UiNameObject.CreateObject(UiClassID.UiClassID_UiAlarmCondition);
            condition.AlarmTemplate = template.Id;
            condition.FullName = "too high";
            // The device ID goes into AreaIDs, and the condition takes the template's alarm class.
            condition.AreaIDs = new HashSet<int>() { device.Id };
            condition.GeneratAlarmClass = template.AlarmClass;
            condition.IsEnable = true;
            // The parameters fill the template's placeholders in order, so "Value {0} {1}" reads
            // "Value > 30".
            condition.InsertConditionParam(new UiParamInfo() { Param = ">" });
            condition.InsertConditionParam(new UiParamInfo() { Param = "30" });
            UiMessageBag build = new UiMessageBag(0x00020001, comm.TopLevelServerNO);
            build.MessageData.Add(new List<UiObjectIdentity>() { new UiObjectIdentity(UiClassID.UiClassID_UiDevice, device.Id) });
            build.MessageData.Add(condition);
            // Command 0x00020001 builds the condition for the device, and slot 0 of its answer is
            // the stored condition with its ID.
            condition = (UiAlarmCondition)comm.SendMessageBagWait(build).MessageData[0];

            Dictionary<int, List<UiAlarm>> received;
            AlarmEventManageCenter center = ReceivingCenter(comm, out received);
            // 20 is not over 30 and raises nothing. 35 is, so exactly one alarm must arrive.
            Upload(comm, device, point, 20, 35);
            UiAlarm raised = WaitForAlarm(received, a => a.AlarmCondition == condition.Id);
            Assert.NotNull(raised);
            Assert.Single(received.Values.SelectMany(list => list));
            Assert.Equal(point.Id, raised.AlarmSource);
            Assert.Equal(device.Id, raised.nDeviceID);
            Assert.True(raised.Level > 0);
            Assert.False(raised.IsConfirmed());

            AlarmRecord record = new AlarmRecord() { Alarm = raised, TopLevelServerID = comm.TopLevelServerNodeID };
            List<ResponseError> failures = new List<ResponseError>();
            // The wrong password must fail through the failures callback. The right one confirms
            // with the text "seen". True asks for a confirm, while false below ends the alarm.
            center.SendConfirmOrEndAlarmMsg(comm, new List<AlarmRecord>() { record }, "admin", "wrong", "", true, failures.Add);
            center.SendConfirmOrEndAlarmMsg(comm, new List<AlarmRecord>() { record }, "admin", "secret", "seen", true, failures.Add);
            UiAlarm confirmed = WaitForAlarm(received, a => a.ID == raised.ID && a.IsConfirmed());
            Assert.Equal("seen", confirmed.ConfirmDes);
            Assert.False(confirmed.IsCleared());
            center.SendConfirmOrEndAlarmMsg(comm, new List<AlarmRecord>() { record }, "admin", "secret", "", false, failures.Add);
            // Ending keeps the confirmation, so the wait looks for an update that is both
            // confirmed and cleared.
            Assert.True(WaitForAlarm(received, a => a.ID == raised.ID && a.IsConfirmed() && a.IsCleared()) != null);
            // the ended alarm in 018's handled alarms (GetDoneAlarm's query) and in 031's alarm report (AlarmSearch's query)
            string from = DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss"), to = DateTime.Now.AddMinutes(1).ToString("yyyy-MM-dd HH:mm:ss");
            // Selects alarms confirmed and cleared within a minute of now whose device still
            // exists. In the single row, columns 2, 10, 12, 14 and 16 are the condition, confirm
            // text, ID, device and operator.
            DataRow done = Assert.Single(ReportDataTests.Query(comm, string.Format(@"select top {2} nActuator,nAlarmClass,nAlarmCondition,nAlarmConfirmType,nAlarmSource,nAlarmSourceClass,
                nAlarmTemplate,nAreaID,dtClearTime,dtConfirm,strConfirmDes,strAlarmDesc,nID,nAlarmLevel,nDevice,dtOccurTime,strOperator,nOperator,nServerNO,nStatus from Alarm
                where dtOccurTime >= '{0}' and dtOccurTime <= '{1}' and bConfirm = 1 and bClear = 1 and nAlarmLevel > 0
                and exists (select 1 from NameObject n where n.nID = nDevice ) order by dtOccurTime", from, to, 10)).Rows.Cast<DataRow>());
            // The ID is cast to int because the boxed values are compared by type as well as
            // value, and the nID column comes back as an int.
            Assert.Equal(new object[] { condition.Id, "seen", (int)raised.ID, device.Id, "admin" }, new[] { done[2], done[10], done[12], done[14], done[16] });
            // Keeps the confirmed alarms of this device. Column 4 is the device name, and column
            // 13 is the clear time, which must be set.
            DataRow reported = Assert.Single(ReportDataTests.Query(comm, "select top 10 a.nID,a.nAlarmLevel,a.nAlarmClass,a.strAlarmDesc,a.strDeviceName,a.strOperator,a.strConfirmDes,a.nDevice,a.nAlarmSource,nAlarmSourceClass,"
                + "a.nServerNo,a.dtOccurTime,a.dtConfirm,a.dtClearTime,a.bConfirm,a.bClear from alarm a  where dtOccurTime >= '" + from + "' AND dtOccurTime <= '" + to + "' and a.nDevice in (" + device.Id + ") and ( bConfirm<>0 )").Rows.Cast<DataRow>());
            Assert.Equal("meter", reported[4]);
            Assert.IsType<DateTime>(reported[13]);
            // Only the wrong-password confirm failed. The confirm and the end with the right
            // password reported nothing.
            Assert.Equal(new[] { ResponseError.ErrorCode_LoginFailed }, failures);

            // the alarm classes as 018's GetAllAlarmType asks for them and reads them (index 6)
            UiMessageBag getClasses = new UiMessageBag(0xA002, comm.TopLevelServerNO);
            getClasses.MessageData.Add(UiObjectSaveMode.All);
            getClasses.MessageData.Add(UiClassID.UiAlarmClass);
            getClasses.MessageData.Add(true);
            getClasses.MessageData.Add(-1);
            List<UiNameObject> alarmClasses = (List<UiNameObject>)comm.SendMessageBagWait(getClasses).MessageData[6];
            Assert.Contains(alarmClasses, c => c.Id == raised.AlarmClass && c.ObjectClassId == UiClassID.UiAlarmClass);
        }

        [Fact]
        public void UploadedValueMeetingAPointsBoundConditionRaisesOneAlarmAtItsClassLevel()
        {
            UiServerTcpCommunication comm = Connect();
            UiNameObject device = UiNameObject.CreateObject(UiClassID.UiModbusTcpDevice);
            device = StandIn.Insert(comm, new UiObjectIdentity(UiClassID.Server, comm.TopLevelServerNodeID), device);
            // as 012's DeviceCustomerAlarmConditionDialog creates it: under no device, parameters as AddDeviceCustomAlarmCondition gives them
            UiDevicePointAlarmCondition condition = (UiDevicePointAlarmCondition)UiNameObject.CreateObject(UiClassID.UiDevicePointAlarmCondition);
            condition.AlarmTemplate = -1845493757;
            condition.IsEnable = true;
            condition.GeneratAlarmClass = 12;
            condition.AlarmDesc = "valve too open";
            condition.InsertConditionParam(new UiParamInfo() { Param = ">" });
            condition.InsertConditionParam(new UiParamInfo() { Param = "50" });
            // The condition is stored under NullObject -1 rather than under a device. The point
            // binds it by ID through DevicePointAlarmCondition.
            condition = (UiDevicePointAlarmCondition)StandIn.Insert(comm, new UiObjectIdentity(UiClassID.NullObject, -1), condition);
            // a point the device manager saves under its device with the condition bound (BindDevicePointAlarmDialog)
            UiDevicePoint point = (UiDevicePoint)UiNameObject.CreateObject(UiClassID.UD_TYPE_LONG);
            point.ParentDeviceID = device.Id;
            point.Index = 1;
            point.DevicePointAlarmCondition = new HashSet<int>() { condition.Id };
            point = (UiDevicePoint)StandIn.Insert(comm, new UiObjectIdentity(device.ObjectClassId, device.Id), point);

            Dictionary<int, List<UiAlarm>> received;
            ReceivingCenter(comm, out received);
            // 20 stays under 50, and 80 crosses it and raises the alarm. 90 is still over the
            // limit, and only one alarm may be received in all.
            Upload(comm, device, point, 20, 80, 90);
            UiAlarm raised = WaitForAlarm(received, a => a.AlarmCondition == condition.Id);
            Assert.Single(received.Values.SelectMany(list => list));
            // The source comes from the point, and class 12 and the description come from the
            // condition. The level must be 2.
            Assert.Equal(new object[] { point.Id, 12, 2, "valve too open" }, new object[] { raised.AlarmSource, raised.AlarmClass, raised.Level, raised.Desc });
        }

        [Fact]
        public void ConfirmThatCannotBeSentIsReportedAsFailed()
        {
            Dictionary<int, List<UiAlarm>> received;
            AlarmEventManageCenter center = NewCenter(out received);
            AlarmRecord record = new AlarmRecord() { Alarm = new UiAlarm() { ID = 7, ServerNO = new UiServerNO(1) } };
            List<ResponseError> failures = new List<ResponseError>();
            // The connection is built from an empty UiServerInfo and never opened, so the confirm
            // cannot go out. Exactly one failure must be reported for the one record.
            center.SendConfirmOrEndAlarmMsg(new UiServerTcpCommunication(new UiServerInfo()), new List<AlarmRecord>() { record }, "admin", "secret", "", true, failures.Add);
            Assert.Single(failures);
        }
    }
}
