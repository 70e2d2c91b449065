using System;

namespace WelneTro.ReportManage
{
    /// <summary>
    /// 报表导出实体
    /// </summary>
    [Serializable]
    public class ReportExportEntity
    {
        /// <summary>
        /// 导出报表的工作站类型
        /// </summary>
        public string ExportWorkStationType { get; set; }

        /// <summary>
        /// 导出报表的类型
        /// </summary>
        public string ExportReportTypeKey { get; set; }

        /// <summary>
        /// 报表模板内容
        /// </summary>
        public string ReportTemplateContent { get; set; }

        /// <summary>
        /// If护符键名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// If护符键名称
        /// </summary>
        public string LibraryName { get; set; }

        /// <summary>
        /// If护符 报表项名称
        /// </summary>
        public string ReportKey { get; set; }

        /// <summary>
        /// If护符 报表项名称
        /// </summary>
        public string ReportName { get; set; }

        /// <summary>
        /// If护符 报表项标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// If护符 父项的键名称 
        /// </summary>
        public string ParentLibraryName { get; set; }

        /// <summary>
        /// If护符 模板路径
        /// </summary>
        public string TemplatePath { get; set; }

        /// <summary>
        /// If护符 图片URL
        /// </summary>
        public string ImageURL { get; set; }

        /// <summary>
        /// If护符 报表描述
        /// </summary>
        public string Description { get; set; }
    }
}
