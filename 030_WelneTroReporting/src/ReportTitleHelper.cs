/*
 * Holds one public static object field with no logic around it.
 */
using WelneTro.Services;
using WelneTro.Utility.MultiLanguage;

namespace WelneTro.Reporting
{
    public class ReportTitleHelper
    {
        /// <summary>
        /// Starts as null until some code assigns it.
        /// </summary>
        public static object s_informationCard;
    }
}
