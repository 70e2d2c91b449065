/*
 * Defines shared identifiers and small value types for system objects. It holds integer class IDs,
 * bit masks that choose which parts of an object are saved or loaded, and plain structs that
 * address devices, points, doors and alarm linkage outputs. Many enum members are aliases that
 * share a value with another member, so they compare equal and are interchangeable anywhere a
 * value is used. Nothing here validates values, so every range and combination rule below is kept
 * by whoever fills these types in.
 */
using System;

/// <summary>
/// ClassID is a plain int, so it is not limited to UiClassID values. A default instance holds 0 in
/// all three fields, and 0 as a class ID equals UiClassID.Server.
/// </summary>
public struct UiMJobjectKey
{
    public int ClassID;
    public int ID;
    public int  ServerNO;
}

namespace WelneTro.UiObject
{
    /// <summary>
    /// UiClassID
    /// </summary>
    public enum	UiClassID
	{	// 对象类型标识
		/// <summary>
		/// Values are listed out of numeric order, and C# accepts a repeated value without warning,
		/// so search the whole enum before giving a new member a number. Every explicit number in
		/// this first block is distinct.
		/// </summary>
		ModbusTcpDeviceBase	= 905,	// 905ModbusTcp设备基类
		ModbusCollectServer	= 381,	// 381ModbusTcp数据采集服务
		UiDoublePoint		= 805,	// 805双字点
		UiU64NumericPoint	= 804,	// 804无符号64位整数点
		UiI64NumericPoint	= 801,	// 801有符号64位整数点
		UiU32NumericPoint	= 803,	// 803无符号32位整数点
		UiDevicePointAlarmCondition = 763,	// 763报警告警延时条件
		UiServerAlarmFilter = 762,  // 762操作员报警设置
		UiServerAlarmEventBlocked = 761,    // 761报警防误漏发
        WebServer = 380,//  380WEB服务
		VehicleMonitoringServer = 379,  // 379车辆监控服务
		DeviceAlarmNotifySchedulingObject = 1711,   // 1711报警通知面板运行控制器
		InformationItems	= 411,	// 411信息项目(GhostSuperMapNode)
		InformationTemplateObject = 410,	// 410信息模板
		EmailServer			= 378,	// 378邮件服务
		InformationScreen	= 376,	// 376信息屏
		InformationServer	= 375,	// 375信息服务
		StreamingMediaStorageServer		= 373,	// 373流媒体存储服务
		StreamingMediaServer= 374,	// 374流媒体服务
		UiJWTConnectionServer = 372,	// 372客户端接入服务
		UiPostAndTelecommunicationsServer = 371, // 371邮电/宽带流媒体服务
		UiPSBMediaInfoServer = 370,	// 370PSB上报服务					
		/// <summary>
		/// The 900 to 905 run holds the device base classes; several aliases and later entries
		/// reuse 903 and 905.
		/// </summary>
		ComDeviceBase		= 903,	// 903串口设备基类（引擎实现）
		DeviceCollectServer = 369,	// 369设备驱动数据采集服务
		SNMPServer			= 368,	// 368网络管理
		SNMPDeviceBase		= 902,	// 902SNMP设备基类（引擎实现）
		SWTConsumptionServer = 367,	// 367消费服务
		VehicleIdentificationServer	= 366,	// 366车辆识别服务
		AttendanceSchedulingObject = 1706,	// 1706考勤排班（引擎实现）
		SchedulingObject	= 1710,	// 1710通用排班（引擎实现）
		AlarmNotifySchedulingObject	= 1708,	// 1708报警通知（引擎实现）
		SchedulingObjectShiftRule	= 1709,	// 1709班次规则（引擎实现）
		PatrolSchedulingObject		= 1707,	// 1707巡逻排班（引擎实现）
		SchedulingSystem	= 1705,	// 1705调度系统（引擎实现）
		LinkageGroup		= 703,	// 703联动分组
		SimpleMapTemplateFileObject	= 409,	// 409简易地图模板
		MapCustomCellFileObject		= 408,	// 408地图自定义图元
		UiOpcDevice			= 904,	// 904opc设备
		UiAlarmFilterWayByType	= 754,	// 754报警过滤方案类型
		UiAlarmFilterWayByUser	= 753,	// 753报警过滤方案用户
		UiAlarmFilterWayByLevel	= 752,	// 752报警过滤方案级别
		UiAlarmFilterWay		= 751,	// 751报警过滤方案
		DevicePointClass	= 800,	// 800点类型
		MobilePhoneServer	= 365,	// 365手机短信服务
        FaceRecognitionServer = 364,  // 364校验
		DeviceScheduledTask = 702,	// 702设备任务
		EmersonDataInteractiveServer= 363,// 363艾默生数据协议转换服务
		UiCertTemplateGroupFileObject	= 407,	// 407凭证模板分组
        RemoteConfirmScheme = 1704,	// 1704远程核查方案
        AlarmConfirmScheme = 1703,	// 1703报警确认方案
		OffPetrolServer		= 362,	// 362离线巡更服务
		FaceRecBLTServer	= 361,	// 361优博讯G3I设备校脸服务
		ArticleBase			= 6000,	// 6000角色权限物品类型
		UiPlanFileObject	= 431,	// 431预案控制屏
		UiPlanManager		= 430,	// 430预案管理器
		IPTalkServer		= 360,	// 360IPTalk服务服务
		GPRSAttendanceServer= 359,	// 359门禁考勤服务
		CertTemplateFileObject		= 406,	// 406凭证模板
		SchedulingAttendance		= 1702,	// 1702考勤排班
		UiAttendanceServer	= 358,	// 358考勤服务
		UiPatrolServer		= 357,	// 357巡逻服务
		VirtualDevice		= 900,	// 900虚拟设备
		AlarmTemplate		= 750,	// 750报警推送模板
		OptionBase			= 1800,	// 1800看书配置数据更改通知
		SchedulingSentAlarm	= 1701,	// 1701排班考勤报警通知
		Scheduling			= 1700,	// 1700排班
		AlarmNotifyServer	= 356,	// 356报警通知服务
		SoundFileObject		= 405,	// 405提示音
		OndutyGroupMJ		= 1303,	// 1303值班员组
		ServiceGroupMJ		= 1302,	// 1302业务组
		SysManagerGroupMJ	= 1301,	// 1301系统管理组
		PrivilegeLock		= 852,	// 852对象锁
		PrivilegeObject		= 851,	// 851功能映射
		PrivilegeBase		= 850,	// 850权限
		CardNumberPoint		= 802,	// 802卡号点
		SMSDevice			= 901,	// 901SMS短消息设备（引擎实现）
		MediaPlayList		= 404,	// 404媒体播放列表
		SubTitle			= 403,	// 403字幕
		ScreenFormat		= 402,	// 402屏幕格式
		FileGroup			= 401,	// 401文件分组
		FileObject			= 400,	// 400文件
		MediaPlayerMachine	= 354, // 354媒体播放器
        SMSServer			= 355, // 355SMS短消息服务
        PhoneServer			= 353, // 353语音呼叫服务
        MediaServer			= 352, // 352流媒体转发服务
        DvrServer			= 351, // 351数字录像存储服务
        WorkStation			= 350, // 350工作站
        GeneralDoor			= 61, // 61通用门
        GeneralDevice		= 85, // 85通用设备类型
        ComChannel			= 75, // 75COM通讯通道
        AppSecurity			= 71, // 71应用安全锁
        ServiceSecurity		= 70, // 70服务安全锁
        SysSecurity			= 69, // 69系统安全锁
        AdminActor			= 1201, // 1201超级管理员
        AreaGroup			= 63, // 63通用区域分组
        Area				= 62, // 62通用区域
        JF4000Channel		= 28, // 28JF4000通讯通道(JF4000通讯通道)	
        BinaryPoint			= 27, // 27二进制输入
        StringPoint			= 26, // 26字符串
        MultiStatePoint		= 25, // 25多状态
        DateTimePoint		= 24, // 24日期时间
        FloatPoint			= 23, // 23浮点数
        NumericPoint		= 22, // 22整数点
        AnalogPoint			= 21, // 21模拟量点
        DigitalPoint		= 20, // 20数字量点
        ComDevice			= 17, // 17通用COM设备
        AlarmCondition		= 16, // 16报警条件
        DeviceChannel		= 15, // 15通用设备通道
        Linkage				= 13, // 13联动动作
        Device				= 12, // 12终端设备
        PrivilegeClass		= 11, // 11权限类
        SecurityLock		= 9, // 9安全锁
        SecurityObject		= 8, // 8安全功能类
        SecurityBase		= 7, // 7系统安全类
        OperatorGroup		=  1300,	// 1300操作员组
        Actor				= 4, // 4主体类
        AccessObject		= 2, // 2访问类
        NameObject			= 1, // 1命名类
		/// <summary>
		/// One of only two negative values here, along with UnKnow at -1.
		/// </summary>
		DevicePointThirdParty = -15,
        /// <summary>
        /// 错误的枚举值
        /// </summary>
        UnKnow				= -1, // -1未知类型
        DevicePoint			= 14, // 14终端设备通道(设备点)
        Privilege			= 10, // 10权限
        Container			= 3, // 3容器类
        Operator			= 1200,	// 1200操作员
        /// <summary>
        /// 0 is also default(UiClassID), so a field or array slot never assigned reads as Server,
        /// not UnKnow.
        /// </summary>
        Server				= 0, // 0对象服务器
        AlarmClass			= 36, // 报警代码
        // Names that callers use for the members above.
        AI = AnalogPoint,
        /// <summary>
        /// An enum member may refer to one declared further down. Accumulation is 20004, so
        /// AccumulatePoint is 20004 too. AnaOutput, CID_UiAlarm, Controller and the DeviceTree
        /// aliases resolve the same way.
        /// </summary>
        AccumulatePoint = Accumulation,
        AlarmConditionExpression = AlarmCondition,
        AnaInput = AnalogPoint,
        AnaOutput = AO,
        /// <summary>
        /// Because aliases share a value, a switch on UiClassID can hold only one case per number.
        /// A case for Analog beside one for AnalogPoint is a duplicate label and does not compile.
        /// </summary>
        Analog = AnalogPoint,
        AnalogInput = AnalogPoint,
        AreaClass = Area,
        BinaryDevicePointClass = BinaryPoint,
        Bit = DigitalPoint,
        CID_DEVICE_MODBUS_TCP_DEVICE = ModbusTcpDeviceBase,
        CID_UiAlarm = UiAlarm,
        CID_UiAlarmClass = AlarmClass,
        CID_UiAlarmPlan = UiPlanFileObject,
        CID_UiDevicePoint = DevicePoint,
        CID_UiSimpleMapTemplateFile = SimpleMapTemplateFileObject,
        CLASS_UI_PLAN_MANAGER = UiPlanManager,
        CLASS_UI_WORK_STATION = WorkStation,
        COLLVCOMSERVER = ModbusCollectServer,
        ClassIDUiComDevice = ComDeviceBase,
        Controller = DeviceController,
        CustomerLinkage = Linkage,
        DEVICE = Device,
        DEVICEGROUP = AreaGroup,
        DEVICEPOINT = DevicePoint,
        DEVICE_BASE = Device,
        DEVICE_POINT = DevicePoint,
        /// <summary>
        /// DigitalPoint (20) has seven aliases. Enum.ToString on 20 returns one of the names
        /// without a defined choice, so compare values, never the names they print as.
        /// </summary>
        DI = DigitalPoint,
        DIGITAL_POINT = DigitalPoint,
        DeviceGroup = AreaGroup,
        DeviceRoot = DeviceTree,
        DigSignal = DigitalPoint,
        Digital = DigitalPoint,
        Error = UnKnow,
        Id_SimpleMapTemplateFileObject = SimpleMapTemplateFileObject,
        IntegerDevicePointClass = NumericPoint,
        Invalid = UnKnow,
        L2CollectServerClassID = ModbusCollectServer,
        L2ModbusDeviceManageClassID = ModbusTcpDeviceBase,
        L2SubDeviceManageClassID = ComDeviceBase,
        MODBUSTCPDEVICE = ModbusTcpDeviceBase,
        MODBUSTCP_DEVICE = ModbusTcpDeviceBase,
        MODBUSTCP_SUBDEVICE = ComDeviceBase,
        MapCustomCell_FileObject = MapCustomCellFileObject,
        MonitorDevice = Device,
        NUMERIC_POINT = NumericPoint,
        None = UnKnow,
        Null = UnKnow,
        NullClassId = UnKnow,
        NullObject = UnKnow,
        Point = DevicePoint,
        RealDevicePointClass = FloatPoint,
        STA_DEVICE = Device,
        StatusPoint = MultiStatePoint,
        StringDevicePointClass = StringPoint,
        SubDevice = ComDeviceBase,
        TimeDevicePointClass = DateTimePoint,
        UCLSID_LINKAGE = Linkage,
        UCLSID_NULL = UnKnow,
        UD_TYPE_ANALOG = AnalogPoint,
        UD_TYPE_BLOB = BinaryPoint,
        UD_TYPE_DATETIME = DateTimePoint,
        UD_TYPE_DISCRETE = DigitalPoint,
        UD_TYPE_FLOAT = FloatPoint,
        /// <summary>
        /// The UD_TYPE_ names map onto point classes: INT64 goes to 801 and LONG to 803, while
        /// SLONG goes to the general NumericPoint at 22.
        /// </summary>
        UD_TYPE_INT64 = UiI64NumericPoint,
        UD_TYPE_LONG = UiU32NumericPoint,
        UD_TYPE_SLONG = NumericPoint,
        UD_TYPE_STRING = StringPoint,
        UI_CLASS_ID_UiComDeviceBase = ComDeviceBase,
        UI_CLASS_ID_UiModBusTcpDeviceBase = ModbusTcpDeviceBase,
        UiAlarmClass = AlarmClass,
        UiAnalogPoint = AnalogPoint,
        UiArea = Area,
        UiAreaGroup = AreaGroup,
        UiBinaryPoint = BinaryPoint,
        UiBinaryPointClass = BinaryPoint,
        UiClassID_DevicePoint_AnalogPoint = AnalogPoint,
        UiClassID_DevicePoint_ComSubDeviceBase = ComDeviceBase,
        UiClassID_DevicePoint_DevicePoint = DevicePoint,
        UiClassID_DevicePoint_ModbusTcpDevice = ModbusTcpDeviceBase,
        UiClassID_DevicePoint_NumericPoint = NumericPoint,
        UiClassID_Start = UnKnow,
        UiClassID_UiAlarmCondition = AlarmCondition,
        UiClassID_UiArea = Area,
        UiClassID_UiDevice = Device,
        UiClassID_UiLinkage = Linkage,
        UiComDeviceBase = ComDeviceBase,
        UiContainer = Container,
        UiDateTimePoint = DateTimePoint,
        UiDateTimePointClass = DateTimePoint,
        UiDevice = Device,
        UiDeviceAlarmTemplateNode = AlarmTemplate,
        UiDeviceBase = Device,
        UiDeviceGroup = AreaGroup,
        UiDeviceLinkGroup = AreaGroup,
        UiDevicePoint = DevicePoint,
        UiDevicePointClass = DevicePoint,
        UiDeviceTree = DeviceTree,
        UiDigitalPoint = DigitalPoint,
        UiModbusTcpDevice = ModbusTcpDeviceBase,
        UiModbusTcpDeviceBase = ModbusTcpDeviceBase,
        UiNode_Device = Device,
        UiNode_Device_Assistant_Server_Attendance = UiAttendanceServer,
        UiNode_Device_Assistant_Server_DVRAssistant = DvrServer,
        UiNode_Device_Assistant_Server_EmailAssistant = EmailServer,
        UiNode_Device_Assistant_Server_FaceRecognition = FaceRecognitionServer,
        UiNode_Device_Assistant_Server_Information = InformationServer,
        UiNode_Device_Assistant_Server_JWTConnection = UiJWTConnectionServer,
        UiNode_Device_Assistant_Server_MediaAssistant = MediaServer,
        UiNode_Device_Assistant_Server_PhoneAssistant = PhoneServer,
        UiNode_Device_Assistant_Server_SMSAssistant = SMSServer,
        UiNode_Device_Assistant_Server_SWTConsumption = SWTConsumptionServer,
        UiNode_Device_Assistant_Server_VehicleIdentification = VehicleIdentificationServer,
        UiNode_Device_Door = GeneralDoor,
        UiNumericPoint = NumericPoint,
        /// <summary>
        /// Equals 905, so a check for UiObject is the same test as one for ModbusTcpDeviceBase.
        /// </summary>
        UiObject = ModbusTcpDeviceBase,
        UiServer = Server,
        UiStation = WorkStation,
        UiStringPoint = StringPoint,
        UiStringPointClass = StringPoint,
        UiTreeViewNameObject = NameObject,
        UiUnknown = UnKnow,
        WS = Device,
        XArea = Area,
        XCenterServerNode = Server,
        XSimMapTempleteFileObject = SimpleMapTemplateFileObject,
        _unknown = UnKnow,
        eCC_UiComDeviceBase = ComDeviceBase,
        // Classes that callers use and no member above stands for.
        UiAlarm = 20000,
        /// <summary>
        /// The classes added here take numbers from 20000 up, clear of every value above. 20003 is
        /// unused, and 20031, 20034, 20058 and 20062 are skipped where an entry takes 903 or 905
        /// instead.
        /// </summary>
        LinkageClass = 20001,
        LinkageTemplate = 20002,
        Accumulation = 20004,
        AO = 20005,
        DeviceController = 20006,
        DeviceTree = 20007,
        AlarmDevice = 20008,
        AlarmDeviceGroup = 20009,
        CID_DEVICE_PASSIVE_DEVICE = 20010,
        CID_DeviceAirCondition = 20011,
        CID_DeviceCollector = 20012,
        CID_DevicePDU = 20013,
        CID_UiGeneralWindowsTerminalSet = 20014,
        CID_UiGroupPicture = 20015,
        CID_UiGroupPictureEx = 20016,
        CID_UiPosItsNode = 20017,
        CID_UiTreeNodeTypeID = 20018,
        CLASS_UI_DEFENCE_PART = 20019,
        CLASS_UI_PIC_ALARM = 20020,
        CalculatePoint = 20021,
        ControlPoint = 20022,
        CustomCollection2 = 20023,
        DetachDevice = 20024,
        DevicePointFLOAT = 20025,
        DevicePointMgr = 20026,
        DvrChannel = 20027,
        IAlarmStatus = 20028,
        IWorkStationCustomAlarm = 20029,
        Loop = 20030,
        /// <summary>
        /// Equals 903, so it compares equal to ComDeviceBase and all its aliases rather than naming
        /// a class of its own.
        /// </summary>
        MODBUSTCPDEVPOINTGROUP = ComDeviceBase,
        MainPicture = 20032,
        NetworkAlarmClass = 20033,
        /// <summary>
        /// Equals 905, the same value as ModbusTcpDeviceBase and its aliases.
        /// </summary>
        PROSPECT_STATION_CONTROLLER = ModbusTcpDeviceBase,
        RESOURCEGROUP = 20035,
        RFID_CONTROLLER = 20036,
        RFID_READER_WRITER = 20037,
        ResponseMessage = 20038,
        RootNetworkAlarmClassDefine = 20039,
        SvrMonitorPoint = 20040,
        UCC = 20041,
        UCLSID_DDC_BLOCK_BASE = 20042,
        UI_CLASS_ID_TIMEWEEKTEMPLATE = 20043,
        UiAnalogLimitPoint = 20044,
        UiClassView = 20045,
        UiDeviceClassView = 20046,
        UiDeviceClass_Extend = 20047,
        UiEngineeringMapView = 20048,
        UiEngineeringView = 20049,
        UiGroupMainCtrl = 20050,
        UiLogic = 20051,
        UiOperateMapView = 20052,
        UiOtherState = 20053,
        UiProductCheckFile = 20054,
        UiProjectFile = 20055,
        Uid12BaseTypCurveDevice = 20056,
        Uid34BaseNewAbmSpecialData = 20057,
        /// <summary>
        /// Like YOU_KU_OIL_CONTROLLER below, this resolves to 903 rather than its own number.
        /// </summary>
        VCOM_STATION = ComDeviceBase,
        VirtualPoint = 20059,
        XControlCenter = 20060,
        XRoot = 20061,
        YOU_KU_OIL_CONTROLLER = ComDeviceBase,
        /// <summary>
        /// 20063 is the highest value in the enum, so 20064 is the next number above every existing
        /// class; 20003 is the only unused number inside the run.
        /// </summary>
        _INPUTDEVICE = 20063,
    }

