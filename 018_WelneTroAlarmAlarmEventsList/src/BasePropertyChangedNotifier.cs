using System.ComponentModel;

namespace WelneTro.Alarm.AlarmEventsList
{
    /// <summary>
    /// Base of the list's records, groups and combiners: raises PropertyChanged for bound views.
    /// </summary>
    public class BasePropertyChangedNotifier : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
