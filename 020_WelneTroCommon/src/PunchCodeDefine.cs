/*
 * Numeric codes for door access alarm conditions and event logs, plus reader numbering for one-way
 * and two-way doors. AlarmConditionId keeps a group prefix in the high byte and an index in the
 * low bits, so value & 0xFF000000 yields the group; for example 0x90000002 gives 0x90000000 and
 * 0x01000003 gives 0x01000000, while codes 1 to 5 give 0. The enum is based on uint because the
 * log prefixes lie above int.MaxValue: 0x80000001 is 2147483649, while int.MaxValue is 2147483647.
 */
namespace WelneTro.Common
{
    /// <summary>
    /// 门禁模块报警条件ID常量
    /// </summary>
    public enum AlarmConditionId : uint
    {
        /// <summary>
        /// No other member shares 0, so 0 only ever names this member.
        /// </summary>
        AlarmAll = 0,
        //监控模块告警 
        ALARM_DEVICE_ERROR = 1,
        /// <summary>
        /// Codes 1 to 5 leave the high byte clear, which keeps them apart from every prefixed range
        /// below.
        /// </summary>
        ALARM_PERSONNEL_MORE = 2,
        ALARM_PERSONNEL_ERROR = 3,
        ALARM_PATRAL_EVENT = 4,
        ALARM_DEVICE_OFFLINE = 5,

        //监控模块告警(门禁设备)
        ALARM_PERSON_GROUP_MORE = 0x01000002,
        /// <summary>
        /// This range has no member for 0x01000001, so casting that number gives an unnamed value.
        /// </summary>
        ALARM_AREA_MORE = 0x01000003,
        ALARM_AREA_GROUP_MORE = 0x01000004,
        ALARM_SCHEME_TABLE_MORE = 0x01000005,
        ALARM_PERSONEL_AREA_SCHEME_MORE = 0x01000006,
        ALARM_LINKAGE_MORE = 0x01000007,
        ALARM_SCHEDULE_MORE = 0x01000008,
        ALARM_CARD_PERSON_MORE = 0x01000009,


        //门本地系统日志
        ButtonDown = 0x80000001,        //开门按钮按下
        /// <summary>
        /// Each code is 0x80000000 plus an event number, e.g. ButtonDown is 0x80000000 | 1.
        /// </summary>
        DoorMagnetOpen = 0x80000002,    //打开门磁(开门器开门)
        DoorMagnetColse = 0x80000003,   //关闭门磁（关门器关门）
        DoorLockOpen = 0x80000004,      //打开门锁
        DoorLockClose = 0x80000005,     //关闭门锁
        PunchCard = 0x80000006,         //刷卡
        /// <summary>
        /// Shares its value with PunchCard, so ToString or Enum.GetName on 0x80000006 may return
        /// either name.
        /// </summary>
        AlarmConditionPunchCard = PunchCard,
        PasswordInput = 0x80000007,     //密码输入
        /// <summary>
        /// 阻塞开门
        /// </summary>
        ForceOpen = 0x80000008,    
        /// <summary>
        /// 阻塞关门
        /// </summary>
        ForceClose = 0x80000009,
        /// <summary>
        /// 解除阻塞
        /// </summary>
        CancelForceClose = 0x8000000A,  //解除阻塞
        /// <summary>
        /// 开门速度超时
        /// </summary>
        EVENT_INDEX_MIN11 = 0x8000000B,
        /// <summary>
        /// 授权失败
        /// </summary>
        EVENT_INDEX_MIN12 = 0x8000000C,
        /// <summary>
        /// 密码错误
        /// </summary>
        EVENT_INDEX_MIN13 = 0x8000000D,
        /// <summary>
        /// 远程开门
        /// </summary>
        EVENT_INDEX_MIN14 = 0x8000000E,
        /// <summary>
        /// 解除首卡常开
        /// </summary>
        EVENT_INDEX_MIN16 = 0x80000010,
        /// <summary>
        /// No member has 0x8000000F, so the names jump from MIN14 to MIN16; the number in each name
        /// equals the low bits, e.g. MIN17 is 0x11, which is 17.
        /// </summary>
        EVENT_INDEX_MIN17 = 0x80000011,
        EVENT_INDEX_MIN18 = 0x80000012,
        EVENT_INDEX_MIN19 = 0x80000013,
        EVENT_INDEX_MIN20 = 0x80000014,
        EVENT_INDEX_MIN21 = 0x80000015,
        EVENT_INDEX_MIN22 = 0x80000016,
        EVENT_INDEX_MIN23 = 0x80000017,
        EVENT_INDEX_MIN24 = 0x80000018,
        EVENT_INDEX_MIN25 = 0x80000019,
        EVENT_INDEX_MIN26 = 0x8000001A,
        EVENT_INDEX_MIN27 = 0x8000001B,
        EVENT_INDEX_MIN28 = 0x8000001C,
        EVENT_INDEX_MIN29 = 0x8000001D,
        EVENT_INDEX_MIN30 = 0x8000001E,
        EVENT_INDEX_MIN31 = 0x8000001F,
        EVENT_INDEX_MIN32 = 0x80000020,
        EVENT_INDEX_MIN33 = 0x80000021,
        EVENT_INDEX_MIN34 = 0x80000022,
        EVENT_INDEX_MIN35 = 0x80000023,
        EVENT_INDEX_MIN36 = 0x80000024,
        EVENT_INDEX_MIN37 = 0x80000025,
        EVENT_INDEX_MIN38 = 0x80000026,
        EVENT_INDEX_MIN39 = 0x80000027,
        EVENT_INDEX_MIN40 = 0x80000028,
        EVENT_INDEX_MIN41 = 0x80000029,
        EVENT_INDEX_MIN42 = 0x8000002A,