    /// <summary>
    /// 强制类型转换
    /// </summary>
    public enum SpecialObjectID
    {
        /// <summary>
        /// 访客历史数据分组
        /// </summary>
        HistoryVisitorGroup = -6,
	}

    /// <summary>
    /// Bit masks choosing which parts of an object a save or load covers. Bits 0 to 6 (1 to 0x40)
    /// select object parts, bit 24 (0x1000000) the in-memory database, and bits 25 and 26 add and
    /// delete. The type has no [Flags] attribute, so ToString on a combination not listed here
    /// prints the number. Test a part with (mode &amp; ObjectSaveDataMaskAttribute) != 0.
    /// </summary>
    public enum UiObjectSaveMode
    {
        /// <summary>
        /// 0x3f = 1|2|4|8|0x10|0x20, that is Base, ExtData, Attribute, ResData, Image and Property.
        /// It is every part bit except SaveWithValue (0x40).
        /// </summary>
        ObjectSaveDataMaskBaseExtDataAttributeResDataImageProperty = 0x3f,//63
        /// <summary>
        /// 14 = 2|4|8, so it covers ExtData, Attribute and ResData but not Base.
        /// </summary>
        ObjectSaveDataMaskExtDataAttributeResData = 14,         // ExtData
        ObjectSaveDataMaskBaseExtDataAttribute = 7,         // ExtData + 基础 + 属性
        ObjectSaveDataMaskExtDataAttribute = 6,         // 属性 + ExtData
        /// <summary>
        /// 5 = 1|4, so it skips ExtData (2) while 7 includes it.
        /// </summary>
        ObjectSaveDataMaskBaseAttribute = 5,         // 基础 + 属性
        ObjectSaveDataMaskBaseExtData = 3,         // ExtData + 基础
        ObjectSaveDataMaskResData = 8,         // 资源数据
        ObjectSaveDataMaskAttribute = 4,         // 属性
        ObjectSaveDataMaskExtData = 2,         // ExtData
        ObjectSaveDataMaskBase = 1,         // 基础
        /// <summary>
        /// Bit 24 lies just above the 24 bits of ObjectSaveDataMaskAll, so All does not include it.
        /// To get both, combine them: All | ObjectSaveDataMaskDataBase = 0x1ffffff.
        /// </summary>
        ObjectSaveDataMaskDataBase = 0x1000000,             // 内存数据库 
        /// <summary>
        /// 0x0ffffff is the same number as 0x00ffffff, so Auto equals All and every alias of All.
        /// </summary>
        ObjectLoadDataMaskAuto = 0x0ffffff,             // 自动

