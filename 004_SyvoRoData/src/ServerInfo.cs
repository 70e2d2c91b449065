using System.ComponentModel;
namespace SyvoRo.Data
{
    /// <summary>
    /// 서버 정보 클래스
    /// </summary>
    public class ServerInfo : INotifyPropertyChanged
    {
        private string m_ServerName;
        private string m_ServerIP;
        /// <summary>
        /// Port holds this value until a caller assigns one.
        /// </summary>
        private int m_Port = 22110;
        /// <summary>
        /// 서버명
        /// </summary>
        public string ServerName
        {
            get { return m_ServerName; }
            set
            {
                m_ServerName = value;
                // The string must match the property name exactly, or bound controls will not
                // refresh. The event fires even when the assigned value is unchanged.
                OnPropertyChanged("ServerName");
            }
        }
        /// <summary>
        /// 서버 아이피
        /// </summary>
        public string ServerIP
        {
            get { return m_ServerIP; }
            set
            {
                m_ServerIP = value;
                OnPropertyChanged("ServerIP");
            }
        }
        /// <summary>
        /// 서버 포트
        /// </summary>
        public int Port
        {
            get { return m_Port; }
            set
            {
                m_Port = value;
                OnPropertyChanged("Port");
            }
        }
        /// <summary>
        /// 프로퍼티 변경 이벤트 핸들러
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 프로퍼티 변경 이벤트 실행 함수
        /// </summary>
        /// <param name="propertyName">변경된 프로퍼티 명</param>
        public void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event field is null, so raising it without this check would
            // throw a NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
