/*
 * Two WPF grid views for alarm and event records are defined here. The base view forwards changes
 * of the global alarm/event configuration to a virtual hook, and turns a double-click on a data
 * row into an AlarmEventRecordDoubleClick event. The derived alarm view keeps its rows in one of
 * two record combiners, chosen by a group condition that is shared by the whole process. A static
 * constructor reads the last condition from an XML file under the UI cache path. A context-menu
 * item lets the user pick a new condition, which is saved back to that file and sent through a
 * static event to every subscribed AlarmGridView, so each one rebuilds its combiner and copies its
 * records across. Instances subscribe to static events in their constructors and must call
 * ClearResource to unsubscribe, or those events keep them alive and notified.
 */
using System;
using System.Collections.Generic;

namespace WelneTro.Alarm.AlarmEventsList.ObjectGridViews
{
    using System.Windows;
    using System.Windows.Controls;
    using WelneTro.Alarm.AlarmEventsList.Config;
    using WelneTro.Alarm.AlarmEventsList.Utility;
    using WelneTro.Alarm.AlarmEventsList.WizarUserControl;
    using WelneTro.Services;
    using WelneTro.Utility.MultiLanguage;

    /// <summary>
    /// 告警 事件 GridView
    /// </summary>
    public class AlarmEventGridView : ObjectGridView
    {
        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public AlarmEventGridView()
        {
            // 监管控制配置变化事件
            AlarmEventConfig.SingleInstance.ConfigChanged += SingleInstance_ConfigChanged;

            // The row double-click hook is attached later, on Loaded, rather than here; the
            // handler checks DataGridView for null before using it.
            this.Loaded += AlarmEventGridView_Loaded;
        }

        #endregion

        #region 实例属性及其事件

        /// <summary>
        /// 是否接收 数据属性
        /// </summary>
        public static readonly DependencyProperty IsReceiveDataProperty =
            DependencyProperty.Register("IsReceiveData", typeof(bool), typeof(AlarmEventGridView), new UIPropertyMetadata(true));

        /// <summary>
        /// 最大接收数据个数 属性
        /// </summary>
        public static readonly DependencyProperty MaxReceiveDataCountProperty =
            DependencyProperty.Register("MaxReceiveDataCount", typeof(int), typeof(AlarmEventGridView), new UIPropertyMetadata(int.MaxValue));

        #endregion

        #region 实例方法

        /// <summary>
        /// UI 加载完毕
        /// </summary>
        /// <param name="sender">事件的发起者</param>
        /// <param name="e">事件参数</param>
        private void AlarmEventGridView_Loaded(object sender, RoutedEventArgs e)
        {
            if (null != this.DataGridView)
            {
                // Loaded can fire more than once for the same control, for example after it is
                // removed from and re-added to the visual tree. The handler is removed before it
                // is added, and removing a handler that was never added does nothing, so exactly
                // one subscription remains.
                this.DataGridView.PreviewMouseDoubleClick -= DataGridView_PreviewMouseDoubleClick;
                this.DataGridView.PreviewMouseDoubleClick += DataGridView_PreviewMouseDoubleClick;
            }
        }

        /// <summary>
        /// Handles the tunnelling Preview event and does not mark it handled, so the DataGrid's own
        /// double-click behaviour still runs. A click outside any row, or on a row whose item is
        /// not an AlarmEventRecord, raises nothing.
        /// </summary>
        private void DataGridView_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DataGridRow dataGridRow = this.DataGridView.RowFromMousePos();
            if (null != dataGridRow)
            {
                AlarmEventRecord alarmEventRecord = dataGridRow.Item as AlarmEventRecord;
                if (null != alarmEventRecord)
                {
                    OnAlarmEventRecordDoubleClick(new AlarmEventRecordEventArgs(alarmEventRecord));
                }
            }
        }

        #region 属性求取函数

        /// <summary>
        /// CLR wrapper over IsReceiveDataProperty, which defaults to true. AlarmGridView overwrites
        /// it from the alarm configuration in its constructor and again whenever the alarm part of
        /// the configuration changes.
        /// </summary>
        public bool IsReceiveData
        {
            get
            {
                return (bool)GetValue(IsReceiveDataProperty);
            }
            set
            {
                SetValue(IsReceiveDataProperty, value);
            }
        }

        /// <summary>
        /// CLR wrapper over MaxReceiveDataCountProperty, which defaults to int.MaxValue.
        /// </summary>
        public int MaxReceiveDataCount
        {
            get
            {
                return (int)GetValue(MaxReceiveDataCountProperty);
            }
            set
            {
                SetValue(MaxReceiveDataCountProperty, value);
            }
        }

        #endregion

