/*
 * Holds one log category entry: caption, class id, tag, child-search flag, condition value, title
 * and checked state, filled either from default XML or from a saved report template.
 */
using WelneTro.Services;
using WelneTro.Utility.MultiLanguage;

namespace WelneTro.Reporting.Reports
{
    /// <summary>
    /// 日志类的LogInfo的数据实体类
    /// </summary>
    public class LogInfo
    {
        public string Content { get; set; }

        public string ClassId { get; set; }

        public string Tag { get; set; }

        public bool IsSearchChild { get; set; }

        /// <summary>
        /// 类别条件值
        /// </summary>
        public string ConditionValue { get; set; }

        public bool IsChecked { get; set; }

        public string Title { get; set; }
    }
}
