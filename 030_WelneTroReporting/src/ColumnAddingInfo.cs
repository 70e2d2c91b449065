namespace WelneTro.Reporting
{
    /// <summary>
    /// Class containing information to add to a column in the report
    /// </summary>
    public class ColumnAddingInfo
    {
        /// <summary>
        /// Name of the column header to display in report.
        /// </summary>
        public string ColumnHeaderText { get; set; }

        /// <summary>
        /// Column name to display in report.
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// Column index to add in report.
        /// </summary>
        public int ColumnIndex { get; set; }

        /// <summary>
        /// Column width to add in report.
        /// </summary>
        public double ColumnWidth { get; set; }

        /// <summary>
        /// Column format to add in report.
        /// </summary>
        public string ColumnFormat { get; set; }

        /// <summary>
        /// Format of the tooltip to add to the report.
        /// </summary>
        public string ToolTipsFormat { get; set; }

        /// <summary>
        /// Name of the column used in the tooltip to the report.
        /// </summary>
        public string ToolTipsColumn { get; set; }

        /// <summary>
        /// True if links are added to the column.
        /// </summary>
        public bool IsLinked { get; set; }

        /// <summary>
        /// Name of the link column to add to the report.
        /// </summary>
        public string LinkedColumnName { get; set; }
    }
}