        /// <summary>
        /// 监管控制配置变化UI更新事件响应函数
        /// </summary>
        /// <param name="sender">事件响应者</param>
        /// <param name="e">处理参数</param>
        private void SingleInstance_ConfigChanged(object sender, AlarmEventConfig.ConfigChangedEventArgs e)
        {
            // The configuration is a single static instance, so this handler fires on every live
            // grid that has not yet called ClearResource. It only forwards to the virtual hook,
            // and subclasses choose which config types matter; AlarmGridView checks the Alarm
            // flag.
            ProcessConfigChanged(e);
        }

        /// <summary>
        /// UI 更新 虚方法
        /// </summary>
        /// <param name="alarmEventRecord">告警事件</param>
        public virtual void UpdateView(AlarmEventRecord alarmEventRecord)
        {
        }

        /// <summary>
        /// 处理 配置信息发生变化 虚方法
        /// </summary>
        /// <param name="e"></param>
        protected virtual void ProcessConfigChanged(AlarmEventConfig.ConfigChangedEventArgs e)
        {
        }

        /// <summary>
        /// 是否处理 某条规则信息
        /// </summary>
        /// <param name="alarmEventRecord">规则信息</param>
        /// <returns>是否处理</returns>
        public bool ShouldProcessing(AlarmEventRecord alarmEventRecord)
        {
            // Public entry point kept apart from the protected virtual core, so callers use one
            // method while subclasses override only the decision.
            return ShouldProcessingCore(alarmEventRecord);
        }

        /// <summary>
        /// 是否处理 某条规则信息 的核心方法( 虚方法 )
        /// </summary>
        /// <param name="alarmEventRecord">规则信息</param>
        /// <returns>是否处理</returns>
        protected virtual bool ShouldProcessingCore(AlarmEventRecord alarmEventRecord)
        {
            // The base view accepts no record; a subclass has to override this to process
            // anything.
            return false;
        }

        /// <summary>
        /// 清除资源
        /// </summary>
        public override void ClearResource()
        {
            // 监管控制配置变化事件
            AlarmEventConfig.SingleInstance.ConfigChanged -= SingleInstance_ConfigChanged;

            // The configuration instance is static. Without this unsubscription it would keep a
            // reference to this view and keep calling it after cleanup. The base cleanup runs
            // after the local unsubscription.
            base.ClearResource();
        }

        #endregion

        #region 定义事件

        #region AlarmEventRecordDoubleClick

        /// <summary>
        /// AlarmEventRecordDoubleClick 的 EventHandler 实例 
        /// </summary>
        private EventHandler<AlarmEventRecordEventArgs> m_eventHandlerOfAlarmEventRecordDoubleClick;

        /// <summary>
        /// AlarmEventRecordDoubleClick 事件
        /// </summary>
        public event EventHandler<AlarmEventRecordEventArgs> AlarmEventRecordDoubleClick
        {
            // Adds the handler without a lock. It reads the current delegate, builds a combined
            // one, and publishes it only if no other thread replaced the field in between.
            // CompareExchange returns the value it found, and the loop retries until that value
            // equals the snapshot taken at the start of the attempt.
            add
            {
                EventHandler<AlarmEventRecordEventArgs> original;
                EventHandler<AlarmEventRecordEventArgs> old;
                do
                {
                    original = this.m_eventHandlerOfAlarmEventRecordDoubleClick;
                    var x = (EventHandler<AlarmEventRecordEventArgs>)Delegate.Combine(original, value);
                    old = System.Threading.Interlocked.CompareExchange(ref this.m_eventHandlerOfAlarmEventRecordDoubleClick, x, original);
                } while (old != original);
            }
            // Removal mirrors add, using Delegate.Remove. Removing a handler that is not
            // subscribed gives back the same list, the exchange still succeeds, and the loop ends.
            remove
            {
                EventHandler<AlarmEventRecordEventArgs> original;
                EventHandler<AlarmEventRecordEventArgs> old;
                do
                {
                    original = this.m_eventHandlerOfAlarmEventRecordDoubleClick;
                    var x = (EventHandler<AlarmEventRecordEventArgs>)Delegate.Remove(original, value);
                    old = System.Threading.Interlocked.CompareExchange(ref this.m_eventHandlerOfAlarmEventRecordDoubleClick, x, original);
                } while (old != original);
            }
        }