        /// <summary>
        /// Covers bits 0 to 23, so it includes SaveWithValue (0x40) but not DataBase, Add or
        /// Delete.
        /// </summary>
        ObjectSaveDataMaskAll = 0x00ffffff,             // 所有
        /// <summary>
        /// Zero is also default(UiObjectSaveMode). Masking any value with it gives 0, so it cannot
        /// be tested with &amp; the way the single bits are.
        /// </summary>
        ObjectSaveDataMaskNone = 0,                      // 无数据
        ObjectSaveDataMask_Property = 0x00000020,            //属性列表
        ObjectSaveDataMask_Image = 0x00000010,            //图片
        // Names that callers use for the masks above.
        All = ObjectSaveDataMaskAll,
        ALL = ObjectSaveDataMaskAll,
        Alls = ObjectSaveDataMaskAll,
        Full = ObjectSaveDataMaskAll,
        FullSave = ObjectSaveDataMaskAll,
        FullSaveMode = ObjectSaveDataMaskAll,
        Entirely = ObjectSaveDataMaskAll,
        AllSaveMode = ObjectSaveDataMaskAll,
        SAVE_MODE_ALL = ObjectSaveDataMaskAll,
        AllField = ObjectSaveDataMaskAll,
        ObjectAllInfo = ObjectSaveDataMaskAll,
        ObjectAllAttributes = ObjectSaveDataMaskAll,
        AllAttribute = ObjectSaveDataMaskAll,
        AllChildData = ObjectSaveDataMaskAll,
        ValueAll = ObjectSaveDataMaskAll,
        MainAndSubset = ObjectSaveDataMaskAll,
        MainExtendSubHistory = ObjectSaveDataMaskAll,
        MapByte_1DimDevice_AndAllTag = ObjectSaveDataMaskAll,
        UiObjectSaveMode_Cs = ObjectSaveDataMaskAll,
        DesignFile = ObjectSaveDataMaskAll,
        DataCurrentCacheAndFile = ObjectSaveDataMaskAll,
        Build = ObjectSaveDataMaskAll,
        LoadSubObjects = ObjectSaveDataMaskAll,
        RelationSaveMode = ObjectSaveDataMaskAll,
        /// <summary>
        /// The aliases below each map to a single part bit, so Header, Part and the others save
        /// only the base part (1).
        /// </summary>
        Header = ObjectSaveDataMaskBase,
        Part = ObjectSaveDataMaskBase,
        Unit = ObjectSaveDataMaskBase,
        SaveObject = ObjectSaveDataMaskBase,
        Used = ObjectSaveDataMaskBase,
        Temporary = ObjectSaveDataMaskBase,
        NetDisplay = ObjectSaveDataMaskBase,
        NetComm = ObjectSaveDataMaskExtData,
        SubAttribute = ObjectSaveDataMaskExtData,
        MainAttribute = ObjectSaveDataMaskAttribute,
        NetPointView = ObjectSaveDataMaskAttribute,
        WorkspaceList = ObjectSaveDataMaskResData,
        /// <summary>
        /// Maps to 0x20, the property-list bit, not to ObjectSaveDataMaskAttribute (4).
        /// </summary>
        AssociateAttribute = ObjectSaveDataMask_Property,
        Database = ObjectSaveDataMaskDataBase,
        TempDatabaseManager = ObjectSaveDataMaskDataBase,
        NONE = ObjectSaveDataMaskNone,
        // Modes that callers use and no mask above stands for.
        SaveWithValue = 0x00000040,            // 带点值
        /// <summary>
        /// Add (bit 25) and Delete (bit 26) lie above ObjectSaveDataMaskAll and can ride on a part
        /// mask. For example, Add | ObjectSaveDataMaskBase = 0x02000001.
        /// </summary>
        Add = 0x02000000,            // 新增
        Delete = 0x04000000,            // 删除

    }

