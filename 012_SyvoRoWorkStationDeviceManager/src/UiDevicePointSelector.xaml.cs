/*
 * Lets the user pick one analog or digital input or output point of a device from a server's
 * object tree. Loading the tree focuses any preselected device node, and each focus change
 * restarts a 500 ms timer, so only the node still focused when it fires is fetched. That fetch
 * sends GET_OBJECTS through the node's communicator and fills a fresh table from the reply, which
 * may arrive as several messages. OK then maps the chosen row back to the object collected for it.
 */
namespace SyvoRo.WorkStation.DeviceManager {
    #region Using Directives
    using static SyvoRo.Data.ServerManager;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using WelneTro.Tree;
    using WelneTro.UiMessage;
    using WelneTro.UiObject;
    using VCom.Windows;
    using VCom.Windows.UiDataGridViewControl;

    using SyvoRo.Data;
    using WelneTro.Utility.MultiLanguage;
    using WelneTro.MessageCommonStruct;
    using WelneTro.UiMessageWorkStationStruct;
    using System.Windows.Controls.Primitives;
    using System.Linq;
    #endregion

    /// <summary>
    /// UiDevicePointSelector.xaml 的交互逻辑s
    /// </summary>
    public partial class UiDevicePointSelector : BasePopupDialog {
        #region Data Members
        private UiServerTcpCommunication m_communication;
        private DispatcherTimer m_DispatcherTimer = null;
        private UiTreeDataNode m_SelectDataNode = null;
        private bool m_IsFirstLoad = true;
        private UiNameObject m_EditDevicePoint = null;
        private UiNameObject m_SelectDevicePoint = null;
        private UiTreeDataNode m_RootNode = null;
        /// <summary>
        /// -1 means no single point class was asked for, so AI, DI and AO points are all listed;
        /// the first constructor always uses it.
        /// </summary>
        private UiClassID m_OutputPointClassId = (UiClassID)(-1);

        /// <summary>
        /// Holds the point objects behind the rows of the last fetch, so OK can return the object
        /// itself rather than the row values.
        /// </summary>
        private List<UiNameObject> m_DevicePointList = new List<UiNameObject>();
        /// <summary>
        /// Each fetch increments this, and its reply is only used while the number is unchanged.
        /// </summary>
        private int m_RequestVersion = 0;

        #endregion

        #region Properties
        public UiNameObject SelectedDevicePoint {
            get {
                return m_SelectDevicePoint;
            }
        }
        public UiTreeDataNode SelectDeviceNode {
            get {
                return m_SelectDataNode;
            }
        }
        /// <summary>
        /// Empty unless both a device node and a point are set; otherwise the node path and the
        /// point full name joined by a slash, so a node path "A/B" and point "P1" give "A/B/P1".
        /// </summary>
        public string FullPath {
            get {
                if (m_SelectDataNode == null || SelectedDevicePoint == null)
                    return "";

                return m_SelectDataNode.NameObjectPath + @"/" + SelectedDevicePoint.FullName;
            }
        }

        public static readonly DependencyProperty PointDataSourseProperty =
           DependencyProperty.Register("PointData", typeof(DataView), typeof(UiDevicePointSelector));

        public DataView PointDataSourse {
            get { return (DataView)GetValue(PointDataSourseProperty); }
            set { SetValue(PointDataSourseProperty, value); }
        }
        #endregion

        public UiDevicePointSelector(UiServerTcpCommunication communication, UiNameObject editDevicePoint, UiTreeDataNode selectDeviceNode = null, UiNameObject selectDevicePoint = null) {
            InitializeComponent();
          
            this.m_communication = communication;
            this.m_OutputPointClassId = (UiClassID)(-1);
            this.m_EditDevicePoint = editDevicePoint;
            this.m_SelectDataNode = selectDeviceNode;
            this.m_SelectDevicePoint = selectDevicePoint;

            this.treeWithSearch.TreeView.Loaded += TreeView_Loaded;
            this.treeWithSearch.TreeView.FocusedNodeChanged += TreeView_FocusedNodeChanged;

            DataTable dataTable = CreateDataSource();
            PointDataSourse = dataTable.DefaultView;
        }

        /// <summary>
        /// Setting a root node also narrows the tree to that subtree and the list to points whose
        /// direction is BI.
        /// </summary>
        public UiDevicePointSelector(UiServerTcpCommunication communication, UiTreeDataNode rootNode, UiClassID pointOutputClass, UiTreeDataNode selectDeviceNode, int index) {
            InitializeComponent();

            this.m_communication = communication;
            this.m_RootNode = rootNode;
            this.m_OutputPointClassId = pointOutputClass;
            this.m_SelectDataNode = selectDeviceNode;

            this.treeWithSearch.TreeView.Loaded += TreeView_Loaded;
            this.treeWithSearch.TreeView.FocusedNodeChanged += TreeView_FocusedNodeChanged;

            DataTable dataTable = CreateDataSource();
            PointDataSourse = dataTable.DefaultView;
        }

