/*
 * Builds a read-only grid whose eight text columns are fixed in code, each bound by property path
 * to the row items, with headers looked up by language key. The level and clear-time columns are
 * kept in fields, so the overridden visibility properties can show or hide them directly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using WelneTro.Utility.MultiLanguage;

namespace WelneTro.Alarm.AlarmEventsList.ObjectGridViews
{
    /// <summary>
    /// Alarm records in one table, not grouped: source, level, class, description, times, confirm
    /// and operator.
    /// </summary>
    public class AlarmLevelDetailGridView : AlarmRecordGridView
    {
        /// <summary>
        /// Kept only so that AlarmLevelVisibility and AlarmClearTimeVisibility have a column to act
        /// on.
        /// </summary>
        private DataGridTextColumn m_alarmLevelColumn;
        private DataGridTextColumn m_alarmClearTimeColumn;

        public AlarmLevelDetailGridView()
        {
            // With auto-generation off, the grid shows only the columns added below and no column
            // per property of the items.
            AutoGenerateColumns = false;
            IsReadOnly = true;
            // The order of these calls sets the left-to-right order of the columns.
            AddColumn("AlarmLevelDetailGridView.AlarmSource", "AlarmSourceName");
            m_alarmLevelColumn = AddColumn("AlarmLevelDetailGridView.AlarmLevel", "LevelDesc");
            AddColumn("AlarmLevelDetailGridView.AlarmClass", "AlarmEventClassDesc");
            AddColumn("AlarmLevelDetailGridView.AlarmDesc", "Desc");
            AddColumn("AlarmLevelDetailGridView.OccurTime", "OccurTime");
            m_alarmClearTimeColumn = AddColumn("AlarmLevelDetailGridView.ClearTime", "ClearTime");
            AddColumn("AlarmLevelDetailGridView.Confirm", "Confirm");
            AddColumn("AlarmLevelDetailGridView.Operator", "Operator");
        }

        /// <summary>
        /// Returns the column it adds, so the caller can keep a reference; the header text is
        /// resolved once, here.
        /// </summary>
        private DataGridTextColumn AddColumn(string headerKey, string path)
        {
            DataGridTextColumn column = new DataGridTextColumn();
            column.Header = MultiLanguageHelper.GetMultiLanguage(headerKey, this);
            column.Binding = new Binding(path);
            Columns.Add(column);
            return column;
        }

        /// <summary>
        /// Holds no copy of its own: reading or setting it goes straight to the column's
        /// Visibility.
        /// </summary>
        public override Visibility AlarmLevelVisibility
        {
            get { return m_alarmLevelColumn.Visibility; }
            set { m_alarmLevelColumn.Visibility = value; }
        }

        public override Visibility AlarmClearTimeVisibility
        {
            get { return m_alarmClearTimeColumn.Visibility; }
            set { m_alarmClearTimeColumn.Visibility = value; }
        }

        /// <summary>
        /// A new, empty menu on each call, so right-clicking these rows offers no commands.
        /// </summary>
        public override ContextMenu GetContextMenu()
        {
            return new ContextMenu();
        }
    }
}
