/*
 * Integer outcome codes of a card punch, numbered 0 through 15 with no gaps.
 */
namespace WelneTro.Services
{
    /// <summary>
    /// 刷卡结果 (刷卡信息告警的参数 4), 与 WelneTro.Common.PunchCardResult 同值
    /// </summary>
    public enum BrushCardResult
    {
        /// <summary>
        /// Zero is the only success code. Every other member has its own nonzero value.
        /// </summary>
        RESULT_SUCCESS = 0,
        RESULT_FIND_NO_PERSON = 1,
        RESULT_NO_AUTHORIZATION = 2,
        RESULT_ENTERLIMITE = 3,
        RESULT_DOOR_INTTERLOCK = 4,
        RESULT_NOT_ENOUGH_CARD = 5,
        RESULT_NOT_MULTICARD = 6,
        RESULT_NOT_VALID_MULTICARD = 7,
        RESULT_MULTIOPEN_FAIL = 8,
        RESULT_FIRSTCARD_UNSTART = 9,
        RESULT_CARD_WAIT_PWD = 10,
        RESULT_PWD_WAIT_CARD = 11,
        RESULT_FIRSTCARDOPEN_BRUSHEDAFTER = 12,
        RESULT_FIRSTCARDOPEN_CLOSE = 13,
        RESULT_FIND_NO_AREA = 14,
        RESULT_WRONG_PASSWORD = 15
    }
}
