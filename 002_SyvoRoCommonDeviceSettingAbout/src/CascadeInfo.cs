/*
 * Holds a cascade address choice: a fixed list of candidate values and the selected Address, which
 * notifies listeners each time it is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;


namespace SyvoRo.Common.DeviceSettingAbout
{
    class CascadeInfo : INotifyPropertyChanged
    {
        List<Int32> m_AddressList = new List<Int32>();
        Int32 m_Address = -1;

        public CascadeInfo()
        {
            // Fills 257 entries, from -1 through 255, so the default address of -1 is the first
            // entry.
            for (Int32 i = -1; i < 256; ++i)
            {
                m_AddressList.Add(i);
            }
        }

        public List<Int32> AddressList
        {
            get { return m_AddressList; }
            // Replacing the list raises no change notification.
            set { m_AddressList = value; }
        }

        public Int32 Address
        {
            get { return m_Address; }
            set
            {
                // Notifies even when the new value equals the old one.
                m_Address = value;
                OnPropertyChanged("Address");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
