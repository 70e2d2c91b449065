namespace WelneTro.Services
{
    /// <summary>
    /// 告警类型
    /// </summary>
    public static class AlarmDef
    {
        /// <summary>
        /// 门禁本地日志类告警 (WelneTro.Common.AlarmConditionId 0x8000000x)
        /// </summary>
        public enum ALARM_CLASS_6
        {
            /// <summary>
            /// 刷卡信息 (AlarmConditionId.PunchCard), 参数 4 为刷卡结果
            /// </summary>
            ALARM_CLASS_CARD_BRUSH_INFO = unchecked((int)0x80000006),
        }
    }
}
