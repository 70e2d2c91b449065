/*
 * Lets the user pick points from several devices in a server tree, with an optional operator for
 * building an expression. Once the tree has loaded, earlier selections are grouped by device,
 * their device nodes are checked, and their details are fetched from the server into the list of
 * chosen points. Focusing a device node starts a 500 ms timer whose tick asks the server for that
 * device's points and fills the grid, pre-checking indices already chosen for that device. Each
 * change to the grid's checked rows replaces that device's entries in three shared stores: the
 * visible chosen list, the per-device record cache and DicSelectedDevicePointList, which Total
 * sums. Double-clicking a chosen entry focuses its device again, which reloads the grid.
 */
namespace SyvoRo.WorkStation.DeviceManager
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using VCom.Windows;
    using WelneTro.Tree;
    using WelneTro.UiMessage;
    using System.Data;
    using VCom.Windows.UiDataGridViewControl;
    using WelneTro.UiObject;
    using WelneTro.MessageCommonStruct;
    using WelneTro.Utility.MultiLanguage;
    using System.Windows.Controls;
    using System.Text;
    using System.Windows.Markup;
    using System.Windows.Threading;
    using System.Windows.Input;
    using static SyvoRo.Data.ServerManager;
    using WelneTro.UiMessageCommonStruct;
    using SyvoRo.MapControl;
    using SyvoRo.Data;

    /// <summary>
    /// 用來顯示可以選擇的設備點
    /// </summary>
    public partial class CustomMultiDevicePointSelector : BasePopupDialog
    {
        /// <summary>
        /// Connection used to find the default tree root, to send the GetPointsInfo request in
        /// LoadData and to look up device nodes under its top-level server.
        /// </summary>
        private UiServerTcpCommunication m_communication;
        /// <summary>
        /// The device node currently focused, set by TreeView_FocusedNodeChanged before the refresh
        /// timer starts; the reply handler in ReFreshDevicePointGrid compares against it to drop
        /// replies for a node that is no longer focused.
        /// </summary>
        private UiTreeDataNode m_SelectDataNode;
        /// <summary>
        /// A point with the same class id and id as this one is left out of the grid.
        /// </summary>
        private UiNameObject m_EditDevicePoint;
        private UiNameObject m_SelectDevicePoint;
        private UiTreeDataNode m_RootNode;

        public UiNameObject SelectedDevicePoint
        {
            get
            {
                return this.m_SelectDevicePoint;
            }
        }

        /// <summary>
        /// Adds up the chosen indices of all devices, so {3:[1,4], 5:[2]} gives 3;
        /// DicSelectedDevicePointList is only created in TreeView_Loaded.
        /// </summary>
        public int Total
        {
            get
            {
                int total = 0;
                foreach (var item in this.DicSelectedDevicePointList)
                {
                    total += item.Value.Count;
                }
                return total;
            }
        }
        /// <summary>
        /// Maps a device id to its chosen point indices; built from m_SelectData in TreeView_Loaded
        /// and replaced per device on each grid selection change, with no key kept for a device
        /// left with no points.
        /// </summary>
        public Dictionary<int, List<int>> DicSelectedDevicePointList
        {
            get;set;
        }

        public UiTreeDataNode SelectDeviceNode
        {
            get
            {
                return this.m_SelectDataNode;
            }

        }

        /// <summary>
        /// Returns an empty string unless both the node and the point are set; otherwise joins them
        /// with a slash, so node path "A/B" and point "P1" give "A/B/P1".
        /// </summary>
        public string FullPath
        {
            get
            {
                if (this.m_SelectDataNode == null || this.SelectedDevicePoint == null)
                {
                    return "";
                }
                return this.m_SelectDataNode.NameObjectPath + "/" + this.SelectedDevicePoint.FullName ;
            }
        }

        /// <summary>
        /// When this is null at tree load, the tree filters its leaves to the Device class instead.
        /// </summary>
        public FilterItem[] TreeFilterItemList
        {
            get;set;
        }

        private bool m_IsFirstLoad = true;
        private List<UiNameObject> m_DevicePointList = new List<UiNameObject>();

        private DispatcherTimer m_DispatcherTimer;

        /// <summary>
        /// Chosen points shown in devicePointData; it is bound as the list's source at the end of
        /// TreeView_Loaded.
        /// </summary>
        private ObservableCollection<CustomDataRecord> m_SelectDevicePointData =
            new ObservableCollection<CustomDataRecord>();

        /// <summary>
        /// Cache keyed by device id, then point index, holding the records put into
        /// m_SelectDevicePointData, so a device's earlier records can be found and removed when its
        /// selection changes.
        /// </summary>
        private Dictionary<int, Dictionary<int, CustomDataRecord>> m_diccacheData=new Dictionary<int, Dictionary<int, CustomDataRecord>>();
        
        /// <summary>
        /// Registered under the name "PointData" on this type; the PointDataSourse wrapper below
        /// reads and writes it.
        /// </summary>
        public static readonly DependencyProperty PointDataSourseProperty = DependencyProperty.Register(
    "PointData",
   typeof(DataView),
   typeof(CustomMultiDevicePointSelector));
        /// <summary>
        /// The editDevicePoint is kept out of the grid; selectDeviceNode is focused once the tree
        /// loads, and isexpression turns on the operator panel.
        /// </summary>
        public CustomMultiDevicePointSelector(UiServerTcpCommunication communication, 
            UiNameObject editDevicePoint,
            UiTreeDataNode selectDeviceNode = null,
            UiNameObject selectDevicePoint = null,
            bool isexpression=false )
        {
            InitializeComponent();
            this.m_communication = communication;
            this.m_EditDevicePoint = editDevicePoint;
            this.m_SelectDataNode = selectDeviceNode;
            this.m_SelectDevicePoint = selectDevicePoint;
            this.m_isexpression = isexpression;

            // The operator panel stays hidden unless expression mode is on, and only then is the
            // operator list filled.
            this.stap.Visibility = Visibility.Hidden;
            if(this.m_isexpression){
                Init();
                this.stap.Visibility = Visibility.Visible;
            }


            this.treeWithSearch.TreeView.Loaded += TreeView_Loaded;
            this.treeWithSearch.TreeView.FocusedNodeChanged += TreeView_FocusedNodeChanged;
            CreateDataSource();
            // Each grid column reads the named column of a row passed to DataPresenter1.SetItem;
            // headers come from language keys and each is 60 wide.
            DataPresenter1.AddField(MultiLanguageHelper.GetMultiLanguage("CustomMultiDevicePointSelector.PointIndex",this),"DataItem[PointNumber]",60);
            DataPresenter1.AddField(MultiLanguageHelper.GetMultiLanguage("CustomMultiDevicePointSelector.PointName",this),"DataItem[PointName]",60);
            DataPresenter1.AddField(MultiLanguageHelper.GetMultiLanguage("CustomMultiDevicePointSelector.PointType",this),"DataItem[PointType]",60);

        }

        /// <summary>
        /// Takes earlier choices as device and point number pairs; they are kept in m_SelectData
        /// and applied when the tree finishes loading.
        /// </summary>
        public CustomMultiDevicePointSelector(UiServerTcpCommunication communication,  List<UiDevicePointStruct> selectData)
        {
            InitializeComponent();
            this.m_communication = communication;


            

            this.stap.Visibility = Visibility.Hidden;
            if (this.m_isexpression)
            {
                Init();
                this.stap.Visibility = Visibility.Visible;
            }

            this.m_SelectData = selectData;
            this.treeWithSearch.TreeView.Loaded += TreeView_Loaded;
            this.treeWithSearch.TreeView.FocusedNodeChanged += TreeView_FocusedNodeChanged;
            CreateDataSource();
            DataPresenter1.AddField(MultiLanguageHelper.GetMultiLanguage("CustomMultiDevicePointSelector.PointIndex", this), "DataItem[PointNumber]", 60);
            DataPresenter1.AddField(MultiLanguageHelper.GetMultiLanguage("CustomMultiDevicePointSelector.PointName", this), "DataItem[PointName]", 60);
            DataPresenter1.AddField(MultiLanguageHelper.GetMultiLanguage("CustomMultiDevicePointSelector.PointType", this), "DataItem[PointType]", 60);

        }


        /// <summary>
        /// Fills the operator list with twelve arithmetic, logical and comparison symbols and
        /// selects the first, so SelectSymbol returns "+" until the user changes it.
        /// </summary>
        private void Init()
        {
            string[] commarkList = new string[] { "+","-","*","/","||","&&","<","<=",">",">=","==","!=" };
            foreach (var item in commarkList)
            {
                this.commark.Items.Add(item);
            }
            this.commark.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns the chosen operator text, or null when the list has no selected item, as when
        /// Init never ran.
        /// </summary>
        public string SelectSymbol{
            get {
                if (this.commark.SelectedItem==null)
                {
                    return null;
                }
                return this.commark.SelectedItem.ToString();
            }
       }


        /// <summary>
        /// A given rootNode replaces the server's own root when the tree loads, and the grid source
        /// starts as an empty table view.
        /// </summary>
        public CustomMultiDevicePointSelector(UiServerTcpCommunication communication, UiTreeDataNode rootNode,UiClassID pointOutputClass,UiTreeDataNode selectDeviceNode,int index)
        {
            InitializeComponent();
            this.m_communication = communication;
            this.m_RootNode = rootNode;
            this.m_OutputPointClassId = pointOutputClass;
            this.m_SelectDataNode = selectDeviceNode;
            this.treeWithSearch.TreeView.Loaded += TreeView_Loaded;
            this.treeWithSearch.TreeView.FocusedNodeChanged += TreeView_FocusedNodeChanged;
            DataTable dt = CreateDataSource();
            this.PointDataSourse = dt.DefaultView;
        }
        
        private bool m_isexpression = false;
        private UiClassID m_OutputPointClassId;
        List<UiDevicePointStruct> m_SelectData;
        
        public DataView PointDataSourse
        {

            get { return (DataView)GetValue(PointDataSourseProperty); }
            set { SetValue(PointDataSourseProperty, value); }
        }

        /// <summary>
        /// Builds an empty table whose key is PointNumber, so a table holding these rows allows
        /// each point index once; DevicePointObject carries the point itself and DeviceID its
        /// owning device.
        /// </summary>
        private DataTable CreateDataSource()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("PointNumber", typeof(int));
            dt.Columns.Add("PointName");
            dt.Columns.Add("PointType");
            dt.Columns.Add("DevicePointObject", typeof(UiDevicePoint));
            dt.Columns.Add("DeviceID", typeof(int));
            dt.PrimaryKey = new DataColumn[] { dt.Columns["PointNumber"] };

            return dt;
        }
        
        //刷新設備點表格
        private void ReFreshDevicePointGrid(UiTreeDataNode dataNode, List<int> devicePointIndex)
        {
            // Asks the node's server for all objects of Point or derived classes under this device
            // and fills the grid from the reply; devicePointIndex lists the indices to show as
            // already checked, and null checks none.
            UiServerTcpCommunication dataCommunicator = dataNode.GetMainCommunicator<UiServerTcpCommunication>();
            StringBuilder selectedDevicePointIds = new StringBuilder();
            StringBuilder selectedDevicePointClassIds = new StringBuilder();
            // The grid is cleared at once, before the reply arrives, so an old device's rows never
            // stay in view while the request is pending.
            this.DataPresenter1.Clear();
            if (dataCommunicator != null)
            {
                DataTable dt = CreateDataSource();
                this.m_DevicePointList.Clear();
                // The request carries, in order, the full save mode, the identity of the device
                // node and the class filter.
                UiMessageBag bag = new UiMessageBag(UiMessage.Event.GetFilterFullNameObject, dataNode.ServerNO);
                bag.MessageData.Add(UiObjectSaveMode.Full);
                bag.MessageData.Add(new UiObjectIdentity(dataNode.ObjectInfo.ObjectClassId, dataNode.ObjectInfo.Id));

                List<GetSpecialSubObjectsType> filterTypes = new List<GetSpecialSubObjectsType>()
                {
                    new GetSpecialSubObjectsType(){ClassID = UiClassID.Point,IsDerivedClass = true}
                };
                bag.MessageData.Add(filterTypes);
                dataCommunicator.SendMessageBag(bag,
                    (comm, rndMsg, sndMsg) =>
                    {
                        // A reply that arrives after focus has moved to another node is dropped,
                        // so only the latest device fills the grid.
                        if (rndMsg == null || dataNode != this.m_SelectDataNode)
                            return;

                        // The reply must carry at least three items, because the point list is the
                        // third.
                        if (rndMsg.MessageData.Count < 3)
                            return;

                        List<UiNameObject> listNameobj = rndMsg.MessageData[2] as List<UiNameObject>;
                        if (listNameobj != null)
                        {
                            foreach (UiDevicePoint item in listNameobj)
                            {
                                if (item != null)
                                {
                                    // Leaves out the point being edited, matched by both class id
                                    // and id.
                                    if (this.m_EditDevicePoint != null)
                                    {
                                        if (item.ObjectClassId == this.m_EditDevicePoint.ObjectClassId &&
                                            item.Id == this.m_EditDevicePoint.Id)
                                        {
                                            continue;
                                        }
                                    }

                                    if (selectedDevicePointIds.ToString().Contains(item.Id.ToString()))//如果为已选择的id中有此点，则进行判断其classid是否相同，如果相同则不添加
                                    {
                                        if (selectedDevicePointClassIds.ToString().Contains(((int)item.ObjectClassId).ToString()))
                                        {
                                            continue;
                                        }                                        
                                    }
                                    //list显示虚拟点和计算点
                                    if (item.ObjectClassId == UiClassID.VirtualPoint || item.ObjectClassId == UiClassID.AccumulatePoint || item.ObjectClassId == UiClassID.CalculatePoint)
                                    {
                                        // The row takes dt's columns but is handed to
                                        // DataPresenter1 rather than added to dt.
                                        DataRow dr = dt.NewRow();
                                        dr["PointNumber"] = item.Index;
                                        dr["PointName"] = item.FullName;
                                        dr["PointType"] = Services.GetText(item.ObjectClassId);
                                        dr["DevicePointObject"] = item;
                                        dr["DeviceID"] = dataNode.ObjectInfo.Id;
                                        // An index already chosen for this device comes in
                                        // checked; for example with devicePointIndex [1,4], point
                                        // 4 is checked and point 2 is not.
                                        if (devicePointIndex != null && devicePointIndex.Contains(item.Index))
                                        {
                                            this.DataPresenter1.SetItem(dr, true);
                                        }
                                        else
                                        {
                                            this.DataPresenter1.SetItem(dr, false);
                                        }
                                        this.m_DevicePointList.Add(item);
                                    }

                                }
                            }
                        }
                    });

            }
        }
 
        //激活某行數據
        private void ActiveDataRecord()
        {
            if (this.m_SelectDevicePoint != null)
            {
                UiDevicePoint point = this.m_SelectDevicePoint as UiDevicePoint;
                if (point != null)
                {
                    var vRow = this.PointDataSourse.FindRows(point.Index);
                    int iCount = vRow.Count();
                }
            }
        }



        
        /// <summary>
        /// 树节点加载完成
        /// </summary>
        private void TreeView_Loaded(object sender, RoutedEventArgs e)
        {

            // Unsubscribing first makes this setup run once even if the tree raises Loaded again.
            this.treeWithSearch.TreeView.Loaded -= TreeView_Loaded;

            // The server's own root is the default; a root node given to the constructor replaces
            // it below.
            UiTreeDataNode rootNode = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetServerNodeByCommunication(this.m_communication);
            if (this.TreeFilterItemList == null)
            {
                // Without custom filters, Device nodes become the tree leaves.
                this.treeWithSearch.TreeView.LeafNodeFiterItems.AddRange(new FilterItem[]{
                    new FilterItem((int)UiClassID.Device){IsControlSubs = true},
                });
            }
            else
            {
                this.treeWithSearch.TreeView.LeafNodeFiterItems.AddRange(this.TreeFilterItemList);
            }
            if (this.m_RootNode != null)
            {
                rootNode = this.m_RootNode;
            }
            this.treeWithSearch.TreeView.LoadDataByLeafNodeFilter(FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData, rootNode);

            // Setting FocusedNode here raises TreeView_FocusedNodeChanged before
            // DicSelectedDevicePointList is created below.
            if (m_SelectDataNode != null)
            {
                var selectViewNode = this.treeWithSearch.TreeView.GetViewNodeByDataNode(this.m_SelectDataNode);
                if (selectViewNode != null)
                {
                    this.treeWithSearch.TreeView.FocusedNode = selectViewNode;
                }

            }

            // Total and the selection handler use this dictionary, so it has to exist before
            // DataPresenter1_SelectedItemsChanged is attached below.
            this.DicSelectedDevicePointList = new Dictionary<int, List<int>>();
            if (m_SelectData != null)
            {
                foreach (var item in m_SelectData)
                {
                    var node = this.treeWithSearch.TreeView.TreeData.GetDeviceNode(this.m_communication.TopLevelServerNodeID,item.m_nDevice);
                    if (node != null)
                    {
                        // Checks the tree node of each device that already has chosen points.
                        this.treeWithSearch.TreeView.CheckNode(node, true);
                    }
                    //把已选择的每个总控器的点放到一个字典中
                    List<int> pointsList;
                    // Groups the earlier choices by device, so pairs (3,1), (3,4) and (5,2) become
                    // {3:[1,4], 5:[2]}.
                    if (this.DicSelectedDevicePointList.TryGetValue(item.m_nDevice, out pointsList))
                    {
                        pointsList.Add(item.m_nPoint);
                        this.DicSelectedDevicePointList[item.m_nDevice] = pointsList;
                    }
                    else
                    {
                        pointsList = new List<int>();
                        pointsList.Add(item.m_nPoint);
                        this.DicSelectedDevicePointList.Add(item.m_nDevice, pointsList);
                    }
                }
              // The reply to this request fills the chosen list and the cache.
              LoadData(m_SelectData);
              
            }
            this.devicePointData.ItemsSource = this.m_SelectDevicePointData;
            // These handlers are attached last, so they run only once the list source and the
            // dictionary exist.
            DataPresenter1.SelectedItemsChanged += DataPresenter1_SelectedItemsChanged;
            this.devicePointData.MouseDoubleClick += devicePointData_MouseDoubleClick;
        }


        /// <summary>
        /// 加载 窗体加载历史点
        /// </summary>
        public void LoadData(List<UiDevicePointStruct> data)
        {
            
            // Requests details for every device and point pair from the top-level server; each
            // reply point whose device node is found becomes a record in the chosen list and in
            // m_diccacheData.
            UiMessageBag bag = new UiMessageBag(UiMessage.Event.GetPointsInfo, m_communication.TopLevelServerNO);
            List<DevicePointMsg> devicePoints = new List<DevicePointMsg>();
            foreach (var item in data)
            {
                DevicePointMsg pointMsg = new DevicePointMsg();
                pointMsg.DeviceID = (uint)item.m_nDevice;
                pointMsg.PointIndex =(uint)item.m_nPoint;
                pointMsg.Mask = (uint)0xffffff;
                devicePoints.Add(pointMsg);
            }
            bag.MessageData.Add(devicePoints);
            m_communication.SendMessageBag(bag, (comm, rndMsg, sndMsg) =>
            {
                // Only a successful reply with at least one item is read, and its first item is
                // the list of results.
                if (ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode) && rndMsg.MessageData.Count > 0)
                {
                    var resList = (List<DevicePointMsgReturn>)rndMsg.MessageData[0];
                    if (resList != null)
                    {
                        foreach (var res in resList)
                        {
                            UiDevicePoint devicePoint = res.NameObject as UiDevicePoint;
                            if (devicePoint != null)
                            {
                                // A point whose device node is not in the tree gets no record.
                                UiTreeDataNode node = GlobalServerManager.TreeData.GetDeviceNode(this.m_communication.TopLevelServerNodeID,devicePoint.ParentDeviceID);
                                if (node != null)
                                {
                                    CustomDataRecord series = new CustomDataRecord();
                                    series.DeviceId = devicePoint.ParentDeviceID;
                                    series.PointIndex = devicePoint.Index;
                                    // The shown path is the device node's full path, a slash, then
                                    // the point's full name.
                                    series.Path = node.FullPath + "/" + devicePoint.FullName;
                                    this.m_SelectDevicePointData.Add(series);
                                    Dictionary<int, CustomDataRecord> dicinedata;
                                    // Dictionary.Add throws if the same device and point index
                                    // arrives twice.
                                    if (this.m_diccacheData.TryGetValue(series.DeviceId, out dicinedata))
                                    {
                                        dicinedata.Add(devicePoint.Index, series);
                                    }
                                    else
                                    {
                                        dicinedata = new Dictionary<int, CustomDataRecord>();
                                        dicinedata.Add(devicePoint.Index, series);
                                        this.m_diccacheData.Add(series.DeviceId, dicinedata);
                                    }
                                }

                            }
                        }
                    }
                }
            });
        }



        /// <summary>
        /// Sets the OK result when the grid exposes a selected items collection; in expression mode
        /// with no operator chosen, it also shows a prompt to pick one.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {


            if (this.DataPresenter1.SelectedItems != null)
            {
                this.DialogResult = VCom.Windows.DialogResult.OK;
            }
            if(this.m_isexpression&&this.commark.SelectedIndex==-1){
                UiMessageBox.ShowDialog("请选择表达式符号！",null,DialogButtonStyle.OKCancel);
                return;
            }
        }

        /// <summary>
        /// Rebuilds the focused device's part of the selection from the checked rows. For example,
        /// if device 7 had points 1 and 2 and the user now checks 2 and 3, records for 2 and 3 go
        /// to the top of the list, the device's earlier cached records are removed, the cache holds
        /// {2,3} and DicSelectedDevicePointList[7] becomes [2,3].
        /// </summary>
        private void DataPresenter1_SelectedItemsChanged(object sender, EventArgs e)
        {
            List<object> selectItem = this.DataPresenter1.SelectedDataItem;
            List<int> listint = new List<int>();
            Dictionary<int, CustomDataRecord> dictionary = new Dictionary<int, CustomDataRecord>();
            foreach (DataRow item in selectItem)
            {
                UiDevicePoint pointobj = item["DevicePointObject"] as UiDevicePoint;
                if (pointobj != null)
                {
                    listint.Add(pointobj.Index);

                    CustomDataRecord series = new CustomDataRecord();
                    // Rows only come from the focused device, so its id and path label each new
                    // record.
                    series.DeviceId = ((TreeDataViewNode)this.treeWithSearch.TreeView.FocusedNode).DataNode.ObjectInfo.Id;
                    series.PointIndex = pointobj.Index;
                    series.Path = ((TreeDataViewNode)this.treeWithSearch.TreeView.FocusedNode).DataNode.FullPath + "/" + pointobj.FullName;
                    // Adding a second row with the same point index throws here.
                    dictionary.Add(pointobj.Index, series);
                    // New records go to the top of the list, before the device's earlier records
                    // are removed below.
                    this.m_SelectDevicePointData.Insert(0, series);
                }
            }

            
            Dictionary<int, CustomDataRecord> tempdicinedata;
            // The device's earlier records are taken out of the list and its cache entry is
            // dropped, so the Add below never meets a key that already exists.
            if (m_diccacheData.TryGetValue(((TreeDataViewNode)this.treeWithSearch.TreeView.FocusedNode).DataNode.ObjectInfo.Id, out tempdicinedata))
            {
                foreach (var item in tempdicinedata)
                {
                    this.m_SelectDevicePointData.Remove(item.Value);
                }
                m_diccacheData.Remove(((TreeDataViewNode)this.treeWithSearch.TreeView.FocusedNode).DataNode.ObjectInfo.Id);
            }
            m_diccacheData.Add(((TreeDataViewNode)this.treeWithSearch.TreeView.FocusedNode).DataNode.ObjectInfo.Id, dictionary);

            // The device's entry is replaced, and left out when nothing is checked, so Total
            // counts only devices that still have points.
            this.DicSelectedDevicePointList.Remove(((TreeDataViewNode)this.treeWithSearch.TreeView.FocusedNode).DataNode.ObjectInfo.Id);
            if (listint.Count > 0)
            {
                this.DicSelectedDevicePointList.Add(((TreeDataViewNode)this.treeWithSearch.TreeView.FocusedNode).DataNode.ObjectInfo.Id, listint);
            }
            
        }

        /// <summary>
        /// Reacts to a new focused node by clearing the grid for nodes that are not devices, or by
        /// scheduling a grid refresh for the device.
        /// </summary>
        private void TreeView_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            //判断改变后节点是否有效
            if (e.NewFocusedNode == null || ((TreeDataViewNode)e.NewFocusedNode).DataNode == null)
            {
                // A missing node or one with no data behind it gets an empty table view.
                PointDataSourse = CreateDataSource().DefaultView;
                return;
            }
            //判断改变后节点是否与改变前节点相等
            if (e.NewFocusedNode == e.OldFocusedNode)
            {
                return;
            }
            this.m_SelectDataNode = ((TreeDataViewNode)e.NewFocusedNode).DataNode;

            //此处查找树节点下是否有已选择的点
            List<int> listNameobj = new List<int>();
            // The dictionary is null until TreeView_Loaded creates it, and then the list stays
            // empty, so no row is pre-checked.
            if (this.DicSelectedDevicePointList != null)
            {
                // TryGetValue sets listNameobj to null when the device has no entry, and
                // ReFreshDevicePointGrid treats null as nothing checked.
                this.DicSelectedDevicePointList.TryGetValue(this.m_SelectDataNode.ObjectInfo.Id, out listNameobj);
            }

            // Nodes not derived from Device have no points to list, so the grid source is emptied
            // instead.
            if (UiNameObject.IsDerivedFrom(this.m_SelectDataNode.ObjectInfo.ObjectClassId, UiClassID.Device) == false)
            {
                PointDataSourse = CreateDataSource().DefaultView;
                return;
            }
            if (this.m_DispatcherTimer != null)
            {
                this.m_DispatcherTimer.Stop();
            }
            this.m_DispatcherTimer = new DispatcherTimer();
            // The interval is 500 ms. Each focus change stops the previous timer first, so only
            // the last node focused in a quick run reaches ReFreshDevicePointGrid.
            this.m_DispatcherTimer.Interval = TimeSpan.FromMilliseconds(500);
            // The tick refreshes whatever node is focused when it fires, but with the checked
            // indices fixed when this focus change happened.
            this.m_DispatcherTimer.Tick += (obj, args) =>
            {
                (obj as DispatcherTimer).Stop();
                ReFreshDevicePointGrid(this.m_SelectDataNode,listNameobj);
            };
            this.m_DispatcherTimer.Start();

        }

        /// <summary>
        /// Double-clicking a chosen entry finds its device node under the top-level server, scrolls
        /// it into view and focuses it; the focus change then reloads the grid for that device.
        /// </summary>
        private void devicePointData_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var row = this.devicePointData.SelectedItem as CustomDataRecord;
            if (row != null)
            {
                var node = this.treeWithSearch.TreeView.TreeData.GetDeviceNode(this.m_communication.TopLevelServerNodeID,row.DeviceId);
                if (node != null)
                {
                    this.treeWithSearch.TreeView.BringTreeNodeIntoView(node);
                    var selectViewNode = this.treeWithSearch.TreeView.GetViewNodeByDataNode(node);
                    if (selectViewNode != null)
                    {
                        this.treeWithSearch.TreeView.FocusedNode = selectViewNode;
                    }
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog without setting a result.
            Close();
        }
      
    }

 
}
