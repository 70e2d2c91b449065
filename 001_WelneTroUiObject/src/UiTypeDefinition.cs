/*
 * Shared numeric vocabulary for workstations, servers and devices, plus the structs that describe
 * media playlists. Most of the enums carry fixed integer codes, so a value keeps its meaning only
 * while its number stays unchanged; renaming a member is harmless, but renumbering one changes
 * what it stands for. Several enums give a second name to an existing value, and some are bit sets
 * meant to be combined with OR. The playlist structs nest inside each other, running from date
 * type to screen format to split screen to play time. Two small structs with a fixed sequential
 * layout hold the time and date fields that the playlist structs use.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace WelneTro.UiObject
{
    /// <summary>
    /// Each workstation or server kind maps to a fixed code. The standalone kinds use 0x00000001,
    /// 0x10000000 and 0x10000001, and the assist servers sit in the 0x0001xxxx range.
    /// </summary>
    public enum WorkStationType
    {
        MonitoringWorkStation = 0x00000001,
        SubServer = 0x10000000,
        TopServer = 0x10000001,
        DvrServerAssistServer = 0x00010001,
        MediaServerAssistServer = 0x00010002,
        MediaPlayerMachineAssistServer = 0x00010003,
        PhoneServerAssistServer = 0x00010004,
        SMSServerServer = 0x00010005,
        AlarmNotifyServer = 0x00010006,
        PatrolServer = 0x00010007,
        AttendanceServer = 0x00010008,
        IPTalkServer = 0x00010009,
        FaceRecognitionServer = 0x0001000A,
        MobilePhoneServices = 0x0001000B,
        StreamingMediaStorageServer = 0x0001000C,
        StreamingMediaServer = 0x0001000D,
        InformationServer = 0x0001000E,
        InformationScreen = 0x0001000F,
        SchedulerVehicleIdentification = 0x00010010,
        EmailServer = 0x00010011,
        VehicleMonitoringAssistServer = 0x00010012,
        WebSever = 0x00010013,
        /// <summary>
        /// This block runs from 0x0001AAA0 to 0x0001AAAB but is declared in a mixed order. Look up
        /// a code by its value, not by where it sits in the list.
        /// </summary>
        DeviceCollectServerAssistServer = 0x0001AAA7,
        SNMPServerAssistServer = 0x0001AAA6,
        SWTConsumptionAssistServer = 0x0001AAA5,
        VehicleIdentificationAssistServer = 0x0001AAA4,
        EmersonDataInteractiveAssistServer = 0x0001AAA3,
        OffPatrolServer = 0x0001AAA2,
        FaceRecBLTServer = 0x0001AAA1,
        GPRSAttendanceServer = 0x0001AAA0,
        JWTConnectionServer = 0x0001AAAA,
        PostAndTelecommunicationsServer = 0x0001AAA9,
        PSBMediaInfoServer = 0x0001AAA8,
        ModbusCollectServerAssistServer = 0x0001AAAB,
        /// <summary>
        /// TemporaryDevice and Server are extra names for existing values: TemporaryDevice is
        /// 0x0001AAAB and Server is 0x10000000. Because the values are shared, Enum.ToString on
        /// such a value may return either of its names.
        /// </summary>
        TemporaryDevice = ModbusCollectServerAssistServer,
        Server = SubServer,
    }

    /// <summary>
    /// Each member after Normal adds one to the member before it. Normal is 1, OpenDoorMode is 2,
    /// and so on down to AlarmBlocked at 11. Inserting a member in the middle shifts every value
    /// after it.
    /// </summary>
    public enum SchemeTableType
    {
        Normal = 0x0000000000000001,//常规用户
        OpenDoorMode = (Normal + 1),//按钮开门常性用户
        PhoneAuth = (OpenDoorMode + 1),//电话授权开门常性用户
        AlarmConfirmCombination = (PhoneAuth + 1),//报警解除组合
        RemoteConfirmCombination = (AlarmConfirmCombination + 1),//远程报警解除组合
        PlanAndTask = (RemoteConfirmCombination + 1),//预案和任务
        DeployAlarm = (PlanAndTask + 1),//布防模式
        VideoRecord = (DeployAlarm + 1),//录象时间
        PassThoungh = (VideoRecord + 1),//双按开门
        ChargeMethod = (PassThoungh + 1),//门禁计费方式
        AlarmBlocked = (ChargeMethod + 1),//报警屏蔽
    }

    /// <summary>
    /// Each assist-server action enum uses its own hex block. DVR actions are 0x600x, media 0x700x,
    /// phone 0x800x and SMS 0x9001. Email, Modbus collect, face recognition, vehicle, SWT, JWT and
    /// information actions use 0x13xxx and 0x12xxx blocks that don't overlap, so a code from these
    /// enums identifies its action without naming the enum.
    /// </summary>
    public enum DVRAssistantServerAction
    {
        DvrserverCaptureImage = 0X6001,
        DvrserverCaptureVideo = 0X6002,
        DvrserverCheckTime = 0X6003,
    }
    public enum MediaAssistantServerAction
    {
        MediaServerDownloadPlaylist = 0x7001,
        MediaServerDownloadTitle = 0x7002,
        MediaServerDownloadFilegroup = 0x7003,
    }
    /// <summary>
    /// Top level of the playlist tree. Each date type holds screen formats, each format holds split
    /// screens, and each split screen holds play times. The arrays are null in a
    /// default-constructed struct, so check them for null before walking the tree.
    /// </summary>
    public struct MediaPlayDateType
    {
        public int DateType;                                    //日期类型
        public string DateTypeName;                             //日期类型名称
        public MediaPlayListScreenFormat[] ScreenFormatList;    //屏幕画面组合列表
    }
    public struct MediaPlayListScreenFormat
    {
        public int ScreenFormat;                                //画面组合类型
        /// <summary>
        /// Time window for this screen format, held as hour and minute bytes.
        /// </summary>
        public MediaTimeSpan MTimeSpan;                         //时间段
        public MediaPlayListSplitScreen[] SplitScreenList;      //屏幕分割列表
    }
    public struct MediaPlayListSplitScreen
    {
        public int ScreenIndex;                                 //屏幕索引
        public MediaPlayListPlayTime[] PlayTimeList;            //播放时间列表
    }
    public struct MediaPlayListPlayTime
    {
        public int FileGroup;                                   //文件组索引
        public MediaTimeSpan MTimeSpan;                         //时间段
        /// <summary>
        /// These dictionaries are reference types inside a struct. Copying a MediaPlayListPlayTime
        /// copies only the references, so both copies read and write the same dictionaries. In a
        /// default value all four fields are null.
        /// </summary>
        public Dictionary<int, int> PlayCount;                  //文件播放次数
        public Dictionary<int, int> PlayTimeLength;             //每个文件的播放时长
        public Dictionary<int, DateTime> FilePlayStartTime;     //文件播放开始时间
        public Dictionary<int, DateTime> FilePlayEndTime;       //文件播放结束时间
    }
    /// <summary>
    /// Four byte fields fill only 4 bytes, but Size = 8 makes the marshaled size 8 bytes. The last
    /// 4 bytes are padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8, CharSet = CharSet.Auto)]
    public struct MediaTimeSpan
    {
        public byte StartHour;
        public byte StartMinute;
        public byte EndHour;
        public byte EndMinute;
    }

    /// <summary>
    /// Year takes offsets 0 to 3, Month is at 4, Day at 5 and Reserved at 6 to 7. The fields add up
    /// to exactly the declared size of 8 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8, CharSet = CharSet.Auto)]
    public struct MediaDate
    {
        public int Year;
        public byte Month;
        public byte Day;
        public Int16 Reserved;
    }
    public enum PhoneAssistantServerAction
    {
        PhoneServerCall = 0x8001,
        PhoneServerVoice = 0x8002,
    }
    /// <summary>
    /// The server codes follow the 0x125xx pattern. For each name, the last digit matches the last
    /// digit of the same name in FaceRecognitionDeviceAction: AddFaceData ends in 1 in both, and
    /// CheckTime ends in 7 in both.
    /// </summary>
    public enum FaceRecognitionServerAction
    {
        AddFaceData = 0x12501,
        DelFaceData = 0x12502,
        RemoteCollection = 0x12504,
        DownAllFaceData = 0x12505,
        DelAllFaceData = 0x12506,
        /// <summary>
        /// Format is declared after DelAllFaceData, but its value 0x12503 falls between DelFaceData
        /// and RemoteCollection.
        /// </summary>
        Format = 0x12503,
        CheckTime = 0x12507,
    }
    public enum InformationServerAction
    {
        NotifyScreenInformation = 0X12901,
    }
    public enum JWTConnectionServerAction
    {
        Visitor_Register = 0x12801,
    }
    public enum VehicleIdentificationServerAction
    {
        CarRecognition = 0x12607,
        CarRecognitionDontValidation = 0x12608,
    }
    /// <summary>
    /// 考勤服务器助手动作: 目前没有动作码
    /// </summary>
    public enum AttendanceServerAction
    {
    }
    public enum EmailAssistantServerAction
    {
        EmailServerSendEmail = 0x13001,
    }

    /// <summary>
    /// The device-side face actions are numbered 0x12001 to 0x12007 in declaration order.
    /// </summary>
    public enum FaceRecognitionDeviceAction
    {
        AddFaceData = 0x12001,
        DelFaceData = 0x12002,
        Format = 0x12003,
        RemoteCollection = 0x12004,
        DownAllFaceData = 0x12005,
        DelAllFaceData = 0x12006,
        CheckTime = 0x12007,
    }
    public enum ModbusCollectAssistantServerAction
    {
        /// <summary>
        /// Modbus actions on the assist server use 0x1330x, while the single device-side point-set
        /// action uses 0x13201.
        /// </summary>
        ModbusCollectDevicePointSet = 0x13301,
        ModbusCollectStopCollect = 0x13302,
        ModbusCollectSearchDevice = 0x13303,
    }
    public enum ModbusDeviceAction
    {
        ModbusDeviceDevicePointSet = 0x13201,
    }
    /// <summary>
    /// Codes are grouped by magnitude. TYPE1 categories take 1 to 3, TYPE2 operations range from
    /// 0x10 to 0x2B0, and TYPE3 warnings and errors start at 0x1000, with the database error at
    /// 0x11000.
    /// </summary>
    public enum LogType
    {
        //信息类
        TYPE1_LOGTYPEINFORMATION = 0x00000001,
        //安全类
        TYPE1_LOGTYPESAFE = 0x00000002,
        //系统类
        TYPE1_LOGTYPSYSTEM = 0x00000003,

        //增加对象权限
        TYPE2_LOGTYPEADDOBJECT = 0x00000010,
        //删除对象权限
        TYPE2_LOGTYPEDELETEOBJECT = 0x00000020,
        //修改对象权限
        TYPE2_LOGTYPEALTEROBJECT = 0x00000030,
        //创建对象权限
        TYPE2_LOGTYPECREATEOBJECT = 0x00000040,
        //驱动控制权限
        TYPE2_LOGTYPEDRIVCECTRL = 0x00000060,

        //登录权限
        TYPE2_LOGTYPELOGIN = 0x00000070,
        //修改登录口令权限
        TYPE2_LOGLOGINCHANGEPASSWORD = 0x00000080,
        //删除对象权限
        TYPE2_LOGTYPEREMOVEOBJECT = 0x00000110,
        //退出登录
        TYPE2_LOGTYPELOGOUT = 0x00000120,
        //移动对象
        TYPE2_MOVEOBJECT = 0X00000130,
        //添加卡
        TYPE2_LOGTYPEADDCARD = 0x00000170,
        //删除卡
        TYPE2_LOGTYPEDELCARD = 0x00000180,
        //修改卡
        TYPE2_LOGTYPECHANGECARD = 0x00000190,
        //挂失卡
        TYPE2_LOGTYPELOSSCARD = 0x00000210,
        //解失卡
        TYPE2_LOGTYPEUNLOSSCARD = 0x00000220,
        //补办卡
        TYPE2_LOGTYPEREPAIRCARD = 0x00000230,
        //退出服务
        TYPE2_LOGTYPEEXITSERVER = 0x00000200,
        //导入人员
        TYPE2_LOGTYPEPERSONIMPORT = 0x00000240,
        //导出人员 
        TYPE2_LOGTYPEPERSONEXPORT = 0x00000250,
        //报表另存
        TYPE2_LOGTYPEREPORTSAVEAS = 0x00000260,
        //报表打印
        TYPE2_LOGTYPEREPORTPRINT = 0x00000270,
        //报表查询
        Type2_LogTypeReportSearch = 0x00000280,
        //查看对象
        Type2_LogTypeViewObject = 0x00000290,
        //授权记录
        Type2_LogTypeAuthorizatiOnrecord = 0x000002A0,
        //配置变更
        Type2_ConfigurationChanges = 0x000002B0,

        //错误类
        TYPE3_LOGWARNNINGOBJECTNOTFOUND = 0x00001000,
        TYPE3_LOGWARNNINGOBJECTNOPRIVILEGE = 0x00003000,
        TYPE3_LOGWARNNINGWORDSTART_NOPRIVILEGE = 0x00000200,
        TYPE3_LOGERRORLOGINNOTFOUND = 0x00004000,
        TYPE3_LOGWARNNINGERRPASSWORD = 0x00005000,
        TYPE3_LOGWARNNINGNOTLOGIN = 0x00006000,
        //数据库格式错误
        TYPE3_LOGDATABASEERROR = 0x00011000,

    }
    /// <summary>
    /// Values are distinct bits, so Download and Delete can be tested separately with a mask. Null
    /// is 0, which is also the default value.
    /// </summary>
    public enum UiAffirmedBit
    {
        /// <summary>空，默认显示</summary>
        Null = 0x00,
        /// <summary>已下载</summary>
        Download = 0x01,
        /// <summary>已删除【不显示】</summary>
        Delete = 0x02,
    }
    /// <summary>
    /// NoOne is 0, and DelCache and Only are separate bits, so they can be combined. For example,
    /// DelCache | Only is 3.
    /// </summary>
    public enum ExtDataMask
    {
        NoOne = 0x00000000,
        DelCache = 0x00000001,
        Only = 0x00000002,
    }
    public enum ExtDataType
    {
        HandoverType = 1,
    }
    public enum ExpenseType
    {
        /// <summary>
        /// All is -1, so it can't collide with a real expense kind like ParkCar (1) or Shopping
        /// (2). It can serve as a filter meaning "any".
        /// </summary>
        All = -1,
        ParkCar = 1,
        Shopping = 2,
    }
    public enum DTStringFormat
    {
        /// <summary>
        /// DateTime is 0, so it is the default format. The duration formats sit apart at 1000 to
        /// 1003.
        /// </summary>
        DateTime = 0,
        Time = 1000,
        TotalHours = 1001,
        TotalMinutes = 1002,
        TotalSeconds = 1003,
    }

    /// <summary>
    /// The Start and End pairs mark two adjacent ranges. GunAmmoExTypeEnd + 1 equals
    /// BankVaultExTypeStart, so a value such as 150000 falls only in the bank-vault range.
    /// </summary>
    public enum ShiftingType
    {
        GunAmmoExTypeStart = 1
        , GunAmmoExTypeEnd = 100000

        , BankVaultExTypeStart = 100001
        , BankVaultExTypeEnd = 200000
    }

    public enum UiUpLogType
    {
        LOG_TYPE_ALL = 0,
        LOG_TYPE_SIMPLE_COUNT = 1
    }

    /// <summary>
    /// The base properties are powers of two (1, 2, 4, 8, 0x10), so they can be OR'd together. For
    /// example, Zip | Request is 5. The enum has no Flags attribute, so ToString on a combined
    /// value like 5 returns the number rather than names.
    /// </summary>
    public enum MsgProperty
    {
        None = 0,
        Zip = 1,
        // Names that callers use for the members above.
        NORMAL = None,
        Normal = None,
        Null = None,
        _NULL = None,
        Default = None,
        Original = None,
        EncoderZip = Zip,
        // Properties that callers use and no member above stands for.
        FROM_WORK_STATION = 2,
        /// <summary>
        /// This is another name for FROM_WORK_STATION, which is 2.
        /// </summary>
        MSG_PROPERTY_SEND_WORKSTATION = FROM_WORK_STATION,
        Request = 4,
        Fast = 8,
        Reliable = 0x10,
    }

    public enum PhoneAlarmMode
    {
        /// <summary>
        /// None is 0, so a default PhoneAlarmMode means no notification is sent.
        /// </summary>
        None = 0,	//不通知
        Text = 1,	//文本通知
        Phone = 2	//语音通知
    }

    public enum PersonnelType
    {
        /// <summary>
        /// CivilServants is 0, so a default PersonnelType reads as CivilServants.
        /// </summary>
        CivilServants					=0x00000000,	        /* 行政人员 */
        Employees						=0x00000001,	        /* 职工 */
        HirePersonnel					=0x00000002,	        /* 聘用人员*/
        Clerk				            =0x00000003,	        /* 服务人员*/
    }
    public enum PoliticalStatus
    {
        /// <summary>
        /// Undefined is -1. No member is 0, so a default PoliticalStatus holds an unnamed value
        /// rather than Undefined.
        /// </summary>
        Undefined   =-1,	//未定义
        Crowd       =0x00000001,	//群众
        CCPMember                     =0x00000002,	//中共正式党员
        ProbationaryCCPMember         =0x00000003,	//中共预备党员
        LeagueMember                  =0x00000004,	//共青团员
        DemocraticParty               =0x00000005,	//民主党派
        NoDemocraticParty             =0x00000006,	//无党派民主人士
        Others                        =0x00000007	//其它
    }

    public enum EducationLevel
    {
        /// <summary>
        /// Unspecified is -1 while Doctor is 0. A default EducationLevel therefore reads as Doctor,
        /// not Unspecified, unless it is set explicitly.
        /// </summary>
        Unspecified                    =-1,               //未指定
        Doctor                          =0x00000000,	//博士
        GraduateStudent                 =0x00000001,	//硕士生
        College                         =0x00000002,	//大学本科
        JuniorCollege                   =0x00000003,	//大学专科
        TechnicalSecondarySchool        =0x00000004,	//中专
        SkillsSchool                    =0x00000005,	//技校
        SeniorHignSchool                =0x00000006,	//高中
        JuniorHignSchool                =0x00000007,	//初中
        PrimarySchool                   =0x00000008,	//小学
        Illiterate                      =0x00000009,	//文盲
        /// <summary>
        /// Master was appended as 0x0A after Illiterate. Numeric order does not follow the level
        /// order, so don't compare levels with &lt; or &gt;.
        /// </summary>
        Master                          =0x0000000A//研究生硕士（补充）
    }

    public enum ResidenceMode
    {
        /// <summary>
        /// Unspecified is 0 and therefore the default. Other jumps to 9, leaving 5 to 8 unused.
        /// </summary>
        Unspecified		                =0x00000000,	//未指定
        Single                          =0x00000001,	//单身
        Family                          =0x00000002,	//家庭
        Partener                        =0x00000003,	//同伴
        Collectivity                    =0x00000004,	//集体
        Other				                =0x00000009,	//其他
    }

    public enum ResidentialPass
    {
        /// <summary>
        /// No member is 0, so a default ResidentialPass holds an unnamed value.
        /// </summary>
        Service								=0x00000001,	//在役
        NotService							=0x00000002,	//不在役
        Others								=0x00000003,	//其他
    }

    public enum Gender
    {
        /// <summary>
        /// Male is 0, so a default Gender reads as Male. Unsure and Unspecified are separate
        /// values, 2 and 3.
        /// </summary>
        Male                            = 0x00000000,//男
        Female                          = 0x00000001,//女
        Unsure                          = 0x00000002,//不详
        Unspecified                     = 0x00000003 //未指定
    }
    public enum VisiteState
    {
        /// <summary>
        /// States run 0 to 2 in visit order. A default VisiteState is Register.
        /// </summary>
        Register = 0x00000000,
        Visiting = 0x00000001,
        Logouted = 0x00000002,
    }
    public enum PrintCardType : int
    {
        /// <summary>
        /// IDCard is 0 and therefore the default. Unkown is 6, the last value.
        /// </summary>
        IDCard = 0,
        ICCard = 1,
        CPUCard = 2,
        UserID = 3,
        RESIDENCE = 4,
        CantCopy_IC = 5,
        Unkown = 6
    }
    //国内的电表类型？
    public enum ElectricityType
    {
        /// <summary>
        /// The only member is 1, so a default ElectricityType holds the unnamed value 0.
        /// </summary>
        Ammeter = 1     //电表
    }

    public enum SMSAssistantServerAction
    {
        SMSServerSendSMS = 0x9001,	//发送短信
    }
    public enum GudiDisplayDirection
    {
        /// <summary>
        /// Directions run clockwise from North in steps of one, with None at 0. For example, East
        /// is 3, two steps past North.
        /// </summary>
        None = 0,       //无
        North = 1,      //上
        NorthEast = 2,  //右上
        East = 3,       //右
        SouthEast = 4,  //右下
        South = 5,      //下
        SouthWest = 6,  //左下
        West = 7,       //左
        NorthWest = 8     //左上
    };
    /// <summary>
    /// The download actions use 1001 to 1007 and 1013. The remaining members are small codes or sit
    /// near 0x1F4, and ActionCheckTime is 0x7D2.
    /// </summary>
    public enum DeviceAction
    {
        DownloadPersonnelInfomation=1001,
        DownloadPersonGroupInfomation=1002,
        DownloadAreaInfomation=1003,
        DownloadAreaGroupInfomation = 1004,
        DownloadAuthorizationInfomation = 1005,
        DownloadSchemeTableInfomation = 1006,
        DownloadFingerprintInfomation = 1007,   
        DownloadAllInfomation = 1013,
        //格式化
        FormatControlInfo=1,
        //校时
        ActionCheckTime=0X000007D2,
        //电话
        VoiceGSMActionPhone =5,
        //浮点数
        ActionSetFloat=0x000001f5,
        //变量型动作
        ActionNumberPoint = 0x000001f6,
        PointOutPutValue=0X000001F4,		//内码,设置开关量输出
        /// <summary>
        /// Both names reuse existing values: SET_COMMAND is 0x1F4 (500) and SET_COMMAND_BY_NUM is
        /// 0x1F6 (502). ActionSetFloat, at 0x1F5 (501), sits between them.
        /// </summary>
        DEVICE_ACTION_LOCAL_CMD_SET_COMMAND = PointOutPutValue,
        DEVICE_ACTION_LOCAL_CMD_SET_COMMAND_BY_NUM = ActionNumberPoint,
    };
    //设备属性
    public enum DeviceProperty
    {
        /// <summary>
        /// 总报警数
        /// </summary>
        TotalAlarmCount = 0x07000001,
        /// <summary>
        /// 未确认的报警数
        /// </summary>
        UnConfirmedAlarmCount = 0x07000002,
        /// <summary>
        /// 已确认的报警数
        /// </summary>
        ConfirmedAlarmCount = 0x07000003,
        /// <summary>
        /// 未确认未解除的报警数
        /// </summary>
        UrgentUnConfirmedUnClearedAlarmCount = 0x0700000c,
        /// <summary>
        /// 已确认未解除的报警数
        /// </summary>
        UrgentConfirmedUnClearedAlarmCount = 0x0700000d,
        /// <summary>
        /// 未确认已解除的报警数
        /// </summary>
        UrgentUnConfirmedClearedAlarmCount = 0x0700000e,
        /// <summary>
        /// 紧急报警总数
        /// </summary>
        UrgentTotalAlarmCount = 0x0700000f,

        /// <summary>
        /// 未确认未解除的报警数
        /// </summary>
        ImportantUnConfirmedUnClearedAlarmCount = 0x07000008,
        /// <summary>
        /// 已确认未解除的报警数
        /// </summary>
        ImportantConfirmedUnClearedAlarmCount = 0x07000009,
        /// <summary>
        /// 未确认已解除的报警数
        /// </summary>
        ImportantUnConfirmedClearedAlarmCount = 0x0700000a,
        /// <summary>
        /// 重要报警总数
        /// </summary>
        ImportantTotalAlarmCount = 0x0700000b,

        /// <summary>
        /// 未确认未解除的报警数
        /// </summary>
        NormalUnConfirmedUnClearedAlarmCount = 0x07000004,
        /// <summary>
        /// 已确认未解除的报警数
        /// </summary>
        NormalConfirmedUnClearedAlarmCount = 0x07000005,
        /// <summary>
        /// 未确认已解除的报警数
        /// </summary>
        NormalUnConfirmedClearedAlarmCount = 0x07000006,
        /// <summary>
        /// 普通报警总数
        /// </summary>
        NormalTotalAlarmCount = 0x07000007,
    };

    //门动作
    public enum DoorAction
    {
        /// <summary>
        /// Only DoorOpen has an explicit value. The rest count up from it: DoorClose is 2,
        /// DoorAutoManual 3, CtrlConfirm 8, DoorActionDoubleOpen 9 and DoorActionDoubleCancel 11.
        /// Inserting a member shifts every value after it.
        /// </summary>
        DoorOpen=0x00000001,
        DoorClose,
        DoorAutoManual,			//切换开关状态
        DoorChangeMode,			//控制器控制的门动作（auto,manual才能调该函数)
        DoorActionDispatchCard,		//调度卡动作
        DoorStopMove,		//停止开门动作
        DoorActionCTRLEquipment,		//控制协同控制
        CtrlConfirm,		//控制确认
        /* 双门控制 */
        DoorActionDoubleOpen,			//双门开
        DoorActionDoubleClose,			//双门关
        DoorActionDoubleCancel,  		//双门取消
        /// <summary>
        /// These two names reuse values instead of taking new ones. Door_DoorAutoControll is 3, the
        /// same as DoorAutoManual, and Door_ControlElecEquipment is 7, the same as
        /// DoorActionCTRLEquipment.
        /// </summary>
        Door_DoorAutoControll = DoorAutoManual,		//开、合关自动控制 (参数 1: 自动, 0: 手动)
        Door_ControlElecEquipment = DoorActionCTRLEquipment,	//开、合进出挡车器
    };

    public enum ConsumptionType
    {
        /// <summary>
        /// ConsumptionDefault is 0, so it is also the default value.
        /// </summary>
        ConsumptionDefault              = 0x00000000,   //默认消费
        ConsumptionParkCarForMonth      = 0x00000001,   //月租车消费
    };

    public enum DeviceParamType
    {
        /// <summary>
        /// Values are not in declaration order: Carpark is 0x1F and CarparkArea is 0x1E. The list
        /// has gaps at 0x22, 0x23 and 0x26 to 0x2C.
        /// </summary>
        Carpark = 0x0000001f,			        	/* 停车场 */
        CarparkArea = 0x0000001e,
        Car = 0x00000020,
        CarGroup = 0x00000021,
        ChargeObject = 0x00000024,
        CarAuthorization = 0x00000025,
        PersonAuthorization = 0x00000026,
        CarChargeAuthorization = 0x0000002d,
        PersonChargeAuthorization = 0x0000002e,
    };

    //双门,互锁动
    public enum TwoPassDoorAction
    {
        /// <summary>
        /// The four two-pass door actions occupy 0x4001 to 0x4004.
        /// </summary>
        TwoPassDoorOpena = 0x00004001,
        TwoPassDoorOpenb = 0x00004002,
        TwoPassDoorCloseAll = 0x00004003,
        TwoPassDoorFreeCloseAll = 0x00004004,
    };

    public enum FingerPrinterIndex
    {
        /// <summary>
        /// FingerOne is 0x186A0 (100000), and the others follow one apart up to 100004. A finger's
        /// position is therefore its value minus FingerOne, plus one.
        /// </summary>
        FingerOne = 0x186A0,
        FingerTwo = 0x186A1,
        FingerThree = 0x186A2,
        FingerFour = 0x186A3,
        FingerFive = 0x186A4,
    }
    public enum FingerprintReaderAction
    {
        CollectFP = 0X02,
        CancelCollectFP = 0X03,
    }
    public enum DicontrollerAction
    {
        Dicontroller_SwitchToMainMonitor = 0x5001,
    }
    public enum LoginType
    {
        /// <summary>
        /// The fingerprint variants add 0x10000 to the base type. WorkStationUserFinger is
        /// WorkStation | 0x10000, and AssistServerUserFinger is AssistServer | 0x10000.
        /// </summary>
        WorkStation = 0x000000000,
        AssistServer = 0x000000001,
        WorkStationUserFinger = 0x00010000,
        AssistServerUserFinger = 0x00010001,
        /// <summary>
        /// LoginHighLevel is another name for AssistServer, which is 1.
        /// </summary>
        LoginHighLevel = AssistServer,
    }

    /// <summary>权限类ID(8.0起增加)【数据库对应表ITAuthObjClass】 </summary>
    public enum UiPrivilegeClassID
    {
        /// <summary>技能</summary>
        Skill = 0xF4247,
        /// <summary>巡更查询</summary>
        Patrol_Query = 0xF4245,
        /// <summary>考勤查询</summary>
        AttendanceQuery = 0xF4244,
        /// <summary>考勤分析</summary>
        AnalysisAttendance = 0xF4243,
        /// <summary>对象分类</summary>
        ObjectCategory = 0xF4248,
        /// <summary>借记卡查看</summary>
        DebitCardView = 0xF4242,
        /// <summary>操作日志查看</summary>
        OperateLogView = 0xF4246,
        /// <summary>电表类型</summary>
        AmmeterType = 0xF4249,
        /// <summary>值班查询</summary>
        DutyQuery = 0xF424A,
        /// <summary>报表</summary>
        Report = 0xF424B,
    }

    /// <summary>详细权限ID【sys_privilege定义】</summary>
    public enum UiPrivilegeID
    {
        /// <summary>
        /// View is 0, so a default UiPrivilegeID means View.
        /// </summary>
        View = 0x00000,
        New = 0x00001,
        Delete = 0x00002,
        Edit = 0x00003,
        Operate = 0x00004,
        Control = 0x00005,
        /// <summary>终止报警</summary>
        TerminateAlarm = 0x00006,
        /// <summary>确认报警</summary>
        ConfirmAlarm = 0x00007,
        DownloadPersonnel   = 0x00008,
        DownloadPersonnelGroup = 0x00009,
        DownloadArea = 0x0000A,
        DownloadAreaGroup = 0x0000B,
        DownloadMjGrantRight = 0x0000C,
        DownloadScheme = 0x0000D,
        DoorOpen         = 0x0000E,
        DoorClose        = 0x0000F,
        DoorManual   = 0x00010,
        DoorAuto     = 0x00011,
        FormatController = 0x00013,
        AddMember = 0x00014,
        RemoveMember = 0x00015,
        AddDevicepoint = 0x00016,
        RemoveDevicepoint = 0x00017,
        /// <summary>编辑子设备</summary>
        EditDevicepoint = 0x00018,
        /// <summary>
        /// 上锁
        /// </summary>
        Lockdown = 0x00019,

        /// <summary>
        /// 开锁
        /// </summary>
        Unlockdown = 0x0001A,
        /// <summary>
        /// Query is declared late, but its value 0x12 fills the gap between DoorAuto (0x11) and
        /// FormatController (0x13).
        /// </summary>
        Query = 0x00012,
        /// <summary>
        /// These use decimal numbers in the 8000s, well away from the hex run of low codes.
        /// </summary>
        Disabled = 8002,
        Import = 8001,
        SaveAs = 8000,
        /// <summary>
        /// 布撤防
        /// </summary>
        [Obsolete("该权限应用已经删除！")]
        SetLightPlan = 5000,

        /// <summary>
        /// The codes 0x21 to 0x26 are declared out of numeric order, so check an existing value
        /// before choosing a new code.
        /// </summary>
        DelPersonnelCacheinfo = 0x00025,

        CarMonthcardPayment = 0x00026,
        ViewPersonnelSensitiveInformation = 0x00024,
        OfflineControllerAuthorization = 0x00022,
        OfflineControllerUniversalcardAuthorization = 0x00023,
        /// <summary>更改授权等权限</summary>
        AuthorizationEdit = 0x00021,
        /// <summary>新增子设备权限</summary>
        SubdeviceNew = 0X0001E,

        /// <summary>删除子设备权限</summary>
        SubdeviceDelete = 0x0001F,

        /// <summary>修改子设备权限</summary>
        SubdeviceEdit = 0X00020,
        /// <summary>
        /// 查看报警事件
        /// </summary>
        AlarmEventView = 0x0001B,

        /// <summary>
        /// Visitor list privileges use 200 to 202, and the recheck ones use 99 to 101, separate
        /// from the hex run.
        /// </summary>
        AddVisitorBlackorwhitelist = 200,
        RemoveVisitorBlackorwhitelist = 201,
        EditVisitorBlackorwhitelist = 202,

        Recheck = 99,
        EditRecheckPerson = 100,
        ScreenBindPerson = 101,

        /// <summary>对讲确认</summary>
        Confirm_Amount = 5001,
    };

    /// <summary> LinkageSourceType 联动(出发点)源类型 【简单返回值】 </summary>
    public enum LinkageSourceType
    {
        /// <summary>
        /// Invalid is -1, and Point is 0, so a default value means Point. AlarmEventSeq (1) is
        /// declared after AlarmEventClass (2).
        /// </summary>
        Invalid = -1,
        AlarmEventClass = 2,
        AlarmEventSeq = 1,
        Point = 0 // 设备点（返回 PointId）
    };
    /// <summary>
    /// LinkageType 联动类型
    /// </summary>
    public enum LinkageActionType
    {
        /// <summary>
        /// Invalid is -1 and Point is 0, so a default LinkageActionType is Point.
        /// </summary>
        Invalid = -1,
        Point = 0 // 设备点（返回 PointId）
    };

    public enum MjControllerState
    {
        /// <summary>
        /// BrokenLink is 0, so a controller state that has never been set reads as disconnected.
        /// </summary>
        BrokenLink = 0x00000000,	//断开
        NotCreateDeviceLink = 0x00000001,	//创建已成功但尚未联接设备
        CreateDeviceLink = 0x00000002,	//已成功联接设备
    };

    /// <summary>卡状态定义</summary>
    /// <remarks>
    /// CardState
    /// 卡状态，每个状态值为位映像，可以组合取值。如: CardNoDisable+ UserCardPassword 表示卡已启用且已使用开门密码等其他的含义
    /// CardNoNone＝0		暂时挂失（有效）
    /// CardNoDisable=1			暂时挂失（无效）
    /// UserCardFiniteHorizons=2	受门时间段，教学楼管理授权时间段等时间限制
    /// UserCardLimitEnterCount=4	受授权次数限制
    /// UserCardPassword=8			验证开门密码
    /// VirtualCard=0x10			虚拟卡,每类对象都有唯一的虚拟卡
    /// LostCard=0x20				挂失
    /// BlacklistCard=0x10000		黑名单卡
    /// </remarks>
    public enum CardState
    {
        /// <summary>
        /// Apart from CardNoNone, each member is a single bit, so states combine. For example,
        /// CardNoDisable | UserCardPassword is 9. Test a state with &amp;, not ==. CardNoNone is 0,
        /// so &amp; with it always gives 0.
        /// </summary>
        CardNoNone = 0x0,
        CardNoDisable = 0x00000001,
        UserCardFiniteHorizons = 0x00000002,
        UserCardLimitEnterCount = 0x00000004,
        UserCardPassword = 0x00000008,
        VirtualCard = 0x00000010,
        LostCard = 0x00000020,
        /// <summary>
        /// BlacklistCard is bit 16, well above the low bits, so it can sit alongside any of the
        /// others.
        /// </summary>
        BlacklistCard = 0x00010000,
    };

    /// <summary>枪弹借归</summary>
    public enum GunAmmunitionOperator
    {
        /// <summary>
        /// The values are 1 and 2 with nothing at 0, so a default GunAmmunitionOperator is unnamed.
        /// </summary>
        Brought = 1
        ,
        Also = 2
    }

    /// <summary>枪、钢质弹夹、防暴弹夹 状态</summary>
    public enum GunState
    {
        /// <summary>
        /// Like GunAmmunitionOperator, the values are 1 and 2, so a default GunState holds the
        /// unnamed value 0.
        /// </summary>
        Lent = 1
        ,
        In = 2
    }
	/// <summary>
	/// 值班位置
	/// </summary>
	public enum SeatStateEnum
	{
	    /// <summary>
	    /// The states run 0 to 2 as a seat moves from no assignment to present. A default
	    /// SeatStateEnum is NoAssigned.
	    /// </summary>
	    NoAssigned = 0,//无派工
        AssignedNotPresent = 1,//已派工，未到岗
	    AssignedPresent = 2,//已派工，已到岗
	}

    public enum OfflineCardType
    {
    	/// <summary>
    	/// The card kinds use 1 to 6. A default OfflineCardType holds the unnamed value 0.
    	/// </summary>
    	Normal = 1,//普通卡
        Universal = 2,//万能卡
        BlackList = 3,//黑名单
        BlackListAdding = 4,//黑名单追加卡
        BlackListAddingMainterance = 5,//黑名单追加维护卡
        UniversalMainterance = 6,//万能维护卡
    }

    public enum PatrolMode
    {
        /// <summary>
        /// OrderPatrol is 0, so a default PatrolMode means ordered patrol.
        /// </summary>
        OrderPatrol = 0,
        DisorderPatr = 1,
    }

    public enum PatrolPtStatus
    {
        /// <summary>
        /// Each status is its own bit, from 0x1 to 0x100, so statuses combine. For example, Late |
        /// Leave is 0x14.
        /// </summary>
        Normal = 0x00000001,
        NoPatrol = 0x00000002,
        Late = 0x00000004,
        Early = 0x00000008,
        Leave = 0x00000010,
        Out = 0x00000020,
        Card = 0x00000040,
        Absent = 0x00000080,
        PatrolAlarm = 0x00000100,
    }

    public enum HCVideoDataType
    {
        /// <summary>
        /// The numbering leaves gaps, at 6 to 9 and 12 to 111, so not every integer in range has a
        /// name.
        /// </summary>
        CardNoNone = 0,
        NetDVRSysHead = 1,
        NetDVRStreamData = 2,
        NetDVRAudioStreamData = 3,
        NetDVRSTD_VideoData = 4,
        NetDVRSTD_AudioData = 5,
        NetDVRChange_Forward = 10,
        NetDVRChange_Reverse = 11,
        NetDVRPrivate_Data = 112,
    }

    /// <summary>SWT就餐动作</summary>
    public enum SWTConsumptionServerAction
    {
        /// <summary>
        /// The SWT meal actions take 0x12701 to 0x12706 in declaration order.
        /// </summary>
        GetConsumptionCardType = 0x12701,	//获取就餐计费类型,参数为TConsumptionType
        GetConsumptionGroup = 0x12702,	//获取消费群数组，参数为TConsumptionGroup
        GetPersonConsumptionInfo = 0x12703,	//获取人员就餐信息
        CheckPersonConsumptionInfo = 0x12704,	//检查人员就餐信息是否正确。
        SetPersonConsumptionInfo = 0x12705,	//设置人员就餐信息
        DeleteConsumptionPersonnel = 0x12706,	//清除就餐人员
    }

    public enum ServerProperty
    {
        /// <summary>
        /// The two server property codes are 0x07006001 and 0x07006002.
        /// </summary>
        ServerAlarmDisplayTime = 0x07006001
        ,
        ServerRecordMaxCount = 0x07006002
    }
}
