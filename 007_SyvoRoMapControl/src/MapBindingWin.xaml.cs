/*
 * Presents a popup dialog where the user picks one item, a property of the focused tree object, a
 * device point under a focused controller, or an alarm class, and turns that pick into a string
 * key. Each change of tree focus runs three loaders that rebuild the property, point and alarm
 * tables. The point and alarm loaders query the server and fill the bound DataView dependency
 * properties from reply callbacks. Alarm classes are also grouped by level in a shared dictionary,
 * which feeds the level combo box and the local name search. On OK, the selected row of the active
 * tab becomes a class/id pair and a GraphicItem key, and Finish(true) is raised.
 */
#region
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using WelneTro;
using WelneTro.MapCtrl;
using WelneTro.MessageCommonStruct;
using WelneTro.Tree;
using WelneTro.Utility.MultiLanguage;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using VCom.Windows;
using VCom.Windows.UiDataGridViewControl;

#endregion
namespace SyvoRo.MapControl
{
    /// <summary>
    /// 绑定窗体控件
    /// </summary>
    public partial class MapBindingWin : BasePopupDialog
    {
        #region 变量
        /// <summary>
        /// Its TopLevelServerNode roots the tree load, so it must be set before the tree's Loaded
        /// event fires, because uitree_Loaded dereferences it.
        /// </summary>
        UiTreeDataNode m_TabTreeData = null;
        /// <summary>
        /// Assigned only by getObjectKey when a key is built, so it holds the node that was focused
        /// at that moment.
        /// </summary>
        private UiTreeNode m_FocuseNode = null;
        /// <summary>
        /// Assigned together with m_FocuseNode, and holds the class/id pair read from the selected
        /// row.
        /// </summary>
        private UiObjectIdentity m_SelectObjectIdentity;
        /// <summary>
        /// Alarm classes keyed by their Level. It is cleared on every focus change and refilled by
        /// loadAlarmClass reply callbacks, then read by serchAlarmData and the level combo box.
        /// </summary>
        private readonly Dictionary<int, List<UiAlarmClass>> m_dicAlarmData = new Dictionary<int, List<UiAlarmClass>>();
        #endregion
        public MapBindingWin()
        {
            this.InitializeComponent();

            // Limits which leaf node classes the tree shows. Only the Controller entry sets
            // IsControlSubs.
            uitree.TreeView.LeafNodeFiterItems.AddRange(new List<WelneTro.Tree.FilterItem>
                {
                    new FilterItem { ClassaID = (int)UiClassID.ControlPoint, Enable = true }
                    , 
                    new FilterItem { ClassaID = (int)UiClassID.MonitorDevice, Enable = true }
                    , 
                    new FilterItem { ClassaID = (int)UiClassID.Controller, Enable = true, IsControlSubs = true }
                    , 
                    new FilterItem { ClassaID = (int)UiClassID.WorkStation, Enable = true }
                    , 
                    new FilterItem( 401 ) 
                    ,
                    new FilterItem( 405 ) 
                });
            // The Loaded handler detaches itself, so the tree data is loaded only once.
            uitree.TreeView.Loaded += uitree_Loaded;
            uitree.TreeView.FocusedNodeChanged += TreeView_FocusedNodeChanged;
            Header = MultiLanguageHelper.GetMultiLanguage("EditeMapControl.Header", this);
        }
        public UiTreeDataNode TabTreeData
        {
            get { return m_TabTreeData; }
            set { m_TabTreeData = value; }
        }

        public UiTreeNode FocuseNode
        {
            get { return m_FocuseNode; }
        }
        public UiObjectIdentity SelectObjectIdentity
        {
            get { return m_SelectObjectIdentity; }
        }
        #region 告警点的视图
        /// <summary>
        /// 告警点的视图
        /// </summary>
        public DataView AlarmDataView
        {
            get { return (DataView)GetValue(AlarmDataViewProperty); }
            set { SetValue(AlarmDataViewProperty, value); }
        }
        /// <summary>
        /// A dependency property, so that when the whole view is replaced the alarm grid's binding
        /// picks up the new view.
        /// </summary>
        public static readonly DependencyProperty AlarmDataViewProperty = DependencyProperty.Register("AlarmDataView", typeof(DataView), typeof(MapBindingWin));
        #endregion
        /// <summary>
        /// 调用查询
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var selectTreeNode = this.uitree.TreeView.FocusedNode;
            // The search runs only over the alarm classes kept from the last loadAlarmClass reply,
            // not against the server.
            serchAlarmData(this.txtSerch.Text);
        }

