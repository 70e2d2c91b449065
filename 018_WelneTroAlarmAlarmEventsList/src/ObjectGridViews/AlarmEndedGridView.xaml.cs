/*
 * Shows alarm records that are both confirmed and ended, and lets the user query such records for
 * a date range. Incoming records go through TryUpdateView and are added or updated only when
 * ShouldProcessingCore accepts them; this class itself only adds or updates. A right-click runs
 * InitContextMenu, which makes the clicked row part of the selection and sets
 * IsCheckCaptureRecordMenuItemEnabled. The context-menu event is then raised, and the menu is
 * attached only if it holds items. Menu handlers pass selected records to
 * AlarmEventManageCenter.SinglInstance, and btnQuery_Click checks the FromDateTime/ToDateTime
 * range before asking the first server connection for done alarms.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using WelneTro.Alarm.AlarmEventsList.Utility;
using WelneTro.Alarm.AlarmEventsList.WizarUserControl;
using WelneTro.Utility.MultiLanguage;
using VCom.Windows;
using VCom.Windows.UiDataGridViewControl;
using WelneTro.Tree;
using WelneTro.UiMessage;

namespace WelneTro.Alarm.AlarmEventsList.ObjectGridViews
{
    /// <summary>
    /// AlarmEndedGridView.xaml 的交互逻辑
    /// </summary>
    public partial class AlarmEndedGridView : AlarmGridView
    {
        /// <summary>
        /// 判断右击表格事件是否弹出上下文菜单。如果多个ServerManager， 防止点击上下文菜单列表，如果标签过多，会弹出多个菜单
        /// </summary>
        private bool m_isShowMenuContext = true;

        /// <summary>
        /// 已经处理的报警开始时间
        /// </summary>
        public static readonly DependencyProperty FromDateTimeProperty = DependencyProperty.Register(
             "FromDateTime", typeof(DateTime), typeof(AlarmEndedGridView), new UIPropertyMetadata(DateTime.Now.AddDays(-7).Date));

        /// <summary>
        /// 已经处理的报警结束时间
        /// </summary>
        public static readonly DependencyProperty ToDateTimeProperty = DependencyProperty.Register(
             "ToDateTime", typeof(DateTime), typeof(AlarmEndedGridView), new UIPropertyMetadata(DateTime.Now));

        /// <summary>
        /// 是否可以选中取证记录菜单项可用
        /// </summary>
        public static readonly DependencyProperty IsCheckCaptureRecordMenuItemEnabledProperty = DependencyProperty.Register(
            "IsCheckCaptureRecordMenuItemEnabled", typeof(bool), typeof(AlarmEndedGridView), new UIPropertyMetadata(true));

        public AlarmEndedGridView()
        {
            InitializeComponent();
            // The inherited DataGridView property now refers to dgvAlarmCollection, the grid
            // declared in the XAML.
            this.DataGridView = dgvAlarmCollection;
            //报警已结束不需要对报警等级根据等级的预警颜色，所以显示报警等级的表格列
            AlarmLevelVisibility = Visibility.Visible;

        }

        /// <summary>
        /// 如果该报警记录处理符合要求，则更新视图。
        /// </summary>
        /// <param name="alarmRecord">报警记录信息</param>
        public override void TryUpdateView(AlarmRecord alarmRecord)
        {
            // Records that fail the check are neither added nor removed by this view.
            if (ShouldProcessing(alarmRecord))
            {
                AddOrUpdateAlarmRecord(alarmRecord);
            }
        }

        /// <summary>
        /// 校验是否需要处理某调报警记录
        /// </summary>
        /// <param name="AlarmEventRecord">报警记录信息</param>
        /// <returns>需要处理，返回true;否则，返回false</returns>
        protected override bool ShouldProcessingCore(AlarmEventRecord alarmEventRecord)
        {
            // Anything that is not an AlarmRecord is rejected, and an AlarmRecord needs both flags
            // set; e.g. one that is confirmed but not ended gives false.
            bool result = false;
            AlarmRecord alarmRecord = alarmEventRecord as AlarmRecord;
            if (alarmRecord != null)
            {
                //已确认和已结束的报警记录。
                result = (alarmRecord.IsConfirmed && alarmRecord.IsEnded);
            }

            return result;
        }

        /// <summary>
        /// 获取或设置 报警等级在表格中显示的可见性
        /// </summary>
        public Visibility AlarmLevelVisibility
        {
            get
            {
                //表格中的 报警等级
                return AlarmLevelColumn.Visibility;
            }
            set
            {
                AlarmLevelColumn.Visibility = value;
            }
        }

        /// <summary>
        /// 已经处理的报警开始时间
        /// </summary>
        public DateTime FromDateTime
        {
            // Unless set, this is the FromDateTimeProperty default: midnight seven days before the
            // day the type was initialised, because that metadata value is computed once and
            // shared by every instance.
            get { return (DateTime)GetValue(FromDateTimeProperty); }
            set { SetValue(FromDateTimeProperty, value); }
        }

        /// <summary>
        /// 已经处理的报警结束时间
        /// </summary>
        public DateTime ToDateTime
        {
            // Unless set, this is the moment the type was initialised, taken from
            // ToDateTimeProperty's metadata, not the time the view is used.
            get { return (DateTime)GetValue(ToDateTimeProperty); }
            set { SetValue(ToDateTimeProperty, value); }
        }

        /// <summary>
        ///对表格中选中的报警记录应用取证记录设置
        /// </summary>
        public bool IsCheckCaptureRecordMenuItemEnabled
        {
            // Changed by xdgAllAlarm_SelectionChanged and InitContextMenu; as a dependency
            // property, bindings to it see each change.
            get { return (bool)GetValue(IsCheckCaptureRecordMenuItemEnabledProperty); }
            set { SetValue(IsCheckCaptureRecordMenuItemEnabledProperty, value); }
        }

        /// <summary>
        /// 右击表格菜单 ”确认“ 按钮
        /// </summary>
        /// <param name="sender">延迟异步调用标记</param>
        /// <param name="e">参数</param>
        private void MenuItem_Click(object sender, EventArgs e)
        {
            // Every selected item is added through an as cast; the handler passes true to
            // ConfirmOrEndAlarm, where the end handler below passes false.
            List<AlarmRecord> list = new List<AlarmRecord>();
            foreach (var item in dgvAlarmCollection.SelectedItems)
            {
                list.Add(item as AlarmRecord);
            }

            AlarmEventManageCenter.SinglInstance.ConfirmOrEndAlarm(list, true, () =>
            {
                // The selection is cleared only when ConfirmOrEndAlarm invokes this callback.
                dgvAlarmCollection.UnselectAll();
            });
        }

        /// <summary>
        /// 右击表格菜单 ”结束“ 按钮
        /// </summary>
        /// <param name="sender">延迟异步调用标记</param>
        /// <param name="e">参数</param>
        private void mItemFinish_Click(object sender, EventArgs e)
        {
            List<AlarmRecord> list = new List<AlarmRecord>();
            foreach (var item in dgvAlarmCollection.SelectedItems)
            {
                list.Add(item as AlarmRecord);
            }

            // Same as the confirm handler apart from the false flag.
            AlarmEventManageCenter.SinglInstance.ConfirmOrEndAlarm(list, false, () =>
            {
                dgvAlarmCollection.UnselectAll();
            });
        }

        /// <summary>
        /// 右击表格菜单设置菜单 ”选项“设置选项
        /// </summary>
        /// <param name="sender">延迟异步调用标记</param>
        /// <param name="e">参数</param>
        private void menuAlarmSetting_Click(object sender, EventArgs e)
        {
            AlarmEventManageCenter.SinglInstance.SetAlarmConfig();
        }

        /// <summary>
        /// 右击表格菜单 菜单项 ”选择所有“ 按钮
        /// </summary>
        /// <param name="sender">延迟异步调用标记</param>
        /// <param name="e">参数</param>
        private void mItemAll_Click(object sender, EventArgs e)
        {
            dgvAlarmCollection.SelectAll();
        }

        /// <summary>
        /// 右击表格菜单 菜单项 ”选择所有未被确认“ 按钮
        /// </summary>
        /// <param name="sender">延迟异步调用标记</param>
        /// <param name="e">参数</param>
        private void mItemAllAndNotConfirm_Click(object sender, EventArgs e)
        {
            // Selects each unconfirmed record and deselects each confirmed one, but only for rows
            // whose DataGridRow exists; rows without a generated container keep their current
            // selection state.
            foreach (var item in dgvAlarmCollection.Items)
            {
                DataGridRow row = dgvAlarmCollection.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                if (row != null)
                {
                    AlarmRecord record = row.Item as AlarmRecord;
                    if (record != null)
                    {
                        row.IsSelected = !record.IsConfirmed;
                    }
                }
            }
        }

        /// <summary>
        /// 获取表格相关联的报警设备的通信服务
        /// </summary>
        /// <param name="AlarmRecord">报警记录</param>
        /// <returns>表格相关联的报警设备的通信服务</returns>
        private UiServerTcpCommunication GetCommunicatorByAlarmObject(AlarmRecord alarmObject)
        {
            // Returns null when the record is null or no server node matches its
            // MachineCodeString; otherwise returns the main communicator of that server node.
            UiServerTcpCommunication communication = null;
            if (alarmObject != null)
            {
                //根据MachineCodeString获取服务端节点
                UiTreeServerDataNode serverDataNode = null;
                serverDataNode = SyvoRo.Data.ServerManager.GlobalServerManager.TreeData.GetServerNodeByMachineCode(alarmObject.MachineCodeString);
                if (serverDataNode != null)
                {
                    //通过服务端节点获取主通信服务
                    communication = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(serverDataNode);
                }
            }
            return communication;
        }

        private void xdgAllAlarm_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is the first selected record, so with several rows selected only that
            // one decides the flag; an empty selection leaves the flag as it was.
            AlarmRecord data = dgvAlarmCollection.SelectedItem as AlarmRecord;
            if (data != null)
            {
                if (data.IsConfirmed)
                {
                    IsCheckCaptureRecordMenuItemEnabled = false;
                }
                else
                {
                    IsCheckCaptureRecordMenuItemEnabled = true;
                }
            }
        }

        private void xdgAllAlarm_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The old menu is removed first, so a click that yields no items shows no menu left
            // over from an earlier click.
            dgvAlarmCollection.ContextMenu = null;

            // InitContextMenu adds no items of its own; items can only come from handlers of the
            // event raised below, which receive the menu through the args.
            ContextMenu contextMenu = InitContextMenu();

            ObjectGridViewContextMenuEventArgs args = new ObjectGridViewContextMenuEventArgs(TypeOfGridView, this, contextMenu);

            OnObjectGridViewContextMenuInited(args);

            if (contextMenu != null && contextMenu.HasItems)
            {
                dgvAlarmCollection.ContextMenu = contextMenu;
            }
        }

        private ContextMenu InitContextMenu()
        {
            ContextMenu contextMenu = new ContextMenu();
            // Returning null here leaves the grid without a context menu.
            if (m_isShowMenuContext == false)
                return null;

            DataGridRow dgRow = dgvAlarmCollection.RowFromMousePos();

            object alarmObject = null;

            if (dgRow != null)
            {
                alarmObject = dgRow.Item;
            }


            // With no row under the pointer, the capture-record item is disabled and an empty menu
            // is returned.
            if (alarmObject == null)
            {
                IsCheckCaptureRecordMenuItemEnabled = false;
                return contextMenu;
            }

            System.Collections.IList listItems = dgvAlarmCollection.SelectedItems;
            // Makes sure the clicked row is selected: with nothing selected it becomes the
            // selection; if it lies outside the current selection, assigning SelectedItem replaces
            // the selection with it; if it is already selected, a multi-row selection is kept.
            if (dgvAlarmCollection.SelectedItem == null)
            {
                dgvAlarmCollection.SelectedItem = alarmObject;
            }
            else
            {
                bool bFind = false;
                foreach (object obj in listItems)
                {
                    if (alarmObject == obj)
                    {
                        bFind = true;
                        break;
                    }
                }
                if (bFind == false)
                {
                    dgvAlarmCollection.SelectedItem = alarmObject;
                }
            }

            IsCheckCaptureRecordMenuItemEnabled = true;

            listItems = dgvAlarmCollection.SelectedItems;
            // The capture-record item is enabled only for exactly one selected row, e.g.
            // right-clicking row C while A and B are selected leaves only C, so it is enabled,
            // while right-clicking A keeps A and B and disables it.
            if (listItems.Count == 1)
            {
                IsCheckCaptureRecordMenuItemEnabled = true;
            }
            else
            {
                IsCheckCaptureRecordMenuItemEnabled = false;
            }
            return contextMenu;
        }

        /// <summary>
        /// 右击表格菜单设置菜单 ”查询“ 按钮点击事件
        /// </summary>
        /// <param name="sender">延迟异步调用标记</param>
        /// <param name="e">参数</param>
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            // The upper bound is the end of the day chosen in ToDateTime, or now for today; a
            // later day or one before the start time is refused.
            DateTime timeMax = ToDateTime.Date == DateTime.Now.Date ? DateTime.Now : ToDateTime.Date.AddDays(1);
            // E.g. at 14:00 with FromDateTime three days ago at 00:00 and ToDateTime yesterday,
            // timeMax is today at 00:00 and the query runs; a FromDateTime after now fails the
            // check and shows the time-error message.
            if (FromDateTime >= DateTime.Now || timeMax > DateTime.Now || FromDateTime >= timeMax)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("AlarmEventListCommon.QueryTimeError"), null);
                return;
            }

            // Only the first connection in the global list is used, and only while it is open;
            // with no connections or a closed first one the click does nothing further and shows
            // no message.
            List<UiServerTcpCommunication> listDjangoCommunication = SyvoRo.Data.ServerManager.GlobalServerManager.Communications;
            if (listDjangoCommunication != null && listDjangoCommunication.Count > 0)
            {
                UiServerTcpCommunication djangoTcpCommunication = listDjangoCommunication[0];

                if (djangoTcpCommunication != null && djangoTcpCommunication.IsOpen)
                {
                    //获取报警记录
                    AlarmEventManageCenter.SinglInstance.GetDoneAlarm(djangoTcpCommunication, FromDateTime, timeMax);
                }
            }
        }
    }
}