        /// <summary>
        /// AlarmEventRecordRoute
        /// </summary>
        /// <param name="e">事件处理参数</param>
        private void OnAlarmEventRecordDoubleClick(AlarmEventRecordEventArgs e)
        {
            // Handlers receive this view as sender; with no subscribers the double-click is
            // dropped.
            if (null != this.m_eventHandlerOfAlarmEventRecordDoubleClick)
            {
                this.m_eventHandlerOfAlarmEventRecordDoubleClick(this, e);
            }
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// 告警记录 GridView
    /// </summary>
    public class AlarmGridView : AlarmEventGridView
    {
        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public AlarmGridView()
        {
            // ContextMenu 初始化
            this.ContextMenuInitedAction = (ContextMenu contextMenu) => 
            {
                // The action receives the menu built for this grid, or for a nested
                // AlarmRecordGridView that was handed this same action. It appends the
                // group-condition submenu to that menu before announcing it.
                if (null != contextMenu)
                {
                    // A new submenu is built on every call, so its check marks show
                    // LatestAlarmRecordGroupCondition as it is when the menu is initialized.
                    MenuItem newAlarmRecordGroupMenuItem = GetNewAlarmRecordGroupMenuItem();
                    if (null != newAlarmRecordGroupMenuItem)
                    {
                        contextMenu.Items.Add(newAlarmRecordGroupMenuItem);
                    }

                    // Raised only after the submenu has been added, so subscribers see the
                    // complete menu.
                    OnObjectGridViewContextMenuInited(new ObjectGridViewContextMenuEventArgs(TypeOfGridView, this, contextMenu));
                }
            };

            // 告警记录分组条件变化事件
            LastAlarmRecordGroupConditionChanged += AlarmGridView_LastAlarmRecordGroupConditionChanged;

            // 告警记录分组条件
            m_alarmRecordGroupCondition = (AlarmRecordGroupCondition)(-1);
            // The field was just set to (AlarmRecordGroupCondition)(-1), so the setter below sees
            // a change for any condition other than -1 and builds the first combiner. Without
            // that, the setter would skip when the latest condition equals the field's default
            // value, and both combiners would stay null. The static constructor has already run,
            // so the value read here is the one loaded from disk.
            AlarmRecordGroupCondition latestAlarmRecordGroupCondition = LatestAlarmRecordGroupCondition;
            this.AlarmRecordGroupCondition = latestAlarmRecordGroupCondition;

            // 是否接收
            IsReceiveData = AlarmEventConfig.SingleInstance.AlarmCnfg.IsReceiveAlarm;
        }

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static AlarmGridView()
        {
            // The readonly DependencyProperty fields are assigned here instead of in initializers.
            // This registers them once for the type, before the saved group condition is loaded
            // below.
            AlarmRecordCombinerProperty =
                DependencyProperty.Register("AlarmRecordCombiner", typeof(AlarmRecordCombiner), typeof(AlarmGridView), new UIPropertyMetadata(null));

            AlarmRecordGroupCombinerProperty =
                DependencyProperty.Register("AlarmRecordGroupCombiner", typeof(AlarmRecordGroupCombiner), typeof(AlarmGridView), new UIPropertyMetadata(null));

            // AlarmRecordGridView gets a change callback that moves this view's context-menu
            // action onto whichever nested grid is assigned. That grid's context menu then also
            // gains the grouping submenu, which is bound to this view.
            AlarmRecordGridViewProperty =
                DependencyProperty.Register("AlarmRecordGridView", typeof(AlarmRecordGridView), typeof(AlarmGridView), new UIPropertyMetadata(new PropertyChangedCallback
                    (delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
                {
                    AlarmGridView _this = sender as AlarmGridView;
                    if (_this != null)
                    {
                        // 跟节点的contextMenu初始化之前已经订阅事件了
                        AlarmRecordGridView originalAlarmRecordGridView = e.OldValue as AlarmRecordGridView;
                        if (null != originalAlarmRecordGridView)
                        {
                            // The replaced grid is detached, so it stops adding the submenu and
                            // calling back into this view.
                            originalAlarmRecordGridView.ContextMenuInitedAction = null;
                        }

                        if (null != _this.AlarmRecordGridView)
                        {
                            // The new grid gets the same action object that the instance
                            // constructor stored on this view.
                            _this.AlarmRecordGridView.ContextMenuInitedAction = _this.ContextMenuInitedAction;
                        }
                    }
                })));

            // 初始化配置文件名
            s_configFileName = "AlarmRecordGroupConfig.xml";
            // Turns the bare file name into a full path under the cache directory. If that fails,
            // the bare name is used as it is.
            InitConfigFileName();

            // 从磁盘中获得 最近一次的告警记录分组条件
            XmlConfigHelper xmlConfigHelper = new XmlConfigHelper(s_configFileName, "Config");
            // When Root is null the condition stays None.
            var rootElement = xmlConfigHelper.Root;
            AlarmRecordGroupCondition alarmRecordGroupCondition = AlarmRecordGroupCondition.None;
            if (null != rootElement)
            {
                int intValue;
                // The attribute holds the integer value of the enum, as the menu click handler
                // writes it. A missing or non-numeric attribute leaves None.
                if ((null != rootElement.Attribute("groupCondition")) && 
                    int.TryParse(rootElement.Attribute("groupCondition").Value, out intValue))
                {
                    alarmRecordGroupCondition = (AlarmRecordGroupCondition)intValue;
                    // Any integer parses, so Enum.IsDefined rejects numbers that are not declared
                    // members. For example, a file holding 99 falls back to None unless 99 is a
                    // declared member.
                    if (!Enum.IsDefined(typeof(AlarmRecordGroupCondition), alarmRecordGroupCondition))
                    {
                        alarmRecordGroupCondition = AlarmRecordGroupCondition.None;
                    }
                }
            }

            // Assigned through the property, so the change event fires if the loaded value differs
            // from the field's default. No subscriber can be attached yet, because touching the
            // static event first runs this constructor.
            LatestAlarmRecordGroupCondition = alarmRecordGroupCondition;
        }

        /// <summary>
        /// 初始化配置文件名
        /// </summary>
        private static void InitConfigFileName()
        {
            // Builds <cache>/AlarmAbout/AlarmGridView one level at a time, creating each missing
            // level, then appends the file name.
            try
            {
                string configDir = System.IO.Path.Combine(UiServices.Path.CachePath, "AlarmAbout");
                if (!System.IO.Directory.Exists(configDir))
                {
                    System.IO.Directory.CreateDirectory(configDir);
                }

                configDir = System.IO.Path.Combine(configDir, "AlarmGridView");
                if (!System.IO.Directory.Exists(configDir))
                {
                    System.IO.Directory.CreateDirectory(configDir);
                }

                s_configFileName = System.IO.Path.Combine(configDir, s_configFileName);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed so the static constructor does not throw from
                // here. A throwing static constructor would make the type unusable for the rest of
                // the process.
                TestHelper.OutputMsg(string.Format("初始化告警分组配置文件名出错, 原因: {0}", ex.Message), true);
            }
        }

        /// <summary>
        /// Runs on each subscribed instance when the shared condition changes, whether this view's
        /// menu or another's changed it. Assigning the value rebuilds this view's combiners through
        /// the setter.
        /// </summary>
        private void AlarmGridView_LastAlarmRecordGroupConditionChanged(object sender, EventArgs e)
        {
            // 告警记录分组条件
            AlarmRecordGroupCondition latestAlarmRecordGroupCondition = LatestAlarmRecordGroupCondition;
            // The setter ignores an equal value, so a view already on this condition keeps its
            // combiners.
            this.AlarmRecordGroupCondition = latestAlarmRecordGroupCondition;
        }

        #endregion

        #region 实例方法

        /// <summary>
        /// 增加 或 更新 某条 告警记录
        /// </summary>
        /// <param name="alarmRecord">某条 告警记录</param>
        protected void AddOrUpdateAlarmRecord(AlarmRecord alarmRecord)
        {
            // One combiner is expected to be set, depending on the group condition, and the flat
            // one wins if both are. If neither is set, for example after creating a group combiner
            // failed, the record is not stored, but the sort below is still queued.
            if (null != AlarmRecordCombiner)
            {
                AlarmRecordCombiner.AddOrUpdateAlarmRecord(alarmRecord);
            }
            else if (null != AlarmRecordGroupCombiner)
            {
                AlarmRecordGroupCombiner.AddOrUpdateAlarmRecord(alarmRecord);
            }

            // 更新View
            System.Windows.Application.Current.Dispatcher.BeginInvoke( 
                new Action(() => 
                {
                    // 排序（Update数据后需要排序）
                    if (null != this.DataGridView)
                    {
                        // Queued asynchronously on the application dispatcher, so it runs on the
                        // UI thread whatever thread delivered the record. An in-place update does
                        // not move a row by itself, so the sort is refreshed afterwards.
                        this.DataGridView.RefreshSort();
                    }
                }), 
                new object[0]
            );
        }

        /// <summary>
        /// 移除 某条 告警记录
        /// </summary>
        /// <param name="alarmRecord">某条 告警记录</param>
        protected void RemoveAlarmRecord(AlarmRecord alarmRecord)
        {
            if (null != alarmRecord)
            {
                // Records are keyed by top-level server ID, server number and record ID together.
                // ServerNO is read through .Value, so the record must carry a server number.
                RemoveAlarmRecord(alarmRecord.TopLevelServerID, alarmRecord.ServerNO.Value, alarmRecord.ID);
            }
        }

        /// <summary>
        /// 移除 某条 告警记录
        /// </summary>
        /// <param name="topLevelServerID">顶级服务器ID</param>
        /// <param name="serverNO">区域号</param>
        /// <param name="alarmRecordID">告警记录ID</param>
        protected void RemoveAlarmRecord(int topLevelServerID, int serverNO, ulong alarmRecordID)
        {
            // Same routing as add: the flat combiner first, then the group combiner, and nothing
            // when neither exists.
            if (null != AlarmRecordCombiner)
            {
                AlarmRecordCombiner.RemoveAlarmRecord(topLevelServerID, serverNO, alarmRecordID);
            }
            else if (null != AlarmRecordGroupCombiner)
            {
                AlarmRecordGroupCombiner.RemoveAlarmRecord(topLevelServerID, serverNO, alarmRecordID);
            }
        }

        /// <summary>
        /// 是否包含 某条 告警记录
        /// </summary>
        /// <param name="topLevelServerID">顶级服务器ID</param>
        /// <param name="serverNO">区域号</param>
        /// <param name="alarmRecordID">告警记录ID</param>
        protected bool ContainsAlarmRecord(int topLevelServerID, int serverNO, ulong alarmRecordID)
        {
            // Stays false when neither combiner exists.
            bool contains = false;

            if (null != AlarmRecordCombiner)
            {
                contains = AlarmRecordCombiner.ContainsAlarmRecord(topLevelServerID, serverNO, alarmRecordID);
            }
            else if (null != AlarmRecordGroupCombiner)
            {
                contains = AlarmRecordGroupCombiner.ContainsAlarmRecord(topLevelServerID, serverNO, alarmRecordID);
            }

            return contains;
        }

        /// <summary>
        /// 移除 某条 告警记录 ( 无论 「是否 ... 接收」 )， 主要是用于「顶级服务器ID」, 「区域号」 加载
        /// </summary>
        /// <param name="topLevelServerID">顶级服务器ID</param>
        /// <param name="serverNO">区域号</param>
        /// <param name="alarmRecordID">告警记录ID</param>
        public void RemoveAlarmRecordAnyWay(int topLevelServerID, int serverNO, ulong alarmRecordID)
        {
            // Makes no IsReceiveData check, and exposes the protected overload to outside callers.
            RemoveAlarmRecord(topLevelServerID, serverNO, alarmRecordID);
        }

        /// <summary>
        ///清除 某个顶级服务器ID 所有 告警记录, 如果topLevelServerID = int.MinValue 则清除所有
        /// </summary>
        /// <param name="topLevelServerID">顶级服务器ID</param>
        public void ClearAlarmRecord(int topLevelServerID)
        {
            // In group mode the groups are cleared rather than individual records. The special
            // int.MinValue case is interpreted inside the combiners.
            if (null != AlarmRecordCombiner)
            {
                AlarmRecordCombiner.ClearAlarmRecord(topLevelServerID);
            }
            else if (null != AlarmRecordGroupCombiner)
            {
                AlarmRecordGroupCombiner.ClearAlarmRecordGroup(topLevelServerID);
            }
        }

        /// <summary>
        /// 清除 所有 告警记录
        /// </summary>
        public void ClearAlarmRecord()
        {
            // The overload without a server ID clears everything in whichever combiner is current.
            if (null != AlarmRecordCombiner)
            {
                AlarmRecordCombiner.ClearAlarmRecord();
            }
            else if (null != AlarmRecordGroupCombiner)
            {
                AlarmRecordGroupCombiner.ClearAlarmRecordGroup();
            }
        }

        /// <summary>
        /// Builds the grouping submenu: one checkable item per enum member, with the shared
        /// condition checked. Choosing a different item shows a transparent wait dialog centered on
        /// the main window, blocks hit testing on the main window, and switches the shared
        /// condition, which makes every subscribed view rebuild its combiners synchronously. It
        /// then saves the choice and finally closes the dialog and restores hit testing.
        /// </summary>
        protected MenuItem GetNewAlarmRecordGroupMenuItem()
        {
            MenuItem menuItemMain = new MenuItem();
            menuItemMain.Header = MultiLanguageHelper.GetMultiLanguage("AlarmEventListCommon.AlarmRecordGroupMethod");

            // Enum.GetValues returns each declared member, None included, so each one gets an
            // item.
            foreach (AlarmRecordGroupCondition alarmRecordGroupCondition in Enum.GetValues(typeof(AlarmRecordGroupCondition)))
            {
                MenuItem menuItem = new MenuItem();
                menuItem.Header = WelneTro.Utility.MultiLanguage.Services.GetText(alarmRecordGroupCondition);
                menuItem.IsCheckable = true;
                // Compares with the shared static condition, not this view's own field.
                menuItem.IsChecked = LatestAlarmRecordGroupCondition == alarmRecordGroupCondition;  // 初始化默认选择「不分组」
                // foreach gives each iteration a fresh variable, so each click handler captures
                // its own condition.
                menuItem.Click += (object sender, RoutedEventArgs e) =>
                {
                    // Re-selecting the current condition does nothing.
                    if (LatestAlarmRecordGroupCondition != alarmRecordGroupCondition)
                    {
                        // The main window's bounds are captured up front and used later by the
                        // dialog callback for centering.
                        double _MainWindowLeft = Application.Current.MainWindow.Left;
                        double _MainWindowTop = Application.Current.MainWindow.Top;
                        double _MainWindowWidth = Application.Current.MainWindow.ActualWidth;
                        double _MainWindowHeight = Application.Current.MainWindow.ActualHeight;

                        VCom.Windows.Dialog.WelcomeDialog welcomeDialog = null;
                        // Handshake flag between this handler and the dialog-ready callback. If
                        // the callback arrives before the switch finishes, it stores the dialog
                        // for the close step below. If it arrives after, the close step has
                        // already been passed with a null dialog, so the callback closes the
                        // dialog itself.
                        bool alarmRecordGroupConditionChanged = false;
                        // The first callback handles the dialog once it is ready. The last one
                        // configures the window's appearance.
                        VCom.Windows.Dialog.WelcomeDialog.CreateWelcomeDialog(
                            welcomeDialogParam =>
                            {
                                if (welcomeDialogParam != null)
                                {
                                    if (!alarmRecordGroupConditionChanged)
                                    {
                                        // Early arrival: the dialog is kept so the code after the
                                        // switch can close it.
                                        welcomeDialog = welcomeDialogParam;

                                        // 设置窗体的位置
                                        welcomeDialog.Left = (_MainWindowLeft + (_MainWindowWidth - welcomeDialogParam.ActualWidth) / 2.0);
                                        // Centers the dialog on the main window. For example, with
                                        // Left 100, Width 1000 and a dialog 200 wide, Left = 100 +
                                        // (1000 - 200) / 2 = 500. Top is computed the same way
                                        // from the heights.
                                        welcomeDialog.Top = (_MainWindowTop + (_MainWindowHeight - welcomeDialogParam.ActualHeight) / 2.0);
                                    }
                                    else
                                    {
                                        // 关闭窗口
                                        if (null != welcomeDialogParam)
                                        {
                                            // Late arrival: the switch is finished and no one else
                                            // will close this dialog, so it is closed here.
                                            welcomeDialogParam.Close();
                                        }

                                        // 关闭是否定位...
                                        if ((null != Application.Current) && 
                                            (null != Application.Current.Dispatcher) && 
                                            !Application.Current.Dispatcher.HasShutdownStarted)
                                        {
                                            // Hit testing is restored in a separate queued step,
                                            // and only while the application dispatcher is not
                                            // shutting down.
                                            Application.Current.Dispatcher.BeginInvoke(
                                                new Action(() =>
                                                {
                                                    if (null != Application.Current.MainWindow)
                                                    {
                                                        Application.Current.MainWindow.IsHitTestVisible = true;
                                                    }
                                                }),
                                                new object[0]
                                            );
                                        }
                                    }
                                }
                            },
                            "",
                            "",
                            "",
                            welcomeDialogParam =>
                            {
                                if (welcomeDialogParam != null)
                                {
                                    // AllowsTransparency with white brushes of alpha 0 makes the
                                    // window background fully transparent.
                                    welcomeDialogParam.AllowsTransparency = true;
                                    welcomeDialogParam.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(0, 255, 255, 255));
                                    welcomeDialogParam.DefaultBackground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(0, 255, 255, 255));
                                    // Manual startup location lets the Left and Top set in the
                                    // ready callback take effect.
                                    welcomeDialogParam.WindowStartupLocation = WindowStartupLocation.Manual;
                                }
                            }
                        );

                        // Start time for the elapsed-time log below.
                        DateTime _TimeEnd = System.DateTime.Now;

                        // Blocks mouse input on the main window during the switch. One of the two
                        // close paths restores it.
                        Application.Current.MainWindow.IsHitTestVisible = false;
                        // Raises LastAlarmRecordGroupConditionChanged synchronously, so every
                        // subscribed AlarmGridView, this one included, rebuilds its combiners
                        // before this line returns.
                        LatestAlarmRecordGroupCondition = alarmRecordGroupCondition;
                        // 防止此线程之前停顿了很久，另一个线程发生了更改
                        alarmRecordGroupConditionChanged = true;

                        // Saves the integer value of the condition so the static constructor
                        // restores it on the next run. Nothing is written if the helper has no
                        // root.
                        XmlConfigHelper xmlConfigHelper = new XmlConfigHelper(s_configFileName, "Config");
                        if (null != xmlConfigHelper.Root)
                        {
                            xmlConfigHelper.Root.SetAttributeValue("groupCondition", (int)alarmRecordGroupCondition);
                            xmlConfigHelper.SaveConfig();
                        }

                        // Logs the time the switch and save took, in milliseconds.
                        TestHelper.OutputMsg(string.Format("用时: {0}", (DateTime.Now - _TimeEnd).TotalMilliseconds), true);

                        // Non-null only if the dialog arrived before the flag was set; otherwise
                        // the ready callback does the closing.
                        if (null != welcomeDialog)
                        {
                            // Closing goes through the dialog's own dispatcher, and hit testing is
                            // restored afterwards on the application dispatcher.
                            welcomeDialog.Dispatcher.BeginInvoke(
                                new Action(() =>
                                {
                                    // 关闭窗口
                                    welcomeDialog.Close();

                                    // 关闭是否定位...
                                    if ((null != Application.Current) && 
                                        (null != Application.Current.Dispatcher) && 
                                        !Application.Current.Dispatcher.HasShutdownStarted)
                                    {
                                        Application.Current.Dispatcher.BeginInvoke(
                                            new Action(() =>
                                            {
                                                if (null != Application.Current.MainWindow)
                                                {
                                                    Application.Current.MainWindow.IsHitTestVisible = true;
                                                }
                                            }),
                                            new object[0]
                                        );
                                    }
                                }),
                                new object[0]
                            );
                        }
                    }
                };
                menuItemMain.Items.Add(menuItem);
            }

            return menuItemMain;
        }

