using WelneTro.UiMessageID;

namespace WelneTro.Reporting.Reports
{
    /// <summary>
    /// Commands the reports send, under the names they use.
    /// </summary>
    public static class UiFunctionCode
    {
        /// <summary>
        /// Sub objects of an object, of the given classes.
        /// </summary>
        public const int GetDescendantObject = UiMsgID.MSG_0x00000009;

        /// <summary>
        /// A value of each of a list of device points, answered as a list of 32-bit values.
        /// </summary>
        public const int GetSpecialClassDevicePointField32BitRgbValue = UiMsgID.MSG_0x00020013;
    }

    public enum MessageBagType
    {
        /// <summary>
        /// Sub objects of an object, of the given classes.
        /// </summary>
        OBJECT_LIST = UiMsgID.MSG_0x00000008,
    }

    public enum NetMessageIndex
    {
        /// <summary>
        /// A SQL query; the answer's table is MessageData[3].
        /// </summary>
        MSG_LocalServer_DynamicSQL_ReadReq = UiMsgID.MSG_0x00080001,
    }
}

namespace WelneTro.Reporting.Reports
{
    /// <summary>
    /// Kind of alarm report, which picks its template.
    /// </summary>
    public enum AlarmReportType
    {
        AlarmReportType_Normal,
        AlarmReportType_SystemAlarmReport,
        AlarmReportType_StatisticalReport,
    }
}

namespace WelneTro.Reporting.Reports
{
    /// <summary>
    /// Order of the device points a sub-object request returns.
    /// </summary>
    public enum UiDevicePointSortType
    {
        IndexAsc,
    }
}
