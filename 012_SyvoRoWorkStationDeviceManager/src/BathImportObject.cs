/*
 * Holds one bindable row of import settings: an object path, a min and max number and a plan
 * value, each raising PropertyChanged with its own name when set, plus a linked tree node whose
 * changes raise nothing.
 */
using System.ComponentModel;
using WelneTro.Tree;

namespace SyvoRo.WorkStation.DeviceManager
{
    public class BathImportObject : INotifyPropertyChanged
    {
        private string m_ObjectPath;
        public string ObjectPath
        {
            get { return m_ObjectPath; }
            // The setter always notifies, even when the new value equals the old one.
            set
            {
                m_ObjectPath = value;
                OnProperyChanged("ObjectPath");
            }
        }

        public int m_MinNum;
        public int MinNum
        {
            get { return m_MinNum; }
            set
            {
                m_MinNum = value;
                OnProperyChanged("MinNum");
            }
        }

        public int m_MaxNum;
        public int MaxNum
        {
            get { return m_MaxNum; }
            set
            {
                m_MaxNum = value;
                OnProperyChanged("MaxNum");
            }
        }

        public int m_Plan;
        public int Plan
        {
            get { return m_Plan; }
            set
            {
                m_Plan = value;
                OnProperyChanged("Plan");
            }
        }

        /// <summary>
        /// Auto-property with no notification, so listeners never hear when the node is reassigned.
        /// </summary>
        public UiTreeDataNode DataNode { get; set; }

        public void OnProperyChanged(string propertyName)
        {
            // Checking for null avoids a NullReferenceException when no listener has subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

    }
}
