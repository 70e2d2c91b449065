using System.Data;

namespace WelneTro.Reporting
{
    /// <summary>
    /// Cell information occurring during report rendering.
    /// </summary>
    public class ReportDataRenderingEventArgs : System.EventArgs
    {
        /// <summary>
        /// Column index of the cell being rendered.
        /// </summary>
        public int ColumnIndex { get; private set; }

        /// <summary>
        /// Row index of the cell being rendered.
        /// </summary>
        public int RowIndex { get; private set; }

        /// <summary>
        /// Row data of the cell being rendered.
        /// </summary>
        public DataRow RowData { get; private set; }

        /// <summary>
        /// The data of the cell being rendered.
        /// </summary>
        public object CellData { get; private set; }

        /// <summary>
        /// The cell being rendered.
        /// </summary>
        public object Cell { get; set; }

        /// <summary>
        /// Internal so that only this assembly raises rendering events; handlers can read the row
        /// and cell data but can only replace Cell, the one property with a public setter.
        /// </summary>
        internal ReportDataRenderingEventArgs(int columnIndex, int rowIndex, DataRow rowData, object cellData, object cell)
        {
            ColumnIndex = columnIndex;
            RowIndex = rowIndex;
            RowData = rowData;
            CellData = cellData;
            // Cell is passed in and stored as-is, so a handler that assigns Cell changes what the
            // caller reads back after the event.
            Cell = cell;
        }
    }
}
