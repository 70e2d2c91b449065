/*
 * Wraps a UiAlarmCondition as a bindable item: it copies the full name, description and id at
 * construction and raises PropertyChanged when Name, Description or DevicePointCondition is
 * assigned.
 */
using System.ComponentModel;

using WelneTro.UiObject;

namespace SyvoRo.WorkStation.DeviceManager
{
    public class CustomAlarmCondition : INotifyPropertyChanged
    {

        /// <summary>
        /// Backing fields start as empty strings, so the getters return "" rather than null until
        /// assigned.
        /// </summary>
        string m_Name = "";
        string m_description = "";
        string m_DevicePointCondition = "";


        /// <summary>
        /// AlarmCondition and ID are plain auto-properties, so changing them raises no
        /// notification.
        /// </summary>
        public UiAlarmCondition AlarmCondition { get; set; }
        public int ID { get; set; }
        public string Name
        {
            get { return m_Name; }
            set
            {
                if (value != m_Name)
                {
                    m_Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        public string Description
        {
            get { return m_description; }
            set
            {
                if (value != m_description)
                {
                    m_description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }

        public string DevicePointCondition
        {
            get { return m_DevicePointCondition; }
            // Unlike Name and Description, this setter notifies even when the new value equals the
            // old one.
            set
            {
                m_DevicePointCondition = value;
                this.OnPropertyChanged("DevicePointCondition");
            }
        }

        public CustomAlarmCondition(string machineCode, UiAlarmCondition alarmCondition)
        {
            AlarmCondition = alarmCondition;
            // These setters raise PropertyChanged, but no handler can be attached yet inside the
            // constructor.
            Name = alarmCondition.FullName;
            Description = alarmCondition.Description;
            ID = alarmCondition.Id;
        }



        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName)
        {
            // The null check skips raising when nothing has subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
