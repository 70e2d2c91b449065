/*
 * Keeps one destination host's IP address text, port, minimum and maximum id and id offset as
 * properties that a data-bound view or other listener can watch. Each setter stores the new value
 * first and then raises PropertyChanged with that property's name, so a notified listener reads
 * the updated value.
 */
namespace SyvoRo.Common.DeviceSettingAbout

{
    public class DestinationHostInfo : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Until set, the address is an empty string and the four numbers are zero.
        /// </summary>
        private string m_DestinationHostIPAddr = "";
        private int m_DestinationHostPort = 0;
        private int m_DestinationHostMinId = 0;
        private int m_DestinationHostMaxId = 0;
        private int m_DestinationHostIdOffSet = 0;

        public string DestinationHostIPAddr
        {
            get
            {
                return m_DestinationHostIPAddr;
            }
            set
            {
                m_DestinationHostIPAddr = value;
                // The string must match the property name exactly, because listeners use it to
                // pick which binding to refresh; renaming the property without it silences
                // updates.
                OnPropertyChanged("DestinationHostIPAddr");
            }
        }

        /// <summary>
        /// Destination Host Port
        /// </summary>
        public int DestinationHostPort
        {
            get
            {
                return m_DestinationHostPort;
            }
            set
            {
                m_DestinationHostPort = value;
                // The event is raised even when the new value equals the old one.
                OnPropertyChanged("DestinationHostPort");
            }
        }

        public int DestinationHostMinId
        {
            get
            {
                return m_DestinationHostMinId;
            }
            set
            {
                m_DestinationHostMinId = value;
                OnPropertyChanged("DestinationHostMinId");
            }
        }

        public int DestinationHostMaxId
        {
            get
            {
                return m_DestinationHostMaxId;
            }
            set
            {
                m_DestinationHostMaxId = value;
                OnPropertyChanged("DestinationHostMaxId");
            }
        }

        public int DestinationHostIdOffSet
        {
            get
            {
                return m_DestinationHostIdOffSet;
            }
            set
            {
                m_DestinationHostIdOffSet = value;
                OnPropertyChanged("DestinationHostIdOffSet");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so this check avoids a NullReferenceException
            // and sends nothing.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
