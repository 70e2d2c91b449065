using System.ComponentModel;
using System.Windows.Media;

namespace WelneTro.Alarm.AlarmEventsList
{
    /// <summary>
    /// Display settings of one alarm class (Type "0") or card result: colour, sound, play count and
    /// whether it is shown. Color, SoundFile, PlayCount and IsShow raise PropertyChanged.
    /// </summary>
    public class AlarmTypeInfo : INotifyPropertyChanged
    {
        private SolidColorBrush m_color = new SolidColorBrush(Colors.Black);
        private string m_soundFile;
        private int m_playCount;
        private bool m_isShow = true;

        public int AlarmTypeId { get; set; }

        public string AlarmTypeName { get; set; }

        /// <summary>
        /// "0" for an alarm class; together with AlarmTypeId it keys the class.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Level of the alarm class.
        /// </summary>
        public int AlarmLevel { get; set; }

        /// <summary>
        /// Text of the level.
        /// </summary>
        public string Level { get; set; }

        public string MechineCode { get; set; }

        public string ServerAddress { get; set; }

        public SolidColorBrush Color
        {
            get { return m_color; }
            set
            {
                m_color = value;
                OnPropertyChanged("Color");
            }
        }

        public string SoundFile
        {
            get { return m_soundFile; }
            set
            {
                m_soundFile = value;
                OnPropertyChanged("SoundFile");
            }
        }

        public int PlayCount
        {
            get { return m_playCount; }
            set
            {
                m_playCount = value;
                OnPropertyChanged("PlayCount");
            }
        }

        public bool IsShow
        {
            get { return m_isShow; }
            set
            {
                m_isShow = value;
                OnPropertyChanged("IsShow");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    /// <summary>
    /// Display settings of one alarm level (DeviceMonitor\AlarmLevelColor.xml).
    /// </summary>
    public class AlarmLevelInfo
    {
        private bool m_isShow = true;

        public int AlarmLevelId { get; set; }

        public string AlarmLevelName { get; set; }

        public SolidColorBrush Color { get; set; }

        public string SoundFile { get; set; }

        public int PlayCount { get; set; }

        public bool IsShow
        {
            get { return m_isShow; }
            set { m_isShow = value; }
        }
    }

    /// <summary>
    /// A filter way of a server, as the choice in the colour settings.
    /// </summary>
    public class AlarmFilterTypeInfo
    {
        public AlarmFilterTypeInfo(int id, string name, string machineCode)
        {
            Id = id;
            Name = name;
            MachineCode = machineCode;
        }

        public int Id { get; private set; }

        public string Name { get; private set; }

        public string MachineCode { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
