/*
 * Holds a linkage's name and description for WPF data binding, raising a change notification when
 * either is set, and keeps the UiLinkage object it refers to.
 */
using System.Windows;
using System.Windows.Controls;

using WelneTro.UiObject;
using WelneTro.Services;

using SyvoRo.Windows.Controls;

namespace SyvoRo.WorkStation.DeviceManager
{
    internal class LinkageInfo : System.ComponentModel.INotifyPropertyChanged
    {
        string m_Name;
        string m_Description;
        WelneTro.UiObject.UiLinkage m_CurrentLinkage;

        public string Name
        {
            get { return m_Name; }
            set
            {
                m_Name = value;
                this.OnPropertyChanged("Name");
            }
        }

        public string Description
        {
            get { return m_Description; }
            set
            {
                m_Description = value;
                this.OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Setting this raises no PropertyChanged, so bindings on it won't refresh when it is
        /// replaced.
        /// </summary>
        public UiLinkage CurrentLinkage
        {
            get { return m_CurrentLinkage; }
            set { m_CurrentLinkage = value; }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Passes the property name to listeners; with no handler attached the event is null and
        /// nothing is raised.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
