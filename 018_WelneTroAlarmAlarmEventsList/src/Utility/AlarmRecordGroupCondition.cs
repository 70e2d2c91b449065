/*
 * Chooses whether alarm records are left ungrouped or grouped by device ID together with alarm
 * class.
 */
namespace WelneTro.Alarm.AlarmEventsList.Utility
{
    public enum AlarmRecordGroupCondition
    {
        None,
        DeviceIDAndAlarmClass
    }
}