        #region Tree Event
        /// <summary>
        /// Unsubscribes first so the tree is filled only once, on the first Loaded event. Leaves
        /// are filtered to device classes and their subclasses, and the root is the server node of
        /// this communicator unless a root node was given.
        /// </summary>
        void TreeView_Loaded(object sender, RoutedEventArgs e) {
            this.treeWithSearch.TreeView.Loaded -= TreeView_Loaded;

            UiTreeDataNode serverDataNode = ServerManager.GlobalServerManager.TreeData.GetServerNodeByCommunication(m_communication);

            this.treeWithSearch.TreeView.LeafNodeFiterItems.AddRange(new FilterItem[] {
                new FilterItem((int)UiClassID.DEVICE_BASE){ IsControlSubs = true },
            });
            if (m_RootNode != null) {
                serverDataNode = m_RootNode;
            }
            this.treeWithSearch.TreeView.LoadDataByLeafNodeFilter(ServerManager.GlobalServerManager.TreeData, serverDataNode);

            if (m_SelectDataNode != null) {
                UiTreeNode viewNode = this.treeWithSearch.TreeView.GetViewNodeByDataNode(m_SelectDataNode);
                if (viewNode != null) {
                    // Focusing the preselected node raises FocusedNodeChanged, which schedules the
                    // first grid load.
                    this.treeWithSearch.TreeView.FocusedNode = viewNode;
                }
            }
        }

        /// <summary>
        /// No node or a node without data clears the grid at once. Refocusing the same node does
        /// nothing, and a node not derived from DEVICE_BASE clears the grid. Otherwise the previous
        /// timer is stopped before a new one starts, so quickly moving through several devices
        /// sends only one request, 500 ms after the last move.
        /// </summary>
        void TreeView_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e) {
            if (e.NewFocusedNode == null || ((TreeDataViewNode)e.NewFocusedNode).DataNode == null) {
                DataTable dataTable = CreateDataSource();
                PointDataSourse = dataTable.DefaultView;
                return;
            }
            if (e.NewFocusedNode == e.OldFocusedNode)
                return;

            m_SelectDataNode = ((TreeDataViewNode)e.NewFocusedNode).DataNode;
            if (!UiNameObject.IsDerivedFrom(m_SelectDataNode.ObjectInfo.ObjectClassId, UiClassID.DEVICE_BASE)) {
                DataTable dataTable = CreateDataSource();
                PointDataSourse = dataTable.DefaultView;
                return;
            }

            if (m_DispatcherTimer != null)
                m_DispatcherTimer.Stop();

            m_DispatcherTimer = new DispatcherTimer();
            m_DispatcherTimer.Interval = TimeSpan.FromMilliseconds(500);
            m_DispatcherTimer.Tick += (object obj, EventArgs args) => {
                (obj as DispatcherTimer).Stop();
                // Reads the field at tick time, which is the node that was focused last.
                ReFreshDevicePointGrid(m_SelectDataNode);
            };
            m_DispatcherTimer.Start();
        }
        #endregion

        #region DataLoad
        /// <summary>
        /// Builds the empty table shape used both to clear the grid and to collect a reply.
        /// PointNumber is the primary key, so point indexes must be unique within one device or
        /// Rows.Add rejects the row; the key also lets FindRows look points up by index.
        /// </summary>
        private DataTable CreateDataSource() {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("PointNumber", typeof(int));
            dataTable.Columns.Add("PointName");
            dataTable.Columns.Add("PointType");
            dataTable.Columns.Add("DevicePointObject",typeof(UiDevicePoint));
            dataTable.PrimaryKey = new DataColumn[] { dataTable.Columns["PointNumber"] }; 
            return dataTable;
        }