        //门告警日志
        ViolenceEnter = 0x90000001,
        /// <summary>
        /// Door alarm codes use the 0x90000000 prefix and count up from 1 in the low bits, as the
        /// local log codes do.
        /// </summary>
        DoorOpenOverTime = 0x90000002,
        ThreatenOpenDoor = 0x90000003,
        CaseBroken = 0x90000004,
        CaseStolen = 0x90000005,
        ButtonShortCircuit = 0x90000006,
        ButtonBreakCircuit = 0x90000007,
        DeviceOffLine = 0x90000008,
        SpaceBaseSoftReturnBack = 0x90000009,
        TimeBaseSoftReturnBack = 0x9000000A,
        FireAlarm = 0x9000000B,
        HelpDI1Alarm = 0x9000000C,
        HelpDI2Alarm = 0x9000000D,
        HelpDI3Alarm = 0x9000000E,
        HelpDI4Alarm = 0x9000000F,
        /// <summary>
        /// The hex text inside these names differs from the value by 0x80000000, e.g. the name
        /// shows 0x10000010 while the value is 0x90000010; Enum.Parse on the name returns the
        /// value.
        /// </summary>
        EVENT_INDEX_MIN0x10000010 = 0x90000010,
        EVENT_INDEX_MIN0x10000011 = 0x90000011,
        EVENT_INDEX_MIN0x10000012 = 0x90000012,
        EVENT_INDEX_MIN0x10000013 = 0x90000013,
        EVENT_INDEX_MIN0x10000014 = 0x90000014,
        EVENT_INDEX_MIN0x10000015 = 0x90000015,
        EVENT_INDEX_MIN0x10000016 = 0x90000016,
        EVENT_INDEX_MIN0x10000017 = 0x90000017,
        EVENT_INDEX_MIN0x10000018 = 0x90000018,
        EVENT_INDEX_MIN0x10000019 = 0x90000019,
        EVENT_INDEX_MIN0x1000001A = 0x9000001A,
        EVENT_INDEX_MIN0x1000001B = 0x9000001B,
        EVENT_INDEX_MIN0x1000001C = 0x9000001C,
        EVENT_INDEX_MIN0x1000001D = 0x9000001D,
        EVENT_INDEX_MIN0x1000001E = 0x9000001E,
        EVENT_INDEX_MIN0x1000001F = 0x9000001F,
        EVENT_INDEX_MIN0x10000020 = 0x90000020,
        EVENT_INDEX_MIN0x10000021 = 0x90000021,
        EVENT_INDEX_MIN0x10000022 = 0x90000022,
        EVENT_INDEX_MIN0x10000023 = 0x90000023,
        EVENT_INDEX_MIN0x10000024 = 0x90000024,
        EVENT_INDEX_MIN0x10000025 = 0x90000025,
        EVENT_INDEX_MIN0x10000026 = 0x90000026,
        EVENT_INDEX_MIN0x10000027 = 0x90000027,
        EVENT_INDEX_MIN0x10000028 = 0x90000028,
        EVENT_INDEX_MIN0x10000029 = 0x90000029,
        EVENT_INDEX_MIN0x1000002A = 0x9000002A,
        EVENT_INDEX_MIN0x1000002B = 0x9000002B,
        EVENT_INDEX_MIN0x1000002C = 0x9000002C,
        EVENT_INDEX_MIN0x1000002D = 0x9000002D,
        EVENT_INDEX_MIN0x1000002E = 0x9000002E,
        EVENT_INDEX_MIN0x1000002F = 0x9000002F,
        EVENT_INDEX_MIN0x10000030 = 0x90000030,
        EVENT_INDEX_MIN0x10000031 = 0x90000031,
        EVENT_INDEX_MIN0x10000032 = 0x90000032,
        EVENT_INDEX_MIN0x10000033 = 0x90000033,
        /// <summary>
        /// 0x90000034 to 0x90000036 have no member, so casting them gives unnamed values whose
        /// ToString is the bare number.
        /// </summary>
        EVENT_INDEX_MIN0x10000037 = 0x90000037,
        EVENT_INDEX_MIN0x10000038 = 0x90000038,
        EVENT_INDEX_MIN0x10000039 = 0x90000039,
        EVENT_INDEX_MIN0x1000003A = 0x9000003A,

        /// <summary>
        /// Sits alone under its own 0x91000000 prefix, separate from the 0x90000000 door alarm
        /// codes.
        /// </summary>
        EVENT_INDEX_MIN0x11000000 = 0x91000000,
        
    }

    /// <summary>
    /// 普通门读卡器类型
    /// </summary>
    public enum NormalDoorReaderType
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 has no name.
        /// </summary>
        EnterReader = 1,
        LeaveReader = 2
    }

    /// <summary>
    /// 双向门读卡器类型
    /// </summary>
    public enum TwoPassDoorReaderType
    {
        /// <summary>
        /// A-side readers take 1 and 2 and B-side readers 3 and 4; subtracting 2 from a B value
        /// gives the NormalDoorReaderType value with the same direction name, e.g. BLeaveReader 4
        /// becomes 2, LeaveReader.
        /// </summary>
        AEnterReader = 1,
        ALeaveReader = 2,
        BEnterReader = 3,
        BLeaveReader = 4
    }

}