        /// <summary>
        /// 尝试更新 UI( 如果合适的话 )
        /// </summary>
        /// <param name="alarmRecord">告警记录</param>
        public virtual void TryUpdateView(AlarmRecord alarmRecord)
        {
        }

        /// <summary>
        /// 告警记录 是否 需要处理( 需要被反射到UI/已经更新到UI )
        /// </summary>
        /// <param name="alarmRecord">告警记录</param>
        /// <param name="result">是否 需要处理</param>
        protected virtual void ShouldProcessRecord(AlarmRecord alarmRecord, Action<bool> result)
        {
        }

        /// <summary>
        /// UI 更新 虚方法
        /// </summary>
        /// <param name="alarmEventRecord">告警事件</param>
        public override void UpdateView(AlarmEventRecord alarmEventRecord)
        {
            // A record that is not an AlarmRecord reaches TryUpdateView as null.
            TryUpdateView(alarmEventRecord as AlarmRecord);
        }

        /// <summary>
        /// 处理 配置信息发生变化
        /// </summary>
        /// <param name="e"></param>
        protected override void ProcessConfigChanged(AlarmEventConfig.ConfigChangedEventArgs e)
        {
            // ConfigType is a set of flags. A change carrying several flags still updates
            // IsReceiveData as long as Alarm is among them.
            if ((e.ConfigType & AlarmEventConfig.ConfigType.Alarm) == AlarmEventConfig.ConfigType.Alarm)
            {
                // 是否接收
                IsReceiveData = AlarmEventConfig.SingleInstance.AlarmCnfg.IsReceiveAlarm;
            }
        }

