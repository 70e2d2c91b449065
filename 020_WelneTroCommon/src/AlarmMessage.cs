namespace WelneTro.Common
{
    /// <summary>
    /// 外观告警级别
    /// </summary>
    public enum AlarmLevel
    {
        Level0 = 0,
        Level1 = 1,
        Level2 = 2,
        Level3 = 3,
        /// <summary>
        /// Set to int.MaxValue so it sorts after every real level.
        /// </summary>
        LevelUnkown = 0x7FFFFFFF
    }

    

    /// <summary>
    /// 外观告警状态
    /// </summary>
    public enum UiNameObjectStatusIndex
    {
        /// <summary>
        /// 未知错误
        /// </summary>
        UnknowError = -1,
        /// <summary>
        /// 正常
        /// </summary>
        Normal = 0,
        /// <summary>
        /// 一般告警
        /// </summary>
        NormalAlarm = 1,
        /// <summary>
        /// 重要告警
        /// </summary>
        ImportantAlarm = 2,
        /// <summary>
        /// 紧急告警
        /// </summary>
        UrgentAlarm = 3,
        /// <summary>
        /// 离线
        /// </summary>
        Offline = 4,
        /// <summary>
        /// 类型错误
        /// </summary>
        TypeError = 5,
        /// <summary>
        /// 开门
        /// </summary>
        OpenDoor = 1000,
        /// <summary>
        /// 关门
        /// </summary>
        CloseDoor = 1001,
    }
}