        #region 查询告警
        /// <summary>
        /// 本地查询
        /// </summary>
        private void serchAlarmData(string AlarmName)
        {
            // The columns match loadAlarmClass's table, so the grid's bindings and getObjectKey's
            // ClassID/ID lookup keep working on search results.
            var dtAlarm = new DataTable();
            dtAlarm.Columns.Add("ClassID");
            dtAlarm.Columns.Add("ID");
            dtAlarm.Columns.Add("AlarmName");
            dtAlarm.Columns.Add("AlarmDescript");
            int temp;
            foreach (KeyValuePair<int, List<UiAlarmClass>> kv in m_dicAlarmData)
            {
                foreach (UiAlarmClass al in kv.Value)
                {
                    // This is a plain substring match with string.IndexOf. For example, "Temp"
                    // matches "Zone1 Temp High". An empty search text returns 0 for every name, so
                    // all stored alarms are listed.
                    temp = al.FullName.IndexOf(AlarmName);
                    if (temp > -1)
                    {
                        var dr = dtAlarm.NewRow();
                        dr["ClassID"] = (int)al.ObjectClassId;
                        dr["ID"] = al.Id;
                        dr["AlarmName"] = al.FullName;
                        dr["AlarmDescript"] = al.Description;
                        dtAlarm.Rows.Add(dr);
                    }
                }
            }
            // The result covers every level, whatever level the combo box currently shows.
            AlarmDataView = dtAlarm.DefaultView;
        }
        #endregion

        #region 数据显示部分
       
        private void uitree_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF can raise Loaded again when the control is re-attached. Unsubscribing first
            // keeps the tree from being reloaded.
            uitree.TreeView.Loaded -= uitree_Loaded;

