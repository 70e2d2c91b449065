/*
 * Shows event records in an inner AlarmRecordGridView, which becomes both this view's Content and
 * its DataGridView. The inner grid's items are bound to this view's EventRecordCollection.
 * TryUpdateView accepts only EventRecord instances and adds or updates them in that collection.
 * The three punch-card columns are shown or hidden together, and they start hidden.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using WelneTro.Alarm.AlarmEventsList.Utility;
using WelneTro.Utility.MultiLanguage;

namespace WelneTro.Alarm.AlarmEventsList.ObjectGridViews
{
    /// <summary>
    /// Event tab: every event record, newest first; as a punch-card view it shows the card
    /// columns (person, reader, address) too.
    /// </summary>
    public class NormalEventGridView : EventGridView
    {
        /// <summary>
        /// The columns are added to this inner grid, not to the view itself.
        /// </summary>
        private AlarmRecordGridView m_gridView = new AlarmRecordGridView();
        /// <summary>
        /// Kept in an array so ShowAsPunchCardGridView can toggle all three in one loop.
        /// </summary>
        private DataGridTextColumn[] m_punchCardColumns;
        private bool m_showAsPunchCardGridView;

        public NormalEventGridView()
        {
            m_gridView.AutoGenerateColumns = false;
            m_gridView.IsReadOnly = true;
            AddColumn("NormalEventGridView.Time", "StartTime");
            AddColumn("NormalEventGridView.Class", "AlarmEventClassDesc");
            AddColumn("NormalEventGridView.Description", "Description");
            // These columns sit between the description and the server column, because AddColumn
            // appends in call order.
            m_punchCardColumns = new DataGridTextColumn[]
            {
                AddColumn("NormalEventGridView.PersonName", "PersonName"),
                AddColumn("NormalEventGridView.CashReadType", "CashReadType"),
                AddColumn("NormalEventGridView.CardEventAddress", "CardEventAddress"),
            };
            AddColumn("NormalEventGridView.Server", "CardServerAddress");
            // This must run after m_punchCardColumns is assigned, since the setter loops over that
            // array.
            ShowAsPunchCardGridView = false;

            // The binding's source is this view, so the inner grid follows whatever
            // EventRecordCollection holds.
            Binding binding = new Binding("EventRecordCollection");
            binding.Source = this;
            m_gridView.SetBinding(ItemsControl.ItemsSourceProperty, binding);
            DataGridView = m_gridView;
            Content = m_gridView;
        }

        private DataGridTextColumn AddColumn(string headerKey, string path)
        {
            DataGridTextColumn column = new DataGridTextColumn();
            column.Header = MultiLanguageHelper.GetMultiLanguage(headerKey, this);
            column.Binding = new Binding(path);
            m_gridView.Columns.Add(column);
            return column;
        }

        public bool ShowAsPunchCardGridView
        {
            get { return m_showAsPunchCardGridView; }
            set
            {
                m_showAsPunchCardGridView = value;
                foreach (DataGridTextColumn column in m_punchCardColumns)
                {
                    // Collapsed columns take no width, so the remaining columns close up.
                    column.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        protected override bool ShouldProcessingCore(AlarmEventRecord alarmEventRecord)
        {
            // A plain type test: only EventRecord passes, and a null record gives false.
            return alarmEventRecord is EventRecord;
        }

        /// <summary>
        /// The record is added or updated only when ShouldProcessing accepts it; otherwise the view
        /// is left unchanged.
        /// </summary>
        public override void TryUpdateView(EventRecord eventRecord)
        {
            if (ShouldProcessing(eventRecord))
            {
                AddOrUpdateEventRecord(eventRecord);
            }
        }
    }
}
