/*
 * Keeps the client-side store of alarms and card events for every connected server, built as a
 * lazily created singleton. Init wires each server communication: it subscribes to incoming
 * message bags and closures, sends the receive-alarm and receive-event flags and the notify
 * registration, and loads alarm classes and filter ways into static lookup tables. Incoming
 * 0xEF001 bags are queued per top-level server under a lock, and a background thread drains the
 * queue every 200 ms, builds AlarmRecord or EventRecord objects and posts them to the UI
 * dispatcher. There ProcessAlarmRecordReceived and ProcessEventRecordReceived apply capacity
 * limits and the class, device, card-result and filter-way rules before storing records in the
 * AlarmEventRecordManager and raising Added, Removed and Received events for the list views.
 */
namespace WelneTro.Alarm.AlarmEventsList.WizarUserControl
{
    #region File Name   : AlarmEventManageCenter.cs

    using SyvoRo.Data;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Media;
    using System.Xml;
    using System.Xml.Linq;
    using WelneTro.Alarm.AlarmEventsList.Common;
    using WelneTro.Alarm.AlarmEventsList.Config;
    using WelneTro.Alarm.AlarmEventsList.Utility;
    using WelneTro.Common;
    using WelneTro.MessageCommonStruct;
    using WelneTro.Services;
    using WelneTro.Tree;
    using WelneTro.UiMessage;
    using WelneTro.UiObject;
    using WelneTro.Utility.MultiLanguage;
    using VCom.Windows;
    using MultiLanguageService = WelneTro.Utility.MultiLanguage.Services;
    using Text = WelneTro.Utility.MultiLanguage.Services.Text;

    #endregion

    #region Class   : AlarmEventManageCenter

    /// <summary>
    /// Instances come only through SinglInstance, since the constructor is private; all record
    /// lists live in the AlarmEventRecordManager created by Init, while the two public static
    /// dictionaries are shared tables that any class can read.
    /// </summary>
    public class AlarmEventManageCenter : BasePropertyChangedNotifier
    {
        #region Fileds
        /// <summary>
        /// Filter ways keyed first by server machine code and then by filter-way ID;
        /// SaveAllAlarmFilterWayList inserts or replaces an entry by removing and re-adding it, and
        /// DeleteAlarmFilterWay drops one.
        /// </summary>
        public static Dictionary<string, Dictionary<int, FilterWay_Info>> s_AlarmFilterWayList = new Dictionary<string, Dictionary<int, FilterWay_Info>>();
        /// <summary>
        /// Card-result texts by result code; GetAllCashCardResult swaps the whole reference for the
        /// collection held by the multi-language data server, so code that kept the earlier
        /// dictionary object keeps reading that one.
        /// </summary>
        public static Dictionary<int, string> s_BrushCardResultList = new Dictionary<int, string>();
        /// <summary>
        /// Backing field for SinglInstance; it is set once and never reset.
        /// </summary>
        private static AlarmEventManageCenter s_alarmEventManageCenter = null;
        /// <summary>
        /// Keyed by the top-level server node ID of the communicator a 0xEF001 bag came on;
        /// UiMsg_0xEF001Handler appends to it and the worker thread empties it, both only inside
        /// m_receivedAlarmListLock.
        /// </summary>
        private Dictionary<int, List<UiAlarm>> m_receivedAlarmList = null;//存储待处理的告警
        /// <summary>
        /// Maps a command ID to its handler; HandleUiMessageBag ignores any bag whose command is
        /// not in here, and RegisterMessageBagHandler adds only 0xEF001.
        /// </summary>
        private Dictionary<int, MessageBagHandler> m_messageBagHandlerDic = null;
        private AlarmEventRecordManager m_alarmEventRecordManager = null;
        /// <summary>
        /// The reply callback in GetDoneAlarm compares its order ID with this field, so when
        /// GetDoneAlarm is called again before an earlier query answers, the earlier reply is
        /// dropped.
        /// </summary>
        private int m_queryOrderID;//存储查询OrderID 代表查询己经处理告警的命令Id，用来区分并关闭服务端返回的告警
        //获取所有的告警分类信息
        private Dictionary<string, List<UiAlarmClass>> m_allAlarmClass = new Dictionary<string, List<UiAlarmClass>>();
        /// <summary>
        /// Guards m_receivedAlarmList, which the worker thread drains while message handlers fill
        /// it.
        /// </summary>
        private readonly object m_receivedAlarmListLock = new object();
        #endregion

        #region Constructor

        /// <summary>
        /// Private so that SinglInstance is the only way to obtain the center and Init runs once on
        /// the instance it hands out.
        /// </summary>
        private AlarmEventManageCenter()
        {
        }

        #endregion

        #region Properties
        /// <summary>
        /// Exposes the manager that holds the undone, done and event record lists; Init creates it
        /// before anything else.
        /// </summary>
        public AlarmEventRecordManager AlarmEventRecordManager
        {
            get
            {
                return m_alarmEventRecordManager;
            }
        }

        /// <summary>
        /// Creates the instance on first access and runs Init before returning it. The field is
        /// assigned before Init is called, so a read of SinglInstance reached from inside Init gets
        /// the same instance back, not yet fully initialised, rather than creating a second one.
        /// </summary>
        public static AlarmEventManageCenter SinglInstance
        {
            get
            {
                if (AlarmEventManageCenter.s_alarmEventManageCenter == null)
                {
                    s_alarmEventManageCenter = new AlarmEventManageCenter();
                    s_alarmEventManageCenter.Init();
                }

                return s_alarmEventManageCenter;
            }
        }


        /// <summary>
        /// 包含打卡结果过滤器管理器
        /// </summary>
        public AlarmFilterManager IncludingPunchCardResultFilter { get; private set; }

        /// <summary>
        /// 设备ID过滤管理器
        /// </summary>
        public AlarmFilterManager DeviceIDFilter { get; private set; }

        /// <summary>
        /// 排除告警类型过滤管理器
        /// </summary>
        public AlarmFilterManager ExcludeAlarmClassFilter { get; private set; }

