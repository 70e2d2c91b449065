/*
 * Wraps an alarm-record grid so callers can show or hide its alarm-level and clear-time columns
 * through overridden Visibility properties, and gives it an empty context menu. Each property
 * reads or writes the named column's own Visibility, and skips the column when it is null.
 */
using System.Windows.Controls;
using SyvoRo.Windows.Controls;
using System.Windows;

namespace WelneTro.Alarm.AlarmEventsList.ObjectGridViews
{
	/// <summary>
	/// AlarmLevelGroupGridView.xaml 的交互逻辑
	/// </summary>
    public partial class AlarmLevelGroupGridView : AlarmRecordGridView
    {
        #region Constructor
        /// <summary>
        /// 报警数据表格-名称-报警等级
        /// </summary>
        public AlarmLevelGroupGridView()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Property

        /// <summary>
        /// 报警等级列可见状态
        /// </summary>
        public override Visibility AlarmLevelVisibility
        {
            get
            {
                // When the column is null, the getter reports Visible, so a missing column looks
                // the same as a visible one.
                Visibility result = Visibility.Visible;
                if (AlarmLevelColumn != null)
                {
                    result = AlarmLevelColumn.Visibility;
                }
                return result;
            }

            set
            {
                // With no column, the assigned value is dropped rather than stored, so setting
                // Collapsed and then reading still returns Visible.
                if (AlarmLevelColumn != null)
                {
                    AlarmLevelColumn.Visibility = value;
                }
            }
        }

        /// <summary>
        /// 报警清除时间列可见状态
        /// </summary>
        public override Visibility AlarmClearTimeVisibility
        {
            get
            {
                // Same null fallback as the alarm-level column.
                Visibility result = Visibility.Visible;
                if (AlarmClearTimeColumn != null)
                {
                    result = AlarmClearTimeColumn.Visibility;
                }
                return result;
            }

            set
            {
                if (AlarmClearTimeColumn != null)
                {
                    AlarmClearTimeColumn.Visibility = value;
                }
            }
        }

        #endregion
        #region Functions
        /// <summary>
        /// 获取右键菜单
        /// </summary>
        /// <returns></returns>
        public override ContextMenu GetContextMenu()
        {
            // Each call builds a new menu with no items.
            return new ContextMenu();
        }

        #endregion

    }
}