        /// <summary>
        /// 清除资源
        /// </summary>
        public override void ClearResource()
        {
            // 告警记录分组条件变化事件
            LastAlarmRecordGroupConditionChanged -= AlarmGridView_LastAlarmRecordGroupConditionChanged;

            // The static group-condition event holds a reference to this instance until it is
            // removed here. The base cleanup then removes the configuration subscription.
            base.ClearResource();
        }

        /// <summary>
        /// 告警记录分组条件变化
        /// </summary>
        protected virtual void ProcessAlarmRecordGroupConditionChanged()
        {
        }

        #endregion

        #region 实例属性及其事件

        /// <summary>
        /// 告警记录分组条件 属性
        /// </summary>
        private AlarmRecordGroupCondition m_alarmRecordGroupCondition;

        /// <summary>
        /// 告警记录 合并器 属性
        /// </summary>
        public static readonly DependencyProperty AlarmRecordCombinerProperty;

        /// <summary>
        /// 告警记录分组 合并器 属性
        /// </summary>
        public static readonly DependencyProperty AlarmRecordGroupCombinerProperty;

        /// <summary>
        /// 告警记录 GridView 属性
        /// </summary>
        public static readonly DependencyProperty AlarmRecordGridViewProperty;

        #region 属性求取函数

        /// <summary>
        /// 告警记录 合并器 属性
        /// </summary>
        public AlarmRecordCombiner AlarmRecordCombiner
        {
            // In this file the setter below makes it non-null only while the condition is None.
            get
            {
                return (AlarmRecordCombiner)GetValue(AlarmRecordCombinerProperty);
            }
            set
            {
                SetValue(AlarmRecordCombinerProperty, value);
            }
        }

