/*
 * Holds the display values of one sub-device so that a bound view can show them, each value
 * starting as a ShowDeviceInfo built from an empty string and a black brush. ModelName, Address
 * and DeviceName raise PropertyChanged when replaced, while Index and ModelId do not.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace SyvoRo.WorkStation.DeviceManager.Control
{
    class SubDeviceInfo:INotifyPropertyChanged
    {
        //Index
        private ShowDeviceInfo m_Index = new ShowDeviceInfo("", Brushes.Black);
        /// <summary>
        /// The setter raises no PropertyChanged, so a view bound to Index is not told when it is
        /// replaced.
        /// </summary>
        public ShowDeviceInfo Index
        {
            set { m_Index = value; }
            get { return m_Index; }
        }

        private ShowDeviceInfo m_ModelName = new ShowDeviceInfo("", Brushes.Black);
        int m_ModelId = 0;

        public ShowDeviceInfo ModelName
        {
            // Only replacing the whole object raises the event; changes made inside the current
            // ShowDeviceInfo are not reported here.
            set
            {
                m_ModelName = value;
                OnPropertyChanged("ModelName");
            }

            get { return m_ModelName; }
        }

        /// <summary>
        /// Defaults to 0 and, like Index, raises no change notification.
        /// </summary>
        public int ModelId
        {
            set { m_ModelId = value; }
            get { return m_ModelId; }
        }

        private ShowDeviceInfo m_Address = new ShowDeviceInfo("", Brushes.Black);
        public ShowDeviceInfo Address
        {
            set
            {
                m_Address = value;
                OnPropertyChanged("Address");
            }
            get { return m_Address; }
        }

        private ShowDeviceInfo m_DeviceName = new ShowDeviceInfo("", Brushes.Black);
        public ShowDeviceInfo DeviceName
        {
            set
            {
                m_DeviceName = value;
                OnPropertyChanged("DeviceName");
            }
            get { return m_DeviceName; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The name passed in must match the property name exactly, or bound views will not
        /// refresh.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
