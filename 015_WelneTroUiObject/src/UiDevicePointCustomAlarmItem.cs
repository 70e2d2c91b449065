namespace WelneTro.UiObject
{
    /// <summary>
    /// One user-defined alarm of a point: its sequence number, name and thresholds.
    /// </summary>
    public class UiDevicePointCustomAlarmItem
    {
        public int AlarmSeq;
        public string Name;
        public UiPointUserDefineAlarm AlarmDefine;
    }
}
