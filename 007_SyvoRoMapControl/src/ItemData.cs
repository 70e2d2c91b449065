/*
 * Holds data attached to a map item (a name, a path, a point index, the item itself and a parent
 * device id) and implements INotifyPropertyChanged so listeners are told when the name changes.
 */
using System;
using WelneTro.MapCtrl;
using System.Windows;
using System.ComponentModel;

namespace SyvoRo.MapControl
{
    public class ItemData : INotifyPropertyChanged
    {
        private string m_ObjectName;

        public string ObjectName
        {
            get { return m_ObjectName; }
            set { m_ObjectName = value;
            // Only ObjectName raises PropertyChanged; setting any other property here notifies no
            // listener.
            NotifyPropertyChanged("ObjectName");
            }
        }

        private string m_ObjectPath;

        public string ObjectPath
        {
            get { return m_ObjectPath; }
            set { m_ObjectPath = value; }
        }
        private int m_PointIndex;

        public int PointIndex
        {
            get { return m_PointIndex; }
            set { m_PointIndex = value; }
        }

        private MapItem m_Item;
        public MapItem Item
        {
            get { return m_Item; }
            set { m_Item = value; }
        }

        private int m_ParentDeviceID;

        public int ParentDeviceID
        {
            get { return m_ParentDeviceID; }
            set { m_ParentDeviceID = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            // The event field is null while nobody has subscribed, so this check skips raising it
            // then.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

    }
}