        /// <summary>
        /// 包含告警类型过滤管理器
        /// </summary>
        public AlarmFilterManager IncludingAlarmClassFilter { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// Order matters here: the filter managers must exist before InitExcludeAlarmClassSet fills
        /// ExcludeAlarmClassFilter, and the handler table must exist before any communication is
        /// wired, because HandleUiMessageBag drops every bag while m_messageBagHandlerDic is null.
        /// </summary>
        private void Init()
        {
            m_alarmEventRecordManager = new AlarmEventRecordManager();
            IncludingPunchCardResultFilter = new AlarmFilterManager();
            DeviceIDFilter = new AlarmFilterManager();
            IncludingAlarmClassFilter = new AlarmFilterManager();
            ExcludeAlarmClassFilter = new AlarmFilterManager();

            // Loads the class IDs to hide from the workstation's FilterAlarmListByClassConfig.xml
            // into the exclude filter.
            InitExcludeAlarmClassSet();

            GetAllCashCardResult();

            // Starts the background drain loop of StartReceivedAlarmListThread; it keeps running
            // until the application dispatcher begins shutting down.
            StartReceivedAlarmListThread();

            RegisterMessageBagHandler();
            m_receivedAlarmList = new Dictionary<int, List<UiAlarm>>();

            //初始化通讯事件
            List<UiServerTcpCommunication> lstCommunications = ServerManager.GlobalServerManager.Communications;
            // Servers already present at startup are wired here; servers whose tree data finishes
            // loading later are wired by TreeData_EndLoadData.
            if (lstCommunications != null)
            {
                foreach (UiServerTcpCommunication communication in lstCommunications)
                {
                    InitClientCommunication(communication);

                    // Only a connected communication is sent the receive flags, the notify
                    // registration and the history request here; the others get them when
                    // TreeData_EndLoadData runs for their server node.
                    if (communication.State == CommunicationState.Connected)
                    {
                        IsLoginEventAndAlarm(communication);
                    }
                }
            }

            if (ServerManager.GlobalServerManager.TreeData != null)
            {
                ServerManager.GlobalServerManager.TreeData.EndLoadData += TreeData_EndLoadData;
            }

            // Config changes trim or clear the cached records, and the three filter-way events
            // keep s_AlarmFilterWayList in step with filter ways added, removed or edited through
            // AlarmFilterWayUtility.
            AlarmEventConfig.SingleInstance.ConfigChanged += SingleInstance_ConfigChanged;
            VCom.Windows.AlarmFilterWayUtility.Singleton.AlarmFilterWayAdded += new EventHandler<ObjectInfoChangeArgs>(Singleton_AlarmFilterWayAdded);
            VCom.Windows.AlarmFilterWayUtility.Singleton.AlarmFilterWayDeleted += new EventHandler<ObjectInfoChangeArgs>(Singleton_AlarmFilterWayDeleted);
            VCom.Windows.AlarmFilterWayUtility.Singleton.AlarmFilterWayChanged += new EventHandler<ObjectInfoChangeArgs>(Singleton_AlarmFilterWayChanged);
        }

        /// <summary>
        /// Reloads the changed filter way from AlarmFilterWayUtility and replaces the cached entry
        /// with the same ID; events without a name object are ignored.
        /// </summary>
        void Singleton_AlarmFilterWayChanged(object sender, ObjectInfoChangeArgs e)
        {
            if (e != null && e.NameObject != null)
            {
                GetAlarmFilterWay(e.MachineCode, e.NameObject.Id);
            }
        }

        /// <summary>
        /// Drops the filter way from its machine code's table; events without a name object are
        /// ignored.
        /// </summary>
        void Singleton_AlarmFilterWayDeleted(object sender, ObjectInfoChangeArgs e)
        {
            if (e != null && e.NameObject != null)
            {
                DeleteAlarmFilterWay(e.MachineCode, e.NameObject.Id);
            }
        }

        /// <summary>
        /// A newly added filter way takes the same path as a change, so SaveAllAlarmFilterWayList
        /// inserts a fresh entry for its machine code.
        /// </summary>
        void Singleton_AlarmFilterWayAdded(object sender, ObjectInfoChangeArgs e)
        {
            if (e != null && e.NameObject != null)
            {
                GetAlarmFilterWay(e.MachineCode, e.NameObject.Id);
            }
        }

        /// <summary>
        /// 初始化屏蔽的告警类型
        /// </summary>
        private void InitExcludeAlarmClassSet()
        {
            // Path.Combine puts the relative path under the workstation config folder; a missing
            // file leaves the exclude filter empty, which lets every class through.
            string strConfigPath = Path.Combine(UiServices.Path.WorkStationConfigPath, @"DeviceMonitor\FilterAlarmListByClassConfig.xml");

            if (File.Exists(strConfigPath))
            {
                XmlConfigHelper objXmlConfigHelper = new XmlConfigHelper(strConfigPath, "Config");
                XElement xRoot = objXmlConfigHelper.Root;
                if (xRoot != null)
                {
                    int tmp;
                    // Every direct child of the root counts, whatever its element name; for
                    // example a child with text 12 adds class 12, and one whose text is not an
                    // integer is skipped rather than failing the load.
                    IEnumerable<XElement> selectCollection = from xAlarmClass in xRoot.Elements()
                                                             select xAlarmClass;

                    foreach (XElement xAlarmClass in selectCollection)
                    {
                        if (int.TryParse(xAlarmClass.Value, out tmp))
                        {
                            // Uses the overload without a machine code, the set that
                            // IsValidAlarmEventClass checks through HasAlarmFilter() and
                            // ContainsAlarmFilter(class) for alarms from any server.
                            ExcludeAlarmClassFilter.AddAlarmFilter(tmp);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Walks every ConfigType value and masks it against e.ConfigType, so one change that
        /// carries both the Event and the Alarm flag runs both branches in a single call.
        /// </summary>
        private void SingleInstance_ConfigChanged(object sender, AlarmEventConfig.ConfigChangedEventArgs e)
        {
            foreach (AlarmEventConfig.ConfigType type in Enum.GetValues(typeof(AlarmEventConfig.ConfigType)))
            {
                switch (e.ConfigType & type)
                {
                    case AlarmEventConfig.ConfigType.Event:
                        AlarmEventConfig.EventConfig eventCfg = AlarmEventConfig.SingleInstance.EventCnfg;
                        // With events still received, the manager trims the event list against
                        // MaxEventCount and each record it returns is announced so views drop its
                        // row; with events turned off the list is cleared without per-record
                        // Removed events.
                        if (eventCfg.IsReceiveEvent)
                        {
                            List<EventRecord> lstEventRecord = m_alarmEventRecordManager.RemoveEventRecordRange(eventCfg.MaxEventCount, -1, -1, false);
                            foreach (EventRecord eventRecord in lstEventRecord)
                            {
                                OnAlarmEventRecordRemoved(new AlarmEventRecordEventArgs(eventRecord));
                            }
                        }
                        else
                        {
                            m_alarmEventRecordManager.ClearEventRecord();
                        }

                        break;

                    case AlarmEventConfig.ConfigType.Alarm:
                        AlarmEventConfig.AlarmConfig alarmInfoConfig = AlarmEventConfig.SingleInstance.AlarmCnfg;
                        // Done and undone lists are trimmed separately, against MaxDoneAlarmCount
                        // and MaxAlarmCount, and every returned record raises
                        // AlarmEventRecordRemoved; turning alarms off clears both through
                        // ClearAlarmRecord without those events.
                        if (alarmInfoConfig.IsReceiveAlarm)
                        {
                            List<AlarmRecord> lstDoneAlarmRecord = m_alarmEventRecordManager.RemoveDoneAlarmRecordRange(alarmInfoConfig.MaxDoneAlarmCount, -1, -1, false);
                            foreach (AlarmRecord alarmRecord in lstDoneAlarmRecord)
                            {
                                OnAlarmEventRecordRemoved(new AlarmEventRecordEventArgs(alarmRecord));
                            }


                            List<AlarmRecord> lstUndoneAlarmRecord = m_alarmEventRecordManager.RemoveUnDoneAlarmRecordRange(alarmInfoConfig.MaxAlarmCount, -1, -1, false);
                            foreach (AlarmRecord alarmRecord in lstUndoneAlarmRecord)
                            {
                                OnAlarmEventRecordRemoved(new AlarmEventRecordEventArgs(alarmRecord));
                            }
                        }
                        else
                        {
                            m_alarmEventRecordManager.ClearAlarmRecord();
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Runs when a server's tree data has loaded: it resolves that server's main communicator
        /// and wires it the same way Init wires the startup ones. Both callees ignore a null
        /// communicator.
        /// </summary>
        private void TreeData_EndLoadData(object sender, ServerNodeEventArgs e)
        {
            UiServerTcpCommunication communcation = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(e.ServerDataNode);
            InitClientCommunication(communcation);
            IsLoginEventAndAlarm(communcation);
        }

        /// <summary>
        /// Only 0xEF001 is dispatched; handling another pushed command means adding its ID and a
        /// MessageBagHandler here.
        /// </summary>
        private void RegisterMessageBagHandler()
        {
            m_messageBagHandlerDic = new Dictionary<int, MessageBagHandler>();
            m_messageBagHandlerDic.Add((int)UiMessageCmdID.UiMessageCmdID_0xEF001, new MessageBagHandler(UiMsg_0xEF001Handler));
        }

        /// <summary>
        /// 初始化彼此告警事件与告警列表的通讯
        /// </summary>
        /// <param name="communicator"></param>
        private void InitClientCommunication(UiServerTcpCommunication communicator)
        {
            if (communicator != null)
            {
                // Removing before adding keeps exactly one subscription per handler even when a
                // communicator is wired twice, for example at startup and again from
                // TreeData_EndLoadData; removing a handler that was never added does nothing.
                UnregisterCommunicationEvent(communicator);
                RegisterCommunicationEvent(communicator);

                // These loads fill the colour and sound tables of AlarmTypeColorSet and
                // AlarmCustomType and the static s_AlarmFilterWayList; GetAllCommonAlarmClass
                // returns at once for a null machine code or one already present in
                // m_allAlarmClass.
                GetAllCommonAlarmClass(communicator, communicator.RemoteStringMachineCode);//获取所有正常状态下的告警分类
                GetAllAlarmType(communicator, communicator.RemoteStringMachineCode);//处理Type为1的告警类型
                GetAllAlarmFilterWay(communicator);//处理所有的配置过滤方式
            }
        }

        /// <summary>
        /// 注册通讯对象的EF005新消息命令
        /// </summary>
        private void RegisterAlarmNotifyMsg(UiServerTcpCommunication communicator)
        {
            if (communicator != null)
            {
                // The 0xEF00A bag carries a list of command IDs, here only 0xEF005; a closed
                // communicator gets only a log line and no retry.
                if (communicator.IsOpen)
                {
                    List<int> lstMsgID = new List<int>();
                    lstMsgID.Add((int)UiMessageCmdID.UiMessageCmdID_0xEF005);
                    UiMessageBag msgRegister = new UiMessageBag((int)UiMessageCmdID.UiMessageCmdID_0xEF00A, communicator.TopLevelServerNO);
                    msgRegister.MessageData.Add(lstMsgID);
                    communicator.SendMessageBag(msgRegister);
                }
                else
                {
                    TestHelper.OutputMsg("告警列表中注册告警通知事件时通讯对象没打开连接", true);   
                }
            }
        }

        /// <summary>
        /// 反注册通讯对象的EF005新消息命令
        /// </summary>
        private void UnregisterAlarmNotifyMsg(UiServerTcpCommunication communicator)
        {
            if (communicator != null)
            {
                // Mirror of RegisterAlarmNotifyMsg that sends 0xEF00B with the same single-ID
                // list.
                if (communicator.IsOpen)
                {
                    List<int> lstMsgID = new List<int>();
                    lstMsgID.Add((int)UiMessageCmdID.UiMessageCmdID_0xEF005);
                    UiMessageBag msgUnregister = new UiMessageBag((int)UiMessageCmdID.UiMessageCmdID_0xEF00B, communicator.TopLevelServerNO);
                    msgUnregister.MessageData.Add(lstMsgID);
                    communicator.SendMessageBag(msgUnregister);
                }
                else
                {
                    TestHelper.OutputMsg("告警列表中反注册告警通知事件时通讯对象没打开连接", true);
                }
            }
        }

        /// <summary>
        /// 获取历史告警
        /// </summary>
        private void GetHistoryAlarmMessage(UiServerTcpCommunication communicator)
        {
            if (communicator != null)
            {
                // Sent as 0xEF0E3 to the top-level server with two zero doubles followed by
                // MaxHistoryCount; unlike the notify registration it sends without checking IsOpen
                // and attaches no reply callback.
                UiMessageBag msgQueryHistoryAlarm = new UiMessageBag((int)UiMessageCmdID.UiMessageCmdID_0xEF0E3, communicator.TopLevelServerNO);
                msgQueryHistoryAlarm.MessageData.Add((double)0);
                msgQueryHistoryAlarm.MessageData.Add((double)0);
                msgQueryHistoryAlarm.MessageData.Add(AlarmEventConfig.SingleInstance.AlarmCnfg.MaxHistoryCount);
                communicator.SendMessageBag(msgQueryHistoryAlarm);
            }
        }

        /// <summary>
        /// 获取己经处理告警
        /// </summary>
        /// <param name="communicator">服务端通讯器</param>
        /// <param name="fromDateTime">开始时间</param>
        /// <param name="toDateTime">结束时间</param>
        public void GetDoneAlarm(UiServerTcpCommunication communicator, DateTime fromDateTime, DateTime toDateTime)
        {
            if (communicator != null)
            {
                if (communicator.IsOpen)
                {
                    //清除客户端缓存的己处理告警，确保缓存的已处理告警数量不会过大
                    List<AlarmRecord> lstDoneAlarmRecord = m_alarmEventRecordManager.CopyDoneAlarmRecordList();
                    // Every cached done record is removed and announced before the query, so the
                    // reply fills an empty done list; iterating a copy lets the loop remove from
                    // the manager while it runs.
                    foreach (AlarmRecord alarmRecord in lstDoneAlarmRecord)
                    {
                        m_alarmEventRecordManager.RemoveDoneAlarmRecord(alarmRecord);
                        OnAlarmEventRecordRemoved(new AlarmEventRecordEventArgs(alarmRecord));
                        
                    }

                    //处理历史告警
                    int nMaxDoneCount = AlarmEventConfig.SingleInstance.AlarmCnfg.MaxDoneAlarmCount - this.DoneAlarmRecordCount;
                    // The budget is MaxDoneAlarmCount minus the done records still cached after
                    // the clearing loop, normally the whole maximum: with a maximum of 500 the
                    // query asks for top 500. A budget of zero or less shows the cache-full box
                    // and sends nothing.
                    if (nMaxDoneCount > 0)
                    {
                        // Selects confirmed and cleared rows with a positive level inside the
                        // inclusive date range, only for devices present in NameObject, ordered by
                        // occurrence time; with top N this returns the oldest rows, so 800 matches
                        // and a budget of 500 leave the 300 newest unfetched. Dates go into the
                        // text at second precision.
                        string strSql = string.Format(@"select top {2} nActuator,nAlarmClass,nAlarmCondition,nAlarmConfirmType,nAlarmSource,nAlarmSourceClass,
                                    nAlarmTemplate,nAreaID,dtClearTime,dtConfirm,strConfirmDes,strAlarmDesc,nID,nAlarmLevel,nDevice,dtOccurTime,strOperator,
                                    nOperator,nServerNO,nStatus
                                    from Alarm
                                    where dtOccurTime >= '{0}'
                                    and dtOccurTime <= '{1}'
                                    and bConfirm = 1 and bClear = 1
                                    and nAlarmLevel > 0
                                    and exists (select 1 from NameObject n where n.nID = nDevice ) order by dtOccurTime", fromDateTime.ToString("yyyy-MM-dd HH:mm:ss"), toDateTime.ToString("yyyy-MM-dd HH:mm:ss"), nMaxDoneCount);
                        // 0x80001 carries the SQL text to the top-level server; the result table
                        // comes back at MessageData[3] of the reply.
                        UiMessageBag msgQueryAlarmMessage = new UiMessageBag((int)UiMessageCmdID.UiMessageCmdID_0x80001, communicator.TopLevelServerNO);
                        msgQueryAlarmMessage.MessageData.Add(strSql);

                        // SendMessageBag returns the order ID, kept in m_queryOrderID so the
                        // callback can tell its own reply from that of a newer query.
                        m_queryOrderID = communicator.SendMessageBag(msgQueryAlarmMessage, delegate(UiServerTcpCommunication comm, UiMessageBag msgRnd, UiMessageBag msgRst)
                        {
                            if (ResultCodeEnumJudgeHelper.IsSucceeded(msgRnd.Head.ErrorCode) && m_queryOrderID == msgRnd.Head.OrderID)
                            {
                                // A reply whose index 3 is not a DataTable adds nothing.
                                DataTable resultTable = msgRnd.MessageData[3] as DataTable;

                                if (resultTable != null)
                                {

                                    foreach (DataRow row in resultTable.Rows)
                                    {
                                        // Columns are read by position in the SELECT order, 0 for
                                        // nActuator through 19 for nStatus, so changing the column
                                        // list means shifting these indexes; nullable columns keep
                                        // the UiAlarm default when they hold DBNull.
                                        UiAlarm uiAlarm = new UiAlarm();
                                        uiAlarm.Actuator = Convert.ToInt32(row[0]);
                                        if (!Convert.IsDBNull(row[1])) uiAlarm.AlarmClass = Convert.ToInt32(row[1]);
                                        if (!Convert.IsDBNull(row[2])) uiAlarm.AlarmCondition = Convert.ToInt32(row[2]);
                                        uiAlarm.AlarmConfirmType = Convert.ToInt32(row[3]);
                                        if (!Convert.IsDBNull(row[4])) uiAlarm.AlarmSource = Convert.ToInt32(row[4]);
                                        if (!Convert.IsDBNull(row[5])) uiAlarm.AlarmSourceClass = Convert.ToInt32(row[5]);
                                        if (!Convert.IsDBNull(row[6])) uiAlarm.AlarmTemplate = Convert.ToInt32(row[6]);
                                        if (!Convert.IsDBNull(row[7])) uiAlarm.AreaID = Convert.ToInt32(row[7]);
                                        if (!Convert.IsDBNull(row[8])) uiAlarm.ClearTime = Convert.ToDateTime(row[8]);
                                        if (!Convert.IsDBNull(row[9])) uiAlarm.Confirm = Convert.ToDateTime(row[9]);
                                        if (!Convert.IsDBNull(row[10])) uiAlarm.ConfirmDes = Convert.ToString(row[10]);
                                        if (!Convert.IsDBNull(row[11])) uiAlarm.Desc = Convert.ToString(row[11]);
                                        uiAlarm.ID = Convert.ToUInt64(row[12]);
                                        if (!Convert.IsDBNull(row[13])) uiAlarm.Level = Convert.ToInt32(row[13]);
                                        if (!Convert.IsDBNull(row[14])) uiAlarm.nDeviceID = Convert.ToInt32(row[14]);
                                        if (!Convert.IsDBNull(row[15])) uiAlarm.OccurTime = Convert.ToDateTime(row[15]);
                                        if (!Convert.IsDBNull(row[16])) uiAlarm.Operator = Convert.ToString(row[16]);
                                        if (!Convert.IsDBNull(row[17])) uiAlarm.OperatorID = Convert.ToInt32(row[17]);
                                        // ServerNO comes from the nServerNO column; together with
                                        // the top-level ID and alarm ID it is what
                                        // ContainsUndoneAlarmRecord and ContainsDoneAlarmRecord
                                        // match on later.
                                        uiAlarm.ServerNO = new UiServerNO(Convert.ToInt32(row[18]));
                                        if (!Convert.IsDBNull(row[19])) uiAlarm.Status = Convert.ToInt32(row[19]);

                                        // Records are stamped with the communicator captured by
                                        // GetDoneAlarm rather than the one passed to the callback,
                                        // then take the same path as pushed alarms, including
                                        // capacity checks, filters and sound.
                                        AlarmRecord alarmRecord = new AlarmRecord();
                                        alarmRecord.TopLevelServerID = communicator.TopLevelServerNodeID;
                                        alarmRecord.MachineCodeString = communicator.RemoteStringMachineCode;
                                        alarmRecord.AlarmSourceName = SinglInstance.GetAlarmSourcePath(communicator, uiAlarm);
                                        alarmRecord.Alarm = uiAlarm;
                                        ProcessAlarmRecordReceived(alarmRecord);
                                    }
                                }
                            }
                        });
                    }
                    else
                    {
                        //打卡电子告警的最大记录数 - 现有己经处理告警记录数 = 0
                        VCom.Windows.UiMessageBox.ShowDialog("本地缓存告警数己满, 无法获取己处理的告警!", MultiLanguageHelper.GetMultiLanguage("Common.MsgBoxTitle.Tip"));
                    }
                }
            }
        }

        /// <summary>
        /// Builds new delegates for the same methods; delegate equality makes these removals match
        /// the earlier subscriptions.
        /// </summary>
        private void UnregisterCommunicationEvent(UiServerTcpCommunication communicator)
        {
            if (communicator != null)
            {
                communicator.MessageBagReceived -= new EventHandler<MessageBagEventArgs>(communicator_MessageBagReceived);
                communicator.Closed -= new EventHandler<CommunicationEventArgs>(communicator_Closed);
            }
        }

        private void RegisterCommunicationEvent(UiServerTcpCommunication communicator)
        {
            if (communicator != null)
            {
                communicator.MessageBagReceived += new EventHandler<MessageBagEventArgs>(communicator_MessageBagReceived);
                communicator.Closed += new EventHandler<CommunicationEventArgs>(communicator_Closed);
            }
        }

        /// <summary>
        /// After a close the server's alarm and event records are cleared in bulk by top-level node
        /// ID, without per-record Removed events, and CommunicationLost is then raised with the
        /// same arguments.
        /// </summary>
        private void communicator_Closed(object sender, CommunicationEventArgs e)
        {
            UiServerTcpCommunication communicator = e.Communication;
            //通讯是自动关闭的才需要反注册事件
            if (!communicator.IsManualClose)
                UnregisterCommunicationEvent(communicator);

            m_alarmEventRecordManager.ClearAlarmRecord(communicator.TopLevelServerNodeID);
            m_alarmEventRecordManager.ClearEventRecord(communicator.TopLevelServerNodeID);
            OnCommunicationLost(e);
        }

        /// <summary>
        /// Runs for every bag on every wired communicator; routing by command ID happens in
        /// HandleUiMessageBag.
        /// </summary>
        private void communicator_MessageBagReceived(object sender, MessageBagEventArgs e)
        {
            UiServerTcpCommunication communicator = e.Communication;
            UiMessageBag uiMessageBag = e.MessageBag;

            HandleUiMessageBag(communicator, uiMessageBag);
        }

        /// <summary>
        /// 处理接收网络对象和告警消息
        /// </summary>
        /// <param name="uiMessageBag">网络通讯收到的包</param>
        private void HandleUiMessageBag(UiServerTcpCommunication communicator, UiMessageBag uiMessageBag)
        {
            // A command with no registered handler, a null bag or a null communicator is ignored
            // without any log.
            MessageBagHandler handler = null;

            if (m_messageBagHandlerDic != null &&
                communicator != null &&
                uiMessageBag != null &&
                m_messageBagHandlerDic.TryGetValue(uiMessageBag.Head.CommandID, out handler))
            {
                handler(communicator, uiMessageBag);
            }
        }

        /// <summary>
        /// Batches pushed alarms: the network side only appends to m_receivedAlarmList, and this
        /// thread turns them into records every 200 ms and hands each one to the UI dispatcher, so
        /// it never changes the record lists itself.
        /// </summary>
        private void StartReceivedAlarmListThread()
        {
            Thread t = new Thread(() =>
                {
                    // If no WPF application exists when the thread starts, it returns at once and
                    // queued alarms are never drained.
                    Application uiApp = Application.Current;
                    if (uiApp != null && uiApp.Dispatcher != null)
                    {
                        Dictionary<int, List<UiAlarm>> lstAlarm = new Dictionary<int, List<UiAlarm>>();
                        // The method groups become typed delegates once, because Dispatcher.Invoke
                        // and BeginInvoke take a Delegate plus its arguments.
                        Func<int, UiServerTcpCommunication> getComm = GetComm;
                        Action<AlarmRecord> processAlarmRecordReceived = ProcessAlarmRecordReceived;
                        Action<EventRecord> processEventRecordReceived = ProcessEventRecordReceived;
                        // The loop ends once the dispatcher starts shutting down; as a background
                        // thread it also never keeps the process alive.
                        while (uiApp.Dispatcher != null && !uiApp.Dispatcher.HasShutdownStarted && !uiApp.Dispatcher.HasShutdownFinished)
                        {
                            Thread.Sleep(200);

                            // The pending lists are moved out under the lock and processed
                            // afterwards, so handlers wait only for the copy; new arrivals then go
                            // into fresh lists that UiMsg_0xEF001Handler creates.
                            lstAlarm.Clear();
                            lock (m_receivedAlarmListLock)
                            {
                                foreach (KeyValuePair<int, List<UiAlarm>> item in m_receivedAlarmList)
                                {
                                    lstAlarm.Add(item.Key, item.Value);
                                }
                                m_receivedAlarmList.Clear();
                            }


                            foreach (KeyValuePair<int, List<UiAlarm>> item in lstAlarm)
                            {
                                int topServerNumber = item.Key;
                                List<UiAlarm> uiAlarmList = item.Value;
                                // The communicator is resolved synchronously on the UI thread
                                // through GetComm; when its server is gone or closed by now, the
                                // whole batch for that server is dropped.
                                UiServerTcpCommunication comm = uiApp.Dispatcher.Invoke(getComm, topServerNumber) as UiServerTcpCommunication;

                                if (comm != null && comm.IsOpen)
                                {
                                    foreach (UiAlarm uiAlarm in uiAlarmList)
                                    {
                                        // A level above zero makes an AlarmRecord; zero or below
                                        // is treated as a card event and becomes an EventRecord
                                        // whose address is the source path.
                                        if (uiAlarm.Level > 0)//真实告警
                                        {
                                            AlarmRecord alarmRecord = new AlarmRecord();
                                            alarmRecord.TopLevelServerID = comm.TopLevelServerNodeID;
                                            alarmRecord.MachineCodeString = comm.RemoteStringMachineCode;
                                            alarmRecord.AlarmSourceName = GetAlarmSourcePath(comm, uiAlarm);
                                            alarmRecord.Alarm = uiAlarm;
                                            // BeginInvoke queues processing on the dispatcher
                                            // without waiting, and records from one batch are
                                            // queued in the order they arrived.
                                            uiApp.Dispatcher.BeginInvoke(processAlarmRecordReceived, alarmRecord);
                                        }
                                        else
                                        {//电子卡事件
                                            EventRecord eventRecord = new EventRecord();
                                            eventRecord.TopLevelServerID = comm.TopLevelServerNodeID;
                                            eventRecord.MachineCodeString = comm.RemoteStringMachineCode;
                                            eventRecord.CardEventAddress = GetAlarmSourcePath(comm, uiAlarm);
                                            eventRecord.Alarm = uiAlarm;
                                            uiApp.Dispatcher.BeginInvoke(processEventRecordReceived, eventRecord);
                                        }
                                    }
                                }
                            }
                        }
                    }
                });

            t.IsBackground = true;

            t.Start();
        }

        /// <summary>
        /// 处理接收到的告警记录
        /// </summary>
        /// <param name="alarmRecord">待处理的告警记录</param>
        private void ProcessAlarmRecordReceived(AlarmRecord alarmRecord)
        {
            // Decides where an incoming alarm goes: one already cached in the undone or done list
            // is updated in place, while a new one may evict the first entry of its target list
            // and must survive the Received handlers and the filters before it is stored and its
            // sound starts.
            if (alarmRecord != null)
            {
                TestHelper.OutputMsg("开始处理告警：" + alarmRecord.Desc, true);

                // With alarm reception off the record is dropped entirely, sound handling
                // included.
                if (AlarmEventConfig.SingleInstance.AlarmCnfg.IsReceiveAlarm)
                {
                    // Any confirmed or ended state stops the sound for this alarm ID on its
                    // server, whichever branch follows.
                    if (alarmRecord.IsConfirmed || alarmRecord.IsEnded)
                    {
                        AlarmSoundManager.s_Single.Stop(GetComm(alarmRecord.TopLevelServerID), alarmRecord.Alarm.ID);

                        TestHelper.OutputMsg("告警已确认或已结束：" + alarmRecord.Desc, true);
                    }

                    /*20130627 与平台研发部垫支通过，垫支方案为：
                     * 在已经处理告警中，如果此告警存在，删除后再添加
                     * 同一重告警根据是否确认或结束状态判断处理模式如下：
                     * 如果已经确认并结束：
                       在待处理告警表中根据，所属分站ID，所属分站服务端编号，告警ID，查询是否存在记录，如果存在则删除，
                       然后告警类型判断，如果是最新告警则添加，否则丢弃此已结束且最新告警服务端原始消息
                       然后给UI发送告警改变消息，进行数据显示同步处理，这样垫支的好处是告警的处理
                       不需要去修改原有的逻辑，最大程度上减少了处理量，提升解决问题的效率。因为
                       平台研发部门垫支的是服务端，修复的客户端的垫支仅仅是把查询不到处理方式及告警条件 分辨的置空，这样确认并解除同步的功能一样可以实现 。
                       问题解决结束
                     * 如果已经确认但未结束：在待处理告警中查询是否存在此告警，如果存在则更新
                     * 如果未确认：在待处理告警中查询是否存在此告警，如果存在则更新
                       然后告警类型判断，如果是最新告警则添加，否则丢弃此告警服务端原始消息
                       然后给UI发送告警改变消息，进行数据显示同步处理，这样垫支的好处是告警的处理
                       不需要去修改原有的逻辑，最大程度上减少了处理量，提升解决问题的效率。因为
                       平台研发部门垫支的是服务端，修复的客户端的垫支仅仅是把查询不到处理方式及告警条件 分辨的置空，这样确认并解除同步的功能一样可以实现 。
                       问题解决结束
                     * 
                     * 调整好已经处理告警记录刷新后，在更新己经处理告警记录列表的地方还需要额外按ID删除已经处理告警记录一次，
                     * 兼容旧服务端数据异常的问题和后面新服务端扩展时候数据异常问题！问题解决结束。
                     * 
                     * 
                     * */
                    if (m_alarmEventRecordManager.ContainsUndoneAlarmRecord(
                        alarmRecord.TopLevelServerID,
                        alarmRecord.ServerNO.Value, 
                        alarmRecord.ID))
                    {
                        // A known undone alarm that is now both confirmed and ended is removed
                        // first with a Removed event, then AddOrUpdateAlarmRecord stores it again,
                        // so a view sees a removal followed by an add; in any other state it is
                        // simply updated.
                        if (alarmRecord.IsConfirmed && alarmRecord.IsEnded)
                        {
                            m_alarmEventRecordManager.RemoveUnDoneAlarmRecord(alarmRecord);
                            OnAlarmEventRecordRemoved(new AlarmEventRecordEventArgs(alarmRecord));
                        }
                        m_alarmEventRecordManager.AddOrUpdateAlarmRecord(alarmRecord);
                        OnAlarmEventRecordAdded(new AlarmEventRecordEventArgs(alarmRecord));

                        TestHelper.OutputMsg("告警已存在待处理告警中，将重新处理：" + alarmRecord.Desc, true);
                    }
                    else if (m_alarmEventRecordManager.ContainsDoneAlarmRecord(
                                 alarmRecord.TopLevelServerID,
                        alarmRecord.ServerNO.Value, 
                        alarmRecord.ID))
                    {
                        // An alarm already in the done list is updated with no capacity check, no
                        // Received handlers, no filters and no sound.
                        m_alarmEventRecordManager.AddOrUpdateAlarmRecord(alarmRecord);
                        OnAlarmEventRecordAdded(new AlarmEventRecordEventArgs(alarmRecord));
                        TestHelper.OutputMsg("告警已存在已处理告警中，将重新处理：" + alarmRecord.Desc, true);
                    }
                    else
                    {
                        // Only the list the new alarm will join is trimmed: confirmed and ended
                        // goes to the done list, anything else to the undone list. The eviction
                        // runs before the Received handlers and the filters below.
                        if (alarmRecord.IsConfirmed && alarmRecord.IsEnded)
                        {
                            if (!CanAcceptNewDoneAlarmRecord)
                            {
                                AlarmRecord oldestDoneAlarm;
                                bool removeSucceeded = m_alarmEventRecordManager.RemoveFirstDoneAlarmRecord(out oldestDoneAlarm);

                                if (removeSucceeded)
                                {
                                    OnAlarmEventRecordRemoved(new AlarmEventRecordEventArgs(oldestDoneAlarm));
                                }
                            }
                        }
                        else
                        {
                            if (!CanAcceptNewAlarmRecord)
                            {
                                AlarmRecord oldestUndoneAlarmRecord;
                                bool removeSucceeded = m_alarmEventRecordManager.RemoveFirstUnDoneAlarmRecord(out oldestUndoneAlarmRecord);

                                if (removeSucceeded)
                                {
                                    OnAlarmEventRecordRemoved(new AlarmEventRecordEventArgs(oldestUndoneAlarmRecord));
                                }
                            }
                        }

                        // Passes when either list is below its maximum. Example: MaxAlarmCount 100
                        // with 100 undone records; the eviction above drops the first one, the
                        // count becomes 99 and the new unconfirmed alarm goes on.
                        if (CanAcceptNewAlarmRecord || CanAcceptNewDoneAlarmRecord)
                        {
                            // The second argument tells whether any Received handler is
                            // subscribed; when the args report IsCanceled after the handlers ran,
                            // the alarm is not stored.
                            AlarmEventRecordCancelableEventArgs eventArgs = new AlarmEventRecordCancelableEventArgs(alarmRecord, AlarmEventRecordReceived != null);
                            OnAlarmEventRecordReceived(eventArgs);

                            if (!eventArgs.IsCanceled && IsValidAlarmRecord(alarmRecord))
                            {
                                m_alarmEventRecordManager.AddOrUpdateAlarmRecord(alarmRecord);
                                OnAlarmEventRecordAdded(new AlarmEventRecordEventArgs(alarmRecord));

                                //发出声音进行提醒
                                AlarmSoundManager.s_Single.Play(GetComm(alarmRecord.TopLevelServerID), alarmRecord.Alarm);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An alarm is kept only when its class and device pass the filters and the current filter
        /// way for its machine code has display info with IsShow set; a null lookup from
        /// AlarmShowManager counts as hidden.
        /// </summary>
        private bool IsValidAlarmRecord(AlarmRecord alarmRecord)
        {
            bool isValid = false;
            if (alarmRecord != null)
            {
                isValid = IsValidAlarmEventClass(alarmRecord) && IsValidAlarmEventDeviceID(alarmRecord);

                CustomTypeInfo objAlarmInfoConfigCfg = AlarmShowManager.s_Single.GetCurrentAlarmFilterWayInfo(alarmRecord.MachineCodeString, alarmRecord.Alarm);
                isValid &= objAlarmInfoConfigCfg != null && objAlarmInfoConfigCfg.IsShow;
            }
            return isValid;
        }

        /// <summary>
        /// 判断告警类型是否有效
        /// </summary>
        /// <param name="alarmEventRecord"></param>
        /// <returns></returns>
        private bool IsValidAlarmEventClass(AlarmEventRecord alarmEventRecord)
        {
            bool isValid = false;
            if (alarmEventRecord != null)
            {
                // Each filter applies twice, once for the record's machine code and once globally,
                // and an empty set lets everything through. Example: global exclude {5} rejects
                // class 5 from any server; include {1, 2} for machine code M rejects class 3 from
                // M but not from a server with no include set. Exclusion is checked first.
                isValid = (!ExcludeAlarmClassFilter.HasAlarmFilter(alarmEventRecord.MachineCodeString) || !ExcludeAlarmClassFilter.ContainsAlarmFilter(alarmEventRecord.MachineCodeString, alarmEventRecord.Alarm.AlarmClass)) &&
                          (!ExcludeAlarmClassFilter.HasAlarmFilter() || !ExcludeAlarmClassFilter.ContainsAlarmFilter(alarmEventRecord.Alarm.AlarmClass));

                if (isValid)
                {
                    isValid = (!IncludingAlarmClassFilter.HasAlarmFilter(alarmEventRecord.MachineCodeString) || IncludingAlarmClassFilter.ContainsAlarmFilter(alarmEventRecord.MachineCodeString, alarmEventRecord.Alarm.AlarmClass)) &&
                              (!IncludingAlarmClassFilter.HasAlarmFilter() || IncludingAlarmClassFilter.ContainsAlarmFilter(alarmEventRecord.Alarm.AlarmClass));
                }
            }
            return isValid;
        }

        /// <summary>
        /// Same per-machine and global rule as the class filter, applied to nDeviceID with an
        /// include set only; an empty DeviceIDFilter accepts every device.
        /// </summary>
        private bool IsValidAlarmEventDeviceID(AlarmEventRecord alarmEventRecord)
        {
            bool isValid = false;
            if (alarmEventRecord != null)
            {
                isValid = (!DeviceIDFilter.HasAlarmFilter(alarmEventRecord.MachineCodeString) || DeviceIDFilter.ContainsAlarmFilter(alarmEventRecord.MachineCodeString, alarmEventRecord.Alarm.nDeviceID)) &&
                          (!DeviceIDFilter.HasAlarmFilter() || DeviceIDFilter.ContainsAlarmFilter(alarmEventRecord.Alarm.nDeviceID));
            }
            return isValid;
        }

        /// <summary>
        /// 判断打卡结果是否有效
        /// </summary>
        /// <param name="eventRecord"></param>
        /// <returns></returns>
        private bool IsValidPunchCardResult(EventRecord eventRecord)
        {
            bool isValid = false;
            if (eventRecord != null)
            {
                // Every event that is not a card-result event passes; for card-result events the
                // PuchCash value must be in the include set of its machine code and in the global
                // set, wherever those sets are not empty.
                isValid = true;
                //打卡结果包含设置 仅仅对持续打卡 才进行设置
                if (eventRecord.Alarm.AlarmClass == (int)UiAlarmClassDefs.CashCardResult) //打卡结果标志
                {
                    isValid = (!IncludingPunchCardResultFilter.HasAlarmFilter(eventRecord.MachineCodeString) || IncludingPunchCardResultFilter.ContainsAlarmFilter(eventRecord.MachineCodeString, eventRecord.PuchCash)) &&
                              (!IncludingPunchCardResultFilter.HasAlarmFilter() || IncludingPunchCardResultFilter.ContainsAlarmFilter(eventRecord.PuchCash));
                }
            }
            return isValid;
        }

        /// <summary>
        /// Events need the card-result check on top of the class, device and filter-way display
        /// rules that alarms go through.
        /// </summary>
        private bool IsValidEventRecord(EventRecord eventRecord)
        {
            bool isValid = false;
            if (eventRecord != null)
            {
                isValid = IsValidAlarmEventClass(eventRecord) && IsValidAlarmEventDeviceID(eventRecord) && IsValidPunchCardResult(eventRecord);

                CustomTypeInfo objAlarmInfoConfigCfg = AlarmShowManager.s_Single.GetCurrentAlarmFilterWayInfo(eventRecord.MachineCodeString, eventRecord.Alarm);
                isValid &= objAlarmInfoConfigCfg != null && objAlarmInfoConfigCfg.IsShow;
            }
            return isValid;
        }
        /// <summary>
        /// Strict less-than against the live config value, so a maximum of 0 never accepts: even an
        /// empty undone list gives 0 &lt; 0, false.
        /// </summary>
        public bool CanAcceptNewAlarmRecord
        {
            get
            {
                return m_alarmEventRecordManager.UnDoneAlarmRecordCount < AlarmEventConfig.SingleInstance.AlarmCnfg.MaxAlarmCount;
            }
        }

        public bool CanAcceptNewDoneAlarmRecord
        {
            get
            {
                return m_alarmEventRecordManager.DoneAlarmRecordCount < AlarmEventConfig.SingleInstance.AlarmCnfg.MaxDoneAlarmCount;
            }
        }

        public bool CanAcceptNewEventRecord
        {
            get
            {
                return m_alarmEventRecordManager.EventRecordCount < AlarmEventConfig.SingleInstance.EventCnfg.MaxEventCount;
            }
        }
        /// <summary>
        /// Events use one list: when it is full the first event is evicted and announced, then the
        /// new event is stored only if there is room and it passes IsValidEventRecord, after which
        /// its sound plays. With MaxEventCount 0 CanAcceptNewEventRecord stays false, so events are
        /// dropped whatever the eviction does.
        /// </summary>
        private void ProcessEventRecordReceived(EventRecord eventRecord)
        {
            if (eventRecord != null && AlarmEventConfig.SingleInstance.EventCnfg.IsReceiveEvent)
            {
                if (!CanAcceptNewEventRecord)
                {
                    EventRecord oldestEventRecord;
                    bool removeSucceeded = m_alarmEventRecordManager.RemoveFirstEventRecord(out oldestEventRecord);

                    if (removeSucceeded)
                    {
                        OnAlarmEventRecordRemoved(new AlarmEventRecordEventArgs(oldestEventRecord));
                    }
                }

                if (CanAcceptNewEventRecord)
                {
                    if (IsValidEventRecord(eventRecord))
                    {
                        m_alarmEventRecordManager.AddEventRecord(eventRecord);
                        OnAlarmEventRecordAdded(new AlarmEventRecordEventArgs(eventRecord));

                        //发出声音进行提醒
                        AlarmSoundManager.s_Single.Play(GetComm(eventRecord.TopLevelServerID), eventRecord.Alarm);
                    }
                }
            }
         }

        /// <summary>
        /// Linear search over the global communications by top-level node ID; the first match wins
        /// and null means no such server is listed. The worker thread resolves batches through it
        /// and the sound calls pass its result.
        /// </summary>
        internal UiServerTcpCommunication GetComm(int topLevelServerID)
        {
            UiServerTcpCommunication communicator = null;
            List<UiServerTcpCommunication> lstCommunications = ServerManager.GlobalServerManager.Communications;

            foreach (UiServerTcpCommunication item in lstCommunications)
            {
                if (topLevelServerID == item.TopLevelServerNodeID)
                {
                    communicator = item;
                    break;
                }
            }

            return communicator;
        }

        /// <summary>
        /// Picks one node when an object appears several times in the tree: the first whose parent
        /// derives from UiStation, matching the device tree icons, else the first node. Null or
        /// empty input gives null.
        /// </summary>
        internal UiTreeDataNode GetDevicePath(UiTreeDataNode[] deviceNodes)
        {
            UiTreeDataNode path = null;

            if (deviceNodes != null && deviceNodes.Length > 0)
            {
                if (deviceNodes.Length > 1)
                {
                    //优先搜索设备级别(和设备树图标对应上)
                    foreach (UiTreeDataNode item in deviceNodes)
                    {
                        if (item.ParentNode != null && WelneTro.UiObject.UiNameObject.IsDerivedFrom(item.ParentNode.ObjectInfo.ObjectClassId, UiClassID.UiStation))
                        {
                            path = item;
                            break;
                        }
                    }

                    if (path == null)
                    {
                        path = deviceNodes[0];
                    }
                }
                else
                {
                    path = deviceNodes[0];
                }
            }

            return path;
        }

        /// <summary>
        /// Builds the display path of an alarm's source, trying the source object itself, then the
        /// alarm's device, then its area; an empty string comes back when none is found, the
        /// communicator is null or closed, or the alarm is null. Logic-derived sources can map to
        /// several tree nodes and go through GetDevicePath, other classes use a single GetNode
        /// lookup.
        /// </summary>
        internal string GetAlarmSourcePath(UiServerTcpCommunication communicator, UiAlarm uiAlarm)
        {
            string alarmSourcePath = "";
            UiTreeDataNode deviceNode = null;
            if (communicator != null && communicator.IsOpen && uiAlarm != null)
            {
                if (UiNameObject.IsDerivedFrom((UiClassID)uiAlarm.AlarmSourceClass, UiClassID.UiLogic))
                {
                    deviceNode = GetDevicePath(ServerManager.GlobalServerManager.TreeData.GetNodes(communicator.TopLevelServerNodeID, (UiClassID)uiAlarm.AlarmSourceClass, uiAlarm.AlarmSource));
                }
                else
                {
                    deviceNode = ServerManager.GlobalServerManager.TreeData.GetNode(communicator.TopLevelServerNodeID, (UiClassID)uiAlarm.AlarmSourceClass, uiAlarm.AlarmSource);
                }
                //20130125 添加由于逻辑非告警定义导致 告警类型是事件 告警分类需要特殊处理问题
                if (deviceNode == null)//没有找到设备 可能是逻辑非的告警定义 或者引用不到的时代 由于画面导致的
                {
                    // The device fallback by nDeviceID again chooses among several nodes, and the
                    // area node from AreaID is the last resort.
                    deviceNode = GetDevicePath(ServerManager.GlobalServerManager.TreeData.GetDeviceNodes(communicator.TopLevelServerNodeID, uiAlarm.nDeviceID));
                    if (deviceNode == null)
                    {
                        deviceNode = ServerManager.GlobalServerManager.TreeData.GetAreaNode(communicator.TopLevelServerNodeID, uiAlarm.AreaID);
                    }
                }
              
                if (deviceNode != null)
                {
                    alarmSourcePath = deviceNode.NameObjectPath;
                }
            }

            return alarmSourcePath;
        }

        /// <summary>
        /// Sends 0xEF00D with the event flag first and the alarm flag second, then registers for
        /// 0xEF005 pushes when either flag is on and requests history only when alarms are on.
        /// </summary>
        private void IsLoginEventAndAlarm(UiServerTcpCommunication comm)
        {
            if (comm != null)
            {
                UiMessageBag msgReceiveAlarmInfo = new UiMessageBag((int)UiMessageCmdID.UiMessageCmdID_0xEF00D, comm.TopLevelServerNO);

                msgReceiveAlarmInfo.MessageData.Add(AlarmEventConfig.SingleInstance.EventCnfg.IsReceiveEvent);
                msgReceiveAlarmInfo.MessageData.Add(AlarmEventConfig.SingleInstance.AlarmCnfg.IsReceiveAlarm);

                comm.SendMessageBag(msgReceiveAlarmInfo);

                if (AlarmEventConfig.SingleInstance.AlarmCnfg.IsReceiveAlarm ||
                    AlarmEventConfig.SingleInstance.EventCnfg.IsReceiveEvent)
                {
                    RegisterAlarmNotifyMsg(comm);

                    if (AlarmEventConfig.SingleInstance.AlarmCnfg.IsReceiveAlarm)
                    {
                        GetHistoryAlarmMessage(comm);
                    }
                }
            }
        }

        /// <summary>
        /// 通知服务端相关的客户端配置项目
        /// </summary>
        public void NotifyServerWhetherReceiveAlarmAndEvent()
        {
            // Resends the flags, registration and history request to every listed communication;
            // RegisterAlarmNotifyMsg skips closed ones, but the flag and history bags are still
            // handed to SendMessageBag.
            List<UiServerTcpCommunication> lstComm = ServerManager.GlobalServerManager.Communications;

            foreach (UiServerTcpCommunication comm in lstComm)
            {
                IsLoginEventAndAlarm(comm);
            }
        }

        /// <summary>
        /// 设置告警配置
        /// </summary>
        public void SetAlarmConfig()
        {
            // The callback runs on a window state change and acts only when the dialog ended with
            // OK: servers are told the new flags and AlarmService's MaxAlarmCount is set from the
            // saved config.
            SetAlarmInfoConfig alarmInfo = new SetAlarmInfoConfig();
            alarmInfo.ShowDialog(delegate(object argX, UiWindowStateChangedEventArgs argY)
            {
                if (alarmInfo.DialogResult == DialogResult.OK)
                {
                    //通知服务端是否能收到告警
                    NotifyServerWhetherReceiveAlarmAndEvent();
                    WelneTro.Services.AlarmService.AlarmManager.MaxAlarmCount = AlarmEventConfig.SingleInstance.AlarmCnfg.MaxAlarmCount;
                }
            });
        }

        /// <summary>
        /// 设置事件配置
        /// </summary>
        public void SetEventConfig(bool isNormalEvent)
        {
            // Same flow as SetAlarmConfig for events; IsNormalEvent is passed to the dialog and
            // MaxEventCount is copied on OK.
            SetEventInfoConfig eventInfo = new SetEventInfoConfig();
            eventInfo.IsNormalEvent = isNormalEvent;
            eventInfo.ShowDialog(delegate(object argX, UiWindowStateChangedEventArgs argY)
            {
                if (eventInfo.DialogResult == DialogResult.OK)
                {
                    //通知服务端是否能收到事件
                    NotifyServerWhetherReceiveAlarmAndEvent();
                    WelneTro.Services.AlarmService.AlarmManager.MaxEventCount = AlarmEventConfig.SingleInstance.EventCnfg.MaxEventCount;
                }
            });
        }

        /// <summary>
        /// Groups the selected alarms by server key and sends them either through the verify dialog
        /// chain or straight to the server. A server that enables confirm verification gets the
        /// dialog; one that enables only plain confirm, or neither, gets a direct send. A duplicate
        /// alarm ID in one group is kept once, and the optional action runs only at the end of the
        /// verify chain.
        /// </summary>
        public void ConfirmOrEndAlarm(List<AlarmRecord> alarmRecordList, bool isConfirmAlarm, Action action = null)
        {
            Dictionary<ulong, AlarmRecord> dicAlarmList = null;
            UiTreeData treeData = ServerManager.GlobalServerManager.TreeData;
            UiServerTcpCommunication communicator = null;
            Dictionary<long, Dictionary<ulong, AlarmRecord>> dicAlarmConfirmVerify = new Dictionary<long, Dictionary<ulong, AlarmRecord>>(), dicAlarmConfirm = new Dictionary<long, Dictionary<ulong, AlarmRecord>>();
            List<int> lstSelectCommunications = new List<int>();
            UiTreeServerDataNode uiTreeServerDataNode = null;
            int topServerNumber = -1;
            UiServer uiServer = null;
            bool isEnableConfirmVerify = true;
            bool isEnableConfirm = false;
            List<UiServerTcpCommunication> lstCommunications = ServerManager.GlobalServerManager.Communications;


            foreach (AlarmRecord alarm in alarmRecordList)
            {
                // The server node is looked up from the record's top-level ID and ServerNO; if any
                // record's node is missing, a message is shown and nothing is sent, not even for
                // records already grouped.
                if (uiTreeServerDataNode == null || alarm.TopLevelServerID != topServerNumber)
                {
                    uiTreeServerDataNode = treeData.GetServerNode(alarm.TopLevelServerID, alarm.ServerNO);

                    if (uiTreeServerDataNode == null)
                    {
                        VCom.Windows.UiMessageBox.ShowDialog(Text.GetText("AlarmEventInfoList.ServerNodeNotFind", this));
                        return;
                    }

                    uiServer = uiTreeServerDataNode.UiServer;
                    isEnableConfirmVerify = uiServer.IsEnableAlarmConfirmVerify;
                    isEnableConfirm = uiServer.IsEnableAlarmConfirm;

                    // A server with both switches off falls back to direct confirmation instead of
                    // skipping the alarm.
                    if (!isEnableConfirm && !isEnableConfirmVerify)
                    {
                        isEnableConfirm = true;
                    }
                }

                // Groups are per top-level server and server number, packed into one key by
                // MakeAlarmServerKey.
                long key = MakeAlarmServerKey(alarm.TopLevelServerID, alarm.ServerNO.Value);

                // Verification wins when both switches are on, because the plain branch is only an
                // else.
                if (isEnableConfirmVerify)
                {
                    if (!dicAlarmConfirmVerify.TryGetValue(key, out dicAlarmList))
                    {
                        dicAlarmList = new Dictionary<ulong, AlarmRecord>();
                        dicAlarmList.Add(alarm.Alarm.ID, alarm);

                        dicAlarmConfirmVerify.Add(key, dicAlarmList);
                    }
                    else if (!dicAlarmList.ContainsKey(alarm.Alarm.ID))
                    {
                        dicAlarmList.Add(alarm.Alarm.ID, alarm);
                    }
                }
                else if (isEnableConfirm)
                {
                    if (!dicAlarmConfirm.TryGetValue(key, out dicAlarmList))
                    {
                        dicAlarmList = new Dictionary<ulong, AlarmRecord>();
                        dicAlarmList.Add(alarm.Alarm.ID, alarm);

                        dicAlarmConfirm.Add(key, dicAlarmList);
                    }
                    else if (!dicAlarmList.ContainsKey(alarm.Alarm.ID))
                    {
                        dicAlarmList.Add(alarm.Alarm.ID, alarm);
                    }
                }
            }

            List<long> keys = null;
            communicator = null;
            // The dialog chain starts when at least one verify group's top-level server still has
            // a communication; communicator keeps the last match found, and the chain then covers
            // every verify group, including those whose server has none.
            if (dicAlarmConfirmVerify.Keys.Count > 0)
            {
                //显示己通讯连上的所有服务端对应的要确认的告警列表而不是根据告警记录所属的告警来进行操作，因为可能一条告警发送到服务端后找不到对应的通讯
                keys = dicAlarmConfirmVerify.Keys.ToList();
                foreach (long key in keys)
                {
                    foreach (UiServerTcpCommunication item in lstCommunications)
                    {
                        if (item.TopLevelServerNodeID == (int)(key >> 32))
                        {
                            communicator = item;
                            break;
                        }
                    }
                }
                if (communicator != null)
                {
                    // Type "0" is passed for confirming and "1" for ending, following
                    // isConfirmAlarm.
                    ShowConfirmDialog(isConfirmAlarm ? "0" : "1",dicAlarmConfirmVerify, action);
                }
            }

            // Each direct group is sent on its top-level server's communication with that
            // communication's user name and password and an empty description; groups without one
            // are skipped, and each failed reply shows its error text in a message box.
            if (dicAlarmConfirm.Keys.Count > 0)
            {
                foreach (long key in dicAlarmConfirm.Keys)
                {
                    communicator = null;
                    foreach (UiServerTcpCommunication item in lstCommunications)
                    {
                        if (item.TopLevelServerNodeID == (int)(key >> 32))
                        {
                            communicator = item;
                            break;
                        }
                    }

                    if (communicator != null)
                    SendConfirmOrEndAlarmMsg(communicator,
                                             dicAlarmConfirm[key].Values.ToList<AlarmRecord>(),
                                             communicator.UserName,
                                             communicator.Password,
                                             "",
                                             isConfirmAlarm,
                                             delegate(ResponseError errorCode)
                                             {
                                                 VCom.Windows.UiMessageBox.ShowDialog(MultiLanguageService.GetText(errorCode));
                                             });
                }
            }
        }
        /// <summary>
        /// Shows one AlarmComfirm dialog per server group, taking the first remaining key each
        /// time; its ActionComfirm callback removes that group and opens the next, and after the
        /// last group the caller's action runs. A callback with isFlag true stops the chain there,
        /// leaving the remaining groups and the action untouched.
        /// </summary>
        private void ShowConfirmDialog(string type,
            Dictionary<long, Dictionary<ulong, AlarmRecord>> dicAlarmConfirmVerify, Action action = null)
        {
            if (dicAlarmConfirmVerify == null || dicAlarmConfirmVerify.Count == 0)
            {
                return;
            }

            long alarmKeyID = dicAlarmConfirmVerify.Keys.ElementAt(0);
            var alarmRecords = dicAlarmConfirmVerify[alarmKeyID].Values.ToList();
            AlarmComfirm alarmConfirm = new AlarmComfirm(type, alarmKeyID, alarmRecords);
            alarmConfirm.ShowDialog(delegate(object sendX, UiWindowStateChangedEventArgs argY)
            {
            });

            alarmConfirm.ActionComfirm = (isFlag) =>
            {
                if (isFlag)
                {
                    return;
                }
                dicAlarmConfirmVerify.Remove(alarmKeyID);
                if (dicAlarmConfirmVerify != null && dicAlarmConfirmVerify.Count > 0)
                {
                    ShowConfirmDialog(type, dicAlarmConfirmVerify, action);
                }
                else if (action != null)
                {
                    action();
                }
            };
        }

        /// <summary>
        /// Builds one bag per record, 0xEF0E1 to confirm or 0xEF0E2 to end, addressed to the
        /// record's own ServerNO, with ID, user name, password and description in that order, and
        /// sends them in sequence on the given communication. A null list hands an empty sequence
        /// to SendMessageBagInSequence.
        /// </summary>
        public void SendConfirmOrEndAlarmMsg(UiServerTcpCommunication communicator, List<AlarmRecord> alarmIDList, string userName, string pwd, string desc, bool isConfirmAlarm, Action<ResponseError> failedAction, Action doneAction = null)
        {
            if (communicator != null)
            {
                List<UiMessageBag> msgConfirmOrEndList = new List<UiMessageBag>();
                UiMessageBag msgConfirmOrEnd = null;

                if (alarmIDList != null)
                {
                    for (int i = 0; i < alarmIDList.Count; i++)
                    {
                        AlarmRecord alarm = alarmIDList[i];

                        if (isConfirmAlarm)
                        {
                            msgConfirmOrEnd = new UiMessageBag((int)UiMessageCmdID.UiMessageCmdID_0xEF0E1, alarm.ServerNO);
                        }
                        else
                        {
                            msgConfirmOrEnd = new UiMessageBag((int)UiMessageCmdID.UiMessageCmdID_0xEF0E2, alarm.ServerNO);
                        }

                        msgConfirmOrEnd.MessageData.Add(alarm.ID);
                        msgConfirmOrEnd.MessageData.Add(userName);
                        msgConfirmOrEnd.MessageData.Add(pwd);
                        msgConfirmOrEnd.MessageData.Add(desc);

                        msgConfirmOrEndList.Add(msgConfirmOrEnd);
                    }
                }

                //处理所有消息后的回调，由于都是异步执行的
                communicator.SendMessageBagInSequence(msgConfirmOrEndList, delegate(UiServerTcpCommunication comm, UiMessageBag rndMsg, UiMessageBag rstMsg)
                {
                    // Successful replies are ignored; only failures reach failedAction, once for
                    // each failed bag.
                    if (ResultCodeEnumJudgeHelper.IsFailed(rndMsg.Head.ErrorCode) && failedAction != null)
                    {
                        failedAction(rndMsg.Head.ErrorCode);
                    }
                }, true, doneAction);

            }
        }


        /// <summary>
        /// Replaces the include filters and removes every cached record that no longer passes,
        /// raising Removed for each. Nothing happens when alarmClassIDSet is null, a null device or
        /// card-result set keeps the previous filter, and widening a filter later does not bring
        /// removed records back.
        /// </summary>
        public void RefreshAlarmList(Dictionary<string, HashSet<int>> alarmClassIDSet, Dictionary<string, HashSet<int>> deviceIDSet = null, HashSet<int> cardBrushResultSet = null)
        {
            if (alarmClassIDSet != null)
            {
                IncludingAlarmClassFilter.SetAlarmFilter(alarmClassIDSet);

                if (deviceIDSet != null)
                {
                    DeviceIDFilter.SetAlarmFilter(deviceIDSet);
                }

                if (cardBrushResultSet != null)
                {
                    IncludingPunchCardResultFilter.SetAlarmFilter(cardBrushResultSet);
                }

                // Each list is copied first so records can be removed from the manager while
                // iterating; done and undone alarms both go through RemoveAlarmRecord.
                List<EventRecord> lstEventRecord = m_alarmEventRecordManager.CopyEventRecordList();
                foreach (EventRecord eventRecord in lstEventRecord)
                {
                    if (!IsValidEventRecord(eventRecord))
                    {
                        m_alarmEventRecordManager.RemoveEventRecord(eventRecord);
                        OnAlarmEventRecordRemoved(new AlarmEventRecordEventArgs(eventRecord));
                    } 
                }

                List<AlarmRecord> lstAlarm = m_alarmEventRecordManager.CopyDoneAlarmRecordList();
                foreach (AlarmRecord alarmRecord in lstAlarm)
                {
                    if (!IsValidAlarmRecord(alarmRecord))
                    {
                        m_alarmEventRecordManager.RemoveAlarmRecord(alarmRecord);
                        OnAlarmEventRecordRemoved(new AlarmEventRecordEventArgs(alarmRecord));
                    }
                }

                lstAlarm = m_alarmEventRecordManager.CopyUnDoneAlarmRecordList();
                foreach (AlarmRecord alarmRecord in lstAlarm)
                {
                    if (!IsValidAlarmRecord(alarmRecord))
                    {
                        m_alarmEventRecordManager.RemoveAlarmRecord(alarmRecord);
                        OnAlarmEventRecordRemoved(new AlarmEventRecordEventArgs(alarmRecord));
                    }
                }

            }
        }

        /// <summary>
        /// Pass-through count that GetDoneAlarm subtracts from MaxDoneAlarmCount to size its query.
        /// </summary>
        public int DoneAlarmRecordCount
        {
            get
            {
                return m_alarmEventRecordManager.DoneAlarmRecordCount;
            }
        }

        public int UnDoneAlarmRecordCount
        {
            get
            {
                return m_alarmEventRecordManager.UnDoneAlarmRecordCount;
            }
        }

        public int EventRecordCount
        {
            get
            {
                return m_alarmEventRecordManager.EventRecordCount;
            }
        }

        /// <summary>
        /// Puts the top-level ID in the high 32 bits and adds the server number: top 3 and server 5
        /// give 3 × 2^32 + 5 = 12884901893, and key &gt;&gt; 32 in ConfirmOrEndAlarm gives 3 back.
        /// </summary>
        private long MakeAlarmServerKey(int topServerNumber, int serverNo)
        {
            return (((long)topServerNumber) << 32) + serverNo;
        }

        /// <summary>
        /// Plain sum of object ID and class ID: object 10 with class 200 gives 210.
        /// </summary>
        private int MakeAlarmObjectKey(int objectID, int objectClassID)
        {
            return objectID + objectClassID;
        }

        /// <summary>
        /// Queues pushed alarms instead of processing them where the bag arrives: the list in
        /// MessageData[0] is appended to the pending list of this communicator's top-level node ID,
        /// which is created on first use. A missing or empty list is ignored.
        /// </summary>
        private void UiMsg_0xEF001Handler(UiServerTcpCommunication communicator, UiMessageBag uiMessageBag)
        {
            if (communicator != null && uiMessageBag != null && uiMessageBag.Head.CommandID == (int)UiMessageCmdID.UiMessageCmdID_0xEF001)
            {
                List<UiAlarm> lstAlarm = uiMessageBag.MessageData[0] as List<UiAlarm>;


                if (lstAlarm != null && lstAlarm.Count > 0)
                {
                    int topServerNumber = communicator.TopLevelServerNodeID;
                    lock (m_receivedAlarmListLock)
                    {
                        List<UiAlarm> receivedAlarmList = null;
                        if (!m_receivedAlarmList.TryGetValue(topServerNumber, out receivedAlarmList))
                        {
                            receivedAlarmList = new List<UiAlarm>();
                            m_receivedAlarmList.Add(topServerNumber, receivedAlarmList);
                        }

                        receivedAlarmList.AddRange(lstAlarm);
                    }
                }
            }
        }

        #region 收集过滤的告警的所有类型

        /// <summary>
        /// 获取告警分类
        /// </summary>
        /// <param name="commnicator"></param>
        /// <param name="mechineCode"></param>
        private void GetAllAlarmType(UiServerTcpCommunication commnicator, string mechineCode)
        {
            // Asks the server with 0xA002 for all objects of class UiAlarmClass and caches them
            // through SaveAllAlarmList; the communicator is not null-checked here, and
            // InitClientCommunication, its only caller, checks it.
            List<UiNameObject> obj = null;
            UiMessageBag msgGetAllAlarm = new UiMessageBag((int)UiMessageCmdID.UiMessageCmdID_0xA002, commnicator.TopLevelServerNO);
            msgGetAllAlarm.MessageData.Add(UiObjectSaveMode.All);
            msgGetAllAlarm.MessageData.Add(UiClassID.UiAlarmClass);
            msgGetAllAlarm.MessageData.Add(true);
            msgGetAllAlarm.MessageData.Add(-1);

            commnicator.SendMessageBag(msgGetAllAlarm, delegate(UiServerTcpCommunication comm, UiMessageBag rndMsg, UiMessageBag rstMsg)
            {
                if (WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsFailed(rndMsg.Head.ErrorCode))
                {
                    TestHelper.OutputErrorMsg(MultiLanguageHelper.GetMultiLanguage("AlarmEventInfoList.GetAlarmClassFailed", this), true);
                    return;
                }

                if (rndMsg.MessageData != null && rndMsg.MessageData.Count > 0)
                {
                    // Index 6 of the reply holds the object list; a reply without one there is
                    // ignored.
                    obj = rndMsg.MessageData[6] as List<UiNameObject>;

                    if (obj == null)
                    {
                        return;
                    }

                    List<UiAlarmClass> lstAlarmClass = new List<UiAlarmClass>();
                    foreach (UiNameObject item in obj)
                    {
                        // Objects of any other class are skipped; only UiAlarmClass objects are
                        // cast and kept.
                        if (item.ObjectClassId == UiClassID.UiAlarmClass)
                        {
                            lstAlarmClass.Add(item as UiAlarmClass);
                        }
                    }

                    SaveAllAlarmList(lstAlarmClass, mechineCode);
                }
            });
        }

        /// <summary>
        /// 获取正常状态时告警分类(可能不再被服务端引用的)
        /// </summary>
        /// <param name="commnicator"></param>
        /// <param name="mechineCode"></param>
        private void GetAllCommonAlarmClass(UiServerTcpCommunication commnicator, string mechineCode)
        {
            // Skips a null machine code and machine codes already present in m_allAlarmClass;
            // otherwise AlarmDataUtility loads the class list and the callback caches it through
            // SaveAllAlarmList.
            if (mechineCode == null)
                return;
            if (m_allAlarmClass.ContainsKey(mechineCode))
                return;
            AlarmDataUtility.Singleton.GetAlarmClassList(
                mechineCode, (listAlarmClass) =>
                {
                    if (listAlarmClass != null)
                    {
                        SaveAllAlarmList(listAlarmClass, mechineCode);
                    }
                }
                );

        }
        /// <summary>
        /// 获取所有的配置过滤方式
        /// </summary>
        private void GetAllAlarmFilterWay(UiServerTcpCommunication communicator)
        {
            // Needs a non-empty machine code, which keys s_AlarmFilterWayList; once the ways are
            // cached AlarmShowManager is initialised again.
            if (communicator != null && !string.IsNullOrEmpty(communicator.RemoteStringMachineCode))
            {
                List<UiAlarmFilterWay> alarmfilterWayList = VCom.Windows.AlarmFilterWayUtility.Singleton.GetAlarmFilterWayList(communicator.RemoteStringMachineCode);
                if (alarmfilterWayList != null)
                {
                    SaveAllAlarmFilterWayList(alarmfilterWayList, communicator.RemoteStringMachineCode);
                    AlarmShowManager.s_Single.Init();
                }
            }
        }

        /// <summary>
        /// Wraps the single filter way in a list so SaveAllAlarmFilterWayList can insert or replace
        /// its entry under the same machine code and ID.
        /// </summary>
        private void GetAlarmFilterWay(string machineCode, int id)
        {
            UiAlarmFilterWay alarmFilterWay = VCom.Windows.AlarmFilterWayUtility.Singleton.GetAlarmFilterWay(machineCode, id);
            List<UiAlarmFilterWay> alarmFilterWayList = new List<UiAlarmFilterWay>();
            alarmFilterWayList.Add(alarmFilterWay);
            SaveAllAlarmFilterWayList(alarmFilterWayList, machineCode);
        }

        /// <summary>
        /// Turns each alarm class into an AlarmTypeInfo with level text, colour, sound, play count
        /// and visibility, and caches it: built-in (Inherent) classes in the shared
        /// AlarmTypeColorSet table, others in AlarmCustomType per machine code. An entry already
        /// cached under the same key is kept, not overwritten.
        /// </summary>
        private void SaveAllAlarmList(List<UiAlarmClass> obj, string mechineCode)
        {
            foreach (UiAlarmClass item in obj)
            {
                if (item.ObjectClassId == UiClassID.UiAlarmClass)
                {
                    AlarmTypeInfo alarmClass = new AlarmTypeInfo();

                    alarmClass.AlarmTypeId = item.Id;
                    alarmClass.AlarmTypeName = item.FullName;
                    alarmClass.Type = "0";
                    alarmClass.SoundFile = Text.GetText("AlarmEventInfoList.SoundFile", this);
                    alarmClass.AlarmLevel = item.Level;
                    // Levels A to D get their own text; any other level value is shown with level
                    // A's text.
                    switch ((AlarmLevel)item.Level)
                    {
                        case AlarmLevel.A:
                            alarmClass.Level = MultiLanguageService.GetText(AlarmLevel.A);
                            break;
                        case AlarmLevel.B:
                            alarmClass.Level = MultiLanguageService.GetText(AlarmLevel.B);
                            break;
                        case AlarmLevel.C:
                            alarmClass.Level = MultiLanguageService.GetText(AlarmLevel.C);
                            break;
                        case AlarmLevel.D:
                            alarmClass.Level = MultiLanguageService.GetText(AlarmLevel.D);
                            break;
                        default:
                            alarmClass.Level = MultiLanguageService.GetText(AlarmLevel.A);
                            break;
                    }
                    // The key is the type string followed by the class ID as text, so class 12
                    // gives "012".
                    var key = alarmClass.Type + alarmClass.AlarmTypeId;
                    if (item.Inherent)
                    {
                        //从xml以及服务器上获取颜色,不应该将inherent状态写入xml，使用存储在服务器上搭配的颜色即可
                        AlarmTypeInfo alarmTypeInfo = LoadCommonAndCashCardXmlInfo(alarmClass.AlarmTypeId, alarmClass.Type);
                        alarmClass.Color = alarmTypeInfo.Color;
                        alarmClass.SoundFile = alarmTypeInfo.SoundFile;
                        alarmClass.PlayCount = alarmTypeInfo.PlayCount;
                        alarmClass.IsShow = alarmTypeInfo.IsShow;
                        // This table has no machine-code level, so the first server to report an
                        // inherent class decides its cached entry.
                        if (!AlarmTypeColorSet.s_dicAlarmClassInfo.ContainsKey(key))
                        {
                            AlarmTypeColorSet.s_dicAlarmClassInfo.Add(key, alarmClass);
                        }
                    }
                    else
                    {
                        // Finds the communication with this machine code to record its server
                        // address; with several matches the first wins.
                        foreach (UiServerTcpCommunication i in FrameworkWindowHolder.FrameworkWindow.ServerManager.Communications)
                        {
                            string strMechineCode = i.RemoteStringMachineCode;
                            if (strMechineCode == mechineCode)
                            {
                                alarmClass.ServerAddress = i.ServerInfo.ServerAddress;
                                alarmClass.MechineCode = mechineCode;
                                break;
                            }
                        }
                        // LoadCustomXmlInfo compares its first argument with each server element's
                        // serverAddress attribute, and here that argument is the machine code.
                        AlarmTypeInfo alarmClassInfo = LoadCustomXmlInfo(alarmClass.MechineCode, alarmClass.AlarmTypeId);
                        alarmClass.Color = alarmClassInfo.Color;
                        alarmClass.SoundFile = alarmClassInfo.SoundFile;
                        alarmClass.PlayCount = alarmClassInfo.PlayCount;
                        alarmClass.IsShow = alarmClassInfo.IsShow;
                        Dictionary<string, AlarmTypeInfo> temp = null;
                        // Creates the per-machine table on first use; an existing key is left as
                        // it is.
                        if (!AlarmCustomType.s_dicAlaramCustom.TryGetValue(alarmClass.MechineCode, out temp))
                        {
                            temp = new Dictionary<string, AlarmTypeInfo>();
                            temp.Add(key, alarmClass);
                            AlarmCustomType.s_dicAlaramCustom.Add(alarmClass.MechineCode, temp);
                        }
                        else if (!temp.ContainsKey(key))
                        {
                            temp.Add(key, alarmClass);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Indexes each filter way's filter types four ways: by alarm class ID, by the card-result
        /// class, by custom level and by predefined level, and a filter type appears in every
        /// bucket it names. The finished entry replaces any cached one with the same ID under the
        /// machine code.
        /// </summary>
        private void SaveAllAlarmFilterWayList(List<UiAlarmFilterWay> alarmFilterWayList, string machineCode)
        {
            Dictionary<int, FilterWay_Info> dicFilterWay;
            FilterWay_Info objFilterWay_Info;
            List<UiFilterType> lstAlarmClassFilterTypeList, lstBrushCardFilterTypeList, lstCustomAlarmLevelFilterTypeList, lstPreDefAlarmLevelFilterTypeList;
            foreach (UiAlarmFilterWay item in alarmFilterWayList)
            {
                // Each filter way gets fresh index dictionaries, so a re-saved way never keeps
                // buckets from its previous contents.
                objFilterWay_Info = new FilterWay_Info() { filterWay = item };
                objFilterWay_Info.AlarmClassFilterTypeList = new Dictionary<int, List<UiFilterType>>();
                objFilterWay_Info.BrushCardFilterTypeList = new Dictionary<uint, List<UiFilterType>>();
                objFilterWay_Info.CustomAlarmLevelFilterTypeList = new Dictionary<int, List<UiFilterType>>();
                objFilterWay_Info.PreDefAlarmLevelFilterTypeList = new Dictionary<int, List<UiFilterType>>();
                if (item.FilterTypeList != null)
                {
                    foreach (UiFilterType uft in item.FilterTypeList)
                    {
                        //对filtertpye.AlarmClass进行提取处理
                        foreach (int id in uft.AlarmClass)
                        {
                            if (!objFilterWay_Info.AlarmClassFilterTypeList.TryGetValue(id, out lstAlarmClassFilterTypeList))
                            {
                                lstAlarmClassFilterTypeList = new List<UiFilterType>();
                                objFilterWay_Info.AlarmClassFilterTypeList.Add(id, lstAlarmClassFilterTypeList);
                            }
                            lstAlarmClassFilterTypeList.Add(uft);
                        }
                        if (uft.BrushResult != null && uft.BrushResult.Count > 0)
                        {
                            // Every filter type with card results goes into one list keyed by the
                            // card-result class constant, whatever results it names.
                            if (!objFilterWay_Info.BrushCardFilterTypeList.TryGetValue(UiAlarmClassDefs.CashCardResult, out lstBrushCardFilterTypeList))
                            {
                                lstBrushCardFilterTypeList = new List<UiFilterType>();
                                objFilterWay_Info.BrushCardFilterTypeList.Add(UiAlarmClassDefs.CashCardResult, lstBrushCardFilterTypeList);
                            }
                            lstBrushCardFilterTypeList.Add(uft);
                        }
                        foreach (int id in uft.CustomAlarmLevel)
                        {
                            // Level values are shifted down by one: a filter type naming custom
                            // level 1 is filed under key 0 and level 3 under key 2; predefined
                            // levels below get the same shift.
                            if (!objFilterWay_Info.CustomAlarmLevelFilterTypeList.TryGetValue(id - 1, out lstCustomAlarmLevelFilterTypeList))
                            {
                                lstCustomAlarmLevelFilterTypeList = new List<UiFilterType>();
                                objFilterWay_Info.CustomAlarmLevelFilterTypeList.Add(id - 1, lstCustomAlarmLevelFilterTypeList);
                            }
                            lstCustomAlarmLevelFilterTypeList.Add(uft);
                        }
                        foreach (int id in uft.PreDefAlarmLevel)
                        {
                            if (!objFilterWay_Info.PreDefAlarmLevelFilterTypeList.TryGetValue(id - 1, out lstPreDefAlarmLevelFilterTypeList))
                            {
                                lstPreDefAlarmLevelFilterTypeList = new List<UiFilterType>();
                                objFilterWay_Info.PreDefAlarmLevelFilterTypeList.Add(id - 1, lstPreDefAlarmLevelFilterTypeList);
                            }
                            lstPreDefAlarmLevelFilterTypeList.Add(uft);
                        }
                    }
                }
                // Remove followed by Add makes a changed filter way replace the old entry instead
                // of throwing on a duplicate key.
                if (s_AlarmFilterWayList.TryGetValue(machineCode, out dicFilterWay))
                {
                    dicFilterWay.Remove(item.Id);
                    dicFilterWay.Add(item.Id, objFilterWay_Info);
                }
                else
                {
                    dicFilterWay = new Dictionary<int, FilterWay_Info>();
                    dicFilterWay.Add(item.Id, objFilterWay_Info);
                    s_AlarmFilterWayList.Add(machineCode, dicFilterWay);
                }
            }
        }
        /// <summary>
        /// Puts the filter way ID in the high 32 bits and the filter type ID, taken as unsigned, in
        /// the low 32: way 2 and type 7 give 2 × 2^32 + 7 = 8589934599. The uint cast keeps a
        /// negative type ID from borrowing from the way ID.
        /// </summary>
        private static long MakeFilterTypeKey(int filterWayId, int filterTypeId)
        {
            return ((long)filterWayId << 32) + (uint)filterTypeId;
        }

        /// <summary>
        /// Removes one filter way from its machine code's table; a machine code with no table is
        /// ignored.
        /// </summary>
        private void DeleteAlarmFilterWay(string machineCode, int id)
        {
            Dictionary<int, FilterWay_Info> objDicFilterWay;
            if (s_AlarmFilterWayList.TryGetValue(machineCode, out objDicFilterWay))
            {
                UiAlarmFilterWay objUiAlarmFilterWay = objDicFilterWay[id].filterWay;
                objDicFilterWay.Remove(id);
            }
        }

        /// <summary>
        /// 原告警类型信息改变后  对应改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Singleton_AlarmInfoChanged(object sender, ObjectInfoChangeArgs e)
        {
            // Rebuilds the cached custom entry of a changed alarm class under the same "0" + ID
            // key, only when a table already exists for the machine code; other object classes are
            // ignored.
            if (e.NameObject.ObjectClassId == UiClassID.UiAlarmClass)
            {
                Dictionary<string, AlarmTypeInfo> temp;
                var strType = "0";
                var key = strType + e.NameObject.Id;
                if (AlarmCustomType.s_dicAlaramCustom.TryGetValue(e.MachineCode, out temp))
                {
                    temp.Remove(key); //更新
                    temp.Add(key, CreateAlarmTypeInfo(e));
                }
            }
        }

        /// <summary>
        /// 创建告警类型实体
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private AlarmTypeInfo CreateAlarmTypeInfo(ObjectInfoChangeArgs e)
        {
            // Builds an entry like SaveAllAlarmList does, but colour and visibility always come
            // from ColorConfig.xml, the sound stays the localised default text and no play count
            // is set. When several communications share the machine code, the last one's server
            // address is kept, as the loop does not stop at the first match.
            AlarmTypeInfo alarmClass = new AlarmTypeInfo();
            UiAlarmClass obj = e.NameObject as UiAlarmClass;
            alarmClass.AlarmTypeId = obj.Id;
            alarmClass.AlarmTypeName = obj.FullName;
            alarmClass.Type = "0";

            alarmClass.AlarmLevel = obj.Level;
            switch ((AlarmLevel)obj.Level)
            {
                case AlarmLevel.A:
                    alarmClass.Level = MultiLanguageService.GetText(AlarmLevel.A);
                    break;
                case AlarmLevel.B:
                    alarmClass.Level = MultiLanguageService.GetText(AlarmLevel.B);
                    break;
                case AlarmLevel.C:
                    alarmClass.Level = MultiLanguageService.GetText(AlarmLevel.C);
                    break;
                case AlarmLevel.D:
                    alarmClass.Level = MultiLanguageService.GetText(AlarmLevel.D);
                    break;
                default:
                    alarmClass.Level = MultiLanguageService.GetText(AlarmLevel.A);
                    break;
            }
            alarmClass.SoundFile = Text.GetText("AlarmEventInfoList.SoundFile", this);

            AlarmTypeInfo alarmClassInfo = LoadCommonAndCashCardXmlInfo(alarmClass.AlarmTypeId, alarmClass.Type);
            alarmClass.Color = alarmClassInfo.Color;
            alarmClass.IsShow = alarmClassInfo.IsShow;

            foreach (UiServerTcpCommunication i in FrameworkWindowHolder.FrameworkWindow.ServerManager.Communications)
            {
                var strMechineCode = i.RemoteStringMachineCode;
                if (strMechineCode == e.MachineCode)
                {
                    alarmClass.ServerAddress = i.ServerInfo.ServerAddress;
                    alarmClass.MechineCode = strMechineCode;
                }
            }
            return alarmClass;
        }
        /// <summary>
        /// 原告警类型信息被删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Singleton_DeletedAlarm(object sender, ObjectInfoChangeArgs e)
        {
            // Removes the class's entry from its machine code's table; a missing table or key is
            // ignored.
            if (e.NameObject.ObjectClassId == UiClassID.UiAlarmClass)
            {
                Dictionary<string, AlarmTypeInfo> temp;
                AlarmTypeInfo tempType;
                var strType = "0";
                var key = strType + e.NameObject.Id;
                if (AlarmCustomType.s_dicAlaramCustom.TryGetValue(e.MachineCode, out temp))
                {
                    if (temp.TryGetValue(key, out tempType))
                    {
                        temp.Remove(key); //清除
                    }
                }
            }
        }

        /// <summary>
        /// Adds an entry for a new alarm class unless its key exists. When the machine code has no
        /// table, TryGetValue leaves temp null, so the first inner branch creates and registers a
        /// table holding just this entry.
        /// </summary>
        private void Singleton_AddedAlarm(object sender, ObjectInfoChangeArgs e)
        {
            if (e.NameObject.ObjectClassId == UiClassID.UiAlarmClass)
            {
                Dictionary<string, AlarmTypeInfo> temp;
                AlarmTypeInfo tempType;
                var strType = "0";
                var key = strType + e.NameObject.Id;
                var alarm = CreateAlarmTypeInfo(e);
                if (!AlarmCustomType.s_dicAlaramCustom.TryGetValue(e.MachineCode, out temp))
                {
                    if (temp == null)
                    {
                        temp = new Dictionary<string, AlarmTypeInfo>();
                        temp.Add(key, alarm);
                        AlarmCustomType.s_dicAlaramCustom.Add(e.MachineCode, temp);
                        return;
                    }
                    if (!temp.TryGetValue(key, out tempType))
                    {
                        temp.Add(key, alarm);
                        return;
                    }
                }
                else
                {
                    if (!temp.TryGetValue(key, out tempType))
                    {
                        temp.Add(key, alarm);
                    }
                }
            }
        }
        #endregion

        #region 数据获取

        /// <summary>
        /// Without the multi-language data server the existing card-result table is left as it is.
        /// </summary>
        private void GetAllCashCardResult()
        {
            MJDataMultiLanguageServer multiLanguage = MJDataMultiLanguageServer.Singleton;

            if (multiLanguage == null)
            {
                return;
            }

            s_BrushCardResultList = multiLanguage.UiBrushCardResultCollection;
        }
        #endregion

        #region 加载告警分类XML信息,当类型是常规的和持续打卡结果的
        /// <summary>
        /// Returns the colour, sound, play count and visibility set in ColorConfig.xml for an alarm
        /// class ID and type, or opaque black with the localised default sound when there is no
        /// file or no match. The first child whose AlramTypeId and Type attribute both match wins.
        /// Nothing is caught here, so a missing element or a colour value outside 0 to 255 throws
        /// to the caller.
        /// </summary>
        public AlarmTypeInfo LoadCommonAndCashCardXmlInfo(int alarmID, string typeID)
        {
            AlarmTypeInfo alarmClasss = new AlarmTypeInfo();

            alarmClasss.Color = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            alarmClasss.SoundFile = Text.GetText("AlarmEventInfoList.SoundFile", this);
            string strConfigPath = UiServices.Path.WorkStationConfigPath + "\\DeviceMonitor\\ColorConfig.xml";

            if (File.Exists(strConfigPath))
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no XmlResolver the document loads without resolving external resources such
                // as DTDs or external entities.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(strConfigPath);
                XmlElement myRoot = xmlDoc.DocumentElement;
                foreach (XmlNode cNode in myRoot.ChildNodes)
                {
                    if (Convert.ToInt32(cNode["AlramTypeId"].InnerText) == alarmID &&
                        cNode.Attributes["Type"].Value == typeID.ToString())
                    {
                        alarmClasss.Color = new SolidColorBrush(Color.FromRgb(Convert.ToByte(cNode["R"].InnerText), Convert.ToByte(cNode["G"].InnerText), Convert.ToByte(cNode["B"].InnerText)));
                        alarmClasss.SoundFile = cNode["SoundFile"].InnerText;
                        // PlayCount and IsShow are optional; when absent they keep the
                        // AlarmTypeInfo defaults.
                        if (cNode["PlayCount"] != null)
                        {
                            alarmClasss.PlayCount = Convert.ToInt32(cNode["PlayCount"].InnerText);
                        }
                        if (cNode["IsShow"] != null)
                        {
                            alarmClasss.IsShow = Convert.ToBoolean(cNode["IsShow"].InnerText.Trim());
                        }
                        break;
                    }
                }
            }
            return alarmClasss;
        }
        /// <summary>
        /// Same lookup as LoadCommonAndCashCardXmlInfo, reading ColorConfig2.xml instead.
        /// </summary>
        public AlarmTypeInfo LoadCommonAndCashCardXmlInfo2(int alarmID, string typeID)
        {
            AlarmTypeInfo alarmClasss = new AlarmTypeInfo();

            alarmClasss.Color = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            alarmClasss.SoundFile = Text.GetText("AlarmEventInfoList.SoundFile", this);
            string strConfigPath = UiServices.Path.WorkStationConfigPath + "\\DeviceMonitor\\ColorConfig2.xml";

            if (File.Exists(strConfigPath))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(strConfigPath);
                XmlElement myRoot = xmlDoc.DocumentElement;
                foreach (XmlNode cNode in myRoot.ChildNodes)
                {
                    if (Convert.ToInt32(cNode["AlramTypeId"].InnerText) == alarmID &&
                        cNode.Attributes["Type"].Value == typeID.ToString())
                    {
                        alarmClasss.Color = new SolidColorBrush(Color.FromRgb(Convert.ToByte(cNode["R"].InnerText), Convert.ToByte(cNode["G"].InnerText), Convert.ToByte(cNode["B"].InnerText)));
                        alarmClasss.SoundFile = cNode["SoundFile"].InnerText;
                        if (cNode["PlayCount"] != null)
                        {
                            alarmClasss.PlayCount = Convert.ToInt32(cNode["PlayCount"].InnerText);
                        }
                        if (cNode["IsShow"] != null)
                        {
                            alarmClasss.IsShow = Convert.ToBoolean(cNode["IsShow"].InnerText.Trim());
                        }
                        break;
                    }
                }
            }
            return alarmClasss;
        }

        #endregion

        #region 加载自定义类型XML信息
        /// <summary>
        /// Searches AlarmCustomClassColorConfig.xml for server elements whose serverAddress
        /// attribute equals the given string and, inside them, entries with the alarm class ID,
        /// reading colour with alpha. There is no break, so the last matching entry wins, and
        /// IsShow and PlayCount must be present in it. Defaults are opaque black and the
        /// AlarmTypeColorSet default sound text.
        /// </summary>
        private AlarmTypeInfo LoadCustomXmlInfo(string serverAddress, int alarmID)
        {
            AlarmTypeInfo alarmClasss = new AlarmTypeInfo();

            alarmClasss.Color = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            alarmClasss.SoundFile = Text.GetText("AlarmTypeColorSet.SoundFile", typeof(AlarmTypeColorSet));
            string strConfigPath = UiServices.Path.WorkStationConfigPath + "\\DeviceMonitor\\AlarmCustomClassColorConfig.xml";

            if (File.Exists(strConfigPath))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(strConfigPath);
                XmlElement myRoot = xmlDoc.DocumentElement;
                foreach (XmlNode mNode in myRoot.ChildNodes)
                {
                    if (serverAddress == mNode.Attributes["serverAddress"].Value)
                    {
                        foreach (XmlNode cNode in mNode.ChildNodes)
                        {
                            if (Convert.ToInt32(cNode["AlramTypeId"].InnerText) == alarmID)
                            {
                                alarmClasss.Color = new SolidColorBrush(Color.FromArgb(Convert.ToByte(cNode["A"].InnerText),
                                                                                       Convert.ToByte(cNode["R"].InnerText),
                                                                                       Convert.ToByte(cNode["G"].InnerText),
                                                                                       Convert.ToByte(cNode["B"].InnerText)));
                                alarmClasss.SoundFile = cNode["SoundFile"].InnerText;
                                alarmClasss.IsShow = Convert.ToBoolean(cNode["IsShow"].InnerText);
                                alarmClasss.PlayCount = Convert.ToInt32(cNode["PlayCount"].InnerText);
                            }
                        }
                    }
                }
            }
            return alarmClasss;
        }
        #endregion

        #region 加载告警推送等级XML信息
        /// <summary>
        /// 加载告警推动等级XML信息
        /// </summary>
        /// <returns></returns>
        private AlarmLevelInfo LoadAlarmLevelXMLInfo(int alarmLevel)
        {
            // Reads display settings for one alarm level from the AlarmLevel elements of
            // AlarmLevelColor.xml, matched by their id attribute; IsShow and PlayCount are
            // optional. Any exception is swallowed, so a bad file yields the defaults or, if
            // reading fails midway, the fields set before the failure.
            AlarmLevelInfo alarmLevelInfo = new AlarmLevelInfo();
            alarmLevelInfo.Color = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            alarmLevelInfo.SoundFile = Text.GetText("AlarmEventInfoList.SoundFile", this);

            try
            {
                string strConfigPath = UiServices.Path.WorkStationConfigPath + @"\DeviceMonitor\AlarmLevelColor.xml";
                if (File.Exists(strConfigPath))
                {
                    XDocument xDoc = XDocument.Load(strConfigPath);
                    foreach (var xAlarmLevel in xDoc.Root.Elements("AlarmLevel"))
                    {
                        // The id is trimmed before parsing, so " 2 " matches level 2.
                        if (Convert.ToInt32(xAlarmLevel.Attribute("id").Value.Trim()) == alarmLevel)
                        {
                            alarmLevelInfo.AlarmLevelId = alarmLevel;
                            if (xAlarmLevel.Element("IsShow") != null)
                            {
                                alarmLevelInfo.IsShow = Convert.ToBoolean(xAlarmLevel.Element("IsShow").Value.Trim());
                            }
                            alarmLevelInfo.AlarmLevelName = xAlarmLevel.Element("AlarmLevelName").Value.Trim();
                            alarmLevelInfo.SoundFile = xAlarmLevel.Element("SoundFile").Value.Trim();
                            alarmLevelInfo.Color = new SolidColorBrush(Color.FromArgb(Convert.ToByte(xAlarmLevel.Element("A").Value.Trim()),
                                                                                       Convert.ToByte(xAlarmLevel.Element("R").Value.Trim()),
                                                                                       Convert.ToByte(xAlarmLevel.Element("G").Value.Trim()),
                                                                                       Convert.ToByte(xAlarmLevel.Element("B").Value.Trim())));
                            if (xAlarmLevel.Element("PlayCount") != null)
                            {
                                alarmLevelInfo.PlayCount = Convert.ToInt32(xAlarmLevel.Element("PlayCount").Value.Trim());
                            }
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
            return alarmLevelInfo;
        }
        #endregion

        #region 加载告警推送XML信息
        /// <summary>
        /// Builds display info for one filter type of a filter way: the name comes from the filter
        /// type, then sound, ARGB colour, optional play count and visibility from the
        /// AlarmFilterWay element whose Id equals key, under the Server element with this machine
        /// code. Errors are swallowed and leave the defaults or partly filled values.
        /// </summary>
        private CustomTypeInfo LoadAlarmFilterWayXMLInfo(string machineCode, UiFilterType obj, long key, int filterWayId)
        {
            CustomTypeInfo alarmFilterWay = new CustomTypeInfo();
            alarmFilterWay.FilterWayId = filterWayId;
            alarmFilterWay.MachineCode = machineCode;
            alarmFilterWay.CustomTypeId = key;
            alarmFilterWay.CustomTypeName = obj.StrName;
            alarmFilterWay.Color = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            alarmFilterWay.SoundFile = Text.GetText("AlarmEventInfoList.SoundFile", this);

            try
            {
                string strConfigPath = UiServices.Path.WorkStationConfigPath + @"\DeviceMonitor\AlarmFilterWay.xml";

                if (File.Exists(strConfigPath))
                {
                    XDocument xDoc = XDocument.Load(strConfigPath);
                    foreach (var xServer in xDoc.Root.Elements("Server"))
                    {
                        if (xServer.Attribute("MachineCode").Value.Trim() == machineCode)
                        {
                            foreach (var xAlarmFilterWay in xServer.Elements("AlarmFilterWay"))
                            {
                                if (Convert.ToInt64(xAlarmFilterWay.Attribute("Id").Value.Trim()) == key)
                                {
                                    alarmFilterWay.SoundFile = xAlarmFilterWay.Element("SoundFile").Value.Trim();
                                    alarmFilterWay.Color = new SolidColorBrush(Color.FromArgb(Convert.ToByte(xAlarmFilterWay.Element("A").Value.Trim()),
                                                                                       Convert.ToByte(xAlarmFilterWay.Element("R").Value.Trim()),
                                                                                       Convert.ToByte(xAlarmFilterWay.Element("G").Value.Trim()),
                                                                                       Convert.ToByte(xAlarmFilterWay.Element("B").Value.Trim())));
                                    if (xAlarmFilterWay.Element("PlayCount") != null)
                                    {
                                        alarmFilterWay.PlayCount = Convert.ToInt32(xAlarmFilterWay.Element("PlayCount").Value.Trim());
                                    }
                                    if (xAlarmFilterWay.Element("IsShow") != null)
                                    {
                                        alarmFilterWay.IsShow = Convert.ToBoolean(xAlarmFilterWay.Element("IsShow").Value.Trim());
                                    }
                                    break;
                                }

                            }
                            // Leaves the server loop after the first Server element with this
                            // machine code, whether or not a filter way inside it matched.
                            break;

                        }
                    }

                }
            }
            catch
            {
            }
            return alarmFilterWay;
        }
        #endregion
        #region event

        /// <summary>
        /// Raised before a new alarm is stored; the alarm is dropped when the args report
        /// IsCanceled after the handlers ran.
        /// </summary>
        public event EventHandler<AlarmEventRecordCancelableEventArgs> AlarmEventRecordReceived;
        private void OnAlarmEventRecordReceived(AlarmEventRecordCancelableEventArgs e)
        {
            if (AlarmEventRecordReceived != null)
            {
                AlarmEventRecordReceived(this, e);
            }
        }

        /// <summary>
        /// Raised for each record removed by eviction, trimming, refiltering, GetDoneAlarm's
        /// clearing or a move out of the undone list, but not when ClearAlarmRecord or
        /// ClearEventRecord empties lists.
        /// </summary>
        public event EventHandler<AlarmEventRecordEventArgs> AlarmEventRecordRemoved;
        private void OnAlarmEventRecordRemoved(AlarmEventRecordEventArgs e)
        {
            if (AlarmEventRecordRemoved != null)
            {
                AlarmEventRecordRemoved(this, e);
            }
        }

        /// <summary>
        /// Raised after every add or update, including updates of records already in the lists.
        /// </summary>
        public event EventHandler<AlarmEventRecordEventArgs> AlarmEventRecordAdded;
        private void OnAlarmEventRecordAdded(AlarmEventRecordEventArgs e)
        {
            if (AlarmEventRecordAdded != null)
            {
                AlarmEventRecordAdded(this, e);
            }
        }

        /// <summary>
        /// Raised after a communication closes and its server's records have been cleared.
        /// </summary>
        public event EventHandler<CommunicationEventArgs> CommunicationLost;
        private void OnCommunicationLost(CommunicationEventArgs e)
        {
            if (CommunicationLost != null)
            {
                CommunicationLost(this, e);
            }
        }

        #endregion
        #endregion
    }

    #endregion
}
