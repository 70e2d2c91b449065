using System.ComponentModel;
using System.Windows.Media;

namespace SyvoRo.WorkStation.DeviceManager.Control
{
    /// <summary>
    /// One shown field of a device in the sync view: its text and the brush it is drawn in (a
    /// field that differs between the device and the server is drawn in another colour).
    /// </summary>
    public class ShowDeviceInfo : INotifyPropertyChanged
    {
        private string m_Text = "";
        private Brush m_Foreground = Brushes.Black;

        public ShowDeviceInfo()
        {
        }

        public ShowDeviceInfo(string text, Brush foreground)
        {
            m_Text = text;
            m_Foreground = foreground;
        }

        public string Text
        {
            get { return m_Text; }
            set
            {
                m_Text = value;
                OnPropertyChanged("Text");
            }
        }

        public Brush Foreground
        {
            get { return m_Foreground; }
            set
            {
                m_Foreground = value;
                OnPropertyChanged("Foreground");
            }
        }

        public override string ToString()
        {
            return m_Text;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
