/*
 * Holds a device id, point index and path for data binding; each property setter stores its value,
 * then raises PropertyChanged with that property's name.
 */
using System;
using System.ComponentModel;

namespace SyvoRo.WorkStation.DeviceManager
{
    public class CustomDataRecord: INotifyPropertyChanged
    {
        private int m_DeviceId;
        public int m_PointIndex;
        private string m_Path;

        public event PropertyChangedEventHandler PropertyChanged;

        public int DeviceId
        {
            get { return m_DeviceId; }
            set
            {
                // The event fires even when the new value equals the old one.
                m_DeviceId = value;
                NotifyPropertyChanged("DeviceId");
            }
        }

        public int PointIndex
        {
            get { return m_PointIndex; }
            set
            {
                m_PointIndex = value;
                NotifyPropertyChanged("PointIndex");
            }
        }

        public string Path
        {
            get { return m_Path; }
            set
            {
                m_Path = value;
                NotifyPropertyChanged("Path");
            }
        }

        private void NotifyPropertyChanged(String info)
        {
            // With no subscribers the event is null, so invoking it unchecked would throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
