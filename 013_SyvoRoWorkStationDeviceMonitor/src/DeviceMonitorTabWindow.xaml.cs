/*
 * Tab window that pairs a filtered device tree with an alarm event list. The constructor turns on
 * the alarm type option, places the alarm list in alarmEventListGrid and then loads the tree. The
 * overrides expose the tree, image and folder key to the base tab window. The tree keeps only
 * areas, area groups and the two device base classes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using VCom.Windows;
using WelneTro.Tree;
using WelneTro.UiObject;

namespace SyvoRo.WorkStation.DeviceMonitor
{
    public partial class DeviceMonitorTabWindow : BaseTreeViewTabWindow
    {
        /// <summary>
        /// Alarm list control created with the window and placed into alarmEventListGrid by the
        /// constructor.
        /// </summary>
        private WelneTro.Alarm.AlarmEventsList.AlarmEventInfoList m_AlarmEventInfoList = new WelneTro.Alarm.AlarmEventsList.AlarmEventInfoList();
        /// <summary>
        /// Default folder key; the setter replaces it.
        /// </summary>
        private string m_FolderKey = "DeviceMonitor";
        public DeviceMonitorTabWindow()
        {
            InitializeComponent();
            m_AlarmEventInfoList.IsShowAlarmTypeOption = true;
            alarmEventListGrid.Children.Add(m_AlarmEventInfoList);
            LoadTreeData();
        }

        public override UiTreeView TreeView
        {
            get
            {
                // The base class reaches the tree inside the tree control that has search.
                return this.treeWithSearch.TreeView;
            }
        }

        public override System.Windows.Media.Imaging.BitmapImage ItemImage
        {
            get
            {
                // Each read builds a new image from a path under the application base directory. A
                // value passed to the setter goes to the base class and is not what this getter
                // returns.
                return new BitmapImage(new Uri(string.Format("{0}/{1}", AppDomain.CurrentDomain.BaseDirectory, "Images/monitor.png")));
            }

            set
            {
                base.ItemImage = value;
            }
        }

        public override string FolderKey
        {
            get
            {
                return m_FolderKey;
            }
            set
            {
                m_FolderKey = value;
            }
        }
    
        public override void LoadTreeData()
        {
            // Only nodes of these class IDs are kept. The two device base classes are the only
            // entries flagged with IsControlSubs.
            this.treeWithSearch.TreeView.FilterItems.AddRange(new List<FilterItem> {
                new FilterItem{ ClassaID = (int)UiClassID.Area},
                new FilterItem{ ClassaID = (int)UiClassID.AreaGroup},
                new FilterItem{ ClassaID = (int)UiClassID.ModbusTcpDeviceBase, IsControlSubs = true},
                 new FilterItem{ ClassaID = (int)UiClassID.ComDeviceBase, IsControlSubs = true},
            });
            // The tree data comes from the shared server manager of the framework window.
            this.treeWithSearch.TreeView.LoadData(FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData);
            this.treeWithSearch.TreeView.FocusedNodeChanged += new EventHandler<FocusedNodeChangedEventArgs>(TreeView_FocusedNodeChanged);
        }
        private void TreeView_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
        }

    }
}
