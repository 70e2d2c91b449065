using WelneTro.Services;
using WelneTro.Utility.MultiLanguage;
using Stimulsoft.Report.Components.Table;

namespace WelneTro.Reporting
{
    public class ReportTitleHelper
    {
        /// <summary>
        /// Public static field with no locking; the last assignment wins process-wide.
        /// </summary>
        public static object s_informationCard;
    }
}
