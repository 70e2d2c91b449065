namespace WelneTro.Reporting.Reports
{
    /// <summary>
    /// SQL text helpers of the reports.
    /// </summary>
    public static class OfficialVersionHelper
    {
        /// <summary>
        /// A time "yyyy-MM-dd HH:mm:ss" as a T-SQL literal: '2024-01-01 00:00:00'.
        /// </summary>
        public static string ParepairTime(string time)
        {
            return "'" + time.Replace("'", "''") + "'";
        }
    }
}
