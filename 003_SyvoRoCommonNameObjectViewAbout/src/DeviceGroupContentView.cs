/*
 * Shows a device group as a grid of its child devices alongside a map tab. SetFocusNode finds the
 * focused node's main TCP communicator and clears the grid. For each child whose class derives
 * from the Modbus TCP device or passive device class, it requests that name object and adds a grid
 * row from the callback. A counter stamps each SetFocusNode call so that callbacks from an earlier
 * focus add nothing. Double-clicking a row activates that child in the tree, and closing the
 * communicator empties the grid and the map canvas.
 */
namespace SyvoRo.Common.NameObjectViewAbout
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using SyvoRo.Data; 
    using SyvoRo.MapControl;
    using WelneTro;
    using WelneTro.Common;
    using WelneTro.Tree;
    using WelneTro.UiMessage;
    using WelneTro.UiObject;
    using WelneTro.Utility.MultiLanguage; 


    /// <summary>
    /// DeviceGroupContentView.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceGroupContentView : BaseNameObjectContentView
    {
        /// <summary>
        /// Rows shown by the grid; every Clear and Add on it happens while holding
        /// m_ChildDeviceInfoListLock.
        /// </summary>
        private ObservableCollection<ChildDeviceInfo> m_ChildDeviceInfoList = new ObservableCollection<ChildDeviceInfo>(); 
        
        /// <summary>
        /// Shared by SetFocusNode, the GetNameObject callbacks and the Closed handler so that
        /// clearing and adding rows never interleave.
        /// </summary>
        private readonly Object m_ChildDeviceInfoListLock = new Object();

        ShowMapControl m_MapCtrl; 
        UiTreeNode m_CurrentTreeNode;
        UiServerTcpCommunication m_Communication;

        /// <summary>
        /// Generation counter for SetFocusNode. Focusing node A raises it to 1 and focusing B
        /// raises it to 2, so callbacks captured with 1 compare unequal and return without adding
        /// rows.
        /// </summary>
        int m_ShowIndex = 0; 

        public DeviceGroupContentView()
        {
            InitializeComponent();

            // The grid is bound to the live collection, so rows appear as callbacks add them.
            dgvContentView.ItemsSource = m_ChildDeviceInfoList; 
            dgvContentView.PreviewMouseDoubleClick += new MouseButtonEventHandler(dgvContentView_PreviewMouseDoubleClick);

            m_MapCtrl = new ShowMapControl(); 
            // Loaded may come before any node is focused; the handler then does nothing, and
            // SetFocusNode loads the map itself.
            m_MapCtrl.Loaded += new RoutedEventHandler(m_MapCtrl_Loaded);

            m_MapCtrl.IsShowMapEditMenu = true; 
            m_MapCtrl.MapDataChanage += new Action(m_MapCtrl_MapDataChanage);
            m_MapCtrl.Tag = this;  
            mapTabItem.Content = m_MapCtrl;
        }

        private void dgvContentView_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // If the sender is not this grid type, dgv is null, GetPositionRow returns null and
            // the click is ignored.
            var dgv = sender as VCom.Windows.UiDataGridViewControl.UiDataGridView;
            DataGridRow dgvr = GetPositionRow(dgv, e.GetPosition(dgv));
            if (dgvr != null)
            {
                dgvr.IsSelected = true;
                var childInfo = dgvr.DataContext as ChildDeviceInfo;
                if (childInfo.DeviceUiTreeNode != null)
                {
                    // If the child's own view node is attached to a tree view, it is activated
                    // directly. Otherwise the parent's tree view brings the data node into view
                    // and looks up the matching view node, which is expanded and activated only if
                    // found.
                    if (childInfo.DeviceUiTreeNode.TreeView != null)
                    {
                        childInfo.DeviceUiTreeNode.TreeView.BringTreeNodeIntoView(childInfo.DeviceUiTreeNode.DataNode);

                        childInfo.DeviceUiTreeNode.IsExpanded = true;
                        childInfo.DeviceUiTreeNode.IsActive = true;
                    }
                    else if (childInfo.DeviceUiTreeNode.Parent.TreeView != null)
                    {
                        childInfo.DeviceUiTreeNode.Parent.TreeView.BringTreeNodeIntoView(childInfo.DeviceUiTreeNode.DataNode);
                        var node = childInfo.DeviceUiTreeNode.Parent.TreeView.GetViewNodeByDataNode(childInfo.DeviceUiTreeNode.DataNode); 
                        if (node != null)
                        {
                            node.IsExpanded = true;
                            node.IsActive = true;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Hit-tests the point and walks up the visual tree to the enclosing DataGridRow. Returns
        /// null when there is no grid, nothing is hit, or the hit lies outside any row, such as on
        /// a header or empty area.
        /// </summary>
        private DataGridRow GetPositionRow(VCom.Windows.UiDataGridViewControl.UiDataGridView dgv, Point pos)
        {
            if (dgv != null)
            {
                HitTestResult result = VisualTreeHelper.HitTest(dgv, pos);
                if (result != null)
                {
                    DataGridRow dgvRow = WelneTro.Utilities.FindVisualParent<DataGridRow>(result.VisualHit);
                    if (dgvRow != null)
                    {
                        return dgvRow;
                    }
                }
            }
            return null;
        }

        private void m_MapCtrl_MapDataChanage()
        {
        }

        /// <summary>
        /// Points the map at the focused node's tree view and data node, but only if SetFocusNode
        /// has already run.
        /// </summary>
        private void m_MapCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_CurrentTreeNode != null)
            {
                m_MapCtrl.FocuseTreeView  = m_CurrentTreeNode.TreeView;
                m_MapCtrl.FocuseTreeNode = m_CurrentTreeNode.DataNode;
                m_MapCtrl.LoadNameObject(m_MapCtrl.MapCtrl, m_MapCtrl.GetType(), null, null); 
            }
        }
        public override void SetFocusNode(UiTreeNode node)
        {
            // Cleared first so that a null node leaves no communicator from the previous focus;
            // with a null node nothing else runs and the grid keeps its rows.
            m_Communication = null;
            m_CurrentTreeNode = node;
            if (m_CurrentTreeNode != null)
            {
                m_Communication = UiTreeNodeHelper.GetMainCommunicator<WelneTro.UiMessage.UiServerTcpCommunication>(m_CurrentTreeNode);
                // Without a communicator the method stops before the counter is raised and before
                // the grid is cleared, so the previous rows stay visible.
                if (m_Communication == null) return;
                m_Communication.Closed += new EventHandler<CommunicationEventArgs>(m_Communication_Closed);

                // Raised before capture so that this call's callbacks carry the new value and any
                // older ones see a mismatch.
                m_ShowIndex++;
                int currentIndex = m_ShowIndex;

                lock (m_ChildDeviceInfoListLock)
                {
                    m_ChildDeviceInfoList.Clear();
                } 

                // Each child is checked against the counter, so iteration stops adding requests
                // once a newer SetFocusNode has started.
                node.ForEach(childNode =>
                {
                    if (m_ShowIndex!=currentIndex)
                    {
                        return;
                    }

                    if (childNode != null && childNode.DataNode != null)
                    {
                        // The Modbus TCP test runs first, so a class deriving from both ids takes
                        // this branch. Children matching neither class get no row.
                        if (UiNameObject.IsDerivedFrom(childNode.DataNode.ObjectInfo.ObjectClassId, UiClassID.CID_DEVICE_MODBUS_TCP_DEVICE))
                        {
                            // The row is built only inside the callback, from the returned object,
                            // with all child data requested.
                            UiNameObjectInfoManager.GetNameObjectInfoManager().GetNameObject<UiModbusTcpDeviceBase>(m_Communication, m_Communication.TopLevelServerNO, childNode.DataNode.ObjectInfo.ObjectClassId, childNode.DataNode.ObjectInfo.Id, (obj) =>
                            {
                                // Rechecked here because the object may arrive after another node
                                // has been focused.
                                if (m_ShowIndex != currentIndex)
                                {
                                    return;
                                }
                                lock (m_ChildDeviceInfoListLock)
                                {
                                    var newData = new ChildDeviceInfo();
                                    newData.Name = obj.FullName;
                                    newData.Model = VCom.Windows.Common.DeviceModelManager.Single.GetDeviceModelString(obj.DeviceType);
                                    newData.Address = obj.NetAddress;
                                    newData.Type = MultiLanguageHelper.GetMultiLanguage("DeviceGroupContentView.NetDevice", this);
                                    // A version of 0 leaves Version unset; any other value is cast
                                    // to ushort and formatted as a version string.
                                    if (obj.Version != 0)
                                    {
                                        newData.Version = VCom.Windows.Common.DeviceDataParse.UShortToVersionString((ushort)obj.Version);
                                    }
                                    if (childNode.DataNode != null)
                                    {
                                        // Any status other than Offline shows "Yes". If DataNode
                                        // has become null, IsOnline stays unset.
                                        if (childNode.DataNode.StatusIndex == UiNameObjectStatusIndex.Offline)
                                        {
                                            newData.IsOnline = MultiLanguageHelper.GetMultiLanguage("DeviceGroupContentView.No", this);
                                        }
                                        else
                                        {
                                            newData.IsOnline = MultiLanguageHelper.GetMultiLanguage("DeviceGroupContentView.Yes", this);
                                        }
                                    }
                                    // Kept so a double-click on this row can navigate back to the
                                    // child in the tree.
                                    newData.DeviceUiTreeNode = childNode;
                                    m_ChildDeviceInfoList.Add(newData);
                                }
                            }
                            , UiObjectSaveMode.AllChildData, false);
                        }
                        else if (UiNameObject.IsDerivedFrom(childNode.DataNode.ObjectInfo.ObjectClassId, UiClassID.CID_DEVICE_PASSIVE_DEVICE))
                        {
                            // Passive devices differ from the Modbus branch in three ways: the
                            // address comes from Address.ToString(), the model comes from
                            // ComDeviceType through the sub-device model lookup, and the type text
                            // is the COM-device string.
                            UiNameObjectInfoManager.GetNameObjectInfoManager().GetNameObject<UiComDeviceBase>(m_Communication, m_Communication.TopLevelServerNO, childNode.DataNode.ObjectInfo.ObjectClassId, childNode.DataNode.ObjectInfo.Id, (obj) =>
                            {
                                if (m_ShowIndex != currentIndex)
                                {
                                    return;
                                }
                                lock (m_ChildDeviceInfoListLock)
                                {
                                    var newData = new ChildDeviceInfo();
                                    newData.Name = obj.FullName;
                                    newData.Address = obj.Address.ToString();
                                    newData.Type = MultiLanguageHelper.GetMultiLanguage("DeviceGroupContentView.ComDevice", this);
                                    if (obj.Version != 0)
                                    {
                                        newData.Version = VCom.Windows.Common.DeviceDataParse.UShortToVersionString((ushort)obj.Version);
                                    }
                                    if (childNode.DataNode != null)
                                    {
                                        if (childNode.DataNode.StatusIndex == UiNameObjectStatusIndex.Offline)
                                        {
                                            newData.IsOnline = MultiLanguageHelper.GetMultiLanguage("DeviceGroupContentView.No", this);
                                        }
                                        else
                                        {
                                            newData.IsOnline = MultiLanguageHelper.GetMultiLanguage("DeviceGroupContentView.Yes",this);
                                        }
                                    }
                                    newData.DeviceUiTreeNode = childNode;
                                    newData.Model = VCom.Windows.Common.DeviceModelManager.Single.GetSubDeviceModelString(obj.ComDeviceType);
                                    m_ChildDeviceInfoList.Add(newData);
                                }
                            }
                            , UiObjectSaveMode.AllChildData, false);
                        }
                    }
                });

                // The map is retargeted after the row requests are issued, using the same steps as
                // the Loaded handler.
                if (m_MapCtrl != null)
                {
                    m_MapCtrl.FocuseTreeView  = m_CurrentTreeNode.TreeView;
                    m_MapCtrl.FocuseTreeNode = m_CurrentTreeNode.DataNode;
                    m_MapCtrl.LoadNameObject(m_MapCtrl.MapCtrl, m_MapCtrl.GetType(), null, null); 
                }
            }
        }

        /// <summary>
        /// Runs when the communicator subscribed in SetFocusNode closes. It removes all rows under
        /// the lock and empties the map canvas, leaving the focused node and counter unchanged.
        /// </summary>
        void m_Communication_Closed(object sender, CommunicationEventArgs e)
        {
            lock (m_ChildDeviceInfoListLock)
            {
                m_ChildDeviceInfoList.Clear();
            }

            if (m_MapCtrl != null)
            {
                m_MapCtrl.MapCtrl.UiMapCanvas.ClearAllItem(); 
            }
        }

        /// <summary>
        /// Returns the single map control created in the constructor, which is never null.
        /// </summary>
        public override ShowMapControl GetCurrentMapControl()
        {
            return m_MapCtrl; 
        }
    }
}
