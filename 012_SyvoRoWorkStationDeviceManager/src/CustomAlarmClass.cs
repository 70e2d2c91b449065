/*
 * Wraps a UiAlarmClass for data binding by copying its FullName, Description and Id into its own
 * properties when constructed. The string properties raise PropertyChanged only when the new value
 * differs from the stored one. The copies are not kept in sync with the wrapped object afterwards.
 */
using WelneTro.UiObject;
using System.ComponentModel;

namespace SyvoRo.WorkStation.DeviceManager
{
    public class CustomAlarmClass : INotifyPropertyChanged
    {
        private UiAlarmClass m_AlarmClass;

        private string m_AlarmClassName = "";
        private string m_description = "";

        /// <summary>
        /// These start as null and are never filled from the wrapped object, only by callers.
        /// </summary>
        private string m_LevelName;
        private string m_IsCustomClass;

        /// <summary>
        /// A null alarmClass throws a NullReferenceException when FullName is read.
        /// </summary>
        public CustomAlarmClass(UiAlarmClass alarmClass)
        {
            m_AlarmClass = alarmClass;
            // The property setters run here, but no handler can be attached yet, so nothing is
            // notified.
            this.AlarmClassName = m_AlarmClass.FullName;
            this.Description = m_AlarmClass.Description;
            this.ID = m_AlarmClass.Id;

        }

        public UiAlarmClass AlarmClass
        {
            get { return this.m_AlarmClass; }
            set
            {
                // Replacing the wrapped object does not refresh AlarmClassName, Description or ID,
                // and raises no notification.
                this.m_AlarmClass = value;
            }
        }
        public string LevelName
        {
            get { return m_LevelName; }
            set
            {
                // Strings compare by value, so assigning an equal string raises nothing, while
                // null and "" count as different.
                if (value != this.m_LevelName)
                {
                    this.m_LevelName = value;
                    this.OnPropertyChanged("LevelName");
                }
            }
        }
        public string IsCustomClass
        {
            get { return m_IsCustomClass; }
            set
            {
                if (value != this.m_IsCustomClass)
                {
                    this.m_IsCustomClass = value;
                    this.OnPropertyChanged("IsCustomClass");
                }
            }
        }

        /// <summary>
        /// Unlike the string properties, changes to ID raise no notification.
        /// </summary>
        public int ID { set; get; }

        public string AlarmClassName
        {
            get { return m_AlarmClassName; }
            set
            {
                if (value != this.m_AlarmClassName)
                {
                    this.m_AlarmClassName = value;
                    this.OnPropertyChanged("AlarmClassName");
                }
            }
        }

        public string Description
        {
            get { return m_description; }
            set
            {
                if (value != this.m_description)
                {
                    this.m_description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, the change is silently dropped.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }



    }
}
