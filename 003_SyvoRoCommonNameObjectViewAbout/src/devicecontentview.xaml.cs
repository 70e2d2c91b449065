/*
 * Shows the device selected in a tree: its name, model, description and version, a sorted grid of
 * its device points, and a tab that holds either a map or a battery-group panel depending on the
 * device type. SetFocusNode drives the flow: it rebinds to the node's server connection, asks
 * GetDeviceInfo for the device type, then GetDevicePoints fills the grid and ChangedView swaps the
 * tab content. Server messages handled by communication_MessageBagReceived add, update, delete or
 * refresh points in the same collection under m_DevicePointsLock. Replies arrive asynchronously,
 * so most callbacks compare the node they were issued for with m_CurrentTreeNode and drop results
 * for a node the user has left. Right-clicking a grid row offers edit and, for output points,
 * control, and both are passed out through the two public events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using WelneTro.Utility.MultiLanguage;
using WelneTro.UiObject;
using SyvoRo.MapControl;
using VCom.Windows.Common;
using WelneTro;
using WelneTro.UiMessageDeviceStruct;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;
using WelneTro.Tree;
using VCom.Windows.UiDataGridViewControl;



namespace SyvoRo.Common.NameObjectViewAbout
{
    /// <summary>
    /// DeviceContentView.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceContentView : BaseNameObjectContentView
    {
        /// <summary>
        /// Node whose data is on screen. Asynchronous replies compare against it by reference to
        /// decide whether they still apply, and it is set to null when the server reports this
        /// device deleted.
        /// </summary>
        private UiTreeNode m_CurrentTreeNode = null;
        /// <summary>
        /// Data node given to the battery-group panel, taken from the constructor argument or from
        /// the focused node.
        /// </summary>
        private UiTreeDataNode m_dataNode = null;
        /// <summary>
        /// Device type from the last GetDeviceInfo reply, 0 when unknown. In filtered mode
        /// GetDevicePoints uses it to pick the point configuration that can hide points.
        /// </summary>
        private int m_CurrentDeviceType = 0;
        /// <summary>
        /// Connection whose MessageBagReceived and Closed events this view listens to. SetFocusNode
        /// unsubscribes from it before switching.
        /// </summary>
        private UiServerTcpCommunication m_CurrentCommunication = null;
        /// <summary>
        /// Raised by the Control context-menu item with the chosen point. Nothing happens if no
        /// handler is attached.
        /// </summary>
        public event Action<DevicePointOperationEventArgs> ControlDevicePointHandler = null;
        /// <summary>
        /// Raised by the Edit context-menu item with the chosen point.
        /// </summary>
        public event Action<DevicePointOperationEventArgs> EditDevicePointHandler = null;
        /// <summary>
        /// Serializes changes to DevicePoints made by message callbacks, the Closed handler and the
        /// list rebuild in GetDevicePoints.
        /// </summary>
        private readonly object m_DevicePointsLock = new object();

        /// <summary>
        /// Panel shown instead of the map for battery device types. It is created on first need and
        /// reused afterwards.
        /// </summary>
        private BatteryGroupControl m_BatteryGroupControl = null;
        /// <summary>
        /// Map shown for all other device types. It is created on first need and kept after being
        /// hidden.
        /// </summary>
        private ShowMapControl m_MapCtrl = null;
        /// <summary>
        /// Backing property for the point grid. It stays null until the first GetDevicePoints call
        /// creates the collection and its sort.
        /// </summary>
        public static readonly DependencyProperty DevicePointsProperty =
            DependencyProperty.Register("DevicePoints", typeof(ObservableCollection<DevicePointData>), typeof(DeviceContentView), new UIPropertyMetadata(null));
        /// <summary>
        /// GetDevicePoints assigns it only when it is null, then clears and refills the same
        /// instance, so the ascending PointIndex sort on its default view stays in force.
        /// </summary>
        public ObservableCollection<DevicePointData> DevicePoints
        {
            get { return (ObservableCollection<DevicePointData>)GetValue(DevicePointsProperty); }
            set { SetValue(DevicePointsProperty, value); }
        }

        /// <summary>
        /// Device type values that switch the tab to the battery-group panel. The constructor and
        /// ChangedView both test against this set.
        /// </summary>
        private HashSet<int> m_batteryDeviceTypes = new HashSet<int>() {5904};

        /// <summary>
        /// Both arguments are optional. Only when both are given does the constructor look up the
        /// object and choose the tab content before any node is focused.
        /// </summary>
        public DeviceContentView(UiTreeDataNode treeNode = null, UiServerTcpCommunication currentCommunication = null)
        {
            InitializeComponent();

            if (treeNode != null && currentCommunication != null)
            {
                // The lookup is asynchronous, so the tab content and the two fields below are set
                // only when the reply comes back, and stay unset if it returns null.
                VCom.Windows.Common.UiNameObjectManager.Single.GetNameObject(currentCommunication, treeNode.ObjectInfo.Id, treeNode.ObjectInfo.ObjectClassId,
                    (UiNameObject nameObject) =>
                    {
                        if (nameObject != null)
                        {
                             bool isBattery = false;                           
                             // A Modbus TCP device whose DeviceType is in m_batteryDeviceTypes
                             // gets the battery panel. Every other object, including non-Modbus
                             // ones, gets the map.
                             if (nameObject is UiModbusTcpDeviceBase)
                            {
                                var tempNameObject = nameObject as UiModbusTcpDeviceBase;
                                
                                if (m_batteryDeviceTypes.Contains(tempNameObject.DeviceType))
                                {
                                    isBattery = true;
                                }
                            }

                             m_dataNode = treeNode;
                             m_CurrentCommunication = currentCommunication;
                             if (!isBattery)
                            {
                                m_MapCtrl = new ShowMapControl();
                                // When the map is loaded, MapReload fills it, using the focused
                                // node if one has been set by then.
                                m_MapCtrl.Loaded += new RoutedEventHandler(m_MapCtrl_Loaded);
                                this.mapTabItem.Content = m_MapCtrl;
                            }
                            else
                            {                               
                                // The panel is built with the node and connection passed to the
                                // constructor.
                                m_BatteryGroupControl = new BatteryGroupControl(m_dataNode, m_CurrentCommunication);
                                this.mapTabItem.Content = m_BatteryGroupControl;
                            }
                        }
                    }
                    );
            }
            // Uses a preview handler so the row under the pointer is selected before the context
            // menu opens.
            this.dgvDeviceList.PreviewMouseRightButtonDown += new MouseButtonEventHandler(dgvDeviceList_PreviewMouseRightButtonDown);

            // Ctrl+Alt+P reloads the point list without the configuration-based hiding.
            PreviewKeyDown += new KeyEventHandler(DeviceContentView_PreviewKeyDown);
        }

        /// <summary>
        /// 根据当前视图的类型进行修改
        /// </summary>
        /// <param name="deviceType"></param>
        private void ChangedView(int deviceType)
        {
            //非电池总成
            if (!m_batteryDeviceTypes.Contains(deviceType))
            {
                // For a non-battery type, the battery panel is hidden and the map is created if
                // needed, then made the tab content and shown.
                if (m_BatteryGroupControl != null)
                {
                    m_BatteryGroupControl.Visibility = Visibility.Collapsed;
                }
                    if (m_MapCtrl == null)
                    {
                        m_MapCtrl = new ShowMapControl();
                        m_MapCtrl.Loaded += new RoutedEventHandler(m_MapCtrl_Loaded);
                    }


                    // Clearing Content first detaches the control, so the next assignment hosts it
                    // again even when it was already the content.
                    this.mapTabItem.Content = null;
                    this.mapTabItem.Content = m_MapCtrl;
                    m_MapCtrl.Visibility = Visibility.Visible;               
            }
            else
            {
                // For a battery type, the map is hidden and its canvas stopped. The battery panel,
                // built with the current data node and connection on first use, then takes over
                // the tab.
                if (m_MapCtrl != null)
                {
                    m_MapCtrl.Visibility = Visibility.Collapsed;
                    m_MapCtrl.MapCtrl.UiMapCanvas.StopRunning();
                }
                if (m_BatteryGroupControl == null)
                {
                    m_BatteryGroupControl = new BatteryGroupControl(m_dataNode, m_CurrentCommunication);                 
                }
                this.mapTabItem.Content = null;
                this.mapTabItem.Content = m_BatteryGroupControl;
                m_BatteryGroupControl.Visibility = Visibility.Visible;
            }
        }

        void DeviceContentView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only exactly Control+Alt counts; with Shift also held, Modifiers differ and the key
            // is ignored. Passing true skips the relation-info filter, but the index ranges in
            // AddDevicePoint still apply.
            if (e.KeyboardDevice.Modifiers == (ModifierKeys.Control | ModifierKeys.Alt) && e.Key == Key.P)
            {
                // Does nothing until a node has been focused.
                if (m_CurrentTreeNode != null)
                {
                    this.GetDevicePoints(m_CurrentTreeNode, true);
                }
            }
        }

        /// <summary>
        /// Runs each time the map control is loaded into the visual tree.
        /// </summary>
        void m_MapCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            MapReload();
        }

        private void MapReload()
        {
            // Turns on the map's edit menu and points its Tag back at this view. Objects are
            // loaded only when a node is focused; otherwise only these settings are applied.
            if (m_MapCtrl != null)
            {
                m_MapCtrl.IsShowMapEditMenu = true;
                m_MapCtrl.MapDataChanage += new Action(m_MapCtrl_MapDataChanage);
                m_MapCtrl.Tag = this;
                if (m_CurrentTreeNode != null)
                {
                    m_MapCtrl.FocuseTreeView = m_CurrentTreeNode.TreeView;
                    m_MapCtrl.FocuseTreeNode = m_CurrentTreeNode.DataNode;
                    // Points the map at the focused tree view and data node, then loads objects
                    // for them.
                    m_MapCtrl.LoadNameObject(m_MapCtrl.MapCtrl, m_MapCtrl.GetType(), null, null);
                }
            }
        }

        void m_MapCtrl_MapDataChanage()
        {

        }

        public override void SetFocusNode(WelneTro.Tree.UiTreeNode node)
        {
            // Detaching from the previous connection first keeps events from the old server out of
            // this view.
            if (m_CurrentCommunication != null)
            {
                m_CurrentCommunication.MessageBagReceived -= communication_MessageBagReceived;
                m_CurrentCommunication.Closed -= m_CurrentCommunication_Closed;             
            }
            // A null node, or one without a data node, leaves the displayed data as it is, but the
            // view is already detached from the old connection.
            if (node != null && node.DataNode != null)
            {
                m_CurrentCommunication = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(node);
                if (m_CurrentCommunication != null)
                {                  
                    // Removing before adding keeps exactly one subscription when the new
                    // connection is the same object as the old one.
                    m_CurrentCommunication.MessageBagReceived -= communication_MessageBagReceived;
                    m_CurrentCommunication.Closed -= m_CurrentCommunication_Closed;
                    m_CurrentCommunication.MessageBagReceived += communication_MessageBagReceived;
                    m_CurrentCommunication.Closed += m_CurrentCommunication_Closed;
                }

                // Fields other than the name are blanked until the device reply fills them.
                this.txtName.Text = node.DataNode.DisplayText;
                this.txtDeviceType .Text = "";
                this.txtDescription.Text = "";
                this.txtVersion.Text = "";

                // Set before the request is sent, so the reply's check against m_CurrentTreeNode
                // recognises this node.
                m_CurrentTreeNode = node;
                m_dataNode = node.DataNode;
                // In the callback, the points are requested first, then the tab is switched for
                // the type, then whichever control is visible is pointed at the node.
                this.GetDeviceInfo(node, (int deviceType) =>
                {
                    m_CurrentDeviceType = deviceType;

                    this.GetDevicePoints(node, false);

                    ChangedView(m_CurrentDeviceType);                  

                    if (m_CurrentTreeNode != null)
                    {                   
                        // The map reloads only when it is visible, so a map hidden for a battery
                        // device loads no objects.
                        if (m_MapCtrl != null && m_MapCtrl.Visibility == Visibility.Visible)
                        {                        
                            m_MapCtrl.FocuseTreeView = m_CurrentTreeNode.TreeView;
                            m_MapCtrl.FocuseTreeNode = m_CurrentTreeNode.DataNode;
                            m_MapCtrl.LoadNameObject(m_MapCtrl.MapCtrl, m_MapCtrl.GetType(), null, null);                                                
                        }
                        // The battery panel gets the current connection and data node, which may
                        // differ from those it was built with.
                        if (m_BatteryGroupControl != null && m_BatteryGroupControl.Visibility == Visibility.Visible)
                        {
                            m_BatteryGroupControl.SetDeviceInfo(m_CurrentCommunication, m_dataNode);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// On disconnect, the grid, the map items and the four text fields are cleared.
        /// m_CurrentTreeNode and the event subscriptions are left in place.
        /// </summary>
        void m_CurrentCommunication_Closed(object sender, CommunicationEventArgs e)
        {
            // Locked because message callbacks change the same collection.
            lock (m_DevicePointsLock)
            {
                if (this.DevicePoints != null)
                {
                    this.DevicePoints.Clear();
                }
            }
            if (m_MapCtrl != null)
            {
                // Only the map's items are cleared; the map control itself is kept.
                m_MapCtrl.MapCtrl.UiMapCanvas.ClearAllItem();
            }
            this.txtName.Text = "";
            this.txtDeviceType.Text = "";
            this.txtDescription.Text = "";
            this.txtVersion.Text = "";
        }

        /// <summary>
        /// Handles server messages on this connection. Only the four command IDs below are acted
        /// on, and any other message is ignored.
        /// </summary>
        void communication_MessageBagReceived(object sender, MessageBagEventArgs e)
        {
            if (e.MessageBag != null)
            {
                switch (e.MessageBag.Head.CommandID)
                {
                    // Add response: the new object is at MessageData index 1. Device points are
                    // fetched again in full and added only if their parent device is the one
                    // shown.
                    case (int)UiLinkNameObjectCommandId.AddNameObjectRspCmdId:
                        {
                            UiNameObject addObj = e.MessageBag.MessageData[1] as UiNameObject;
                            if (addObj != null && UiNameObject.IsDerivedFrom(addObj.ObjectClassId, UiClassID.UiClassID_DevicePoint_DevicePoint))
                            {
                                GetNameObject(addObj.Id, addObj.ObjectClassId, e.Communication, (UiNameObject obj) =>
                                {
                                    UiDevicePoint point = obj as UiDevicePoint;
                                    if (point != null && m_CurrentTreeNode != null && m_CurrentTreeNode.DataNode != null && m_CurrentTreeNode.DataNode.ObjectInfo.Id == point.ParentDeviceID)
                                    {
                                        lock (m_DevicePointsLock)
                                        {
                                            // Duplicates are found by point Index, not by Id, so a
                                            // point whose Index is already listed is not added
                                            // again.
                                            bool pointListed = false;
                                            foreach (var item in this.DevicePoints)
                                            {
                                                if (item.PointData.Index == point.Index)
                                                {
                                                    pointListed = true;
                                                    break;
                                                }
                                            }
                                            if (!pointListed)
                                            {
                                                // The row is filled from the fetched point before it
                                                // is added to the grid.
                                                DevicePointData pd = new DevicePointData();
                                                this.InsertDevicePointTable(point, ref pd);
                                                this.DevicePoints.Add(pd);
                                            }
                                        }
                                    }

                                });
                            }
                            return;
                        }
                    // Delete response: index 0 holds the identity of the deleted object.
                    case (int)UiLinkNameObjectCommandId.DelNameObjectRspCmdId:
                        {
                            if (e.MessageBag.MessageData.Count > 0)
                            {
                                UiObjectIdentity objId=(UiObjectIdentity)e.MessageBag.MessageData[0];
                                // A deleted point is removed by matching both class and Id, and
                                // only the first match is removed.
                                if(UiNameObject.IsDerivedFrom(objId .ClassId ,UiClassID.UiClassID_DevicePoint_DevicePoint))
                                {
                                    lock (m_DevicePointsLock)
                                    {
                                        for (int i = 0; i < this.DevicePoints.Count; i++)
                                        {
                                            if (this.DevicePoints[i].PointData != null &&
                                                this.DevicePoints[i].PointData.ObjectClassId == objId.ClassId &&
                                                this.DevicePoints[i].PointData.Id == objId.Id)
                                            {
                                                this.DevicePoints.Remove(this.DevicePoints[i]);
                                                break;
                                            }
                                        }
                                    }
                                }
                                else if (m_CurrentTreeNode != null)
                                {
                                    // When the deleted object is the device on screen, the grid is
                                    // emptied and m_CurrentTreeNode is cleared. Later refreshes
                                    // for it are then dropped, and Ctrl+Alt+P does nothing.
                                    lock (m_DevicePointsLock)
                                    {
                                        if (objId .ClassId == m_CurrentTreeNode.DataNode.ObjectInfo.ObjectClassId && objId .Id==m_CurrentTreeNode .DataNode.ObjectInfo.Id)
                                        {
                                            this.DevicePoints.Clear();
                                            m_CurrentTreeNode = null;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // Update response: the updated object is at index 2 and is fetched again, as
                    // for an add.
                    case (int)UiLinkNameObjectCommandId.UpdateNameObjectRspCmdId:
                        {
                            UiNameObject updateObj = e.MessageBag.MessageData[2] as UiNameObject;
                            if (updateObj != null && UiNameObject.IsDerivedFrom(updateObj.ObjectClassId, UiClassID.UiClassID_DevicePoint_DevicePoint))
                            {
                                GetNameObject(updateObj.Id, updateObj.ObjectClassId, e.Communication, (UiNameObject obj) =>
                                {
                                    UiDevicePoint point = obj as UiDevicePoint;
                                    if (point != null && m_CurrentTreeNode != null && m_CurrentTreeNode.DataNode != null && m_CurrentTreeNode.DataNode.ObjectInfo.Id == point.ParentDeviceID)
                                    {
                                        lock (m_DevicePointsLock)
                                        {
                                            // Matched by Id and class. A listed point is rewritten
                                            // in place; otherwise it is added, so an update can
                                            // also bring in a point the grid did not have.
                                            DevicePointData pData = null;
                                            foreach (var item in this.DevicePoints)
                                            {
                                                if (item.PointData != null && item.PointData.Id == point.Id && item.PointData.ObjectClassId == point.ObjectClassId)
                                                {
                                                    pData = item;
                                                    break;
                                                }
                                            }
                                            if (pData != null)
                                            {
                                                this.InsertDevicePointTable(point, ref pData);
                                            }
                                            else
                                            {
                                                pData = new DevicePointData();
                                                this.InsertDevicePointTable(point, ref pData);
                                                this.DevicePoints.Add(pData);
                                            }
                                        }
                                    }
                                });
                            }
                        }
                        break;
                    // Value refresh: index 0 is the device class, index 1 the device id and index
                    // 2 a list of point values. An optional index 3 maps point index to update
                    // time. Messages with fewer than three items, or for another device, are
                    // skipped.
                    case (int)UiLinkDeviceRelatedCommandId.RefreshDevicePointValueRspCmdId:
                        {
                            if (e.MessageBag.MessageData.Count <= 2)
                            {
                                break;
                            }
                            UiClassID devClassId = (UiClassID)e.MessageBag.MessageData[0];
                            int devId = (int)e.MessageBag.MessageData[1];
                            if (m_CurrentTreeNode == null || m_CurrentTreeNode.DataNode.ObjectInfo.ObjectClassId != devClassId || m_CurrentTreeNode.DataNode.ObjectInfo.Id != devId)
                            {
                                break;
                            }
                            // Anything at index 2 that is not a point list gives null, and nothing
                            // is refreshed.
                            List<DevicePoint> tempPointList = e.MessageBag.MessageData[2] as List<DevicePoint>;
                            Dictionary<int, DateTime> tempDic = null;
                            if (e.MessageBag.MessageData.Count > 3)
                            {
                                tempDic = e.MessageBag.MessageData[3] as Dictionary<int, DateTime>;
                            }
                            if (tempPointList != null && tempPointList.Count > 0)
                            {
                                // Each incoming value that has DataBytes is matched to a grid row
                                // by point Id. That row's value, description and time are
                                // rewritten, and the search stops at the first match.
                                foreach (var item in tempPointList)
                                {
                                    if (item.DataBytes != null)
                                    {
                                        lock (m_DevicePointsLock)
                                        {
                                            if (this.DevicePoints != null && this.DevicePoints.Count > 0)
                                            {
                                                foreach (var point in this.DevicePoints)
                                                {
                                                    if (point.PointData.Id == item.ID)
                                                    {
                                                        // The raw bytes are stored on the point, so
                                                        // ValueString and GetValueDesc then report the new
                                                        // value.
                                                        point.PointData.SetValue(item.DataBytes);

                                                        string strdesc = "";
                                                        point.PointData.GetValueDesc(ref strdesc);
                                                        point.PointValue = point.PointData.ValueString;
                                                        point.PointDescript = strdesc;
                                                        // The time comes from the dictionary when it has the
                                                        // row's PointIndex; otherwise the local current time
                                                        // is used. Example: if the dictionary holds only
                                                        // index 4, a row with index 4 shows that stored
                                                        // time, while a row with index 5 shows DateTime.Now.
                                                        if (tempDic != null)
                                                        {
                                                            if (tempDic.ContainsKey(point.PointIndex.Value))
                                                            {
                                                                DateTime tempTime = tempDic[point.PointIndex.Value];
                                                                point.LastUpdateTime = tempTime.ToString("yyyy-MM-dd HH:mm:ss");
                                                                // This break leaves the row search, so the
                                                                // DateTime.Now line below runs only when no stored
                                                                // time was found.
                                                                break;
                                                            }
                                                        }
                                                        point.LastUpdateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Null when the tab shows the battery panel and no map has been created.
        /// </summary>
        public override SyvoRo.MapControl.ShowMapControl GetCurrentMapControl()
        {
            return m_MapCtrl;
        }

        /// <summary>
        /// 通过命名对象类型和ID获取设备点信息
        /// </summary>
        /// <param name="nId"></param>
        /// <param name="nClassID"></param>
        /// <param name="communication"></param>
        /// <param name="action"></param>
        private void GetNameObject(int nId, UiClassID nClassID, UiServerTcpCommunication communication, Action<UiNameObject> action)
        {
            // The request body is the save mode followed by a one-element identity list. The reply
            // is read at index 1 for the matching objects.
            UiMessageBag dsMsg = new UiMessageBag((int)UiLinkNameObjectCommandId.GetNameObjectReqCmdId, communication.TopLevelServerNO);
            dsMsg.MessageData.Add(UiObjectSaveMode.UiObjectSaveMode_Cs);
            dsMsg.MessageData.Add(new List<UiObjectIdentity> { new UiObjectIdentity(nClassID, nId) });
            communication.SendMessageBag(dsMsg, (UiServerTcpCommunication comm, UiMessageBag msgRnd, UiMessageBag rstMsg) =>
                {
                    UiNameObject nameObj = null;
                    // Whenever the reply callback runs, action receives the first returned object.
                    // It receives null when the error code is not a success or the list is missing
                    // or empty.
                    if (ResultCodeEnumJudgeHelper.IsSucceeded(msgRnd.Head.ErrorCode) == true)
                    {
                        List<UiNameObject> rstObjLst = msgRnd.MessageData[1] as List<UiNameObject>;
                        if (rstObjLst != null && rstObjLst.Count > 0)
                        {
                            nameObj = rstObjLst[0];
                        }
                    }
                    if (action != null)
                    {
                        action(nameObj);
                    }
                }
            );
        }

        /// <summary>
        /// 获取设备信息
        /// </summary>
        /// <param name="treeNode"></param>
        /// <param name="action"></param>
        private void GetDeviceInfo(UiTreeNode treeNode, Action<int> action)
        {
            //查询设备
            UiMessageBag dsMsg = new UiMessageBag((int)UiLinkNameObjectCommandId.GetNameObjectReqCmdId, treeNode.DataNode.ServerNO);
            // Same request shape as GetNameObject, but addressed to the node's ServerNO and sent
            // on the node's own main communicator.
            dsMsg.MessageData = new List<object>()
            {
                UiObjectSaveMode.UiObjectSaveMode_Cs,
                new List<UiObjectIdentity>()
                {
                    new UiObjectIdentity(treeNode.DataNode.ObjectInfo.ObjectClassId,treeNode.DataNode.ObjectInfo.Id)
                }
            };
            UiServerTcpCommunication uiServerTcpCommunication = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(treeNode.DataNode);
            if (uiServerTcpCommunication != null)
            {
                uiServerTcpCommunication.SendMessageBag(dsMsg, (UiServerTcpCommunication com, UiMessageBag responseMsg, UiMessageBag requestMsg) =>
                    {
                    int deviceType = 0;
                    // The reply arrives after a round trip. If the user has moved to another node
                    // meanwhile, the device fields are not overwritten and the callback is not
                    // run, so the newer node's type and panel are kept.
                    if (m_CurrentTreeNode!=treeNode )
                    {
                        return;
                    }
                    // A missing or short reply still calls back with type 0, so the points and the
                    // tab still load.
                    if (responseMsg == null || responseMsg.MessageData.Count < 2)
                    {
                        if (action != null)
                        {
                            action(deviceType);
                        }
                        return;
                    }                  
                        // An empty or missing reply list at index 1 gives no object, and the
                        // callback then runs with type 0.
                        List<UiNameObject> rstObjLst = responseMsg.MessageData[1] as List<UiNameObject>;
                        UiNameObject nameObj = (rstObjLst != null && rstObjLst.Count > 0) ? rstObjLst[0] : null;
                        if (nameObj != null)
                        {
                            // Modbus TCP devices supply DeviceType and a device-model string;
                            // communication sub-devices supply ComDeviceType and a sub-device
                            // model string. Any other class leaves the fields blank and the type
                            // 0. The version is cast to an unsigned 16-bit value before
                            // formatting.
                            if (UiNameObject.IsDerivedFrom(nameObj.ObjectClassId, UiClassID.UiClassID_DevicePoint_ModbusTcpDevice))
                            {
                                UiModbusTcpDeviceBase device = nameObj as UiModbusTcpDeviceBase;
                                if (device != null)
                                {
                                    deviceType = device.DeviceType;
                                    this.txtDeviceType.Text = DeviceModelManager.Single.GetDeviceModelString(device.DeviceType);
                                    this.txtDescription.Text = device.Description;
                                    this.txtVersion.Text = DeviceDataParse.UShortToVersionString((ushort)device.Version);
                                }
                            }
                            else if (UiNameObject.IsDerivedFrom(nameObj.ObjectClassId, UiClassID.UiClassID_DevicePoint_ComSubDeviceBase))
                            {
                                UiComDeviceBase device = nameObj as UiComDeviceBase;
                                if (device != null)
                                {
                                    deviceType = device.ComDeviceType;
                                    this.txtDeviceType.Text = DeviceModelManager.Single.GetSubDeviceModelString(device.ComDeviceType);
                                    this.txtDescription.Text = device.Description;
                                    this.txtVersion.Text = DeviceDataParse.UShortToVersionString((ushort)device.Version);
                                }
                            }
                        }
                        if (action != null)
                        {
                            action(deviceType);
                        }
                }
                );
            }
            else if (action != null)
            {
                // With no communicator, the callback runs at once with type 0.
                action(0);
            }
        }

        /// <summary>
        /// 获取设备点信息
        /// </summary>
        /// <param name="treeNode"></param>
        /// <param name="isShowAll"></param>
        private void GetDevicePoints(UiTreeNode treeNode, bool isShowAll)
        {
            // The collection and its sort are created only once. Later calls clear and refill the
            // same instance.
            if (this.DevicePoints == null)
            {
                this.DevicePoints = new ObservableCollection<DevicePointData>();

                ICollectionView view = CollectionViewSource.GetDefaultView(this.DevicePoints);
                view.SortDescriptions.Add(new SortDescription("PointIndex", ListSortDirection.Ascending));
            }

            // Points from every reply message of this call are gathered here before the grid is
            // touched, so the grid is never replaced with a partial result.
            var tempDevicePoints = new ObservableCollection<DevicePointData>();
            Dictionary<int, DevicePointRelationInfo> devicePointRelationInfoList = null;
            // Relation info for hiding is looked up for m_CurrentDeviceType only in filtered mode.
            // When the type has no configuration it stays null, and no point is hidden by it.
            if (!isShowAll)
            {
                 DevicePointConfigInfo configInfo = VCom.Windows.Common.DevicePointConfigManager.Single.GetDevicePointConfigInfo(m_CurrentDeviceType);
                if (configInfo != null)
                {
                    devicePointRelationInfoList = VCom.Windows.Common.DevicePointConfigManager.Single.GetDevicePointRelationInfoList(configInfo);
                }
            }
            UiServerTcpCommunication uiServerTcpCommunication = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(treeNode.DataNode);
            if (uiServerTcpCommunication != null)
            {
                // First step: fetch the device itself for its model id and VersionType, which
                // AddDevicePoint uses to drop index ranges.
                GetNameObject(treeNode.DataNode.ObjectInfo.Id, treeNode.DataNode.ObjectInfo.ObjectClassId, uiServerTcpCommunication,
                    (UiNameObject device) =>
                    {
                        // A null device, or a node the user has already left, ends the load
                        // without touching the grid.
                        if (device == null || m_CurrentTreeNode != treeNode)
                        {
                            return;
                        }
                        int modelID = 0;
                        int versionType = 0;
                        if (device is UiModbusTcpDeviceBase)
                        {
                            modelID = ((UiModbusTcpDeviceBase)device).DeviceType;
                        }
                        else if (device is UiComDeviceBase)
                        {
                            modelID = ((UiComDeviceBase)device).ComDeviceType;
                        }
                        // A missing VersionType extension value counts as 0.
                        if (!device.ObjectExtData.ExtData_Get("VersionType", out  versionType))
                        {
                            versionType = 0;
                        }


                        // Second step: request all sub-objects of class DevicePoint, derived
                        // classes included.
                        UiMessageBag dsMsg = new UiMessageBag((int)UiLinkNameObjectCommandId.GetSpecialSubObjectsReqCmdId, treeNode.DataNode.ServerNO);
                        dsMsg.MessageData = new List<object>()
                    {
                        UiObjectSaveMode.UiObjectSaveMode_Cs,
                        new UiObjectIdentity(treeNode.DataNode.ObjectInfo.ObjectClassId,treeNode.DataNode.ObjectInfo.Id),
                        new List<GetSpecialSubObjectsType>()
                        {
                            new GetSpecialSubObjectsType() { ClassID = UiClassID.UiClassID_DevicePoint_DevicePoint, IsDerivedClass = true }
                        }
                    };
                        uiServerTcpCommunication.SendMessageBag(dsMsg, (UiServerTcpCommunication com, UiMessageBag responseMsg, UiMessageBag requestMsg) =>
                            {
                                if (m_CurrentTreeNode != treeNode)
                                {
                                    return;
                                }
                                // Results are at index 2. A reply with fewer than three items ends
                                // the load and keeps the current grid.
                                if (responseMsg == null || responseMsg.MessageData.Count < 3)
                                {
                                    return;
                                }
                                List<UiNameObject> rstLst = (List<UiNameObject>)responseMsg.MessageData[2];
                                if (rstLst != null && rstLst.Count > 0)
                                {
                                    DevicePointData pd;
                                    foreach (UiDevicePoint point in rstLst)
                                    {
                                        pd = new DevicePointData();
                                        this.InsertDevicePointTable(point, ref pd);
                                        tempDevicePoints.Add(pd);
                                    }
                                }
                                // While more messages follow, results only build up; the grid is
                                // replaced once, when the last message arrives.
                                if (responseMsg.Head.HasFollowMsg)
                                {
                                    return;
                                }
                                // Checked again because the user may switch nodes between
                                // messages.
                                if (m_CurrentTreeNode != treeNode)
                                {
                                    return;
                                }
                                lock (m_DevicePointsLock)
                                {
                                    this.DevicePoints.Clear();
                                    foreach (var item in tempDevicePoints)
                                    {
                                        // In filtered mode, only analog points whose FullName
                                        // contains the marker text can be hidden, and only if
                                        // their index has relation info with IsSupportHide set.
                                        // Example: an analog index-10 point with the marker and
                                        // IsSupportHide true is dropped; with false, or with no
                                        // entry for 10, it is kept.
                                        if (!isShowAll && item.PointData != null && devicePointRelationInfoList != null)
                                        {
                                            if ((!item.PointData.FullName.Contains("标定")) || item.PointData.ObjectClassId != UiClassID.UiClassID_DevicePoint_AnalogPoint)
                                            {
                                                this.AddDevicePoint(modelID, versionType, item);
                                            }
                                            else if (devicePointRelationInfoList.ContainsKey(item.PointIndex.Value))
                                            {
                                                if (!devicePointRelationInfoList[item.PointIndex.Value].IsSupportHide)
                                                {
                                                    this.AddDevicePoint(modelID, versionType, item);
                                                }
                                            }
                                            else
                                            {
                                                this.AddDevicePoint(modelID, versionType, item);
                                            }
                                        }
                                        else
                                        {
                                            this.AddDevicePoint(modelID, versionType, item);
                                        }
                                    }
                                }
                            });
                    });
            }
        }

        /// <summary>
        /// Drops index ranges that depend on the model and the version type, and appends every
        /// other point, including any point without an index, to DevicePoints. The caller holds
        /// m_DevicePointsLock.
        /// </summary>
        private void AddDevicePoint(int model, int versionType, DevicePointData devicePoint)
        {
            if (model == (int)PublicCmd.EquipmentModel.DzI型直流保护判据模块)
            {
                if (devicePoint.PointIndex != null)
                {
                    // For this model, version type 0 hides indices 36 and 37, and any other
                    // version type hides 25 and 26.
                    if (versionType == 0)
                    {
                        if (devicePoint.PointIndex.Value >= 36 && devicePoint.PointIndex.Value <= 37)
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (devicePoint.PointIndex.Value >= 25 && devicePoint.PointIndex.Value <= 26)
                        {
                            return;
                        }
                    }
                }
                this.DevicePoints.Add(devicePoint);
            }
            else if (model == (int)PublicCmd.EquipmentModel.DzⅡ型多电源联络设备 || model == (int)PublicCmd.EquipmentModel.DzⅢ型多电源联络设备)
            {
                if (devicePoint.PointIndex != null)
                {
                    // For these two models, version type 0 hides 60 through 67, and any other
                    // hides 25 through 32. Example: version type 1 drops index 28 but keeps index
                    // 60.
                    if (versionType == 0)
                    {
                        if (devicePoint.PointIndex.Value >= 60 && devicePoint.PointIndex.Value <= 67)
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (devicePoint.PointIndex.Value >= 25 && devicePoint.PointIndex.Value <= 32)
                        {
                            return;
                        }
                    }
                }
                this.DevicePoints.Add(devicePoint);
            } 
            else
            {
            this.DevicePoints.Add(devicePoint);
            }
        }

        /// <summary>
        /// Copies a point's display fields into a grid row. A null point leaves the row as it was,
        /// so a new row stays empty.
        /// </summary>
        private void InsertDevicePointTable(UiDevicePoint devicePoint, ref DevicePointData data)
        {
            if (devicePoint == null)
            {
                return;
            }
            data.PointName = devicePoint.FullName;
            data.PointDescript = "";
            data.PointIndex = devicePoint.Index;
            data.PointType = Services.GetText(devicePoint.ObjectClassId);
            string desc = "";
            devicePoint.GetValueDesc(ref desc);
            data.PointDescript = desc;
            data.PointUnits = "";

            data.PointData = devicePoint;
            data.PointValue = devicePoint.ValueString;
            DateTime tempTime = devicePoint.GetLastUpdateTime();

            // If the update time's date is not after 1899-12-30, LastUpdateTime is left as it was,
            // which for a fresh row means unset.
            if (tempTime.Date > Convert.ToDateTime("1899-12-30"))
            {
                data.LastUpdateTime = tempTime.ToString("yyyy-MM-dd HH:mm:ss");
            }
            // Units are read only for the exact analog and numeric point classes. Any other class,
            // derived ones included, falls to the default and shows no units.
            switch (devicePoint.ObjectClassId)
            {
                case UiClassID.UiClassID_DevicePoint_AnalogPoint:
                    UiAnalogPoint ap = (UiAnalogPoint)devicePoint;
                    data.PointUnits = ap.Units;
                    break;
                case UiClassID.UiClassID_DevicePoint_NumericPoint:
                    UiNumericPoint np = (UiNumericPoint)devicePoint;
                    data.PointUnits = np.Units;
                    break;
                default:
                    data.PointUnits = "";
                    break;
            }
        }

        /// <summary>
        /// Hit-tests the grid at the pointer, walks up to the enclosing row and selects it. A click
        /// outside any row, or on a row without point data, opens no menu.
        /// </summary>
        private void dgvDeviceList_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point p = e.GetPosition(this.dgvDeviceList);
            HitTestResult htr = VisualTreeHelper.HitTest(this.dgvDeviceList, p);
            if (htr == null)
            {
                return;
            }
            DataGridRow row = Utilities.FindVisualParent<DataGridRow>(htr.VisualHit);
            if (row == null)
            {
                return;
            }
            row.IsSelected = true;

            DevicePointData pData = row.DataContext as DevicePointData;
            if (pData != null)
            {
                ContextMenu cm = this.CreateDevicePointContextMenu(pData);
                if (cm != null)
                {
                    // The menu opens at the mouse position.
                    cm.Placement = PlacementMode.MousePoint;
                    cm.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// Returns null when the row has no point, which the caller treats as no menu.
        /// </summary>
        private ContextMenu CreateDevicePointContextMenu(DevicePointData data)
        {
            ContextMenu contextMenu = null;
            if (data.PointData != null)
            {
                contextMenu = new ContextMenu();
                MenuItem miEdit = new MenuItem();
                miEdit.Header = "DeviceContentView.EditDevicePoint".GetMultiLanguage(this);
                miEdit.Tag = data;
                miEdit.Click += new RoutedEventHandler(editItem_Click);
                contextMenu.Items.Add(miEdit);

                // The control item appears only for points whose Direction includes Output.
                // Edit is always offered.
                if ((data.PointData.Direction & UiDevicePoint.IoDirection.Output) != 0)
                {
                    MenuItem miControl = new MenuItem();
                    miControl.Header = "DeviceContentView.Control".GetMultiLanguage(this);
                    miControl.Tag = data;
                    miControl.Click += new RoutedEventHandler(controlOutputItem_Click);
                    contextMenu.Items.Add(miControl);
                }
            }
            return contextMenu;
        }
        #region 右键菜单
     
        /// <summary>
        /// Passes the point, not the row, to the ControlDevicePointHandler subscribers.
        /// </summary>
        private void controlOutputItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi != null && mi.Tag != null)
            {
                DevicePointData pData = mi.Tag as DevicePointData;
                if (pData != null)
                {
                    if (ControlDevicePointHandler != null)
                    {
                        DevicePointOperationEventArgs dpInfo = new DevicePointOperationEventArgs();
                        dpInfo.DevicePoint = pData.PointData;
                        ControlDevicePointHandler(dpInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Passes the point to the EditDevicePointHandler subscribers.
        /// </summary>
        private void editItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi != null && mi.Tag != null)
            {
                DevicePointData pData = mi.Tag as DevicePointData;
                if (pData != null)
                {
                    if (EditDevicePointHandler != null)
                    {
                        DevicePointOperationEventArgs dpInfo = new DevicePointOperationEventArgs();
                        dpInfo.DevicePoint = pData.PointData;
                        EditDevicePointHandler(dpInfo);
                    }
                }
            }
        }
        #endregion
    }
}
