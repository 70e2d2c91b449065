/*
 * Holds one alarm record as passed to the constructor and answers two status questions from bit
 * flags in WarningStatus. Identity fields have private setters and are fixed after construction,
 * while the grade, status, cancel and OK times and the user name can be changed later. Of the four
 * flag constants, only the cleared and confirmed bits are read here.
 */
using System;

namespace WelneTro.UiMessage
{
    /// <summary>
    /// 报警数据
    /// </summary>
    public class WarningDatum
    {
        #region define

        /// <summary>
        /// 报警状态:已清除
        /// </summary>
        private const int ALARM_STATUS_CLEARED = 1;

        /// <summary>
        /// 报警状态:已确认
        /// </summary>
        private const int ALARM_STATUS_CONFIRM = 2;

        /// <summary>
        /// 报警状态:历史报警
        /// </summary>
        private const int ALARM_STATUS_HISTORY = 4;

        /// <summary>
        /// 报警状态:已确认操作记录已写数据库
        /// </summary>
        private const int ALARM_STATUS_TLP_CONFIRME = 8;

        #endregion define

        /// <summary>
        /// Stores every argument as given, so expandLength is not checked against expand, and null
        /// strings or arrays stay null.
        /// </summary>
        public WarningDatum(int warningId,
            WelneTro.UiObject.UiClassID deviceType,
            int deviceId,
            uint warningTermId,
            uint warningGrade,
            int warningClassId,
            int warningStatus,
            DateTime warningCreateTime,
            string deviceName,
            string warningTermName,
            string warningClassName,
            string warningAddressName,
            int expandLength,
            byte[] expand,
            DateTime warningCancelTime,
            DateTime warningOKTime,
            string userName)
        {
            this.WarningId = warningId;
            this.DeviceType = deviceType;
            this.DeviceId = deviceId;
            this.WarningTermId = warningTermId;
            this.WarningGrade = warningGrade;
            this.WarningClassId = warningClassId;
            // The status is kept as a raw int, so any mix of flag bits is accepted.
            this.WarningStatus = warningStatus;
            this.WarningCreateTime = warningCreateTime;
            this.DeviceName = deviceName;
            this.WarningTermName = warningTermName;
            this.WarningClassName = warningClassName;
            this.WarningAddressName = warningAddressName;
            this.ExpandLength = expandLength;
            this.Expand = expand;
            this.WarningCancelTime = warningCancelTime;
            this.WarningOKTime = warningOKTime;
            this.UserName = userName;
        }

        public bool IsClear()
        {
            // Tests a single bit: status 3 makes both IsClear and IsConfirm true, status 2 makes
            // only IsConfirm true, and status 4 makes neither true.
            return ((this.WarningStatus & ALARM_STATUS_CLEARED) == ALARM_STATUS_CLEARED);
        }

        public bool IsConfirm()
        {
            // Other bits, such as the history flag, do not affect this result.
            return ((this.WarningStatus & ALARM_STATUS_CONFIRM) == ALARM_STATUS_CONFIRM);
        }

        public void AutoConfirmAlarm()
        {
        }

        /// <summary>
        /// 报警Id
        /// </summary>
        public int WarningId { get; private set; }
        /// <summary>
        /// 设备类型
        /// </summary>
        public WelneTro.UiObject.UiClassID DeviceType { get; private set; }

        /// <summary>
        /// 设备id
        /// </summary>
        public int DeviceId { get; private set; }

        /// <summary>
        /// 测点Id
        /// </summary>
        public uint WarningTermId { get; private set; }

        /// <summary>
        /// 报警等级
        /// </summary>
        public uint WarningGrade { get; set; }

        /// <summary>
        /// 报警类型Id
        /// </summary>
        public int WarningClassId { get; private set; }

        /// <summary>
        /// 报警状态
        /// </summary>
        public int WarningStatus { get; set; }

        /// <summary>
        /// 报警发生时间
        /// </summary>
        public DateTime WarningCreateTime { get; private set; }

        /// <summary>
        /// 报警消除时间
        /// </summary>
        public DateTime WarningCancelTime { get; set; }

        public DateTime WarningOKTime { get; set; }

        /// <summary>
        /// 报警确认人
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 电站设备名称（列表中的设备名称）
        /// </summary>
        public string DeviceName { get; private set; }

        /// <summary>
        /// 电站设备测点名称（列表中的测点名称）
        /// </summary>
        public string WarningTermName { get; private set; }

        /// <summary>
        /// 报警类型名称（列表中的报警类型）
        /// </summary>
        public string WarningClassName { get; private set; }

        /// <summary>
        /// 挂接设备名称
        /// </summary>
        public string WarningAddressName { get; private set; }

        /// <summary>
        /// 声音报警
        /// </summary>
        public int ExpandLength { get; private set; }

        /// <summary>
        /// 保留字段
        /// </summary>
        public byte[] Expand { get; private set; }
    }
}