    /// <summary>
    /// Both fields are public ints. A default instance reads as device 0, point 0, with nothing
    /// marking it as unset.
    /// </summary>
    public struct UiPointIndex
    {
        public int Device;
        public int PointIndex;

    }

    /// <summary>
    /// Like UiPointIndex, a default instance is door 0, reader 0, and no field is checked here.
    /// </summary>
    public struct DoorReaderID
    {
        public int Door;
        public int Reader;
    }

    /// <summary>
    /// The array is a reference, so a default instance holds null rather than an empty array.
    /// Copying the struct copies only the reference, and both copies then share one array.
    /// </summary>
    public struct UiDefenseButtonMode//撤防按钮点信息
    {
        public UiPointIndex[] PointIndexs;
    }

    /// <summary>
    /// Under the sequential layout that C# structs get by default, the fields take 4+2+2+4+4 = 16
    /// bytes. The two Int16 fields fill one 4-byte slot, so no padding is added.
    /// </summary>
    public struct AreaAlarmLinkageAction
    {
        public Int32	Device;                     // 设备
        /// <summary>
        /// Int16 holds -32768 to 32767, narrower than the Int32 PointIndex in UiPointIndex. Copying
        /// from that field needs an explicit cast, and values above 32767 do not fit.
        /// </summary>
        public Int16    PointIndex;             // 点序号
        /// <summary>
        /// Held in 16 bits, so 32767 is the longest output time this field can carry.
        /// </summary>
        public Int16    OutputTime;             // 继电器输出时间（负值无效）
		public Int32	AlarmValue;				// 报警还原
		public Int32	NormalValue;			// 继电器断开
    }
}
