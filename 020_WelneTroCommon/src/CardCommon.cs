namespace WelneTro.Common
{
    /// <summary>
    /// 门禁人员状态
    /// </summary>
    public enum PersonnleStatus
    {
        /// <summary>
        /// 正常
        /// </summary>
        Normal = 0x01,
        /// <summary>
        /// 挂失
        /// </summary>
        ReportLossCard = 0x02,
        /// <summary>
        /// 离职
        /// </summary>
        Dimission = 0x03
    }

    /// <summary>
    /// 门禁人员类型
    /// </summary>
    public enum PersonnelCategory
    {        
        /// <summary>
        /// 正常
        /// </summary>
        Normal = 0x01,
        /// <summary>
        /// 会议
        /// </summary>
        Meeting = 0x05,
        /// <summary>
        /// 巡更
        /// </summary>
        Patrol = 0x06,
        /// <summary>
        /// 枪支管理员
        /// </summary>
        GunKeeper = 0x07,
        /// <summary>
        /// 主管
        /// </summary>
        Superviser = 0x08,
        /// <summary>
        /// 值班领导
        /// </summary>
        LeaderOnDuty = 0x09
    }

    /// <summary>
    /// 门禁授权类型
    /// </summary>
    public enum AuthorizationType
    {   
        /// <summary>
        /// 通用卡
        /// </summary>
        General = 0x00,
        /// <summary>
        /// 合卡1
        /// </summary>
        MultyCard1 = 0x01,
        /// <summary>
        /// 合卡2
        /// </summary>
        MultyCard2 = 0x02,
        /// <summary>
        /// 合卡3
        /// </summary>
        MultyCard3 = 0x03,
        /// <summary>
        /// 合卡4
        /// </summary>
        MultyCard4 = 0x04,
        /// <summary>
        /// 合卡5
        /// </summary>
        MultyCard5 = 0x05,
        /// <summary>
        /// 合卡6
        /// </summary>
        MultyCard6 = 0x06,
        /// <summary>
        /// 合卡7
        /// </summary>
        MultyCard7 = 0x07,
        /// <summary>
        /// 合卡8
        /// </summary>
        MultyCard8 = 0x08,
        /// <summary>
        /// 首卡
        /// </summary>
        FirstCard = 0x09,
        /// <summary>
        /// 内网授权以外的其他授权方式
        /// </summary>
        AuthDefense = 0x0F
    }

    /// <summary>
    /// 门禁门授权类型
    /// </summary>
    public enum DoorAuthorizationType
    {
        /// <summary>
        /// 无效状态
        /// </summary>
        Unused = 0,
        /// <summary>
        /// 刷卡启用
        /// </summary>
        CardOnly = 1,
        /// <summary>
        /// 密码启用
        /// </summary>
        PswdOnly = 2,
        /// <summary>
        /// 刷卡加密码
        /// </summary>
        CardAndPswd = 3,
        /// <summary>
        /// 刷卡和密码任一
        /// </summary>
        CardOrPswd = 4,
        /// <summary>
        /// 首卡起效
        /// </summary>
        FirstCardStart = 5,
        /// <summary>
        /// 首卡开门
        /// </summary>
        FirstCardOpen = 6,
        /// <summary>
        /// 多卡开门
        /// </summary>
        MultiCardOpen = 7,
        /// <summary>
        /// Office模式
        /// </summary>
        Office = 8,
        /// <summary>
        /// 指定用户多卡合一
        /// </summary>
        MultiCardOpenTwo = 9,
        /// <summary>
        /// 指定用户多卡合一
        /// </summary>
        MultiCardOpenThree = 10,
        /// <summary>
        /// 指定用户多卡合一
        /// </summary>
        MultiCardOpenFour = 11
    }

    /// <summary>
    /// 门禁门开门方式
    /// </summary>
    public enum DoorOpenMode
    {
        /// <summary>
        /// 刷卡
        /// </summary>
        PunchCard = 0,
        /// <summary>
        /// 密码
        /// </summary>
        Password = 1,
        /// <summary>
        /// 刷卡加密码
        /// </summary>
        CardAndPassword = 2,
        /// <summary>
        /// 刷卡或密码
        /// </summary>
        CardOrPassword = 3,
        /// <summary>
        /// 首卡开门
        /// </summary>
        PrimaryCardStart = 4,
        /// <summary>
        /// 给首卡后用户可以一直开门
        /// </summary>
        PrimaryCardOpenAlways = 5,
        /// <summary>
        /// 多卡开门
        /// </summary>
        MutilCardOpenDoor = 6,
        /// <summary>
        /// Office模式
        /// </summary>
        OfficeMode = 7,
    }

    /// <summary>
    /// 门禁刷卡结果
    /// </summary>
    public enum PunchCardResult : byte
    {
        /// <summary>
        /// 0 is the only success code; every other value is a reason for refusal or a wait for
        /// further input.
        /// </summary>
        RESULT_SUCCESS              = 0,
        RESULT_FIND_NO_PERSON       = 1,
        RESULT_NO_AUTHORIZATION     = 2,
        RESULT_ENTERLIMITE          = 3,
        RESULT_DOOR_INTTERLOCK      = 4,
        RESULT_NOT_ENOUGH_CARD      = 5,
        RESULT_NOT_MULTICARD        = 6,
        RESULT_NOT_VALID_MULTICARD  = 7,
        RESULT_MULTIOPEN_FAIL       = 8,
        RESULT_FIRSTCARD_UNSTART    = 9,
        RESULT_CARD_WAIT_PWD        = 10,
        RESULT_PWD_WAIT_CARD        = 11,
        RESULT_FIRSTCARDOPEN_BRUSHEDAFTER = 12,
        RESULT_FIRSTCARDOPEN_CLOSE  = 13,
        RESULT_FIND_NO_AREA         = 14,
        RESULT_WRONG_PASSWORD       = 15,
        // Names that callers use for the results above.
        PunchCardMailPieceLoadedFromHoldTransport = RESULT_SUCCESS,
        PunchCardInProcess = RESULT_CARD_WAIT_PWD,
        PunchCardRejectLetterInsert = RESULT_PWD_WAIT_CARD,
        PunchCardMailPieceWrongSeqInsert = RESULT_NOT_ENOUGH_CARD,
        PunchCardMailPieceLoadedFromInvalidState = RESULT_FIRSTCARD_UNSTART,
        PunchCardMailPieceLoadedFromMailStop = RESULT_FIRSTCARDOPEN_BRUSHEDAFTER,
        PunchCardSealedMailPieceToHoldTransport = RESULT_FIRSTCARDOPEN_CLOSE,
        PunchCardMailPieceLoadedFromFeeder = RESULT_FIND_NO_AREA,
        PunchCardNoStart = RESULT_FIND_NO_PERSON,
        PunchCardUnchangedRate = RESULT_NO_AUTHORIZATION,
        PunchCardMailPieceSealNotAllowed = RESULT_ENTERLIMITE,
        PunchCardMailPieceSealTooLarge = RESULT_DOOR_INTTERLOCK,
        PunchCardMailPieceSealedInVerticalOrientation = RESULT_NOT_MULTICARD,
        PunchCardMailPieceFewerDepositsBinsMixing = RESULT_NOT_VALID_MULTICARD,
        PunchCardInvalidIndiciaInserted = RESULT_MULTIOPEN_FAIL,
        PunchCardInvalidMailPieceInserted = RESULT_WRONG_PASSWORD,
    };

    /// <summary>
    /// 读卡器进出方向
    /// </summary>
    public enum Category : short
    {
        /// <summary>
        /// The short base type keeps this to 16 bits.
        /// </summary>
        UnDefined = 0,
        EnterDoor = 1,
        ExitDoor = 2
    }

    /// <summary>
    /// 下发卡片（批量添加卡片的结果）
    /// </summary>
    public enum DistributeCardResult
    {
        /// <summary>
        /// 0 means success and any other value gives the reason the card was refused.
        /// </summary>
        Success = 0 ,   //成功
        ErrorExist = 1,     //卡片已存在
        ErrorAuthorized = 2 ,//卡片已被授权
        ErrorLost = 3      // 卡片挂失状态

    }
}
