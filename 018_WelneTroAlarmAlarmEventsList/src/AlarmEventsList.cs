/*
 * Declares the option types for the alarm and event list: five layouts for an alarm's sound text,
 * two ways to play it, a set of filter lists, and the grid views. These are only types with no
 * behaviour of their own.
 */
namespace WelneTro.Alarm.AlarmEventsList
{
    using WelneTro.UiObject;

    public enum AlarmSoundFormat
    {
        AlarmSourceAndDesc,
        AlarmDeviceAndDesc,
        AlarmAreaAndDesc,
        AlarmAreaAndDeviceAndDesc,
        OnlyDesc
    }

    /// <summary>
    /// As a struct, a copy of this value still shares the same dictionary instances, so a list
    /// changed through one copy shows in every copy. In default(FilterWay_Info), every dictionary
    /// field is null.
    /// </summary>
    public struct FilterWay_Info
    {
        public UiAlarmFilterWay filterWay;
        public System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<UiFilterType>> AlarmClassFilterTypeList;
        public System.Collections.Generic.Dictionary<uint, System.Collections.Generic.List<UiFilterType>> BrushCardFilterTypeList;
        public System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<UiFilterType>> CustomAlarmLevelFilterTypeList;
        public System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<UiFilterType>> PreDefAlarmLevelFilterTypeList;
    }

    public enum SoundPlayType
    {
        FilePlay,
        TTSPlay
    }

    public enum TypeOfGridView
    {
        OperatingInfo,
        NormalEvent,
        CarEvent,
        AllAlarm,
        NormalAlarm,
        ImportantAlarm,
        UrgentAlarm,
        EndedAlarm,
        // The tabs the settings always show (AlarmEventConfig adds 0, 1 and 3 to the show list).
        Alarm = AllAlarm,
        /// <summary>
        /// CarTypeChange and Vehicle share the values 0 and 1 with OperatingInfo and NormalEvent.
        /// Comparisons and switch statements therefore cannot tell an alias from the member it
        /// points to.
        /// </summary>
        CarTypeChange = OperatingInfo,
        Vehicle = NormalEvent,
    }
}
