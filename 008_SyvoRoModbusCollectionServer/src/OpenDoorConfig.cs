/*
 * A settings holder for remote door opening, with the switch, the listening port and the list of
 * door points; it defaults to disabled on port 7850 with an empty list.
 */
using System.Collections.ObjectModel;

namespace SyvoRo.ModbusCollectionServer
{
    public class OpenDoorConfig
    {
        private bool m_OpenDoorEnabled = false;
        private int m_Port = 7850;
        /// <summary>
        /// Starts as an empty list, but the setter accepts any value, null included.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<OpenDoorPointInfo> m_OpenDoorPointInfoList = new System.Collections.ObjectModel.ObservableCollection<OpenDoorPointInfo>();
        public bool OpenDoorEnabled
        {
            get { return m_OpenDoorEnabled; }
            set { m_OpenDoorEnabled = value; }
        }
        public int Port
        {
            get { return m_Port; }
            set { m_Port = value; }
        }
        /// <summary>
        /// 远端开门门点列表
        /// </summary>
        public ObservableCollection<OpenDoorPointInfo> OpenDoorPointInfoList
        {
            get { return m_OpenDoorPointInfoList; }
            set { m_OpenDoorPointInfoList = value; }
        }
    }
}