        /// <summary>
        /// 告警记录分组 合并器 属性
        /// </summary>
        public AlarmRecordGroupCombiner AlarmRecordGroupCombiner
        {
            // In this file it is non-null only while a grouping condition is active and its
            // combiner could be created.
            get
            {
                return (AlarmRecordGroupCombiner)GetValue(AlarmRecordGroupCombinerProperty);
            }
            set
            {
                SetValue(AlarmRecordGroupCombinerProperty, value);
            }
        }

        /// <summary>
        /// 告警记录 GridView 属性
        /// </summary>
        public AlarmRecordGridView AlarmRecordGridView
        {
            get
            {
                return (AlarmRecordGridView)GetValue(AlarmRecordGridViewProperty);
            }
            set
            {
                SetValue(AlarmRecordGridViewProperty, value);
            }
        }

        /// <summary>
        /// 告警记录分组条件 属性
        /// </summary>
        public AlarmRecordGroupCondition AlarmRecordGroupCondition
        {
            get
            {
                return m_alarmRecordGroupCondition;
            }
            set
            {
                // An equal value does nothing, so combiners are rebuilt only on a real change.
                if (m_alarmRecordGroupCondition != value)
                {
                    // 必须在前面, 因为ContextMenu初始化时用到了m_alarmRecordGroupCondition进行设置CheckBox
                    m_alarmRecordGroupCondition = value;

                    // The new combiners are built and filled from the current ones before the old
                    // ones are cleared, so the records survive the switch.
                    AlarmRecordCombiner alarmRecordCombiner = null;
                    AlarmRecordGroupCombiner alarmRecordGroupCombiner = null;
                    // None means a flat list: a fresh AlarmRecordCombiner, copied from the current
                    // group combiner if one exists.
                    if (m_alarmRecordGroupCondition == AlarmRecordGroupCondition.None)
                    {
                        // 不分组
                        alarmRecordCombiner = new AlarmRecordCombiner();
                        if (null != AlarmRecordGroupCombiner)
                        {
                            alarmRecordCombiner.InitFrom(AlarmRecordGroupCombiner);
                        }
                    }
                    else if (AlarmRecordGroupCombiner.TryGetNewAlarmRecordGroupCombiner(m_alarmRecordGroupCondition, out alarmRecordGroupCombiner))
                    {
                        // When grouping, the name AlarmRecordGroupCombiner in the else-if above
                        // resolves to the type for the static factory call. The new group combiner
                        // is filled from the flat combiner if that one is current.
                        if (null != AlarmRecordCombiner)
                        {
                            alarmRecordGroupCombiner.InitFrom(AlarmRecordCombiner);
                        }
                        else if (null != AlarmRecordGroupCombiner)
                        {
                            // A switch from one grouping to another goes through a temporary flat
                            // combiner, because here a group combiner is only ever filled from an
                            // AlarmRecordCombiner.
                            AlarmRecordCombiner transferCombiner = new AlarmRecordCombiner();
                            transferCombiner.InitFrom(AlarmRecordGroupCombiner);
                            alarmRecordGroupCombiner.InitFrom(transferCombiner);
                        }
                    }
                    else
                    {
                        // On failure both new combiners stay null. After the swap below, this view
                        // holds no records, and add, remove and contains do nothing until the
                        // condition changes again.
                        TestHelper.OutputMsg(string.Format("尝试创建新的告警记录分组组合器失败, 告警分组条件是: {0}", m_alarmRecordGroupCondition), true);
                    }

                    // The old combiners are emptied only after their records were copied above.
                    if (null != AlarmRecordGroupCombiner)
                    {
                        AlarmRecordGroupCombiner.ClearAlarmRecordGroup();
                    }

                    if (null != AlarmRecordCombiner)
                    {
                        AlarmRecordCombiner.ClearAlarmRecord();
                    }

                    // Assigning the dependency properties publishes the new combiners to any
                    // bindings on them.
                    AlarmRecordCombiner = alarmRecordCombiner;
                    AlarmRecordGroupCombiner = alarmRecordGroupCombiner;

                    // Subclass hook, called once the new combiners are in place.
                    ProcessAlarmRecordGroupConditionChanged();
                }
            }
        }

