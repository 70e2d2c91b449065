/*
 * Shows alarm records whose level is in AlarmLevelFilterSet and that are not both confirmed and
 * ended, inside an inner grid that is replaced whenever the grouping condition changes.
 * TryUpdateView adds or updates records that pass ShouldProcessingCore and removes them once they
 * are confirmed and ended. ProcessAlarmRecordGroupConditionChanged builds either a flat detail
 * grid or a grouped grid, binds its ItemsSource to a collection on this view, and stores it in
 * both AlarmRecordGridView and DataGridView. The column-visibility properties only forward to
 * whichever grid is current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using WelneTro.Alarm.AlarmEventsList.Utility;
using WelneTro.Common;

namespace WelneTro.Alarm.AlarmEventsList.ObjectGridViews
{
    /// <summary>
    /// 报警记录表格显示，按 报警等级分组分类
    /// </summary>
    public partial class AlarmLevelGridView : AlarmGridView
    {
        public AlarmLevelGridView()
        {
            InitializeComponent();
            //报警记录表格显示不需要对报警等级根据等级的预警颜色分组显示，所以隐藏报警等级的表格列为隐藏
            AlarmLevelVisibility = Visibility.Collapsed;
            // The set starts empty, so ShouldProcessingCore rejects every record until the owner
            // adds levels or assigns another set.
            AlarmLevelFilterSet = new HashSet<AlarmLevel>();
        }

        /// <summary>
        /// 过滤 报警等级的集合
        /// </summary>
        public HashSet<AlarmLevel> AlarmLevelFilterSet
        {
            get;
            set; 
        }

        /// <summary>
        /// 如果该报警记录处理符合要求，则更新视图。
        /// </summary>
        /// <param name="alarmRecord">报警记录信息</param>
        public override void TryUpdateView(AlarmRecord alarmRecord)
        {
            if (ShouldProcessing(alarmRecord))
            {
                // A record shown here while still open disappears once it is both confirmed and
                // ended.
                if (alarmRecord.IsConfirmed && alarmRecord.IsEnded)
                {
                    //如果已经确定并且已经结束，则直接从视图中移除。
                    RemoveAlarmRecord(alarmRecord);
                }
                else
                {
                    AddOrUpdateAlarmRecord(alarmRecord);
                }
            }
        }

        /// <summary>
        /// 校验是否需要处理某调报警记录
        /// </summary>
        /// <param name="AlarmEventRecord">报警记录信息</param>
        /// <returns>需要处理，返回true;否则，返回false</returns>
        protected override bool ShouldProcessingCore(AlarmEventRecord alarmEventRecord)
        {
            bool result = false;
            AlarmRecord alarmRecord = alarmEventRecord as AlarmRecord;
            // A null set or a level not in the set rejects the record, and input that is not an
            // AlarmRecord is always rejected.
            if (alarmRecord != null)
            {
                //只处理本页面过滤 报警等级集合中的报警记录
                result = (AlarmLevelFilterSet != null && AlarmLevelFilterSet.Contains(alarmRecord.Level));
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
                Visibility alarmLevelColumnVisibility = Visibility.Collapsed;
                
                //获取表格中，设置在表格中显示 报警等级
                if (AlarmRecordGridView != null)
                {
                    // With no inner grid the getter reports Collapsed.
                    alarmLevelColumnVisibility = AlarmRecordGridView.AlarmLevelVisibility;
                }

                return alarmLevelColumnVisibility;
            }
            set
            {   
                //设置表格中的 报警等级
                if (AlarmRecordGridView != null)
                {
                    // With no inner grid the value is dropped, and this property does not pass it
                    // on to a grid created later by ProcessAlarmRecordGroupConditionChanged.
                    AlarmRecordGridView.AlarmLevelVisibility = value;
                }
            }
        }

        /// <summary>
        /// 获取或设置 报警结束时间在表格中显示的可见性
        /// </summary>
        public Visibility AlarmClearTimeVisibility
        {
            get
            {
                //表格中的 报警结束时间
                Visibility alarmClearTimeVisibility = Visibility.Collapsed;

                //获取表格中，设置在表格中显示 报警结束时间
                if (AlarmRecordGridView != null)
                {
                    // Works like AlarmLevelVisibility but forwards the clear-time column of the
                    // inner grid.
                    alarmClearTimeVisibility = AlarmRecordGridView.AlarmClearTimeVisibility;
                }

                return alarmClearTimeVisibility;
            }
            set
            {
                //设置表格中的 报警结束时间
                if (AlarmRecordGridView != null)
                {
                    AlarmRecordGridView.AlarmClearTimeVisibility = value;
                }
            }
        }

        /// <summary>
        /// 分组条件改变时，处理的内容
        /// </summary>
        protected override void ProcessAlarmRecordGroupConditionChanged()
        {
            AlarmRecordGridView newAlarmRecordGridView = null;
            // Any condition other than the two cases below leaves newAlarmRecordGridView null, so
            // both grid properties are cleared.
            switch (AlarmRecordGroupCondition)
            {
                case AlarmRecordGroupCondition.None:
                    {
                        AlarmLevelDetailGridView gridView = new AlarmLevelDetailGridView();
                        Binding binding = new Binding();
                        // With Source set to this view, the path is resolved on this view's own
                        // properties rather than on a DataContext.
                        binding.Source = this;
                        //ItemsSource="{Binding AlarmRecordCombiner.AlarmRecordCollection,Mode=OneWay}" 不分组，显示单一表格的binding
                        //注意 AlarmRecordCombiner.AlarmRecordCollection 格式
                        binding.Path = new PropertyPath("AlarmRecordCombiner.AlarmRecordCollection");
                        gridView.SetBinding(ItemsControl.ItemsSourceProperty, binding);
                        newAlarmRecordGridView = gridView;
                    }
                    break;
                case AlarmRecordGroupCondition.DeviceIDAndAlarmClass:
                    {
                        AlarmLevelGroupGridView gridView = new AlarmLevelGroupGridView();
                        Binding binding = new Binding();
                        binding.Source = this;
                        //binding.Source 指定binding源为View，
                        //第一步表格 ItemsSource="{Binding AlarmRecordGroupCombiner.AlarmRecordGroupCollection,Mode=OneWay}"
                        //第二步，DataGrid中嵌套的 ItemsSource="{Binding AlarmRecordCollection,Mode=OneWay}"
                        //第三步，继续嵌套 ItemsSource="{Binding AlarmRecordCollectionInGroup,Mode=OneWay}"
                        //注意 AlarmRecordGroupCombiner.AlarmRecordGroupCollection 格式为 A.B.C
                        binding.Path = new PropertyPath("AlarmRecordGroupCombiner.AlarmRecordGroupCollection");
                        gridView.SetBinding(ItemsControl.ItemsSourceProperty, binding);
                        newAlarmRecordGridView = gridView;
                    }
                    break;
            }

            // The previous grid is replaced outright; later visibility settings and record updates
            // go to the new one.
            AlarmRecordGridView = newAlarmRecordGridView;
            DataGridView = newAlarmRecordGridView;

            //强制表格刷新。
            UpdateLayout();
        }
    }
}
