using System;

namespace WelneTro.ReportManage
{
    /// <summary>
    /// Shared state of report management: the folder of its data files under the workstation's
    /// Config folder, and the view of the report area (0 cards, 1 list).
    /// </summary>
    public static class ReportManage
    {
        public const string FolderName = "ReportManage";

        private static int s_currentViewStatus;

        /// <summary>
        /// Called with the view to show; the report area adds its handler.
        /// </summary>
        public static Action<int> ReportViewChanged = status => s_currentViewStatus = status;

        /// <summary>
        /// Imports a *.data export; the report area adds its handler.
        /// </summary>
        public static Action ImportReportList;

        public static int GetCurrentViewStatus()
        {
            return s_currentViewStatus;
        }
    }
}