        private void ReFreshDevicePointGrid(UiTreeDataNode dataNode) {
            UiServerTcpCommunication communication = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(dataNode);
            if (communication != null) {
                DataTable dataTable = CreateDataSource();
                // The table and the list are both started fresh before sending, and the callback
                // keeps adding to this same table for every part of the reply.
                m_DevicePointList.Clear();
                // Replies to earlier requests are ignored once a newer request has been sent.
                int requestVersion = ++m_RequestVersion;
                UiMessageBag getDevicePointsBag = new UiMessageBag((UInt16)UiWorkStationMsg.GET_OBJECTS, dataNode.ServerNO, MsgProperty.MSG_PROPERTY_SEND_WORKSTATION);
                getDevicePointsBag.MessageData.Add(UiObjectSaveMode.All);
                getDevicePointsBag.MessageData.Add(new UiObjectIdentity(dataNode.ObjectInfo.ObjectClassId, dataNode.ObjectInfo.Id));
                getDevicePointsBag.MessageData.Add(new List<GetSpecialSubObjectsType> {
                    new GetSpecialSubObjectsType(){ClassID = UiClassID.DEVICE_POINT, IsDerivedClass = true}
                });

                communication.SendMessageBag(getDevicePointsBag, (UiServerTcpCommunication comm, UiMessageBag rndMsg, UiMessageBag sndMsg) => {
                    // Drops the reply if it is empty, if a newer request was sent, or if another
                    // node is now focused.
                    if (rndMsg != null && requestVersion == m_RequestVersion && dataNode == m_SelectDataNode) {
                        // The point list is expected in the third item of the reply data; any
                        // other type leaves the grid unchanged.
                        List<WelneTro.UiObject.UiNameObject> devicePoints = rndMsg.MessageData[2] as List<UiNameObject>;
                        if (devicePoints != null) {
                            foreach (UiDevicePoint item in devicePoints) {
                                // The point being edited is skipped so it cannot be picked as its
                                // own target.
                                if (m_EditDevicePoint != null && item.ObjectClassId == m_EditDevicePoint.ObjectClassId && item.Id == m_EditDevicePoint.Id)
                                    continue;

                                // A point is kept only if it is AI, DI or AO, matches the
                                // requested class unless that is -1, and, when a root node was
                                // given, has direction BI.
                                if (item.ObjectClassId == UiClassID.AI || item.ObjectClassId == UiClassID.DI || item.ObjectClassId == UiClassID.AO) {
                                    if (item.ObjectClassId == m_OutputPointClassId || (int)m_OutputPointClassId == -1) {
                                        if (m_RootNode == null || item.Direction == UiDevicePoint.IoDirection.BI) {
                                            m_DevicePointList.Add(item);

                                            DataRow dr = dataTable.NewRow();
                                            dr["PointNumber"] = item.Index;
                                            dr["PointName"] = item.FullName;
                                            dr["PointType"] = item.ObjectClassId.GetText();
                                            dr["DevicePointObject"] = item;
                                            dataTable.Rows.Add(dr);
                                        }
                                    }
                                }
                            }

                            // Rows are bound to the grid only when no follow message is expected,
                            // so a reply split into parts appears once, complete.
                            if (!rndMsg.Head.HasFollowMsg) {
                                PointDataSourse = dataTable.DefaultView;
                                // Sorting by PointNumber is what makes FindRows in
                                // ActiveDataRecord search by index.
                                PointDataSourse.Sort = "PointNumber";
                                // The preselected point is highlighted only after the first
                                // completed load, so later device changes don't try to select it
                                // again.
                                if (m_IsFirstLoad) {
                                    ActiveDataRecord();
                                    m_IsFirstLoad = false;
                                }
                            }
                        }
                    }
                });

            }
        }

        /// <summary>
        /// Selects the row whose PointNumber equals the preselected point index, if that point is a
        /// device point and appears in the current rows.
        /// </summary>
        private void ActiveDataRecord() {
            if (m_SelectDevicePoint != null) {
                UiDevicePoint dp = m_SelectDevicePoint as UiDevicePoint;
                if (dp != null) {
                    DataRowView[] rowViews = PointDataSourse.FindRows(dp.Index);
                    if (rowViews.Count() > 0)
                        DataPresenter1.SelectedItem = rowViews[0];
                }
            }
        }
        #endregion

        private void btnOK_Click(object sender, RoutedEventArgs e) {
            if (DataPresenter1.SelectedItem != null) {
                DataRowView selectDataRow = DataPresenter1.SelectedItem as DataRowView;
                // Column 0 is PointNumber, the index used to find the matching object collected
                // during the last fetch.
                int pointIndex = Convert.ToInt32(selectDataRow.Row.ItemArray[0]);
               
                m_SelectDevicePoint = m_DevicePointList.Single(nameObject => {
                    if ((nameObject as UiDevicePoint).Index == pointIndex)
                        return true;
                    else
                        return false;
                });
                // The caller reads SelectedDevicePoint and FullPath after the dialog closes with
                // OK; with no row selected, OK leaves the dialog open.
                this.DialogResult = DialogResult.OK;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            // Closes without setting DialogResult, and any preselected point stays as it was.
            this.Close();
        }
    }
}
