/*
 * Holds a port number and raises PropertyChanged named "Port" on every set, so bound views can
 * refresh. The public event forwards handlers to a private backing event that OnPropertyChanged
 * fires.
 */
using System.ComponentModel;

namespace SyvoRo.WorkStation.DeviceManager
{
    class ListenPortInfo:INotifyPropertyChanged
    {
        private int m_Port;

        public ListenPortInfo(int port)
        {
            // Nothing is raised here, because no handler can be attached before the constructor
            // returns.
            this.Port = port;
        }

        public int Port
        {
            get { return m_Port; }
            set
            {
                // Raises the event even when the value is unchanged.
                m_Port = value;
                OnPropertyChanged("Port");
            }
        }


        private event PropertyChangedEventHandler PropertyChangedEvent;
        
        // 事件用此属性进行注册。
        public event PropertyChangedEventHandler PropertyChanged{
            add{
                  PropertyChangedEvent += value;
            }
            remove{
                  PropertyChangedEvent -= value;
            }
	    }

        
		#region INotifyPropertyChanged 成员    
		
        // 激发事件的处理函数
        private void OnPropertyChanged(string propertyName)
        {
            // With no handlers the event is null, so invoking it without this check would throw.
            if (this.PropertyChangedEvent != null)
                this.PropertyChangedEvent(this, new PropertyChangedEventArgs(propertyName));
        }
		#endregion

    }
}
