using WelneTro.Common;

namespace WelneTro.Alarm.AlarmEventsList
{
    /// <summary>
    /// Commands the alarm list sends and receives, named by their number.
    /// </summary>
    public enum UiMessageCmdID
    {
        UiMessageCmdID_0x80001 = 0x80001,
        UiMessageCmdID_0xA002 = 0xA002,
        UiMessageCmdID_0xEF001 = 0xEF001,
        UiMessageCmdID_0xEF005 = 0xEF005,
        UiMessageCmdID_0xEF00A = 0xEF00A,
        UiMessageCmdID_0xEF00B = 0xEF00B,
        UiMessageCmdID_0xEF00D = 0xEF00D,
        UiMessageCmdID_0xEF0E1 = 0xEF0E1,
        UiMessageCmdID_0xEF0E2 = 0xEF0E2,
        UiMessageCmdID_0xEF0E3 = 0xEF0E3,
    }

    /// <summary>
    /// Messages the operating information tab records: a device action, and the login and shift
    /// change answers.
    /// </summary>
    public enum UI_MESSAGE_ID
    {
        UIMSGID_DEVICE_ACTION_CALL = 0x30003,
        UIMSGID_USER_LOGIN_REQ_AND_PROC_SERVER = 0x50001,
        UIMSGID_USER_CHANGE_SHIFT = 0x50009,
    }

    /// <summary>
    /// Alarm classes with a meaning of their own: a card punch, whose card result the event
    /// filters look at.
    /// </summary>
    public static class UiAlarmClassDefs
    {
        public static readonly uint CashCardResult = (uint)AlarmConditionId.PunchCard;
    }

    public enum GlobalAlarmLevel
    {
        UnKnown = AlarmLevel.LevelUnkown,
    }
}
