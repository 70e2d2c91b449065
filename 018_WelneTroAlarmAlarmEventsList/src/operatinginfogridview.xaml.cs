/*
 * Shows operator actions reported over server connections as a newest-first list of InformationCue
 * entries. Init subscribes to the global ServerManager and to each connection, so every received
 * message bag goes through communicator_MessageBagReceived to HandleUiMessageBag, which picks a
 * handler by command ID from m_messageBagHandlerDic. The login/shift handler and the device action
 * handler build localized cues and pass them to AddInfomationCue. AddInfomationCue inserts each
 * cue at the top of InformationCueCollection and also files it under its top-level server ID in
 * m_informationCueDic. When a connection closes, that index lets ClearInfomationCue remove only
 * that server's cues; a reopened connection is resubscribed through Communication_Opened, and
 * ClearResource undoes the subscriptions and empties both stores.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using SyvoRo.Data;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.Tree;
using WelneTro.UiObject;
using WelneTro.Alarm.AlarmEventsList.WizarUserControl;
using WelneTro.Utility.MultiLanguage;
using MessageBagHandler = WelneTro.Alarm.AlarmEventsList.WizarUserControl.MessageBagHandler;

namespace WelneTro.Alarm.AlarmEventsList
{
    /// <summary>
    /// OperatingInfoGridView.xaml 的交互逻辑
    /// </summary>
    public partial class OperatingInfoGridView : WelneTro.Alarm.AlarmEventsList.ObjectGridViews.ObjectGridView
    {
        #region Constructors

        public OperatingInfoGridView()
            : base()
        {
            InitializeComponent();

            // Init subscribes handlers of this view to the global ServerManager and its
            // connections, which then hold references to this instance, so ClearResource has to be
            // called to detach them when the view is discarded.
            Init();
        }

        #endregion Constructors

        #region Fields
        /// <summary>
        /// The registered default is null, so the list exists only once Init assigns a collection;
        /// AddInfomationCue does nothing while it is null.
        /// </summary>
        public static readonly DependencyProperty InformationCueCollectionProperty = DependencyProperty.Register(
            "InformationCueCollection", typeof(ObservableCollection<InformationCue>), typeof(OperatingInfoGridView),
            new UIPropertyMetadata(null));

        /// <summary>
        /// key 为TopLeverServerNodeID，value为该消息发出者产生的消息
        /// </summary>
        private Dictionary<int, List<InformationCue>> m_informationCueDic = null;

        /// <summary>
        /// 消息处理仓库，所以需要呈现的消息将在此注册，并弄一个UiMsgXXHandler()方法处理这样的消息体
        /// </summary>
        private Dictionary<int, MessageBagHandler> m_messageBagHandlerDic = null;

        /// <summary>
        /// 设备Id int类型，动作 动作类型
        /// </summary>
        private List<Tuple<UiClassID, Type>> m_deviceActionTypeList = null;
        #endregion Fields

        #region Properties

        /// <summary>
        /// 信息提示栏中的事件List
        /// </summary>
        public ObservableCollection<InformationCue> InformationCueCollection
        {
            get
            {
                return (ObservableCollection<InformationCue>)GetValue(InformationCueCollectionProperty);
            }
            set
            {
                SetValue(InformationCueCollectionProperty, value);
            }
        }

        #endregion Properties

        #region Methods

        #region init

        /// <summary>
        /// 开始初始化
        /// </summary>
        private void Init()
        {
            //Dictionary<int, List<AlarmEvent>> 就是按照通讯tccom的topleveServerNodeId index事件的
            m_informationCueDic = new Dictionary<int, List<InformationCue>>();//存放最终呈现进度栏的集合体

            // Created before any handler is registered, because the message handlers insert into
            // this collection as soon as messages arrive.
            InformationCueCollection = new ObservableCollection<InformationCue>();//存放最终呈现进度栏的集合体

            // The handler table is filled before any connection is subscribed, so
            // HandleUiMessageBag already finds it when the first message arrives.
            RegisterMessageBagHandler();

            ServerManager serverMgr = ServerManager.GlobalServerManager;//以前的main_ctrl_class

            //首次初始化时，各个student为连接本机server的客户端(server自身的连接通过心跳检测连接最后一个重新创建)
            List<UiServerTcpCommunication> communicationList = serverMgr.Communications;
            // Connections that already exist are initialized here; connections created later reach
            // Communication_Opened through GlobalServerManager_CommunicationCreated instead.
            if (communicationList != null)
            {
                foreach (UiServerTcpCommunication communication in communicationList)
                {
                    InitClientCommunication(communication);
                    // Removing a freshly created delegate still detaches an earlier one with the
                    // same target and method, so this -= / += pair leaves one Opened subscription
                    // per connection however often it runs.
                    communication.Opened -= new EventHandler<WelneTro.UiMessage.CommunicationEventArgs>(Communication_Opened);
                    communication.Opened += new EventHandler<WelneTro.UiMessage.CommunicationEventArgs>(Communication_Opened);
                }
            }

            //注册服务器通信创建与删除事件
            ServerManager.GlobalServerManager.CommunicationCreated += new EventHandler<WelneTro.UiMessage.CommunicationEventArgs>(GlobalServerManager_CommunicationCreated);
            // These subscriptions on the global manager are removed in ClearResource.
            ServerManager.GlobalServerManager.CommunicationRemoved += new EventHandler<WelneTro.UiMessage.CommunicationEventArgs>(GlobalServerManager_CommunicationRemoved);
        }

        /// <summary>
        /// 当一个TCP Server删除时，需注销通信事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GlobalServerManager_CommunicationRemoved(object sender, WelneTro.UiMessage.CommunicationEventArgs e)
        {
            UiServerTcpCommunication communication = e.Communication;
            // Detaches only the reconnect hook; the message and close handlers are left as they
            // are.
            communication.Opened -= new EventHandler<WelneTro.UiMessage.CommunicationEventArgs>(Communication_Opened);
        }

        /// <summary>
        /// 当一个TCP Server创建时，需初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GlobalServerManager_CommunicationCreated(object sender, WelneTro.UiMessage.CommunicationEventArgs e)
        {
            UiServerTcpCommunication communication = e.Communication;
            //防止已作为其他服务器的客户端连接的本服务器上的虚拟客户端Opened事件重复订阅
            communication.Opened -= new EventHandler<WelneTro.UiMessage.CommunicationEventArgs>(Communication_Opened);
            // Only Opened is hooked here; the message handlers are attached once the connection
            // opens and Communication_Opened calls InitClientCommunication.
            communication.Opened += new EventHandler<WelneTro.UiMessage.CommunicationEventArgs>(Communication_Opened);
        }

        /// <summary>
        /// 当一个TCP Client与Server成功修复重连时，需初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Communication_Opened(object sender, WelneTro.UiMessage.CommunicationEventArgs e)
        {
            // communicator_Closed unsubscribes the message handlers, so a reconnected link gets
            // them back through this call.
            InitClientCommunication(e.Communication);
        }

        /// <summary>
        /// 初始化客户端连接
        /// </summary>
        /// <param name="communicator"></param>
        private void InitClientCommunication(WelneTro.UiMessage.UiServerTcpCommunication communicator)
        {
            if (communicator != null)
            {
                RegisterDeviceActionNotifyMsg(communicator);

                // Unregistering first keeps one MessageBagReceived and one Closed subscription per
                // connection; without it each reopen would add another handler and every message
                // would produce duplicate cues.
                UnregisterCommunicationEvent(communicator);
                RegisterCommunicationEvent(communicator);
            }
        }

        /// <summary>
        /// 向全局对象注册处理消息的响应方法
        /// </summary>
        private void RegisterMessageBagHandler()
        {
            // Keys are command IDs matched against Head.CommandID in HandleUiMessageBag;
            // Dictionary.Add throws on a repeated key, so each ID can be registered once.
            m_messageBagHandlerDic = new Dictionary<int, MessageBagHandler>();
            //向消息处理集合里面添加需要动态监控的消息
            m_messageBagHandlerDic.Add((int)UI_MESSAGE_ID.UIMSGID_DEVICE_ACTION_CALL, new MessageBagHandler(UiMsg_0x30003Handler));
            m_messageBagHandlerDic.Add((int)UI_MESSAGE_ID.UIMSGID_USER_LOGIN_REQ_AND_PROC_SERVER, new MessageBagHandler(UiMsg_0x50001Handler));
            // Shift change goes through the login handler, which chooses the shift text from the
            // command ID.
            m_messageBagHandlerDic.Add((int)UI_MESSAGE_ID.UIMSGID_USER_CHANGE_SHIFT, new MessageBagHandler(UiMsg_0x50009Handler));

        }

        private void RegisterDeviceActionNotifyMsg(UiServerTcpCommunication communicator)
        {
        }

        /// <summary>
        /// 取消客户端通信事件订阅
        /// </summary>
        /// <param name="communicator"></param>
        private void UnregisterCommunicationEvent(UiServerTcpCommunication communicator)
        {
            if (communicator != null)
            {
                communicator.MessageBagReceived -= new EventHandler<WelneTro.UiMessage.MessageBagEventArgs>(communicator_MessageBagReceived);
                //当连接关闭时
                communicator.Closed -= new EventHandler<WelneTro.UiMessage.CommunicationEventArgs>(communicator_Closed);
            }
        }

        /// <summary>
        /// 订阅TCCommunication的消息处理委托
        /// </summary>
        /// <param name="communicator"></param>
        private void RegisterCommunicationEvent(WelneTro.UiMessage.UiServerTcpCommunication communicator)
        {
            if (communicator != null)
            {
                communicator.MessageBagReceived += new EventHandler<WelneTro.UiMessage.MessageBagEventArgs>(communicator_MessageBagReceived);
                //当连接关闭时
                communicator.Closed += new EventHandler<WelneTro.UiMessage.CommunicationEventArgs>(communicator_Closed);
            }
        }

        private void communicator_Closed(object sender, CommunicationEventArgs e)
        {
            // Unsubscribing first stops further messages on this connection from adding cues while
            // its existing cues are being removed.
            UiServerTcpCommunication communicator = e.Communication;

            //注销此通信的消息处理事件
            UnregisterCommunicationEvent(communicator);

            // Removes the cues of this connection's top-level server from the displayed list,
            // using TopLevelServerNodeID as the key.
            ClearAlarmEventRecordByCommunication(communicator);
        }

        /// <summary>
        /// 处理收到的消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void communicator_MessageBagReceived(object sender, MessageBagEventArgs e)
        {
            UiServerTcpCommunication communication = e.Communication;
            UiMessageBag uiMessageBag = e.MessageBag;

            //分析判断消息类型然后相应处理
            HandleUiMessageBag(communication, uiMessageBag);
        }

        /// <summary>
        /// 当连接关闭时，移除存储，在主界面事件面板中的相应数据
        /// </summary>
        /// <param name="communicator"></param>
        private void ClearAlarmEventRecordByCommunication(WelneTro.UiMessage.UiServerTcpCommunication communicator)
        {
            if (communicator != null)
            {
                // This ID has to match the TopLevelServerID stored in each cue, since it is the
                // key into m_informationCueDic.
                int topLevelServerID = communicator.TopLevelServerNodeID;

                ClearInfomationCue(topLevelServerID);
            }
        }

        /// <summary>
        /// 消息体处理的入口方法
        /// </summary>
        /// <param name="communicator"></param>
        /// <param name="uiMessageBag"></param>
        private void HandleUiMessageBag(UiServerTcpCommunication communicator, UiMessageBag uiMessageBag)
        {
            MessageBagHandler msgHandler;
            if (m_messageBagHandlerDic != null && communicator != null && uiMessageBag != null)
            {
                // Command IDs with no registered handler are dropped without any effect.
                if (m_messageBagHandlerDic.TryGetValue(uiMessageBag.Head.CommandID, out msgHandler))
                {
                    msgHandler(communicator, uiMessageBag);
                }
            }
        }

        #region 设置设备动作执行结果的处理
        private void UiMsg_0x30003Handler(UiServerTcpCommunication communicator, UiMessageBag uiMessageBag)
        {
            if (communicator != null && uiMessageBag != null)
            {
                // Guards against the handler being invoked for a different command ID.
                if (uiMessageBag.Head.CommandID == (int)UI_MESSAGE_ID.UIMSGID_DEVICE_ACTION_CALL)
                {
                    // These zero defaults remain when the header reports an error or the data has
                    // fewer than four items; AddActionResult is still called, then with 0 as both
                    // device and action.
                    int actionResult = 0;
                    int actionID = 0;
                    int actionParamType = 0;//参数1,int, actionID, 0=null数据类型、1=byte[]类型、2=字符串类型
                    Object actionParm = null;
                    if (ResultCodeEnumJudgeHelper.IsSucceeded(uiMessageBag.Head.ErrorCode))
                    {
                        List<object> messageData = uiMessageBag.MessageData;
                        if (messageData != null && messageData.Count > 3)
                        {
                            // Each cast unboxes, so the first three items must be boxed int values
                            // or an InvalidCastException is thrown.
                            actionResult = (int)messageData[0];
                            actionID = (int)messageData[1];
                            actionParamType = (int)messageData[2];
                            actionParm = messageData[3];
                        }
                    }
                    // The first data item, held in actionResult, is passed in the deviceId
                    // position and is what AddActionResult uses to find the device node.
                    AddActionResult(actionID, actionParm, actionParamType, communicator, uiMessageBag, actionResult, ServerManager.GlobalServerManager.TreeData);
                }
            }
        }

        #endregion ////设置设备动作执行结果的处理




        #region 录入操作的处理

        #region 登录
        private void UiMsg_0x50001Handler(UiServerTcpCommunication communicator, UiMessageBag uiMessageBag)
        {
            // Messages that arrive on a connection that is not open produce no cue.
            if (communicator != null && communicator.IsOpen && uiMessageBag != null)
            {
                string description = "";
                // The command ID picks the action text; an ID matched by neither case leaves
                // description empty and no cue is added.
                switch (uiMessageBag.Head.CommandID)
                {
                    case (int)UI_MESSAGE_ID.UIMSGID_USER_LOGIN_REQ_AND_PROC_SERVER:
                        description = WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("OperatingInfoGridView.Login", this);
                        break;

                    case (int)UI_MESSAGE_ID.UIMSGID_USER_CHANGE_SHIFT:
                        description = WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("OperatingInfoGridView.Shift", this);
                        break;
                }

                if (!string.IsNullOrEmpty(description))
                {
                    InformationCue temp = new InformationCue();
                    temp.TopLevelServerID = communicator.TopLevelServerNodeID;
                    // The time recorded is the local time at receipt, formatted as text, not a
                    // time taken from the message.
                    temp.LogTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    temp.Operator = communicator.UserName;
                    // Success or failure comes from the header error code; on failure the
                    // localized failure word, a colon and the localized text for that error code
                    // are joined.
                    if (ResultCodeEnumJudgeHelper.IsSucceeded(uiMessageBag.Head.ErrorCode))
                    {
                        temp.IsSucess = WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("OperatingInfoGridView.Success", this);
                    }
                    else
                    {
                        temp.IsSucess = WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("OperatingInfoGridView.Failed", this) + ":" + WelneTro.Utility.MultiLanguage.Services.GetText(uiMessageBag.Head.ErrorCode);
                    }
                    // The displayed sentence is built from three localized pieces with the action
                    // text in the middle.
                    temp.Description = WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("OperatingInfoGridView.SendMessage", this) + description + WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("OperatingInfoGridView.MessageToServer", this);
                    AddInfomationCue(temp);
                }
            }
        }
        #endregion ////登录

        #region 转班
        private void UiMsg_0x50009Handler(UiServerTcpCommunication communicator, UiMessageBag uiMessageBag)
        {
            UiMsg_0x50001Handler(communicator, uiMessageBag);
        }
        #endregion ////转班

        #endregion ////录入操作的处理

        #endregion ////消息体处理

        #region 设备动作执行结果处理

        /// <summary>
        /// 处理设备上报动作执行结果的消息体
        /// </summary>
        /// <param name="actionID"></param>
        /// <param name="actionParm"></param>
        /// <param name="actionParamType"></param>
        /// <param name="communication"></param>
        private void AddActionResult(int actionID, Object actionParm, int actionParamType, WelneTro.UiMessage.UiServerTcpCommunication communication, UiMessageBag rndMsg, int deviceId, WelneTro.Tree.UiTreeData uiTreeData)
        {
            string description = "";
            string param1 = "";
            InformationCue item = null;
            // The node is looked up by top-level server ID and device ID; when none is found,
            // description stays empty and no cue is added.
            UiTreeDataNode deviceNode = uiTreeData.GetDeviceNode(communication.TopLevelServerNodeID, deviceId);
            #region 获取action 的描述
            if (deviceNode != null && deviceNode.ObjectInfo != null)
            {
                UiClassID deviceClassId = deviceNode.ObjectInfo.ObjectClassId;

                // The action type table is built lazily, on the first action reported for a device
                // node that exists.
                if (m_deviceActionTypeList == null)
                {
                    //进行动作类型的初始化
                    InitEnumCollection();
                }

                #region 处理门禁动作特殊描述

                // Doors, and classes derived from the door class, are described from DoorAction
                // first, because two door actions need wording that depends on their parameter.
                if (UiNameObject.IsDerivedFrom(deviceClassId, UiClassID.UiNode_Device_Door))
                {

                    // Casting any int to an enum succeeds, so IsDefined is what filters out values
                    // DoorAction does not declare.
                    DoorAction doorAction = (DoorAction)actionID;
                    if (Enum.IsDefined(typeof(DoorAction), doorAction))
                    {
                        description = WelneTro.Utility.MultiLanguage.Services.GetText((DoorAction)actionID);

                        if (doorAction == DoorAction.Door_DoorAutoControll || doorAction == DoorAction.Door_ControlElecEquipment)
                        {
                            //如果是开、合关自动控制或开、合进出挡车器操作，则进行该操作的描述补充
                            if (actionParamType == 1)
                            {
                                // Reads the first four bytes of the array as an Int32 in machine
                                // byte order; for example bytes 01 00 00 00 on a little-endian
                                // machine yield "1".
                                param1 = BitConverter.ToInt32((actionParm as byte[]), 0).ToString();
                            }
                            else
                                if (actionParamType == 2)
                                {
                                    param1 = actionParm.ToString();
                                }

                            // For automatic control, "1" selects the automatic text and "0" the
                            // manual text; any other value keeps the generic DoorAction text set
                            // above.
                            if (doorAction == DoorAction.Door_DoorAutoControll)//只有第一个动作才处理描述
                            {
                                if (param1 == "1")
                                {
                                    description = WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("OperatingInfoGridView.doorautomation", this);
                                }
                                else if (param1 == "0")
                                {
                                    description = WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("OperatingInfoGridView.doorautomationByHand", this);
                                }

                            }
                            else
                            {
                                // For the electric equipment action, "1" selects the open text and
                                // "0" the close text, and other values again keep the generic
                                // text.
                                if (param1 == "1")
                                {
                                    description = WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("OperatingInfoGridView.btnOpenElectricEquipment", this);
                                }
                                else if (param1 == "0")
                                {
                                    description = WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("OperatingInfoGridView.btnCloseElectricEquipment", this);
                                }
                            }
                        }
                    }

                }
                #endregion ////处理门禁特殊动作描述

                // Runs when the device is not a door or the door lookup found no text, for example
                // an action ID outside DoorAction.
                if (string.IsNullOrEmpty(description))
                {
                    Type actionType = null;
                    // The first entry whose class matches the device and whose enum defines the ID
                    // wins; an entry that matches but lacks the ID lets the search go on, so the
                    // general UiNode_Device entry, placed last, acts as the fallback.
                    foreach (Tuple<UiClassID, Type> t in m_deviceActionTypeList)
                    {
                        if (UiNameObject.IsDerivedFrom(deviceClassId, t.Item1))
                        {
                            actionType = t.Item2;
                            try
                            {
                                // Enum.ToObject throws when the type is not an enum; the catch
                                // below logs it and the loop moves on to the next entry.
                                Enum typeObj = (Enum)Enum.ToObject(actionType, actionID);
                                if (Enum.IsDefined(actionType, typeObj))
                                {
                                    description = WelneTro.Utility.MultiLanguage.Services.GetText(typeObj);
                                    break;
                                }
                            }
                            catch (Exception e)
                            {
                                TestHelper.OutputMsg(string.Format("在操作信息视图中获取动作描述失败, 原因: {0}", e.Message), true);
                            }
                        }
                    }
                }
            }
            #endregion  ////获取action 的描述

            // Actions with no description found produce no entry, so they never appear in the
            // list.
            if (!string.IsNullOrEmpty(description))//找到action对应的描述，创建信息提示用于前台的呈现
            {
                item = new InformationCue();
                item.TopLevelServerID = communication.TopLevelServerNodeID;
                item.LogTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                item.Operator = communication.UserName;
                // Success is judged from the header error code, not from the first data item.
                if (ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode))
                {
                    item.IsSucess = WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("OperatingInfoGridView.Success", this);
                }
                else
                {
                    item.IsSucess = WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("OperatingInfoGridView.Failed", this) + ":" + WelneTro.Utility.MultiLanguage.Services.GetText(rndMsg.Head.ErrorCode);
                }
                item.Description = WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("OperatingInfoGridView.SendMessage", this) + description + WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("OperatingInfoGridView.MessageToServer", this);
                AddInfomationCue(item);
            }
        }
        #endregion ////设备动作执行结果处理

        #region 信息提示栏数据的维护所需的方法
        /// <summary>
        /// Each cue is stored twice: in the display collection and in a per-server list, so all
        /// cues of one server can later be removed together.
        /// </summary>
        public void AddInfomationCue(InformationCue cueInfo)
        {
            if (InformationCueCollection != null)
            {
                List<InformationCue> serverInformationCue;

                // The first cue from a server creates its list; later cues from that server are
                // appended to it.
                if (!m_informationCueDic.TryGetValue(cueInfo.TopLevelServerID, out serverInformationCue))
                {
                    serverInformationCue = new List<InformationCue>();
                    m_informationCueDic.Add(cueInfo.TopLevelServerID, serverInformationCue);
                }
                serverInformationCue.Add(cueInfo);
                // Inserting at index 0 puts the newest cue on top; after cues A then B, the
                // collection reads B, A.
                InformationCueCollection.Insert(0, cueInfo);
            }
        }

        private void ClearInfomationCue(int topLevelServerID)
        {
            List<InformationCue> serverInformationCue;

            // A server with no recorded cues leaves both stores unchanged.
            if (InformationCueCollection != null && m_informationCueDic.TryGetValue(topLevelServerID, out serverInformationCue))
            {
                foreach (InformationCue cueInfo in serverInformationCue)
                {
                    // Only cues recorded for this server are removed, so cues of other servers
                    // keep their order; for example with two cues from server 5 and one from
                    // server 7, closing server 5 leaves the single cue from 7.
                    InformationCueCollection.Remove(cueInfo);
                }
                // Removing the key means cues that arrive after a reconnect start a new list.
                m_informationCueDic.Remove(topLevelServerID);
            }
        }

        private void ClearInfomationCue()
        {
            // Both stores are emptied together so the per-server index never refers to cues that
            // are no longer shown.
            m_informationCueDic.Clear();
            InformationCueCollection.Clear();
        }
        #endregion

        /// <summary>
        /// 释放资源
        /// </summary>
        public override void ClearResource()
        {
            //注销该对象的通讯事件
            List<UiServerTcpCommunication> communicationList = ServerManager.GlobalServerManager.Communications;
            // Only connections the manager still lists are visited here.
            foreach (UiServerTcpCommunication communication in communicationList)
            {
                UnregisterCommunicationEvent(communication);
                // Drops the reconnect hook as well, so a later reopen does not resubscribe this
                // view.
                communication.Opened -= new EventHandler<WelneTro.UiMessage.CommunicationEventArgs>(Communication_Opened);
            }

            // These detach the global events that Init attached.
            ServerManager.GlobalServerManager.CommunicationCreated -= new EventHandler<WelneTro.UiMessage.CommunicationEventArgs>(GlobalServerManager_CommunicationCreated);
            ServerManager.GlobalServerManager.CommunicationRemoved -= new EventHandler<WelneTro.UiMessage.CommunicationEventArgs>(GlobalServerManager_CommunicationRemoved);

            // Runs after all handlers are detached, so no new cue can arrive once the lists are
            // empty.
            ClearInfomationCue();//清除已产生的提示信息
            base.ClearResource();
        }

        /// <summary>
        /// 获取所有动作对应的动作类型(board, device, door, domain, user, server等等)
        /// </summary>
        /// <returns></returns>
        private void InitEnumCollection()
        {
            // Order matters because AddActionResult takes the first matching entry: the specific
            // server assistant and door classes come first, and the general device class comes
            // last.
            m_deviceActionTypeList = new List<Tuple<UiClassID, Type>>();
            //邮箱助手
            m_deviceActionTypeList.Add(new Tuple<UiClassID, Type>(UiClassID.UiNode_Device_Assistant_Server_EmailAssistant, typeof(EmailAssistantServerAction)));
            //信息服务器助手动作
            m_deviceActionTypeList.Add(new Tuple<UiClassID, Type>(UiClassID.UiNode_Device_Assistant_Server_Information, typeof(InformationServerAction)));
            //JWTConnection服务器助手动作
            m_deviceActionTypeList.Add(new Tuple<UiClassID, Type>(UiClassID.UiNode_Device_Assistant_Server_JWTConnection, typeof(JWTConnectionServerAction)));
            //SWTConsumption服务器助手动作
            m_deviceActionTypeList.Add(new Tuple<UiClassID, Type>(UiClassID.UiNode_Device_Assistant_Server_SWTConsumption, typeof(SWTConsumptionServerAction)));
            //VehicleIdentification服务器助手动作
            m_deviceActionTypeList.Add(new Tuple<UiClassID, Type>(UiClassID.UiNode_Device_Assistant_Server_VehicleIdentification, typeof(VehicleIdentificationServerAction)));
            //人脸识别服务器助手动作
            m_deviceActionTypeList.Add(new Tuple<UiClassID, Type>(UiClassID.UiNode_Device_Assistant_Server_FaceRecognition, typeof(FaceRecognitionServerAction)));
            //考勤服务器助手动作
            m_deviceActionTypeList.Add(new Tuple<UiClassID, Type>(UiClassID.UiNode_Device_Assistant_Server_Attendance, typeof(AttendanceServerAction)));
            //短信助手动作
            m_deviceActionTypeList.Add(new Tuple<UiClassID, Type>(UiClassID.UiNode_Device_Assistant_Server_SMSAssistant, typeof(SMSAssistantServerAction)));
            //电话助手动作
            m_deviceActionTypeList.Add(new Tuple<UiClassID, Type>(UiClassID.UiNode_Device_Assistant_Server_PhoneAssistant, typeof(PhoneAssistantServerAction)));
            //流媒体助手动作
            m_deviceActionTypeList.Add(new Tuple<UiClassID, Type>(UiClassID.UiNode_Device_Assistant_Server_MediaAssistant, typeof(MediaAssistantServerAction)));
            //影像记录设备助手动作
            m_deviceActionTypeList.Add(new Tuple<UiClassID, Type>(UiClassID.UiNode_Device_Assistant_Server_DVRAssistant, typeof(DVRAssistantServerAction)));
            //设备门的动作
            m_deviceActionTypeList.Add(new Tuple<UiClassID, Type>(UiClassID.UiNode_Device_Door, typeof(DoorAction)));
            //设备根节点的动作
            m_deviceActionTypeList.Add(new Tuple<UiClassID, Type>(UiClassID.UiNode_Device, typeof(DeviceAction)));
        }
        #endregion Methods
    }
}