            // Loads the server manager's tree data, filtered by the leaf filters set in the
            // constructor and rooted at the tab's top-level server node.
            this.uitree.TreeView.LoadDataByLeafNodeFilter(FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData, this.m_TabTreeData.TopLevelServerNode);
        }

        #region 数据视图源
        public DataView DataSourse
        {
            get { return (DataView)GetValue(DataSouseProperty); }
            set { SetValue(DataSouseProperty, value); }
        }
        /// <summary>
        /// Backs the device-point grid. It is replaced as a whole by loadDevicePoint, either from
        /// the reply callback or with the placeholder table.
        /// </summary>
        public static readonly DependencyProperty DataSouseProperty = DependencyProperty.Register("DataSourse", typeof(DataView), typeof(MapBindingWin));
        #endregion

        private void TreeView_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            // Each loader reads FocusedNode on its own. Only controller-derived nodes trigger
            // server requests, and the replies arrive later through callbacks.
            loadDevicePoint();
            loadAlarmClass();
            loadPropertyData();
        }


       
        /// <summary>
        /// 加载设备点位
        /// </summary>
        private void loadDevicePoint()
        {
            UiTreeNode tempNode = this.uitree.TreeView.FocusedNode;

            // Only classes derived from Controller, and not None, are queried. Any other focus,
            // including none, gets a single blank placeholder row.
            if (tempNode != null && UiNameObject.IsDerivedFrom(tempNode.DataNode.ObjectInfo.ObjectClassId, UiClassID.Controller)
                && tempNode.DataNode.ObjectInfo.ObjectClassId != UiClassID.None)//控制器下的点位
            {
                // The first request asks for the controller object itself in Build mode. The
                // points are fetched inside its reply callback.
                var sendMsg = new UiMessageBag(UiMessageClassID.S_C_GET_SERVER_OBJ_REQ, tempNode.DataNode.ServerNO, MsgProperty.None, false);
                sendMsg.MessageData = new List<object>();
                sendMsg.MessageData.Add(UiObjectSaveMode.Build);
                sendMsg.MessageData.Add(new List<UiObjectIdentity>() { new UiObjectIdentity(tempNode.DataNode.ObjectInfo.ObjectClassId, tempNode.DataNode.ObjectInfo.Id) });
                UiServerTcpCommunication server = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(this.uitree.TreeView.FocusedNode.DataNode.ServerNode);

                server.SendMessageBag(sendMsg, (comm, rndMsg, rstMsg) =>
                    {
                        #region MessageData 接收到的消息体
                        // A null reply leaves the point grid showing whatever it held before.
                        if (rndMsg == null)
                        {
                            return;
                        }

                        // The reply's second element is a list of objects whose first entry is
                        // cast to the device type.
                        var uiDevice = (UiDeviceBase)((List<UiNameObject>)rndMsg.MessageData[1])[0];

                        #region 通过新的协议 获取数据
                        // The second request asks for the controller's sub-objects whose class is
                        // Device or derives from it (IsDerivedClass), identified by the controller
                        // captured in tempNode.
                        UiMessageBag msg = new UiMessageBag(UiMessageClassID.C_S_GET_SERVER_OBJ_REQ, tempNode.DataNode.ServerNO, MsgProperty.None, false);
                        msg.MessageData = new List<object>();
                        msg.MessageData.Add(UiObjectSaveMode.Build);
                        msg.MessageData.Add(new UiObjectIdentity(tempNode.DataNode.ObjectInfo.ObjectClassId, tempNode.DataNode.ObjectInfo.Id));
                        msg.MessageData.Add(new List<GetSpecialSubObjectsType>() { new GetSpecialSubObjectsType() {ClassID = UiClassID.Device, IsDerivedClass=true } });
                        // Focus may have been cleared while the first request was in flight. The
                        // server is then resolved from the node focused now, not from tempNode.
                        if (uitree.TreeView.FocusedNode == null)
                        {
                            return;
                        }
                        // SendMessageBagWait blocks this callback until the reply comes back, so
                        // the table is built in the same callback.
                        UiMessageBag rMsg = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(uitree.TreeView.FocusedNode.DataNode.ServerNode).SendMessageBagWait(msg);
                        if (rMsg == null)
                        {
                            return;
                        }

                        // ClassID and ID are not shown to the user, but getObjectKey needs them to
                        // build the key for a row from dataGrid.
                        DataTable dataPoint = new DataTable();
                        dataPoint.Columns.Add("PointIcon");
                        dataPoint.Columns.Add("PointName");
                        dataPoint.Columns.Add("PointType");
                        dataPoint.Columns.Add("PointValue");
                        dataPoint.Columns.Add("PointUnits");
                        dataPoint.Columns.Add("PointArea");
                        dataPoint.Columns.Add("PointDescript");
                        dataPoint.Columns.Add("ClassID");
                        dataPoint.Columns.Add("ID");

                        // The third element of the reply holds the points, and each one is cast to
                        // UiDevicePoint.
                        foreach (UiDevicePoint l in (List<UiNameObject>)rMsg.MessageData[2])
                        {
                            string str = "";
                            // GetValueDesc fills str through the ref parameter, and that text
                            // becomes the row's description.
                            l.GetValueDesc(ref str);
                            var dr = dataPoint.NewRow();
                            dr["PointName"] = l.FullName;
                            dr["ClassID"] = (int)l.ObjectClassId;
                            dr["ID"] = l.Id;
                            dr["PointUnits"] = "";
                            dr["PointType"] = Services.GetText(l.ObjectClassId);
                            dr["PointValue"] = l.ValueString;
                            dr["PointDescript"] = str;

                            // Only analog inputs supply units. Every other point keeps the empty
                            // string set above.
                            switch (l.ObjectClassId)
                            {
                                case UiClassID.AnalogInput:
                                    var uiap = (UiAnalogPoint)l;
                                    dr["PointUnits"] = uiap.Units;
                                    break;
                            }

                            dataPoint.Rows.Add(dr);
                        }
                        DataSourse = dataPoint.DefaultView;

                        #endregion

                        #endregion
                    });
            }
            else
            {
                #region 重置数据
                // The placeholder table has no ClassID or ID column. If this blank row is chosen
                // and OK is pressed, getObjectKey finds no ClassID column and returns null, so the
                // "invalid object" message appears.
                var dataPoint = new DataTable();
                dataPoint.Columns.Add("PointIcon");
                dataPoint.Columns.Add("PointName");
                dataPoint.Columns.Add("PointType");
                dataPoint.Columns.Add("PointValue");
                dataPoint.Columns.Add("PointUnits");
                dataPoint.Columns.Add("PointArea");
                dataPoint.Columns.Add("PointDescript");
                var dr = dataPoint.NewRow();
                dr["PointIcon"] = "";
                dr["PointName"] = "";
                dr["PointType"] = "";
                dr["PointValue"] = "";
                dr["PointUnits"] = "";
                dr["PointArea"] = "";
                dr["PointDescript"] = "";
                dataPoint.Rows.Add(dr);
                DataSourse = dataPoint.DefaultView;
                #endregion
            }

        }

        /// <summary>
        /// 加载设备告警数据
        /// </summary>
        private void loadAlarmClass()
        {
            UiTreeNode tempNode = this.uitree.TreeView.FocusedNode;

            // The table is empty when it is assigned at the end of this method, so the grid clears
            // at once. Rows added later by the callback show up through the same DefaultView.
            var AlarmTable = new DataTable();
            AlarmTable.Columns.Add("ClassID");
            AlarmTable.Columns.Add("ID");
            AlarmTable.Columns.Add("AlarmName");
            AlarmTable.Columns.Add("AlarmDescript");

            // Clearing both here stops levels from a previously focused node from mixing with the
            // new node's replies.
            m_dicAlarmData.Clear();
            cmbAlarmLevel.Items.Clear();

            if (tempNode != null && UiNameObject.IsDerivedFrom(tempNode.DataNode.ObjectInfo.ObjectClassId, UiClassID.Controller) && tempNode.DataNode.ObjectInfo.ObjectClassId != UiClassID.None)//控制器下的点位
            {
                // Requests objects of the MainPicture class in Build mode, addressed to the server
                // number of the focused node's main communicator.
                var sendMsg = new UiMessageBag(UiMessageClassID.C_S_GET_CLASS_OBJ_REQ, UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(tempNode).ServerInfo.ServerNO, MsgProperty.None, false);
                sendMsg.MessageData.Add(UiObjectSaveMode.Build);
                sendMsg.MessageData.Add(UiClassID.MainPicture);
                sendMsg.MessageData.Add(true);
                sendMsg.MessageData.Add(-1);

                UiServerTcpCommunication server = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(tempNode);
                server.SendMessageBag(sendMsg, (comm, rndMsg, rstMsg) =>
                    {
                        #region MessageData 接收到的消息体
                        // The reply's seventh element holds the alarm classes, and each entry is
                        // cast to UiAlarmClass.
                        if (rndMsg != null && rndMsg.MessageData != null && rndMsg.MessageData.Count > 0)
                        {
                            var lstAlarmData = rndMsg.MessageData[6] as List<UiNameObject>;

                            if (lstAlarmData != null)
                            {
                                foreach (UiAlarmClass al in lstAlarmData)
                                {
                                    List<UiAlarmClass> lstTempAlarms;
                                    // Groups alarms by Level. For example, alarms at levels 3, 1
                                    // and 3 give key 3 holding two alarms and key 1 holding one.
                                    if (m_dicAlarmData.TryGetValue(al.Level, out lstTempAlarms))
                                    {
                                        lstTempAlarms.Add(al);
                                    }
                                    else
                                    {
                                        m_dicAlarmData.Add(al.Level, new List<UiAlarmClass> { al });
                                    }

                                    var dr = AlarmTable.NewRow();
                                    dr["ClassID"] = (int)al.ObjectClassId;
                                    dr["ID"] = al.Id;
                                    dr["AlarmName"] = al.FullName;
                                    dr["AlarmDescript"] = al.Description;

                                    AlarmTable.Rows.Add(dr);
                                }
                            }
                            // A reply can come in several messages. The combo box is rebuilt only
                            // when the last one (HasFollowMsg false) arrives, after every level
                            // has been gathered.
                            if (!rndMsg.Head.HasFollowMsg)
                            {
                                //加载级别下拉框数据
                                cmbAlarmLevel.Items.Clear();
                                foreach (KeyValuePair<int, List<UiAlarmClass>> li in m_dicAlarmData)
                                {
                                    var cb = new ComboBoxItem();
                                    // The shown text is the localized level caption followed by
                                    // the number, for example caption + 3.
                                    cb.Content = MultiLanguageHelper.GetMultiLanguage("EditeMapControl.Level", this) + li.Key;
                                    cmbAlarmLevel.Items.Add(cb);
                                    // The Tag carries that level's alarm list, which
                                    // combxItem_Selected reads when the item is chosen.
                                    cb.Tag = li.Value;
                                    cb.Selected += combxItem_Selected;
                                }
                            }
                        }
                        #endregion
                    });
            }
            #region 重置告警

            // Assigned synchronously on both paths, so a node that is not a controller always ends
            // with an empty alarm grid.
            AlarmDataView = AlarmTable.DefaultView;
            #endregion
        }
        /// <summary>
        /// 加载属性
        /// </summary>
        private void loadPropertyData()
        {
            // PropertyClasID and PropertyId are the columns getObjectKey reads for rows from
            // propertyDataGrid.
            var dt = new DataTable();
            dt.Columns.Add("PropertyName");
            dt.Columns.Add("PropertyClasID");
            dt.Columns.Add("PropertyId");
            var tempNode = this.uitree.TreeView.FocusedNode;
            if (tempNode != null)
            {
                var tempCalss = tempNode.DataNode.ObjectInfo.ObjectClassId;

                // Maps the object class to its property enum type. A null result leaves the
                // property grid empty.
                Type tempType = UiNameObject.GetObjectPropertyEnumType(tempCalss);
                if (tempType != null)
                {
                    // Each enum value is read as an int and parsed back from its numeric string to
                    // get the enum member for the localized name. For example, value 5 becomes
                    // "5", then the member whose value is 5, then its text.
                    foreach (int l in Enum.GetValues(tempType))
                    {
                        var dr = dt.NewRow();
                        dr["PropertyName"] = Services.Text.GetText((Enum)Enum.Parse(tempType, l.ToString()));
                        dr["PropertyClasID"] = (int)tempCalss;
                        dr["PropertyId"] = l;
                        dt.Rows.Add(dr);
                    }
                }
            }
            // Set directly on the grid rather than through a dependency property like the other
            // two views.
            propertyDataGrid.ItemsSource = dt.DefaultView;
        }

        //combobox切换的触发的方法
        private void combxItem_Selected(object sender, RoutedEventArgs e)
        {
            // Replaces the alarm view with only the alarms of the chosen level, taken from the
            // item's Tag. Items without a list Tag change nothing.
            var combxItem = (ComboBoxItem)sender;
            var tt = combxItem.Tag as List<UiAlarmClass>;
            if (tt != null)
            {
                foreach (UiAlarmClass li in tt)
                {
                    var AlarmTable = new DataTable();
                    AlarmTable.Columns.Add("ClassID");
                    AlarmTable.Columns.Add("ID");
                    AlarmTable.Columns.Add("AlarmName");
                    AlarmTable.Columns.Add("AlarmDescript");
                    foreach (UiAlarmClass al in tt)
                    {
                        var dr = AlarmTable.NewRow();
                        dr["ClassID"] = (int)al.ObjectClassId;
                        dr["ID"] = al.Id;
                        dr["AlarmName"] = al.FullName;
                        dr["AlarmDescript"] = al.Description;
                        AlarmTable.Rows.Add(dr);
                    }

                    AlarmDataView = AlarmTable.DefaultView;
                }

            }

        }

        #endregion
        #region OK/Cancel按钮事件
        /// <summary>
        /// Raised with true only after a valid key has been built. Cancel does not raise it.
        /// </summary>
        public event Action<bool> Finish;

        /// <summary>
        /// Holds the GraphicItem string key built from the last valid OK selection, and stays null
        /// until then.
        /// </summary>
        private string m_selectKey = null;
        public string SelectKey
        {
            get { return m_selectKey; }
        }


        /// <summary>
        /// Names the tab the selection came from: "PropertyValue", "DeviceData" or "AlarmClass".
        /// </summary>
        private string m_BindingProName = null;

        public string BindingProName
        {
            get { return m_BindingProName; }
        }
        private void btnOk(object sender, RoutedEventArgs e)
        {
            DataRowView rowView = null;
            UiDataGridView xamdataGrid = null;
            // Tab index 0 is properties, 1 is device points and 2 is alarms. The cases depend on
            // that tab order.
            switch (this.tabData.SelectedIndex)
            {
                case 0:
                    if (propertyDataGrid.SelectedItems == null ||
                        propertyDataGrid.SelectedItems.Count == 0)
                    {
                        UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("EditeMapControl.PlsSelectBindingObject", this), null);
                        return;
                    }
                    // When several rows are selected, only SelectedItem is used.
                    if (propertyDataGrid.SelectedItems.Count >= 1)
                    {
                        rowView = propertyDataGrid.SelectedItem as DataRowView;
                        xamdataGrid = propertyDataGrid;
                        m_BindingProName = "PropertyValue";

                    }
                    break;
                case 1:

                    if (dataGrid.SelectedItems == null || dataGrid.SelectedItems.Count == 0)
                    {
                        UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("EditeMapControl.PlsSelectBindingObject", this), null);
                        return;
                    }
                    if (dataGrid.SelectedItems.Count >= 1)
                    {
                        rowView = dataGrid.SelectedItem as DataRowView;
                        m_BindingProName = "DeviceData";
                        xamdataGrid = dataGrid;
                    }
                    break;
                case 2:
                    if (alarmGrid.SelectedItems == null || alarmGrid.SelectedItems.Count == 0)
                    {
                        UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("EditeMapControl.PlsSelectBindingObject", this), null);
                        return;
                    }
                    if (alarmGrid.SelectedItems.Count >= 1)
                    {
                        rowView = alarmGrid.SelectedItem as DataRowView;
                        m_BindingProName = "AlarmClass";
                        xamdataGrid = alarmGrid;
                    }
                    break;

                default:
                    break;

            }

            // The grid passed in chooses which columns are read and how the key is built.
            this.m_selectKey = getObjectKey(rowView, xamdataGrid);
            // When the key is null the message is shown and the dialog stays open without raising
            // Finish.
            if (this.m_selectKey == null)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("EditeMapControl.SelectedObjectInvalid", this), null);
                return;
            }
            this.Finish(true);
        }
        /// <summary>
        /// Reads a class id and an object id from the row, picking the columns by the grid's Name.
        /// It then fills a GraphicItem whose child/attribute layout depends on the class. It
        /// returns null whenever a column is missing or not an integer.
        /// </summary>
        private string getObjectKey(DataRowView rowView, UiDataGridView xamdataGrid)
        {
            int classId = -1, id = -1;
            //判断选择的元数据类型
            if (xamdataGrid.Name == "dataGrid" || xamdataGrid.Name == "alarmGrid")
            {
                if (rowView.Row == null || rowView.Row.Table == null
                    || !rowView.Row.Table.Columns.Contains("ClassID") || !int.TryParse(rowView.Row["ClassID"].ToString(), out classId))
                {
                    return null;
                }
                if (rowView.Row == null || rowView.Row.Table == null
                    || !rowView.Row.Table.Columns.Contains("ID") || !int.TryParse(rowView.Row["ID"].ToString(), out id))
                {
                    return null;
                }
            }
            else if (xamdataGrid.Name == "propertyDataGrid")
            {
                // Property rows carry the focused object's class in PropertyClasID and the enum
                // value in PropertyId.
                if (rowView.Row == null || rowView.Row.Table == null || !rowView.Row.Table.Columns.Contains("PropertyClasID") || !int.TryParse(rowView.Row["PropertyClasID"].ToString(), out classId))
                {
                    return null;
                }
                if (rowView.Row == null || rowView.Row.Table == null || !rowView.Row.Table.Columns.Contains("PropertyId") || !int.TryParse(rowView.Row["PropertyId"].ToString(), out id))
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
            // 这个数据明确的有ID 和 class 
            UiObjectIdentity newObjectInfo = new UiObjectIdentity((UiClassID)classId, id);

            var curNode = uitree.TreeView.FocusedNode;
            GraphicItem gItem = new GraphicItem();
            // For MainPicture-derived classes, such as the alarm rows, the focused node becomes
            // the child and the selected object becomes the attribute.
            if (UiNameObject.IsDerivedFrom(newObjectInfo.ClassId, UiClassID.MainPicture))
            {
                gItem.ChildClassID = (int)curNode.DataNode.ObjectInfo.ObjectClassId;
                gItem.ChildID = curNode.DataNode.ObjectInfo.Id;

                gItem.AttributeClassID = (int)newObjectInfo.ClassId;
                gItem.AttributeID = newObjectInfo.Id;
            }
            else if (UiNameObject.IsDerivedFrom(newObjectInfo.ClassId, UiClassID.Device))
            {
                gItem.ChildClassID = (int)newObjectInfo.ClassId;
                gItem.ChildID = newObjectInfo.Id;
            }
            else
            {
                if (curNode == null)
                {
                    return null;
                }
                gItem.ChildClassID = (int)curNode.DataNode.ObjectInfo.ObjectClassId;
                gItem.ChildID = curNode.DataNode.ObjectInfo.Id;

                gItem.AttributeClassID = (int)newObjectInfo.ClassId;
                gItem.AttributeID = newObjectInfo.Id;
            }
            // Stored only when a key is produced, so a failed OK leaves the previous values in
            // place.
            this.m_FocuseNode = curNode;
            this.m_SelectObjectIdentity = newObjectInfo;
            return gItem.GetStringKey();
        }

        private void btnCanel(object sender, RoutedEventArgs e)
        {
            // Cancel only sets the dialog result, and SelectKey keeps its previous value.
            DialogResult = DialogResult.Cancel;
        }
        #endregion

    }
}
