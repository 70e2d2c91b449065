/*
 * Shows a history report of point values in a popup dialog. Once the window loads, it points the
 * viewer at the PointValueInfo.mrt template under the application path, binds ReportDataSource and
 * the two date texts, applies the report order and previews it.
 */
using System.Data;
using WelneTro.Services;
using VCom.Windows;

namespace WelneTro.Reporting.Reports
{
    /// <summary>
    ///报表显示历史点数据
    /// </summary>
    public partial class PointValueInfoReport : BasePopupDialog
    {
        /// <summary>
        /// 页面开始日期
        /// </summary>
        public string DateFrom { get; set; }

        /// <summary>
        /// 页面结束时间
        /// </summary>
        public string DateTo { get; set; }

        /// <summary>
        /// 报表内容数据源，包括数据源及报表中的列名
        /// 在报表模板中会根据数据源中的Name值自动获取对应Value值
        /// </summary>
        public DataSet ReportDataSource { get; set; }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public PointValueInfoReport()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Window loaded
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The properties are only read here, so callers must set them before the window loads.
            this.ShowReport();
        }

        /// <summary>
        ///显示报表
        /// </summary>
        private void ShowReport()
        {
            this.rptViewer.ReportTempltePath = UiServices.Path.AppPath + @"Reports\PointValueInfo.mrt";
            this.rptViewer.SetReportRecordDataList(this.ReportDataSource);
      
            // Dates are passed as plain text, exactly as given, into the template components
            // txtDateFrom and txtDateTo.
            this.rptViewer.SetComponentValue("txtDateFrom", DateFrom);
            this.rptViewer.SetComponentValue("txtDateTo", DateTo);
            OrderTypeHelper.SetReportOrder(this);
            this.rptViewer.PreviewReport();           
        }
    }
}