        #endregion

        #region 定义事件

        #region ContextMenuInited

        /// <summary>
        /// ContextMenuInit委托对象（ContextMenu）
        /// </summary>
        public Action<ContextMenu> ContextMenuInitedAction
        {
            // Plain auto-property, not a dependency property. The AlarmRecordGridView change
            // callback copies its value at the moment of assignment, so a later reassignment here
            // does not reach a nested grid that is already attached.
            get;
            set;
        }

        #endregion

        #region LastAlarmRecordGroupConditionChanged

        /// <summary>
        /// 最近一次的告警记录分组条件发生变化, 通知各个告警记录 GridView
        /// </summary>
        public static event EventHandler<EventArgs> LastAlarmRecordGroupConditionChanged;

        /// <summary>
        /// The event is static, so it is raised with a null sender, and a new EventArgs is sent
        /// instead of the argument.
        /// </summary>
        private static void OnLastAlarmRecordGroupConditionChanged(EventArgs e)
        {
            if (null != LastAlarmRecordGroupConditionChanged)
            {
                LastAlarmRecordGroupConditionChanged(null, new EventArgs());
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// 最近一次的告警记录分组条件 属性
        /// </summary>
        public static AlarmRecordGroupCondition LatestAlarmRecordGroupCondition
        {
            get
            {
                return s_latestAlarmRecordGroupCondition;
            }
            set
            {
                // Only a real change raises the event, so setting the same condition notifies no
                // view.
                if (s_latestAlarmRecordGroupCondition != value)
                {
                    s_latestAlarmRecordGroupCondition = value;
                    OnLastAlarmRecordGroupConditionChanged(new EventArgs());
                }
            }
        }

        /// <summary>
        /// 最近一次的告警记录分组条件 属性 的内部值
        /// </summary>
        private static AlarmRecordGroupCondition s_latestAlarmRecordGroupCondition;

        #endregion

        #region 「初始化ContextMenu」的实例属性

        /// <summary>
        /// 配置文件名名, 告警记录分组条件
        /// </summary>
        private static string s_configFileName;

        #endregion
    }
}
