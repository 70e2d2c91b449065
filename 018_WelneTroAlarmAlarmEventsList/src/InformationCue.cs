namespace WelneTro.Alarm.AlarmEventsList
{
    /// <summary>
    /// One line of the operating information tab: what was sent to which server, when, by whom,
    /// and whether it succeeded.
    /// </summary>
    public class InformationCue
    {
        public int TopLevelServerID { get; set; }

        public string LogTime { get; set; }

        public string IsSucess { get; set; }

        public string Description { get; set; }

        public string Operator { get; set; }
    }
}
