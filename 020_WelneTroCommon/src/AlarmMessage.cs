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
        LevelUnkown = 0x7FFFFFFF,
        // Names that callers use for the levels above.
        AlarmLevel0 = Level0,
        AlarmLevel1 = Level1,
        AlarmLevel2 = Level2,
        AlarmLevel3 = Level3,
        A = Level0,
        B = Level1,
        C = Level2,
        D = Level3,
        Idle = Level0,
        Informational = Level1,
        Warning = Level2,
        Fault = Level3,
        None = Level0,
        Low = Level1,
        Medium = Level2,
        Severe = Level3,
        _Normal = Level0,
        _Level0 = Level1,
        _Level1 = Level2,
        _Level2 = Level3,
        Normal = Level1,
        Important = Level2,
        Urgent = Level3,
        DetailPrompt = Level0,
        CriticalErro = Level3,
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
        // Names that callers use for the states above.
        _Normal = Normal,
        _Alarm0 = NormalAlarm,
        _Alarm1 = ImportantAlarm,
        _Alarm2 = UrgentAlarm,
        // States that callers use and no member above stands for.
        /// <summary>
        /// 禁用
        /// </summary>
        _Disable = 6,
        /// <summary>
        /// 延时失效
        /// </summary>
        _DelayInvalid = 7,
        /// <summary>
        /// 根节点状态
        /// </summary>
        TheRootState = 8,
    }
}
