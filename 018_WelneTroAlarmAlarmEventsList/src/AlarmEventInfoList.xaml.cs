/*
 * Keeps a local, capped set of alarm and event records taken from the shared
 * AlarmEventManageCenter and shows them in tabbed grids. Init subscribes to the center's received,
 * added and removed record events, its lost-connection event and the config-changed event. The
 * first Loaded event builds the grids through RefreshLoadedGridView, which fills
 * m_alarmGridViewList, m_eventGridViewList and m_objectGridViewDic. A received record is vetoed
 * unless some grid wants it. An added record passes the history, device-ID and show filters,
 * evicts the oldest stored record when the cap is reached, and then goes into
 * m_alarmEventRecordManager and each grid. ClearResource must be called when the control is
 * discarded, because the singleton subscriptions otherwise keep it reachable.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using WelneTro.Alarm.AlarmEventsList.Config;
using WelneTro.Alarm.AlarmEventsList.ObjectGridViews;
using WelneTro.Alarm.AlarmEventsList.Utility;
using WelneTro.Alarm.AlarmEventsList.WizarUserControl;
using WelneTro.Tree;
using WelneTro.TreeView;
using WelneTro.UiMessage;
using WelneTro.Utility.MultiLanguage;
using VCom.Windows;
using VCom.Windows.Controls;
using WelneTro.Common;
using System.ComponentModel;
using System.Windows.Data;

namespace WelneTro.Alarm.AlarmEventsList
{
    /// <summary>
    /// AlarmEventInfoList.xaml 的交互逻辑
    /// </summary>
    public partial class AlarmEventInfoList : UserControl
    {
        /// <summary>
        /// Defaults to false. When true, the settings dialog shows its alarm type list, and
        /// pressing OK rebuilds the tabs from the dialog's selection.
        /// </summary>
        public static readonly DependencyProperty IsShowAlarmTypeOptionProperty = DependencyProperty.Register("IsShowAlarmTypeOption",
                typeof(bool), typeof(AlarmEventInfoList), new UIPropertyMetadata(false));
        /// <summary>
        /// Every TabItem created in RefreshLoadedGridView binds its Visibility to this property, so
        /// setting it hides or shows all grid tabs together.
        /// </summary>
        public static readonly DependencyProperty GridViewHeaderVisibilityProperty = DependencyProperty.Register("GridViewHeaderVisibility",
                typeof(Visibility), typeof(AlarmEventInfoList), new UIPropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty AlarmEventSettingButtonVisibilityProperty = DependencyProperty.Register("AlarmEventSettingButtonVisibility",
                typeof(Visibility), typeof(AlarmEventInfoList), new UIPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Cap on stored events, set by SetMaxReceiveAlarmAndEventCount. Init sets it to -1, and
        /// any negative value makes CanAcceptNewEventRecord fall back to EventCnfg.MaxEventCount.
        /// </summary>
        private int m_receiveMaxEvent;
        /// <summary>
        /// Cap on stored alarms, counted as undone plus done. A negative value falls back to
        /// AlarmCnfg.MaxAlarmCount.
        /// </summary>
        private int m_receiveMaxAlarm;
        /// <summary>
        /// Time the control was constructed. When ShouldAcceptHistoryAlarm is false, only records
        /// whose Alarm.OccurTime is strictly later than this pass.
        /// </summary>
        private readonly DateTime m_initDateTime;
        /// <summary>
        /// Grids that take alarm records. The record update, removal, filtering, config and sort
        /// paths all loop over this list, and RefreshLoadedGridView adds and removes its entries.
        /// </summary>
        private List<AlarmGridView> m_alarmGridViewList;
        /// <summary>
        /// Grids that take event records, kept in step with m_objectGridViewDic by
        /// RefreshLoadedGridView.
        /// </summary>
        private List<EventGridView> m_eventGridViewList;
        /// <summary>
        /// This control's own record store, separate from the center's manager. Its counts drive
        /// the caps, and its oldest-first removal drives eviction in ProcessAlarmEventRecordAdded.
        /// </summary>
        private AlarmEventRecordManager m_alarmEventRecordManager;
        /// <summary>
        /// One grid per TypeOfGridView. A later refresh reuses an existing entry instead of
        /// creating a new grid, so a tab that stays loaded keeps its records.
        /// </summary>
        private Dictionary<TypeOfGridView, ObjectGridView> m_objectGridViewDic;

        public AlarmEventInfoList()
        {
            InitializeComponent();
            // The field is readonly, so it must be assigned in the constructor. It is set before
            // Init subscribes to the record events that compare against it.
            m_initDateTime = DateTime.Now;
            Init();
        }

        /// <summary>
        /// Consulted by IsValidAlarmEventDeviceID for both received and added records. It is
        /// created once in Init, and callers configure it through the getter.
        /// </summary>
        public AlarmFilterManager DeviceIDFilter
        {
            get;
            private set;
        }

        /// <summary>
        /// 需要加载的GridView
        /// </summary>
        public HashSet<TypeOfGridView> LoadingGridViewSet
        {
            // Init seeds this set from ShowListCnfg.ShowList. RefreshLoadedGridView replaces it
            // when given a different set. Changing it later has no visible effect until
            // RefreshLoadedGridView runs again, either on the first Loaded or after the settings
            // dialog.
            get;
            set;
        }

        public bool IsShowAlarmTypeOption
        {
            get { return (bool)GetValue(IsShowAlarmTypeOptionProperty); }
            set { SetValue(IsShowAlarmTypeOptionProperty, value); }
        }

        /// <summary>
        /// 是否将报警和状态按打卡机的效果在DataGridView中显示
        /// </summary>
        public bool ShowAsPunchCardGridView
        {
            // Copied only into a NormalEventGridView at the moment that grid is created. It must
            // be set before the first Loaded event to take effect.
            get;
            set;
        }

        /// <summary>
        /// 默认情况下被选择的GridView
        /// </summary>
        public TypeOfGridView DefaultGridView
        {
            // Init sets AllAlarm. After every tab rebuild, this type's tab is selected if it is
            // loaded; otherwise the first tab is selected.
            get;
            set;
        }

        public Dictionary<TypeOfGridView, string> GridViewCustomHeaderDic
        {
            // Init fills this with localized text for every TypeOfGridView value. A header is read
            // only when a grid is first created, so later edits do not rename existing tabs.
            get;
            set;
        }

        public bool CanAcceptNewAlarmRecord
        {
            get
            {
                // Example: with m_receiveMaxAlarm at -1 and a configured maximum of 100, 60 undone
                // plus 40 done gives 100 < 100, which is false, so the store is full. A cap of 0
                // never accepts.
                int alarmMaxCount = m_receiveMaxAlarm;
                if (alarmMaxCount < 0)
                {
                    alarmMaxCount = AlarmEventConfig.SingleInstance.AlarmCnfg.MaxAlarmCount;
                }

                return m_alarmEventRecordManager.UnDoneAlarmRecordCount + m_alarmEventRecordManager.DoneAlarmRecordCount < alarmMaxCount;
            }
        }

        public bool CanAcceptNewEventRecord
        {
            get
            {
                // Same fallback as the alarm cap. The comparison is strict, so the count may reach
                // but never exceed the cap through this check.
                int eventMaxCount = m_receiveMaxEvent;
                if (eventMaxCount < 0)
                {
                    eventMaxCount = AlarmEventConfig.SingleInstance.EventCnfg.MaxEventCount;
                }

                return m_alarmEventRecordManager.EventRecordCount < eventMaxCount;
            }
        }

        /// <summary>
        /// 是否接收历史报警
        /// </summary>
        public bool ShouldAcceptHistoryAlarm
        {
            // Init sets this to true. When false, records that occurred at or before
            // m_initDateTime are cancelled on receipt and ignored on add.
            get;
            set;
        }

        #region Control properties

        public Visibility GridViewHeaderVisibility
        {
            get { return (Visibility)GetValue(GridViewHeaderVisibilityProperty); }
            set { SetValue(GridViewHeaderVisibilityProperty, value); }
        }

        public Visibility AlarmEventSettingButtonVisibility
        {
            get { return (Visibility)GetValue(AlarmEventSettingButtonVisibilityProperty); }
            set { SetValue(AlarmEventSettingButtonVisibilityProperty, value); }
        }

        #endregion Control properties

        /// <summary>
        /// Raised when any AlarmEventGridView tab reports a double-click on a record. It is
        /// forwarded through alarmEventGridView_AlarmEventRecordDoubleClick.
        /// </summary>
        public event EventHandler<AlarmEventRecordEventArgs> AlarmEventRecordDoubleClick;

        /// <summary>
        /// Raised once per tab each time the tabs are rebuilt, including tabs whose grid is reused.
        /// Init subscribes the control itself so that each grid gets the context-menu hook.
        /// </summary>
        public event EventHandler<ObjectGridViewEventArgs> ObjectGridViewAdded;

        private void Init()
        {
            m_objectGridViewDic = new Dictionary<TypeOfGridView, ObjectGridView>();
            m_alarmGridViewList = new List<AlarmGridView>();
            m_eventGridViewList = new List<EventGridView>();
            DeviceIDFilter = new AlarmFilterManager();
            ShouldAcceptHistoryAlarm = true;
            DefaultGridView = TypeOfGridView.AllAlarm;
            m_alarmEventRecordManager = new AlarmEventRecordManager();
            LoadingGridViewSet = new HashSet<TypeOfGridView>();
            // Each configured integer is cast directly to TypeOfGridView. Values that have no case
            // in RefreshLoadedGridView produce no tab.
            foreach (int gridView in AlarmEventConfig.SingleInstance.ShowListCnfg.ShowList)
            {
                LoadingGridViewSet.Add((TypeOfGridView)gridView);
            }

            foreach (TypeOfGridView typeOfGridView in Enum.GetValues(typeof(TypeOfGridView)))
            {
                // UpdateGridViewCustomHeader ignores null, so a type with no localized text keeps
                // no entry and later gets a null tab header.
                UpdateGridViewCustomHeader(typeOfGridView, WelneTro.Utility.MultiLanguage.Services.GetText(typeOfGridView));
            }

            // The value -1 selects the configuration caps until SetMaxReceiveAlarmAndEventCount
            // overrides it.
            m_receiveMaxEvent = -1;
            m_receiveMaxAlarm = -1;

            ObjectGridViewAdded += m_alarmEventInfoList_ObjectGridViewAdded;
            // Subscribing to the singletons keeps this control referenced by them until
            // ClearResource removes these handlers.
            AlarmEventManageCenter.SinglInstance.AlarmEventRecordReceived += SinglInstance_AlarmEventRecordReceived;
            AlarmEventManageCenter.SinglInstance.AlarmEventRecordRemoved += SinglInstance_AlarmEventRecordRemoved;
            AlarmEventManageCenter.SinglInstance.AlarmEventRecordAdded += SinglInstance_AlarmEventRecordAdded;
            AlarmEventManageCenter.SinglInstance.CommunicationLost += SinglInstance_CommunicationLost;
            
            AlarmEventConfig.SingleInstance.ConfigChanged += SingleInstance_ConfigChanged;
            // Grids are built on Loaded rather than here, so properties such as DefaultGridView,
            // ShowAsPunchCardGridView and LoadingGridViewSet can still be set after construction.
            this.Loaded += AlarmEventInfoList_Loaded;
        }

        private void m_alarmEventInfoList_ObjectGridViewAdded(object sender, ObjectGridViewEventArgs e)
        {
            ObjectGridView objectGridView = e.ObjectGridView;
            if (objectGridView != null)
            {
                // Removing before adding means a grid raised again on a later rebuild still has
                // only one handler, so it adds only one jump item per menu.
                objectGridView.ObjectGridViewContextMenuInited -= objectGridView_ObjectGridViewContextMenuInited;
                objectGridView.ObjectGridViewContextMenuInited += objectGridView_ObjectGridViewContextMenuInited;
            }
        }

        /// <summary>
        /// Adds a jump-to-device item to the context menu of alarm-level grids and of the
        /// EndedAlarm tab. A grouped row uses its LatestAlarmRecord. A separator is added only when
        /// the menu already has items.
        /// </summary>
        private void objectGridView_ObjectGridViewContextMenuInited(object sender, ObjectGridViewContextMenuEventArgs e)
        {
            ObjectGridView objectGridView = e.ObjectGridView;
            TypeOfGridView typeOfGridView = e.TypeOfGridView;
            ContextMenu contextMenu = e.ContextMenu;
            if (objectGridView != null && objectGridView.DataGridView != null && contextMenu != null)
            {
                if (objectGridView is AlarmLevelGridView || typeOfGridView == TypeOfGridView.EndedAlarm)
                {
                    // The record is resolved when the menu opens, and the click lambda captures
                    // that record. The jump therefore goes to the row chosen when the menu
                    // appeared, not to wherever the mouse is at click time.
                    DataGridRow rowContainer = objectGridView.DataGridView.RowFromMousePos();
                    if (rowContainer != null)
                    {
                        AlarmRecord alarmRecord = rowContainer.Item as AlarmRecord;
                        if (alarmRecord == null)
                        {
                            AlarmRecordGroup alarmRecordGroup = rowContainer.Item as AlarmRecordGroup;
                            if (alarmRecordGroup != null)
                            {
                                alarmRecord = alarmRecordGroup.LatestAlarmRecord;
                            }
                        }

                        if (alarmRecord != null && alarmRecord.Alarm != null)
                        {
                            if (contextMenu.HasItems)
                            {
                                contextMenu.Items.Add(new Separator());
                            }

                            MenuItem jumpToItem = new MenuItem();
                            jumpToItem.Header = "跳转到设备";
                            jumpToItem.Click += (senderX, eX) =>
                                {
                                    ShowDevicePoint(alarmRecord);
                                };
                            contextMenu.Items.Add(jumpToItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Probes tab indices 0 to 9 of FrameworkWindowHolder.FrameworkWindow and returns the first
        /// BaseTreeViewTabWindow with its index. If none of those ten is one, it returns null and
        /// sets index to -1.
        /// </summary>
        private BaseTreeViewTabWindow FindDeviceTabWindow(out int index)
        {
            int curTabIndex = 0;
            index = -1;
            for (; curTabIndex < 10; curTabIndex++)
            {
                BaseTreeViewTabWindow baseTreeViewTabWindow = FrameworkWindowHolder.FrameworkWindow.GetTabWindow(curTabIndex) as BaseTreeViewTabWindow;
                if (baseTreeViewTabWindow != null)
                {
                    index = curTabIndex;
                    return baseTreeViewTabWindow;
                }
            }

            return null;
        }

        /// <summary>
        /// Walks up the logical Parent chain until it reaches a BaseMainTabControl. It returns null
        /// when the chain ends or a parent is not a FrameworkElement.
        /// </summary>
        private BaseMainTabControl FindBaseMainTabControl(FrameworkElement element)
        {
            if (element == null)
            {
                return null;
            }

            if (element is BaseMainTabControl)
            {
                return element as BaseMainTabControl;
            }

            return FindBaseMainTabControl(element.Parent as FrameworkElement);
        }

        public void ShowDevicePoint(AlarmRecord alarmRecord)
        {
            int index;
            // FindBaseMainTabControl accepts null, so calling it before the null check on the tab
            // window is harmless.
            BaseTreeViewTabWindow baseTreeViewTabWindow = FindDeviceTabWindow(out index);
            BaseMainTabControl baseMainTabControl = FindBaseMainTabControl(baseTreeViewTabWindow);
            if (baseTreeViewTabWindow == null)
            {
                return;
            }

            // The server node comes from the record's machine code, and its TopLevelServerNodeID,
            // together with Alarm.nDeviceID, locates the device node in the tree.
            UiTreeServerDataNode uiTreeServerDataNode = baseTreeViewTabWindow.TreeView.TreeData.GetServerNodeByMachineCode(alarmRecord.MachineCodeString);
            UiTreeDataNode jumpDataNode = baseTreeViewTabWindow.TreeView.TreeData.GetDeviceNode(uiTreeServerDataNode.TopLevelServerNodeID, alarmRecord.Alarm.nDeviceID);
            baseTreeViewTabWindow.TreeView.BringTreeNodeIntoView(jumpDataNode);
            UiTreeNode viewNode = baseTreeViewTabWindow.TreeView.GetViewNodeByDataNode(jumpDataNode);
            // The tab is switched and the node expanded and activated only when both the tab
            // control and the view node were found. Otherwise the tree is only scrolled.
            if (baseMainTabControl != null && viewNode != null)
            {
                baseMainTabControl.SelectedIndex = index;
                viewNode.IsExpanded = true;
                viewNode.IsActive = true;
            }
        }

        /// <summary>
        /// Pre-filter on the center's cancelable receive event. A record is kept by setting
        /// IsCanceled to false only when it passes the device-ID and show filters and at least one
        /// grid's ShouldProcessing accepts it.
        /// </summary>
        private void SinglInstance_AlarmEventRecordReceived(object sender, AlarmEventRecordCancelableEventArgs e)
        {
            AlarmEventRecord alarmEventRecord = e.AlarmEventRecord;
            // Failing the history check cancels the record outright, whatever its earlier state.
            if (ShouldAcceptHistoryAlarm || alarmEventRecord.Alarm.OccurTime > m_initDateTime)
            {
                //过滤报警/状态
                if (m_alarmGridViewList != null && m_eventGridViewList != null && e.IsCanceled)    //由于上游已经过滤掉部分报警,故为了效率,此处一定要加上e.IsCanceled
                {

                    CustomTypeInfo filterCustomTypeInfo = AlarmShowManager.s_Single.GetCurrentAlarmFilterWayInfo(alarmEventRecord.MachineCodeString, alarmEventRecord.Alarm);
                    // If the device-ID or show filter fails, IsCanceled is left unchanged, so a
                    // record arriving already cancelled stays cancelled.
                    if (IsValidAlarmEventDeviceID(alarmEventRecord) && filterCustomTypeInfo != null && filterCustomTypeInfo.IsShow)
                    {
                        //当且仅当报警过滤组件内容都未满足此条报警时,该报警才被过滤掉;报警过滤组件中的内容可不止一个
                        foreach (AlarmGridView alarmGridView in m_alarmGridViewList)
                        {
                            // The last grid checked decides the result. Example: with two alarm
                            // grids where the first rejects and the second accepts, IsCanceled
                            // ends false, the loop breaks and the event grids are skipped. With no
                            // alarm grids, it stays true.
                            e.IsCanceled = !alarmGridView.ShouldProcessing(alarmEventRecord);
                            if (!e.IsCanceled)
                            {
                                break;
                            }
                        }
                        //当且仅当状态过滤组件内容都未满足此条状态时,该状态才被过滤掉;状态过滤组件中的内容可不止一个
                        if (e.IsCanceled)
                        {
                            // Event grids are consulted only when no alarm grid accepted the
                            // record, so one acceptance anywhere is enough to keep it.
                            foreach (EventGridView eventGridView in m_eventGridViewList)
                            {
                                e.IsCanceled = !eventGridView.ShouldProcessing(alarmEventRecord);
                                if (!e.IsCanceled)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                e.IsCanceled = true;
            }
        }

        private void SingleInstance_ConfigChanged(object sender, AlarmEventConfig.ConfigChangedEventArgs e)
        {
            // Each ConfigType value is masked with the changed flags, so a case runs only when the
            // masked result equals that case's value exactly.
            foreach (AlarmEventConfig.ConfigType type in Enum.GetValues(typeof(AlarmEventConfig.ConfigType)))
            {
                var typeResult = e.ConfigType & type;
                switch (typeResult)
                {
                    case AlarmEventConfig.ConfigType.Event: //状态
                        {
                            AlarmEventConfig.EventConfig eventConfig = AlarmEventConfig.SingleInstance.EventCnfg;
                            foreach (EventGridView eventGridView in m_eventGridViewList)
                            {
                                // Grids that stop receiving events are emptied. The records stay
                                // in m_alarmEventRecordManager and still count toward the event
                                // cap.
                                eventGridView.IsReceiveData = eventConfig.IsReceiveEvent;
                                if (!eventGridView.IsReceiveData)
                                {
                                    eventGridView.ClearEventRecord();
                                }
                            }
                        }
                        break;

                    case AlarmEventConfig.ConfigType.Alarm: //普通报警
                        {
                            AlarmEventConfig.AlarmConfig alarmConfig = AlarmEventConfig.SingleInstance.AlarmCnfg;
                            foreach (var alarmGridView in m_alarmGridViewList)
                            {
                                // Grids that stop receiving alarms are emptied in the same way,
                                // while m_alarmEventRecordManager keeps its alarm records.
                                alarmGridView.IsReceiveData = alarmConfig.IsReceiveAlarm;
                                if (!alarmGridView.IsReceiveData)
                                {
                                    alarmGridView.ClearAlarmRecord();
                                }
                            }
                        }
                        break;

                    case AlarmEventConfig.ConfigType.Event | AlarmEventConfig.ConfigType.Alarm:
                        break;

                    case AlarmEventConfig.ConfigType.CarEvent: //车载事件
                        break;
                }
            }
        }

        private void SinglInstance_AlarmEventRecordRemoved(object sender, AlarmEventRecordEventArgs e)
        {
            AlarmEventRecord alarmEventRecord = e.AlarmEventRecord;
            if (alarmEventRecord != null)
            {
                // EventRecord is tested first and AlarmRecord second. Records of any other type
                // are ignored.
                EventRecord eventRecord = alarmEventRecord as EventRecord;
                if (eventRecord != null)
                {
                    // The record is removed from the local store before the grids, so the cap
                    // counts are current before the next add.
                    m_alarmEventRecordManager.RemoveEventRecord(eventRecord);
                    ProcessAlarmEventRecordRemoved(eventRecord);
                }
                else
                {
                    AlarmRecord alarmRecord = alarmEventRecord as AlarmRecord;
                    if (alarmRecord != null)
                    {
                        m_alarmEventRecordManager.RemoveAlarmRecord(alarmRecord);
                        ProcessAlarmEventRecordRemoved(alarmRecord);
                    }
                }
            }
        }

        /// <summary>
        /// Detaches from both singletons and releases each grid that is currently the content of a
        /// tab in tcRecordTab. The owner must call this before dropping the control.
        /// </summary>
        public void ClearResource()
        {
            AlarmEventManageCenter.SinglInstance.AlarmEventRecordReceived -= SinglInstance_AlarmEventRecordReceived;
            AlarmEventManageCenter.SinglInstance.AlarmEventRecordRemoved -= SinglInstance_AlarmEventRecordRemoved;
            AlarmEventManageCenter.SinglInstance.AlarmEventRecordAdded -= SinglInstance_AlarmEventRecordAdded;
            AlarmEventManageCenter.SinglInstance.CommunicationLost -= SinglInstance_CommunicationLost;
            AlarmEventConfig.SingleInstance.ConfigChanged -= SingleInstance_ConfigChanged;

            //清除ObjectGridView
            ObjectGridView objectGridView;
            foreach (object tabItemObj in tcRecordTab.Items)
            {
                TabItem tabItem = tabItemObj as TabItem;
                if (tabItem != null)
                {
                    objectGridView = tabItem.Content as ObjectGridView;
                    if (objectGridView != null)
                    {
                        objectGridView.ClearResource();
                    }
                }
            }
        }

        private void SinglInstance_CommunicationLost(object sender, CommunicationEventArgs e)
        {
            UiServerTcpCommunication communication = e.Communication;
            // All records from this top-level server are cleared from every grid and from the
            // local manager when its connection drops.
            ClearAlarmEventRecordByCommunication(communication);
        }

        private void SinglInstance_AlarmEventRecordAdded(object sender, AlarmEventRecordEventArgs e)
        {
            AlarmEventRecord alarmEventRecord = e.AlarmEventRecord;
            // All added records go through ProcessAlarmEventRecordAdded, which applies the same
            // history, device and show filters as the receive pre-filter.
            ProcessAlarmEventRecordAdded(alarmEventRecord);
        }

        /// <summary>
        /// Stores and displays a new record after filtering. At most one oldest record is evicted
        /// per call, and only when the store is full.
        /// </summary>
        private void ProcessAlarmEventRecordAdded(AlarmEventRecord alarmEventRecord)
        {
            if (alarmEventRecord != null)
            {
                if (ShouldAcceptHistoryAlarm || alarmEventRecord.Alarm.OccurTime > m_initDateTime)
                {
                    //过滤
                    CustomTypeInfo filterCustomTypeInfo = AlarmShowManager.s_Single.GetCurrentAlarmFilterWayInfo(alarmEventRecord.MachineCodeString, alarmEventRecord.Alarm);
                    // A rejected record returns without being stored, so it never counts toward a
                    // cap.
                    if (!IsValidAlarmEventDeviceID(alarmEventRecord) || filterCustomTypeInfo == null || filterCustomTypeInfo.IsShow == false)
                    {
                        return;
                    }

                    if (alarmEventRecord is AlarmRecord)
                    {
                        AlarmRecord firstAlarmRecord;
                        // Eviction happens before the add even when AddOrUpdateAlarmRecord will
                        // only update an existing record. Example: with a cap of 3 and 3 stored,
                        // the oldest is dropped, CanAcceptNewAlarmRecord becomes true, and the new
                        // record brings the count back to 3.
                        if (!CanAcceptNewAlarmRecord && m_alarmEventRecordManager.RemoveFirstAlarmRecord(out firstAlarmRecord))
                        {
                            ProcessAlarmEventRecordRemoved(firstAlarmRecord);
                        }

                        // Checked again because only one record was evicted. If the cap was
                        // lowered from 5 to 3 with 5 stored, one eviction leaves 4 and the new
                        // record is dropped. With a cap of 0 and an empty store,
                        // RemoveFirstAlarmRecord fails and nothing is added.
                        if (CanAcceptNewAlarmRecord)
                        {
                            m_alarmEventRecordManager.AddOrUpdateAlarmRecord(alarmEventRecord as AlarmRecord);
                            UpdateAlarmGridView(alarmEventRecord as AlarmRecord);
                        }
                    }
                    else if (alarmEventRecord is EventRecord)
                    {
                        EventRecord firstEventRecord;
                        // Same one-record eviction for events. Here AddEventRecord always appends
                        // rather than updating.
                        if (!CanAcceptNewEventRecord && m_alarmEventRecordManager.RemoveFirstEventRecord(out firstEventRecord))
                        {
                            ProcessAlarmEventRecordRemoved(firstEventRecord);
                        }

                        if (CanAcceptNewEventRecord)
                        {
                            m_alarmEventRecordManager.AddEventRecord(alarmEventRecord as EventRecord);
                            UpdateEventGridView(alarmEventRecord as EventRecord);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the record only from the grids. Each caller has already taken it out of
        /// m_alarmEventRecordManager, either by explicit removal or through RemoveFirst*.
        /// </summary>
        private void ProcessAlarmEventRecordRemoved(AlarmEventRecord alarmEventRecord)
        {
            if (alarmEventRecord != null)
            {
                EventRecord eventRecord = alarmEventRecord as EventRecord;
                if (eventRecord != null)
                {
                    foreach (EventGridView eventGridView in m_eventGridViewList)
                    {
                        // Grids are matched by top-level server ID, ServerNO and record ID.
                        // Because .Value is read, ServerNO must have a value here.
                        eventGridView.RemoveEventRecordAnyWay(eventRecord.TopLevelServerID, eventRecord.ServerNO.Value, eventRecord.ID);
                    }
                }
                else
                {
                    AlarmRecord alarmRecord = alarmEventRecord as AlarmRecord;
                    if (alarmRecord != null)
                    {
                        foreach (AlarmGridView alarmGridView in m_alarmGridViewList)
                        {
                            alarmGridView.RemoveAlarmRecordAnyWay(alarmRecord.TopLevelServerID, alarmRecord.ServerNO.Value, alarmRecord.ID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 仅限于在启动时使用
        /// </summary>
        private void AlarmEventInfoList_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler unsubscribes itself so the tabs are built only on the first Loaded. WPF
            // can raise Loaded again when the control is re-added to the visual tree.
            this.Loaded -= AlarmEventInfoList_Loaded;
            RegisterGridView();
        }

        private void RegisterGridView()
        {
            // The current LoadingGridViewSet is passed by reference, so RefreshLoadedGridView
            // keeps it instead of replacing it.
            RefreshLoadedGridView(LoadingGridViewSet);
        }

        /// <summary>
        /// Values below zero restore the configuration caps. The change does not trim stored
        /// records. A later add evicts at most one record at a time.
        /// </summary>
        public void SetMaxReceiveAlarmAndEventCount(int maxAlarmCount, int maxEventCount)
        {
            m_receiveMaxEvent = maxEventCount;
            m_receiveMaxAlarm = maxAlarmCount;
        }

        /// <summary>
        /// Rebuilds the local store and all grids from the center's manager, in the order undone
        /// alarms, then done alarms, then events. If the center has no manager, nothing is cleared.
        /// </summary>
        public void InitAlarmEventRecord()
        {
            if (m_alarmGridViewList == null || m_eventGridViewList == null)
            {
                return;
            }

            var alarmEventRecordManager = AlarmEventManageCenter.SinglInstance.AlarmEventRecordManager;
            if (alarmEventRecordManager != null)
            {
                m_alarmEventRecordManager.ClearAlarmRecord();
                m_alarmEventRecordManager.ClearEventRecord();

                foreach (AlarmGridView alarmGridView in m_alarmGridViewList)
                {
                    alarmGridView.ClearAlarmRecord();
                }

                foreach (EventGridView eventGridView in m_eventGridViewList)
                {
                    eventGridView.ClearEventRecord();
                }

                //从manager中复制
                List<AlarmRecord> alarmRecordList = alarmEventRecordManager.CopyUnDoneAlarmRecordList();
                foreach (AlarmRecord alarmRecord in alarmRecordList)
                {
                    // Because undone alarms are copied first, done alarms are the ones dropped
                    // once the cap is reached. Example: with a cap of 100, 80 undone and 50 done,
                    // all 80 undone and the first 20 done are kept.
                    if (CanAcceptNewAlarmRecord)
                    {
                        m_alarmEventRecordManager.AddOrUpdateAlarmRecord(alarmRecord);
                        UpdateAlarmGridView(alarmRecord);
                    }
                }

                alarmRecordList = alarmEventRecordManager.CopyDoneAlarmRecordList();
                foreach (AlarmRecord alarmRecord in alarmRecordList)
                {
                    if (CanAcceptNewAlarmRecord)
                    {
                        m_alarmEventRecordManager.AddOrUpdateAlarmRecord(alarmRecord);
                        UpdateAlarmGridView(alarmRecord);
                    }
                }

                List<EventRecord> eventRecordList = alarmEventRecordManager.CopyEventRecordList();
                foreach (EventRecord eventRecord in eventRecordList)
                {
                    if (CanAcceptNewEventRecord)
                    {
                        m_alarmEventRecordManager.AddEventRecord(eventRecord);
                        UpdateEventGridView(eventRecord);
                    }
                }
            }
        }

        /// <summary>
        /// Makes the tabs match the requested set. It keeps grids that are still wanted, creates
        /// missing ones, and releases the rest. A null set changes nothing.
        /// </summary>
        private void RefreshLoadedGridView(HashSet<TypeOfGridView> loadingGridViewSet)
        {
            var objectGridViewTupleList = new List<Tuple<TypeOfGridView, ObjectGridView>>();
            if (loadingGridViewSet != null)
            {
                if (!ReferenceEquals(loadingGridViewSet, LoadingGridViewSet))
                {
                    // Storing the new set makes later calls, such as SetAlarmEventConfig seeding
                    // its dialog, start from this selection.
                    LoadingGridViewSet = loadingGridViewSet;
                }

                //先不删除
                var unLoadingGridViewSet = new HashSet<TypeOfGridView>();
                // Every existing grid starts as a removal candidate. A type is removed from the
                // candidates when the requested set names it.
                foreach (var keyValue in m_objectGridViewDic)
                {
                    if (!unLoadingGridViewSet.Contains(keyValue.Key))
                    {
                        unLoadingGridViewSet.Add(keyValue.Key);
                    }
                }

                ObjectGridView objectGridView;

                //添加
                foreach (var typeOfGridView in loadingGridViewSet)
                {
                    string tabItemHeader = "";
                    unLoadingGridViewSet.Remove(typeOfGridView);
                    // TryGetValue resets objectGridView to null when the key is missing. This
                    // matters because the variable is reused across iterations, and it is what
                    // makes the switch create a new grid.
                    m_objectGridViewDic.TryGetValue(typeOfGridView, out objectGridView);
                    if (GridViewCustomHeaderDic != null)
                    {
                        // A missing key sets tabItemHeader to null through TryGetValue, replacing
                        // the empty-string default.
                        GridViewCustomHeaderDic.TryGetValue(typeOfGridView, out tabItemHeader);
                    }

                    switch (typeOfGridView)
                    {
                        // OperatingInfoGridView joins neither grid list, so it gets no record
                        // updates, filtering, clearing or sorting from this class.
                        case TypeOfGridView.OperatingInfo:
                            if (objectGridView == null)
                            {
                                objectGridView = new OperatingInfoGridView()
                                {
                                    ViewHeader = tabItemHeader,
                                    TypeOfGridView = typeOfGridView
                                };
                            }
                            break;

                        case TypeOfGridView.NormalEvent:
                            if (objectGridView == null)
                            {
                                var eventGridView = new NormalEventGridView();
                                eventGridView.ViewHeader = tabItemHeader;
                                eventGridView.TypeOfGridView = typeOfGridView;
                                eventGridView.ShowAsPunchCardGridView = ShowAsPunchCardGridView;
                                m_eventGridViewList.Add(eventGridView);
                                objectGridView = eventGridView;
                            }
                            break;

                        case TypeOfGridView.AllAlarm:
                            if (objectGridView == null)
                            {
                                var alarmGridView = new AlarmLevelGridView();
                                alarmGridView.ViewHeader = tabItemHeader;
                                alarmGridView.TypeOfGridView = typeOfGridView;
                                alarmGridView.AlarmLevelVisibility = Visibility.Visible;
                                // The AllAlarm tab accepts all three levels and shows the level
                                // column, while each per-level tab below filters to a single
                                // level.
                                alarmGridView.AlarmLevelFilterSet = new HashSet<AlarmLevel>() { AlarmLevel.Normal, AlarmLevel.Important, AlarmLevel.Urgent };
                                m_alarmGridViewList.Add(alarmGridView);
                                objectGridView = alarmGridView;
                            }
                            break;

                        case TypeOfGridView.NormalAlarm:
                            if (objectGridView == null)
                            {
                                var alarmGridView = new AlarmLevelGridView();
                                alarmGridView.ViewHeader = tabItemHeader;
                                alarmGridView.TypeOfGridView = typeOfGridView;
                                alarmGridView.AlarmLevelFilterSet = new HashSet<AlarmLevel>() { AlarmLevel.Normal };
                                m_alarmGridViewList.Add(alarmGridView);
                                objectGridView = alarmGridView;
                            }
                            break;

                        case TypeOfGridView.ImportantAlarm:
                            if (objectGridView == null)
                            {
                                var alarmGridView = new AlarmLevelGridView();
                                alarmGridView.ViewHeader = tabItemHeader;
                                alarmGridView.TypeOfGridView = typeOfGridView;
                                alarmGridView.AlarmLevelFilterSet = new HashSet<AlarmLevel>() { AlarmLevel.Important };
                                m_alarmGridViewList.Add(alarmGridView);
                                objectGridView = alarmGridView;
                            }
                            break;

                        case TypeOfGridView.UrgentAlarm:
                            if (objectGridView == null)
                            {
                                var alarmGridView = new AlarmLevelGridView();
                                alarmGridView.ViewHeader = tabItemHeader;
                                alarmGridView.TypeOfGridView = typeOfGridView;
                                alarmGridView.AlarmLevelFilterSet = new HashSet<AlarmLevel>() { AlarmLevel.Urgent };
                                m_alarmGridViewList.Add(alarmGridView);
                                objectGridView = alarmGridView;
                            }
                            break;

                        case TypeOfGridView.EndedAlarm:
                            if (objectGridView == null)
                            {
                                var alarmEndedGridView = new AlarmEndedGridView();
                                alarmEndedGridView.ViewHeader = tabItemHeader;
                                alarmEndedGridView.TypeOfGridView = typeOfGridView;
                                m_alarmGridViewList.Add(alarmEndedGridView);
                                objectGridView = alarmEndedGridView;
                            }
                            break;
                    }

                    // Types without a case leave objectGridView null and get no tab.
                    if (objectGridView != null)
                    {
                        objectGridViewTupleList.Add(new Tuple<TypeOfGridView, ObjectGridView>(typeOfGridView, objectGridView));
                        // Reused grids are already in the dictionary, so only new ones are added.
                        if (!m_objectGridViewDic.ContainsKey(typeOfGridView))
                        {
                            m_objectGridViewDic.Add(typeOfGridView, objectGridView);
                        }
                    }
                }

                //删除
                if (loadingGridViewSet != null)
                {
                    // Released grids stop receiving updates, and their double-click handler is
                    // detached so they no longer raise AlarmEventRecordDoubleClick.
                    foreach (var typeOfGridView in unLoadingGridViewSet)
                    {
                        if (m_objectGridViewDic.TryGetValue(typeOfGridView, out objectGridView))
                        {
                            // A released grid is removed from the dictionary and from
                            // m_alarmGridViewList or m_eventGridViewList, so it gets no more
                            // record updates.
                            m_objectGridViewDic.Remove(typeOfGridView);
                            if (objectGridView is AlarmGridView)
                            {
                                m_alarmGridViewList.Remove(objectGridView as AlarmGridView);
                            }
                            if (objectGridView is EventGridView)
                            {
                                m_eventGridViewList.Remove(objectGridView as EventGridView);
                            }
                            objectGridView.ClearResource();
                            if (objectGridView is AlarmEventGridView)
                            {
                                AlarmEventGridView alarmEventGridView = objectGridView as AlarmEventGridView;
                                alarmEventGridView.AlarmEventRecordDoubleClick -= alarmEventGridView_AlarmEventRecordDoubleClick;
                            }
                        }
                    }

                    // All tabs are cleared and re-added in the new order. A grid's TabItem stays
                    // its Parent after the clear, which the reuse check below relies on.
                    tcRecordTab.Items.Clear();
                    var alarmEventTabItemStyle = this.Resources["alarmEventTabItemStyle"] as Style;
                    var operatingInfoTabItemStyle = this.Resources["operatingInfoTabItemStyle"] as Style;
                    foreach (var objectGridViewTuple in objectGridViewTupleList)
                    {
                        var typeOfGridView = objectGridViewTuple.Item1;
                        var objectGridViewControl = objectGridViewTuple.Item2;
                        // A reused TabItem keeps its bindings, style and double-click
                        // subscription, so only grids without a TabItem are set up.
                        TabItem tabItem = objectGridViewControl.Parent as TabItem;
                        if (tabItem == null)
                        {
                            tabItem = new TabItem();
                            tabItem.Content = objectGridViewControl;
                            Binding myBinding = new Binding();
                            myBinding.Source = objectGridViewControl;
                            myBinding.Path = new PropertyPath("ViewHeader");
                            // The header follows the grid's ViewHeader, so renaming a grid updates
                            // its tab.
                            tabItem.SetBinding(TabItem.HeaderProperty, myBinding);
                            Binding myBinding1 = new Binding();
                            myBinding1.Source = this;
                            myBinding1.Path = new PropertyPath("GridViewHeaderVisibility");
                            tabItem.SetBinding(TabItem.VisibilityProperty, myBinding1);
                            if (objectGridViewControl is AlarmEventGridView)
                            {
                                AlarmEventGridView alarmEventGridView = objectGridViewControl as AlarmEventGridView;
                                // Removing before adding prevents a second subscription if this
                                // grid is set up again.
                                alarmEventGridView.AlarmEventRecordDoubleClick -= alarmEventGridView_AlarmEventRecordDoubleClick;
                                alarmEventGridView.AlarmEventRecordDoubleClick += alarmEventGridView_AlarmEventRecordDoubleClick;
                                if (alarmEventTabItemStyle != null)
                                {
                                    tabItem.Style = alarmEventTabItemStyle;
                                }
                            }
                        }

                        tcRecordTab.Items.Add(tabItem);
                        // Raised for reused grids too, so subscribers such as the context-menu
                        // hook run on every rebuild.
                        OnObjectGridViewAdded(new ObjectGridViewEventArgs(typeOfGridView, objectGridViewControl));
                    }

                    if (m_objectGridViewDic.TryGetValue(DefaultGridView, out objectGridView))
                    {
                        // The grid's Parent is its TabItem, and selecting that item shows the
                        // default tab.
                        tcRecordTab.SelectedItem = objectGridView.Parent;
                    }
                    else
                    {
                        if (tcRecordTab.Items.Count > 0)
                        {
                            // When DefaultGridView is not loaded, the first tab is selected,
                            // unless there are no tabs.
                            tcRecordTab.SelectedIndex = 0;
                        }
                    }
                }
            }
        }

        private void alarmEventGridView_AlarmEventRecordDoubleClick(object sender, AlarmEventRecordEventArgs e)
        {
            // Re-raises the grid's event with this control as the sender.
            OnAlarmEventRecordDoubleClick(e);
        }

        private void UpdateAlarmGridView(AlarmRecord alarmRecord)
        {
            if (alarmRecord != null)
            {
                foreach (AlarmGridView alarmGridView in m_alarmGridViewList)
                {
                    // Every alarm grid receives the record, and each grid's TryUpdateView decides
                    // whether it applies.
                    alarmGridView.TryUpdateView(alarmRecord);
                }
            }
        }

        private void UpdateEventGridView(EventRecord eventRecord)
        {
            if (eventRecord != null)
            {
                foreach (EventGridView eventGridView in m_eventGridViewList)
                {
                    eventGridView.TryUpdateView(eventRecord);
                }
            }
        }

        /// <summary>
        /// Clears records belonging to the connection's top-level server from the local store and
        /// every grid. A null communication does nothing.
        /// </summary>
        private void ClearAlarmEventRecordByCommunication(UiServerTcpCommunication communicator)
        {
            if (communicator != null)
            {
                int tlsNodeID = communicator.TopLevelServerNodeID;
                m_alarmEventRecordManager.ClearAlarmRecord(tlsNodeID);
                m_alarmEventRecordManager.ClearEventRecord(tlsNodeID);
                foreach (AlarmGridView gridView in m_alarmGridViewList)
                {
                    gridView.ClearAlarmRecord(tlsNodeID);
                }
                foreach (EventGridView eventGridView in m_eventGridViewList)
                {
                    eventGridView.ClearEventRecord(tlsNodeID);
                }
            }
        }

        #region 对报警排序

        /// <summary>
        /// Sorts only the alarm grids. Event grids and the operating-info grid keep their order.
        /// </summary>
        public void SortByField(string field, ListSortDirection sortType)
        {
            if (m_alarmGridViewList != null)
            {
                foreach (AlarmGridView alarmGridView in m_alarmGridViewList)
                {
                    alarmGridView.SortByField(field, sortType);
                }
            }
        }

        #endregion 对报警排序

        #region 自定义Gridview的标题名称

        public void UpdateGridViewCustomHeader(TypeOfGridView typeOfGridView, string header)
        {
            // A null header is ignored. Remove followed by Add replaces any existing entry without
            // throwing on a duplicate key.
            if (header != null)
            {
                if (GridViewCustomHeaderDic == null)
                {
                    GridViewCustomHeaderDic = new Dictionary<TypeOfGridView, string>();
                }

                GridViewCustomHeaderDic.Remove(typeOfGridView);
                GridViewCustomHeaderDic.Add(typeOfGridView, header);
            }
        }

        /// <summary>
        /// After clearing, grids created later get null headers, while existing tabs keep theirs.
        /// </summary>
        public void ClearGridViewCustomHeader()
        {
            if (GridViewCustomHeaderDic != null)
            {
                GridViewCustomHeaderDic.Clear();
            }
        }

        #endregion 自定义Gridview的标题名称

        private void AlarmSetting_MouseDown(object sender, EventArgs e)
        {
            // Opens the same configuration dialog as the public SetAlarmEventConfig.
            this.SetAlarmEventConfig();
        }

        public void SetAlarmEventConfig()
        {
            HashSet<int> loadingGridViewSet = new HashSet<int>();//这是重复的，配置窗体的初始化用的
            // The dialog takes integer codes, so each loaded TypeOfGridView is cast back to int.
            foreach (var typeOfGridView in LoadingGridViewSet)
            {
                loadingGridViewSet.Add((int)typeOfGridView);
            }

            AlarmConfigureWindow alarmConfigureWindow = new AlarmConfigureWindow(loadingGridViewSet);
            if (IsShowAlarmTypeOption)
            {
                alarmConfigureWindow.AlarmTypeListVisibility = Visibility.Visible;
            }
            else
            {
                alarmConfigureWindow.AlarmTypeListVisibility = Visibility.Collapsed;
            }
            alarmConfigureWindow.ShowDialog(
            (argX, argY) => 
            {
                // The dialog's result is checked inside the callback passed to ShowDialog, so
                // everything below runs only after it closes with OK.
                if (alarmConfigureWindow.DialogResult == DialogResult.Ok)
                {
                    AlarmEventManageCenter.SinglInstance.NotifyServerWhetherReceiveAlarmAndEvent();

                    // Pushes the configured maxima to AlarmManager. This control's own caps fall
                    // back to these same values while they are negative.
                    WelneTro.Services.AlarmService.AlarmManager.MaxAlarmCount = AlarmEventConfig.SingleInstance.AlarmCnfg.MaxAlarmCount;
                    WelneTro.Services.AlarmService.AlarmManager.MaxEventCount = AlarmEventConfig.SingleInstance.EventCnfg.MaxEventCount;

                    // Tabs are rebuilt from the dialog only when the alarm type list was shown.
                    // Otherwise the current tabs stay.
                    if (IsShowAlarmTypeOption)
                    {
                        //重新获取配置数据
                        this.RefreshLoadedGridView(alarmConfigureWindow.GetSelectedTyps());
                    }
                }
            }, false, false);
        }

        /// <summary>
        /// 判断是否只允许某一设备编号
        /// </summary>
        private bool IsValidAlarmEventDeviceID(AlarmEventRecord alarmEventRecord)
        {
            // Passes only if both filters agree: the per-machine-code filter and the global filter
            // each pass when they are not defined or when they contain Alarm.nDeviceID. Example: a
            // machine filter of {5, 7} rejects device 6. A null record gives false.
            bool isValid = false;
            if (alarmEventRecord != null)
            {
                isValid = (!DeviceIDFilter.HasAlarmFilter(alarmEventRecord.MachineCodeString) || DeviceIDFilter.ContainsAlarmFilter(alarmEventRecord.MachineCodeString, alarmEventRecord.Alarm.nDeviceID))
                    && (!DeviceIDFilter.HasAlarmFilter() || DeviceIDFilter.ContainsAlarmFilter(alarmEventRecord.Alarm.nDeviceID));
            }

            return isValid;
        }

        #region 事件触发

        private void OnAlarmEventRecordDoubleClick(AlarmEventRecordEventArgs e)
        {
            // With no subscribers the event field is null, so it is checked before invoking.
            if (AlarmEventRecordDoubleClick != null)
            {
                AlarmEventRecordDoubleClick(this, e);
            }
        }

        private void OnObjectGridViewAdded(ObjectGridViewEventArgs e)
        {
            // The control subscribes itself in Init, so this is normally non-null. The check still
            // guards against a null field.
            if (ObjectGridViewAdded != null)
            {
                ObjectGridViewAdded(this, e);
            }
        }

        #endregion 事件触发
    }
}
