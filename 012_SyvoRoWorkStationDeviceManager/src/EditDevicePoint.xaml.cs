/*
 * Shows the device points that belong to one device in a grid with checkboxes, and lets the user
 * create, edit, delete, import, export and re-area those points through one server connection. The
 * constructor asks the server for the device's point children and sorts them by Index. It caches
 * them in m_NameObjectData and fills a DataTable whose default view backs PointDataSourse; points
 * carrying attribute 0x0700A001 stay in the cache but get no row. Later changes arrive from the
 * add dialogs (through createDevicePoint), from the edit window and from server indications, and
 * every one of them passes through devicePointEditOrCreate, which keeps the cache and the table
 * aligned. The checkbox handlers write the IsSelected column and then call SetControlEnable to
 * switch the edit and delete buttons. m_LaseIndex holds the last Index used, so each add dialog
 * proposes the next point number.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VCom.Windows.Common;
using VCom.Windows.UiDataGridViewControl;
using WelneTro.UiObject;
using WelneTro.UiMessage;
using SyvoRo.Data;
using SyvoRo.DevicePointControl;
using SyvoRo.DevicePointConverterLib;
using WelneTro.MessageCommonStruct;
using WelneTro.Tree;
using VCom.Windows;
using WelneTro.UiMessageWorkStationStruct;
using WelneTro.Utility.MultiLanguage;
using SyvoRo.Windows.Controls;

namespace SyvoRo.WorkStation.DeviceManager
{
    public partial class EditDevicePoint
    {
        /// <summary>
        /// Highest point Index known to this control. It stays -1 while nothing is loaded, so the
        /// first proposal is 0. Each add dialog reads it plus one and stores the new value at once.
        /// With loaded Indexes 1, 4 and 7 it starts at 7, and the first dialog proposes 8. A second
        /// dialog proposes 9 even if the first one was cancelled.
        /// </summary>
        private int m_LaseIndex = -1;
        /// <summary>
        /// The dependency property is registered under the name "PointData", while its CLR wrapper
        /// is called PointDataSourse. Bindings resolve against the registered name.
        /// </summary>
        public static readonly DependencyProperty PointDataSourseProperty =
            DependencyProperty.Register("PointData", typeof(DataView), typeof(EditDevicePoint));
        /// <summary>
        /// Holds the entries of the add-point split button. The constructor fills it, and
        /// EditPoint_Loaded reads its first entry as the default.
        /// </summary>
        public static readonly DependencyProperty ButtonItemsProperty =
            DependencyProperty.Register("ButtonItems", typeof(ButtonItemsCollection), typeof(EditDevicePoint));
        /// <summary>
        /// The device whose points are listed. Its ObjectClassId and Id form the parent identity in
        /// create requests and in the alarm-controller check for the context menu.
        /// </summary>
        public WelneTro.Common.ItemDisplayer NameObject { get; set; }
        public DataView PointDataSourse
        {
            get { return (DataView)GetValue(PointDataSourseProperty); }
            set
            {
                SetValue(PointDataSourseProperty, value);
            }
        }
        public ButtonItemsCollection ButtonItems
        {
            get { return GetValue(ButtonItemsProperty) as ButtonItemsCollection; }
            set
            {
                SetValue(ButtonItemsProperty, value);
            }
        }
        /// <summary>
        /// Cache of every point object of the device, in load order, including points that have no
        /// grid row. devicePointEditOrCreate maps a position in this list to a table row by
        /// skipping the rowless entries, so the two must stay in the same relative order.
        /// </summary>
        private List<UiNameObject> m_NameObjectData;
        /// <summary>
        /// Assigned only when the initial sub-object response comes back non-null. Until then the
        /// handlers that test it for null return early.
        /// </summary>
        private UiServerTcpCommunication m_Communication;
        /// <summary>
        /// Tree node of the device. Indications are applied only when its DataNode's ObjectInfo.Id
        /// equals a point's ParentDeviceID. Import and export also use it.
        /// </summary>
        private UiTreeNode m_FocusedNode;
        /// <summary>
        /// Name of the boolean checkbox column. Rows are always created with false, which lets the
        /// handlers cast the value to bool directly.
        /// </summary>
        const string IsSelectedStr = "IsSelected";
        /// <summary>
        /// Server number used in delete and create requests. The constructor replaces this initial
        /// instance with the serverNo argument.
        /// </summary>
        WelneTro.UiObject.UiServerNO m_ServerNO = new WelneTro.UiObject.UiServerNO();
        /// <summary>
        /// Sends the sub-object request, builds the table, sets up the split-button entries and
        /// subscribes to server messages. PointDataSourse is assigned the table's view right after
        /// the request is sent. Whenever the response callback runs, its rows go into that same
        /// table, and the grid shows them through the view.
        /// </summary>
        public EditDevicePoint(UiServerTcpCommunication communication, WelneTro.Common.ItemDisplayer contion, WelneTro.UiObject.UiServerNO serverNo, UiTreeNode treeNode)
        {
            // The list is created before the request is sent because the response callback appends
            // to it.
            m_NameObjectData = new List<UiNameObject>();
            m_ServerNO = serverNo;
            InitializeComponent();
            this.NameObject = contion;
            m_FocusedNode = treeNode;
            // The request carries three entries: a save-mode value, the device's identity, and a
            // filter that asks for UiDevicePointClass objects including derived classes.
            WelneTro.UiMessage.UiMessageBag msg = new WelneTro.UiMessage.UiMessageBag((UInt16)CommandTypeEnum.CMD_RequestGetSubObjects, serverNo);
            // The same save-mode value appears in the area-structure requests further down.
            msg.MessageData.Add((UiObjectSaveMode)0x00FFFFFF);
            msg.MessageData.Add(new UiObjectIdentity(contion.ObjectClassId, contion.Id));
            msg.MessageData.Add(new List<GetSpecialSubObjectsType>() { new GetSpecialSubObjectsType() { ClassID = UiClassID.UiDevicePointClass, IsDerivedClass = true } });
            // Column order matters: DevicePointObject is ordinal 3, and BtnEdit_Click reads
            // dr.Row[3] by position. Inserting a column before it would make that read return the
            // wrong value.
            DataTable dt = new DataTable();
            dt.Columns.Add("PointNumber", typeof(int));
            dt.Columns.Add("PointName", typeof(string));
            dt.Columns.Add("PointType", typeof(string));
            dt.Columns.Add("DevicePointObject", typeof(UiDevicePoint));//点的对象
            dt.Columns.Add(IsSelectedStr, typeof(bool));
            communication.SendMessageBag(msg,
                (com, responseMessage, requestmsg) =>
                {
                    // With a null response nothing is stored and m_Communication stays null. The
                    // grid stays empty, and every handler that checks the connection does nothing.
                    if (responseMessage != null)
                    {
                        m_Communication = communication;
                        ((List<UiNameObject>)responseMessage.MessageData[2]).Sort((oldNameObject, nextNameObject) =>
                        {
                            // Orders the response list in place by ascending Index by returning 1,
                            // 0 or -1. For example, Indexes 5, 2, 9 become 2, 5, 9. Every element
                            // must be a UiDevicePoint or the cast throws. List.Sort is not stable,
                            // so points with equal Index can come out in either order.
                            if (((UiDevicePoint)oldNameObject).Index > ((UiDevicePoint)nextNameObject).Index)
                                return 1;
                            if (((UiDevicePoint)oldNameObject).Index == ((UiDevicePoint)nextNameObject).Index)
                                return 0;
                            return -1;
                        });
                        // Each response batch is sorted on its own before it is appended. If
                        // several batches arrive, the cache is ordered within each batch and by
                        // arrival between batches.
                        m_NameObjectData.AddRange(responseMessage.MessageData[2] as List<UiNameObject>);
                        // The last element of the sorted cache has the largest Index of the latest
                        // batch, and it becomes the base for proposed point numbers. With no
                        // points, m_LaseIndex keeps -1.
                        if (m_NameObjectData.Count > 0)
                            m_LaseIndex = ((UiDevicePoint)m_NameObjectData[m_NameObjectData.Count - 1]).Index;

                        // Rows are built only when the final message (no follow message) arrives,
                        // and then from the whole cache, so the table shows all batches at once.
                        if (!responseMessage.Head.HasFollowMsg)
                        {
                            foreach (var item in m_NameObjectData)
                            {
                                // Points with attribute 0x0700A001 are skipped here but stay in
                                // m_NameObjectData. devicePointEditOrCreate counts them to convert
                                // a cache position into a row index.
                                if (item.ObjectAttribute.TestAttribute(UiClassID.UiDevicePointClass, 0x0700A001))//测试属性
                                    continue;
                                DataRow row = dt.NewRow();
                                row["PointNumber"] = ((UiDevicePoint)item).Index;
                                // The object is cast to UiDevicePoint and back to UiNameObject, so
                                // the FullName read here is the one declared on UiNameObject.
                                row["PointName"] = ((UiNameObject)(UiDevicePoint)item).FullName;
                                // Shows the class id's display text, so the type column follows
                                // the point's concrete class rather than a stored field.
                                row["PointType"] = item.ObjectClassId.GetText();
                                row["DevicePointObject"] = item;
                                row[IsSelectedStr] = false;
                                dt.Rows.Add(row);
                            }
                        }
                    }
                });
            PointDataSourse = dt.DefaultView;
            // Six entries, each keeping its class id in SubTag. btnExAddPoint_SubButtonClick
            // passes that id to DoAddDevicePoint. The first entry, analog, becomes the main-button
            // default in EditPoint_Loaded.
            ButtonItems = new ButtonItemsCollection();
            ButtonItems.Add(new EasySplitButtonItem() { SubContent = UiClassID.UiAnalogPoint.GetText(), SubTag = UiClassID.UiAnalogPoint });
            ButtonItems.Add(new EasySplitButtonItem() { SubContent = UiClassID.UiBinaryPointClass.GetText(), SubTag = UiClassID.UiBinaryPointClass });
            ButtonItems.Add(new EasySplitButtonItem() { SubContent = UiClassID.UiStringPointClass.GetText(), SubTag = UiClassID.UiStringPointClass });
            ButtonItems.Add(new EasySplitButtonItem() { SubContent = UiClassID.UiDigitalPoint.GetText(), SubTag = UiClassID.UiDigitalPoint });
            ButtonItems.Add(new EasySplitButtonItem() { SubContent = UiClassID.UiDateTimePointClass.GetText(), SubTag = UiClassID.UiDateTimePointClass });
            ButtonItems.Add(new EasySplitButtonItem() { SubContent = UiClassID.UiNumericPoint.GetText(), SubTag = UiClassID.UiNumericPoint });

            //二级联动菜单
            DataPresenter1.PreviewMouseRightButtonDown += new MouseButtonEventHandler(DataPresenter1_PreviewMouseRightButtonDown);
            // Subscribes on the communication passed in, not on m_Communication, and does so at
            // once, whatever the request's outcome. The handler filters by command ID.
            communication.MessageBagReceived += communication_MessageBagReceived;
        }

        /// <summary>
        /// Builds only the visual tree. No data is requested, PointDataSourse and m_Communication
        /// stay null, and the guarded handlers return early.
        /// </summary>
        public EditDevicePoint()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles server-wide indications and keeps only device points. A creation is applied only
        /// when the new point's parent device is the focused node. A modification is applied under
        /// the same parent check; devicePointEditOrCreate then either updates a matching Id or appends a
        /// row.
        /// </summary>
        void communication_MessageBagReceived(Object sender, MessageBagEventArgs e)
        {
            // Only creation-complete and modification-complete indications are handled; every
            // other command falls through without effect.
            switch (e.MessageBag.Head.CommandID)
            {
                case (UInt16)CommandTypeEnum.CMD_IndicationCreateObjectsComplete:
                    {
                        UiNameObject defNameObject;
                        // The object at index 1 of a creation indication is used only for its
                        // class id and Id. The full point is fetched again before anything is
                        // shown.
                        if ((defNameObject = e.MessageBag.MessageData[1] as UiNameObject) != null)
                        {
                            if (UiNameObject.IsDerivedFrom(defNameObject.ObjectClassId, UiClassID.UiDevicePointClass))
                            {
                                // The lookup is asynchronous. Its callback repeats the parent
                                // check against m_FocusedNode as it stands when the result
                                // arrives.
                                VCom.Windows.Common.UiNameObjectManager.Single.GetNameObject(e.Communication, defNameObject.Id, defNameObject.ObjectClassId, UiNameObject =>
                                {
                                    UiDevicePoint tmpNameObject2;
                                    // Points whose ParentDeviceID is not this device are dropped.
                                    // Nothing is applied while the focused node or its DataNode is
                                    // null.
                                    if ((tmpNameObject2 = UiNameObject as UiDevicePoint) != null && this.m_FocusedNode != null && this.m_FocusedNode.DataNode != null && this.m_FocusedNode.DataNode.ObjectInfo.Id == tmpNameObject2.ParentDeviceID)
                                    {
                                        devicePointEditOrCreate(tmpNameObject2);
                                    }
                                });
                            }
                        }
                        return;
                    }
                case (UInt16)CommandTypeEnum.CMD_IndicationModifyObjectsComplete:
                    {
                        UiNameObject defNameObject;
                        // Unlike the creation case, a modification indication carries the full
                        // object at index 2, and it is used directly without a second fetch.
                        if ((defNameObject = e.MessageBag.MessageData[2] as UiNameObject) != null)
                        {
                            if (UiNameObject.IsDerivedFrom(defNameObject.ObjectClassId, UiClassID.UiDevicePointClass))
                            {
                                UiDevicePoint tmpNameObject2;
                                if ((tmpNameObject2 = defNameObject as UiDevicePoint) != null && this.m_FocusedNode != null && this.m_FocusedNode.DataNode != null && this.m_FocusedNode.DataNode.ObjectInfo.Id == tmpNameObject2.ParentDeviceID)
                                {
                                    // If no cached point has this Id, devicePointEditOrCreate
                                    // appends a new row, so a point modified to point at this
                                    // device is added.
                                    devicePointEditOrCreate(tmpNameObject2);
                                }
                            }
                        }
                        return;
                    }
            }
        }

        #region 二级右键菜单事件
        /// <summary>
        /// Rebuilds the grid's context menu on every right button press. A menu is attached only
        /// when all of these hold: a row lies under the pointer, the connection exists, the device
        /// passes AreaView.IsAlarmControlOrSubDevice, and the row holds a digital, numeric or
        /// analog point. Any exception while building the menu is swallowed and leaves the grid
        /// without a menu.
        /// </summary>
        private void DataPresenter1_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var selectedItem = DataPresenter1.SelectedItem;
            DataGridRow row = DataPresenter1.RowFromRelativePosition(e.GetPosition(DataPresenter1));
            // Clearing first ensures that a right-click on empty space or on an unsupported row
            // shows no menu left over from an earlier click.
            DataPresenter1.ContextMenu = null;
            if (row != null)
            {
                if (m_Communication == null)
                    return;
                UiServerTcpCommunication communicator = m_Communication;
                //在告警主机和普通Z机上都不弹出菜单，有告警主机与控制器概念才弹出菜单
                bool b = AreaView.IsAlarmControlOrSubDevice(communicator.TopLevelServerNodeID, new UiObjectIdentity(this.NameObject.ObjectClassId, this.NameObject.Id));
                if (!b)
                    return;
                try
                {
                    //获取当前行DataRow
                    var dr = row.Item as DataRowView;
                    // The row's DataRowView exposes the stored point object through the
                    // DevicePointObject column.
                    var obj = dr["DevicePointObject"];
                    var devicePoint = obj as UiDevicePoint;
                    if (devicePoint != null)
                    {
                        if (devicePoint.ObjectClassId == UiClassID.UiDigitalPoint 
                            || devicePoint.ObjectClassId == UiClassID.UiNumericPoint || devicePoint.ObjectClassId == UiClassID.UiAnalogPoint)
                        {
                            ContextMenu menu = new ContextMenu();
                            MenuItem modifyContextMenu = new MenuItem();
                            modifyContextMenu.Header = MultiLanguageHelper.GetMultiLanguage("AreaShowObjectType.EditCuseAlarm");
                            modifyContextMenu.Click += delegate(object senderX, RoutedEventArgs eX)
                                {
                                    SyvoRo.Data.UiNameObjectInfoManager manager = SyvoRo.Data.UiNameObjectInfoManager.GetNameObjectInfoManager();
                                    manager.GetNameObject<UiDevicePoint>(communicator, communicator.TopLevelServerNO, devicePoint.ObjectClassId, devicePoint.Id,
                                        (uiDevicePoint) =>
                                        {
                                        }
                                    );
                                };
                            menu.Items.Add(modifyContextMenu);
                            if (UiDevicePoint.IoDirection.Output == devicePoint.Direction)
                            {
                                if (devicePoint.ObjectClassId == UiClassID.UiNumericPoint || devicePoint.ObjectClassId == UiClassID.UiDigitalPoint
                                    || devicePoint.ObjectClassId == UiClassID.UiAnalogPoint)
                                {
                                    MenuItem deviceCuseAlarm = new MenuItem();
                                    deviceCuseAlarm.Click += delegate(object clickObj, RoutedEventArgs clickevent)
                                        {
                                        };
                                    menu.Items.Add(deviceCuseAlarm);
                                }
                            }
                            MenuItem AddArea = new MenuItem();
                            AddArea.Click += new RoutedEventHandler(AddAreaMenuItem_Click);
                            MenuItem Clear = new MenuItem();
                            // The clear entry works on the grid's highlighted rows
                            // (SelectedItems), not on the rows ticked in the IsSelected column.
                            Clear.Click += new RoutedEventHandler(clearMenuItem_Click);
                            menu.Items.Add(AddArea);
                            menu.Items.Add(Clear);
                            DataPresenter1.ContextMenu = menu;
                        }
                    }
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Uses the connection stored by the constructor's response callback.
        /// </summary>
        private void clearMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ClearDevicePointFromAreaBatch(m_Communication);
        }
        /// <summary>
        /// 从区域树移出设备点
        /// </summary>
        /// <param name="communication"></param>
        void ClearDevicePointFromAreaBatch(UiServerTcpCommunication communication)
        {
            // Removes the highlighted points from all areas in two rounds. First, each point with
            // a nonzero FirstAreaID gets a sub-area structure request. Each response's first
            // object then has its AreaIDs emptied and goes into a modify request. After the first
            // round, the completion action sends the modify requests in sequence and reports
            // failures.
            if (this.DataPresenter1.SelectedItems.Count > 0)
            {
                List<UiMessageBag> msgs = new List<UiMessageBag>();
                foreach (var selectedItem in this.DataPresenter1.SelectedItems)
                {
                    var dr = selectedItem as DataRowView;
                    var obj = dr["DevicePointObject"];
                    var devicePoint = obj as UiDevicePoint;
                    // Points whose FirstAreaID is 0 get no request at all.
                    int areaId = devicePoint.FirstAreaID;
                    if (areaId != 0)
                    {
                        UiMessageBag structureMsg = new UiMessageBag((UInt16)CommandTypeEnum.CMD_RequestSubAreaStructure, communication.TopLevelServerNO);
                        structureMsg.MessageData = new List<object>();
                        structureMsg.MessageData.Add((UiObjectSaveMode)0x00FFFFFF);
                        structureMsg.MessageData.Add(new List<UiObjectIdentity>() { new UiObjectIdentity(devicePoint.ObjectClassId, devicePoint.Id) });
                        msgs.Add(structureMsg);
                    }
                }
                // If no highlighted point has an area, nothing is sent.
                if (msgs.Count == 0) return;
                // This list is filled by the per-response callback of the first round and read by
                // the completion action of the second.
                List<UiMessageBag> modifyMsgs = new List<UiMessageBag>();
                communication.SendMessageBagInSequence(msgs, (comm, rndMsg, rstMsg) =>
                {
                    // Responses with fewer than two data entries are skipped, and their point gets
                    // no modify request.
                    if (rndMsg == null || rndMsg.MessageData == null || rndMsg.MessageData.Count < 2)
                        return;
                    List<UiNameObject> objs = rndMsg.MessageData[1] as List<UiNameObject>;
                    if (objs != null && objs.Count > 0)
                    {
                        UiAccessObject item = objs[0] as UiAccessObject;
                        if (item != null)
                        {
                            // An empty set replaces the whole area list, so the point leaves every
                            // area it was in, not only FirstAreaID.
                            item.AreaIDs = new HashSet<int>();
                        }
                        UiMessageBag modifyMsg = new UiMessageBag((UInt16)CommandTypeEnum.CMD_RequestModifySubArea, communication.TopLevelServerNO);
                        modifyMsg.MessageData.Add(new List<UiNameObject>() { item });
                        modifyMsgs.Add(modifyMsg);
                    }
                }, true,
                 new Action(() =>
                {
                    // For each modify response, only the first entry of the result list at index 0
                    // is checked and shown if it failed. A response with no data falls back to the
                    // header's error code.
                    communication.SendMessageBagInSequence(modifyMsgs, (comm1, msgRnd, requestMsg) =>
                    {
                        if (msgRnd.MessageData.Count > 0)
                        {
                            List<OperatingResultsStruct> listResult = msgRnd.MessageData[0] as List<OperatingResultsStruct>;
                            if (listResult.Count > 0)
                            {
                                OperatingResultsStruct singleResult = listResult[0];
                                if (singleResult.OperationResult.IsFailed())
                                {
                                    VCom.Windows.UiMessageBox.ShowDialog(singleResult.OperationResult.GetText(), null);
                                }
                            }
                        }
                        else
                        {
                            if (msgRnd.Head.ErrorCode.IsFailed())
                            {
                                VCom.Windows.UiMessageBox.ShowDialog(msgRnd.Head.ErrorCode.GetText(), null);
                            }
                        }
                    }, true);

                }));
            }
        }
        private void AddAreaMenuItem_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// 把设备点移动道区域树中
        /// </summary>
        /// <param name="treeNode">区域树节点</param>
        void MoveDevicePointToAreaBatch(UiTreeDataNode treeNode, UiServerTcpCommunication communication)
        {
            // Same two rounds as the clear path, but each point's AreaIDs becomes a set holding
            // only the target node's Id. The point therefore ends up in exactly that one area, and
            // any earlier areas are replaced. Every highlighted point is queried, whatever its
            // FirstAreaID.
            List<UiMessageBag> msgs = new List<UiMessageBag>();
            foreach (var item in this.DataPresenter1.SelectedItems)
            {
                var dr = item as DataRowView;
                var obj = dr["DevicePointObject"];
                var devicePoint = obj as UiDevicePoint;
                if (devicePoint != null)
                {
                    // The structure requests go to the tree node's server number, while the modify
                    // requests below use m_Communication.ServerInfo.ServerNO.
                    UiMessageBag structureMsg = new UiMessageBag((UInt16)CommandTypeEnum.CMD_RequestSubAreaStructure, treeNode.ObjectInfo.ServerNO);
                    structureMsg.MessageData = new List<object>();
                    structureMsg.MessageData.Add((UiObjectSaveMode)0x00FFFFFF);
                    structureMsg.MessageData.Add(new List<UiObjectIdentity>() { new UiObjectIdentity(devicePoint.ObjectClassId, devicePoint.Id) });
                    msgs.Add(structureMsg);
                }
            }
            List<UiMessageBag> modifyMsgs = new List<UiMessageBag>();
            communication.SendMessageBagInSequence(msgs, (comm, rndMsg, rstMsg) =>
            {
                if (rndMsg != null && rndMsg.MessageData.Count > 1)
                {
                    List<UiNameObject> objs = rndMsg.MessageData[1] as List<UiNameObject>;
                    if (objs != null && objs.Count > 0)
                    {
                        UiDevicePoint item = objs[0] as UiDevicePoint;
                        // For example, a point in areas {3, 8} moved to node 5 ends with {5}.
                        item.AreaIDs = new HashSet<int>() { treeNode.ObjectInfo.Id };
                        UiMessageBag modifyMsg = new UiMessageBag((UInt16)CommandTypeEnum.CMD_RequestModifySubArea, m_Communication.ServerInfo.ServerNO);
                        modifyMsg.MessageData.Add(new List<UiNameObject>() { item });
                        modifyMsgs.Add(modifyMsg);
                    }
                }
            }, true,
                 new Action(() =>
                 {
                     // The results are checked as in ClearDevicePointFromAreaBatch: the first
                     // result of each response, or else the header error code.
                     communication.SendMessageBagInSequence(modifyMsgs, (comm, msgRnd, requestMsg) =>
                     {
                         if (msgRnd.MessageData.Count > 0)
                         {
                             List<OperatingResultsStruct> listResult = msgRnd.MessageData[0] as List<OperatingResultsStruct>;
                             if (listResult.Count > 0)
                             {
                                 OperatingResultsStruct singleResult = listResult[0];
                                 if (singleResult.OperationResult.IsFailed())
                                 {
                                     VCom.Windows.UiMessageBox.ShowDialog(singleResult.OperationResult.GetText(), null);
                                 }
                             }
                         }
                         else
                         {
                             if (msgRnd.Head.ErrorCode.IsFailed())
                             {
                                 VCom.Windows.UiMessageBox.ShowDialog(msgRnd.Head.ErrorCode.GetText(), null);
                             }
                         }
                     }, true);

                 }));
        }
        #endregion


        /// <summary>
        /// Opens the batch editor modally for this device. This method does not touch the table, so
        /// the grid shows batch changes only through modify indications that pass the parent check.
        /// </summary>
        private void BtnBatchEdit_Click(object sender, RoutedEventArgs e)
        {
            BatchEditDevicePointControl batchEdit = new BatchEditDevicePointControl(this.NameObject, m_Communication);
            batchEdit.ShowDialog();
        }

        /// <summary>
        /// Edits the first row in the grid's item order whose IsSelected value is true; the
        /// highlighted grid selection is ignored. SetControlEnable enables this button only when
        /// exactly one row is ticked.
        /// </summary>
        private void BtnEdit_Click(object sender, RoutedEventArgs e)
        {
            UiDevicePoint curDevicePoint = null;
            foreach (var item in DataPresenter1.Items)
            {
                var dr = item as DataRowView;
                // The direct bool cast relies on rows always being created with IsSelected set.
                // Row[3] is the DevicePointObject column.
                if (dr != null && ((bool)dr.Row[IsSelectedStr] == true)
                    && (dr.Row[3] != null && dr.Row[3] is UiDevicePoint))
                {
                    curDevicePoint = (UiDevicePoint)dr.Row[3];
                    break;
                }
            }
            if (curDevicePoint != null)//编辑
            {
                var nameObject = curDevicePoint;
                DevicePointManager.Single.ShowEditDevicePointWin(nameObject.ObjectClassId, nameObject.Id, m_Communication,
                        (result, tempDevicePoint) =>
                        {
                            if (result)
                            {
                                // BeginInvoke queues the table update on the control's UI thread,
                                // whichever thread runs the edit window's callback.
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    devicePointEditOrCreate(tempDevicePoint);
                                }));
                            }
                        });

            }
        }

        /// <summary>
        /// Deletes the ticked points after an OK confirmation. Points with attribute 0x0700A004 are
        /// left out. Each delete is sent in sequence, and a successful response removes that
        /// point's row and cache entry.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // An empty or missing table returns before the confirmation dialog is shown.
            if (PointDataSourse == null || PointDataSourse.Table == null || PointDataSourse.Table.Rows.Count == 0)
                return;
            UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("DevicePoint.IsDeleteDevicePoint"), MultiLanguageHelper.GetMultiLanguage("Common.MsgBoxTitle.Tip"), UiMessageButtons.OKCancel, (res) =>
            {
                if (res == DialogResult.OK)
                {
                    List<UiMessageBag> msgs = new List<UiMessageBag>();
                    Dictionary<String, DataRow> deletingDic = new Dictionary<String, DataRow>();
                    foreach (var item in PointDataSourse.Table.Rows)
                    {
                        var dr = item as DataRow;
                        if (dr != null)
                        {
                            try
                            {
                                // A row whose IsSelected value cannot be cast to bool throws here;
                                // the exception is caught, and the row is skipped.
                                var isChecked = (bool)dr[IsSelectedStr];
                                if (!isChecked)
                                    continue;
                                var obj = dr["DevicePointObject"];
                                var nameObj = obj as UiNameObject;
                                if (nameObj != null)
                                {
                                    // The same attribute 0x0700A004 that
                                    // btnSelectNotInherent_Click uses to avoid ticking a row.
                                    if (nameObj.NameObjectAttribute.TestAttribute(UiClassID.UiDevicePointClass, 0x0700A004))
                                        continue;
                                    UiMessageBag msg = new UiMessageBag((UInt16)CommandTypeEnum.CMD_RequestDeleteObject, m_ServerNO);
                                    msg.MessageData.Add(new UiObjectIdentity(nameObj.ObjectClassId, nameObj.Id));
                                    msgs.Add(msg);
                                    // Keys are the class id number and the Id joined by "_". A
                                    // point with class value 7 and Id 42 gets "7_42". A later row
                                    // for the same point overwrites the earlier one, so at most
                                    // one row per point is removed.
                                    deletingDic[((int)(nameObj.ObjectClassId)).ToString() + "_" + nameObj.Id.ToString()] = dr;//编辑成功后找datatable中的删除行
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    if (msgs.Count > 0)
                    {
                        m_Communication.SendMessageBagInSequence(msgs, (com, responseMessage, requestmsg) =>
                        {
                            // Failed responses leave both the row and the cache entry in place,
                            // and no message is shown.
                            if (responseMessage.Head.ErrorCode.IsSucceeded())
                            {
                                if (requestmsg.MessageData == null || requestmsg.MessageData.Count == 0)
                                    return;
                                // The key is rebuilt from the request's identity because the
                                // response is only checked for its error code.
                                var msgObj = (UiObjectIdentity)requestmsg.MessageData[0];
                                var key = ((int)(msgObj.ClassId)).ToString() + "_" + msgObj.Id.ToString();
                                if (!deletingDic.ContainsKey(key))
                                    return;
                                var row = deletingDic[key];
                                PointDataSourse.Table.Rows.Remove(row);
                                // Removes every cached entry with this Id, whatever its class,
                                // which keeps the cache positions matching the remaining rows.
                                m_NameObjectData.RemoveAll(o => o.Id == msgObj.Id);
                            } 
                        }, false);
                    }
                }
            });
        }

        /// <summary>
        /// Sends a delete for every cached point, including points without rows and points with
        /// attribute 0x0700A004. The table and the cache are cleared right after sending, without
        /// waiting for or reading any response, so a point the server keeps still disappears from
        /// the grid.
        /// </summary>
        private void btnAllDelete_Click(object sender, RoutedEventArgs e)
        {
            UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("DevicePoint.IsDeleteAllPoint"), MultiLanguageHelper.GetMultiLanguage("Common.MsgBoxTitle.Tip"), UiMessageButtons.OKCancel, (dialog) =>
            {
                if (dialog == DialogResult.OK)
                {
                    List<UiMessageBag> msgs = new List<UiMessageBag>();
                    foreach (var nameObj in m_NameObjectData)
                    {
                        UiMessageBag msg = new UiMessageBag((UInt16)CommandTypeEnum.CMD_RequestDeleteObject, m_ServerNO);
                        msg.MessageData.Add(new UiObjectIdentity(nameObj.ObjectClassId, nameObj.Id));
                        msgs.Add(msg);
                    }
                    if (msgs.Count > 0)
                    {
                        m_Communication.SendMessageBagInSequence(msgs, null, false);
                        PointDataSourse.Table.Clear();
                        m_NameObjectData.Clear();
                    }
                }
            });
        }

        /// <summary>
        /// Finds the point's Id in the cache with a linear search and counts the earlier entries
        /// that carry attribute 0x0700A001 and have no row. With a cache of [A (0x0700A001), B, C],
        /// editing C gives pos 2 and deviceCount 1, so row 1 is updated. If the Id is not found, a
        /// row and a cache entry are appended at the end. Every cached item and the argument must
        /// be UiDevicePoint, or the casts throw.
        /// </summary>
        void devicePointEditOrCreate(UiNameObject nameObject)
        {
            if (m_NameObjectData == null)
                return;
            bool isEdit = false;
            int pos = -1;
            int comCount = 0;
            int deviceCount = 0;
            foreach (var item in m_NameObjectData)
            {
                if (isEdit == true)
                    break;
                if (((UiDevicePoint)item).Id == ((UiDevicePoint)nameObject).Id)
                {
                    isEdit = true;
                    pos = comCount;
                    break;
                }
                else if (item.ObjectAttribute.TestAttribute(UiClassID.UiDevicePointClass, 0x0700A001))
                {
                    deviceCount++;//虚设备点计数
                }

                comCount++;
            }
            // Without a table neither the table nor the cache changes.
            if (PointDataSourse != null)
            {
                if (isEdit && pos != -1)//修改
                {
                    if (!m_NameObjectData[pos].ObjectAttribute.TestAttribute(UiClassID.UiDevicePointClass, 0x0700A001))
                    {
                        // The row index is valid only while the table rows follow the cache order
                        // minus the rowless entries. Appended rows and RemoveAll-based deletions
                        // keep that relation.
                        DataRow row = PointDataSourse.Table.Rows[pos - deviceCount];//修改未考虑服务端排序
                        // PointNumber is not rewritten on edit, so a changed Index shows the old
                        // number until the next load.
                        row["PointName"] = ((UiDevicePoint)nameObject).FullName;
                        row["PointType"] = nameObject.ObjectClassId.GetText();
                        row["DevicePointObject"] = nameObject;
                    }
                    // The cache entry is replaced even for rowless points, so later lookups see
                    // the new object.
                    m_NameObjectData.RemoveAt(pos);
                    m_NameObjectData.Insert(pos, nameObject);
                }
                else
                {
                    // New points are appended at the end of the table and the cache, ignoring
                    // Index order. A row is created even if the point carries attribute
                    // 0x0700A001. m_LaseIndex is not updated here.
                    DataRow row = PointDataSourse.Table.NewRow();
                    row["PointNumber"] = ((UiDevicePoint)nameObject).Index;
                    row["PointName"] = ((UiDevicePoint)nameObject).FullName;
                    row["PointType"] = nameObject.ObjectClassId.GetText();
                    row["DevicePointObject"] = nameObject;
                    row[IsSelectedStr] = false;
                    PointDataSourse.Table.Rows.Add(row);
                    m_NameObjectData.Add(nameObject);
                }
            }
        }
        /// <summary>
        /// Requires both the parent device and a point. Sends a create request with the parent
        /// identity and the new point, then waits synchronously for the reply, which blocks the
        /// caller until it arrives. A failure is shown through the dispatcher. A success adds the
        /// returned object at MessageData[1]. A null reply does nothing.
        /// </summary>
        void createDevicePoint(UiDevicePoint devicePoint)
        {
            if (NameObject != null && devicePoint != null)
            {
                UiMessageBag msg = new UiMessageBag((ushort)CommandTypeEnum.CMD_RequestCreateObject, m_ServerNO);
                msg.MessageData = new List<object> { new UiObjectIdentity(NameObject.ObjectClassId, NameObject.Id), devicePoint };
                UiMessageBag createMessgae = this.m_Communication.SendMessageBagWait(msg);
                if (createMessgae != null)
                {
                    if (createMessgae.Head.ErrorCode.IsFailed())
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            VCom.Windows.UiMessageBox.ShowDialog(createMessgae.Head.ErrorCode.GetText(), null);
                        }));
                        return;
                    }
                    // If the matching creation indication also arrives, devicePointEditOrCreate
                    // finds the same Id and updates the row instead of adding a second one.
                    devicePointEditOrCreate((UiNameObject)createMessgae.MessageData[1]);//数据本来就是异步的
                }
            }
        }

        /// <summary>
        /// The control must be the direct content of a Window; any other parent makes this cast
        /// throw.
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            ((Window)this.Parent).Close();
        }


        #region 新建DevicePoint button events
        /// <summary>
        /// Creates a digital point from an OpenAndCloseDevicePoint form hosted in a UiMessageBox.
        /// The direction is always Output, and the number comes from the form, not from
        /// m_LaseIndex. The host closes after Finished whether or not the form was confirmed.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            UiMessageBox window = new UiMessageBox();
            OpenAndCloseDevicePoint openAndClose = new OpenAndCloseDevicePoint(m_Communication);
            window.Content = openAndClose;
            openAndClose.Finished += (isFinish) =>
                {
                    if (isFinish)
                    {
                        UiDigitalPoint digital = (UiDigitalPoint)UiNameObject.CreateObject(UiClassID.UiDigitalPoint);

                        digital.FullName = openAndClose.PointName;
                        digital.Index = openAndClose.PointNumber;

                        digital.Signal0Type = openAndClose.Value0SelectType;
                        // A Signal0Type of 3 or 4 gives SignalType 1; any other value gives 0.
                        if (digital.Signal0Type == 3 || digital.Signal0Type == 4)
                            digital.SignalType = (byte)1;
                        else
                            digital.SignalType = (byte)0;
                        digital.Signal0Desc = openAndClose.Value0Value;
                        digital.Signal1Desc = openAndClose.Value1Value;

                        digital.PulseTime = openAndClose.PulseTime;
                        // The condition is stored as text: the value goes through Convert.ToInt32
                        // and then ToString, so a true flag would become "1".
                        digital.SaveToDBCondition = (Convert.ToInt32(openAndClose.SaveDataBase)).ToString();
                        digital.IntervalTime = openAndClose.SaveintervalTime;
                        digital.Direction = UiDevicePoint.IoDirection.Output;
                        // Both branches are needed so the display attribute 0x0700A002 ends up set
                        // or cleared, whatever attributes the new object starts with.
                        if (openAndClose.Display == true)
                        {
                            digital.ObjectAttribute.AddAttribute(UiClassID.UiDevicePointClass, 0x0700A002);
                        }
                        else
                        {
                            digital.ObjectAttribute.RemoveAttribute(UiClassID.UiDevicePointClass, 0x0700A002);
                        }
                        createDevicePoint(digital);//数据本来就是异步的
                    }
                    window.Close();
                };

            window.ShowDialog();
        }

        /// <summary>
        /// Creates a numeric point from a ValueDevicePoint form for this device. The bool
        /// SignalType maps to 1 or 0, and DisplayFormat sets DataType.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            UiMessageBox window = new UiMessageBox();
            ValueDevicePoint valuePoint = new ValueDevicePoint(m_Communication, NameObject.Id, nameObject: null);
            window.Content = valuePoint;
            valuePoint.Finished += (isFinish) =>
                {
                    if (isFinish)
                    {
                        UiNumericPoint numerc = (UiNumericPoint)UiNameObject.CreateObject(UiClassID.UiNumericPoint);

                        numerc.FullName = valuePoint.PointName;
                        numerc.Index = valuePoint.PointNumber;
                        numerc.IntervalTime = valuePoint.SaveintervalTime;
                        numerc.SaveToDBCondition = (Convert.ToInt32(valuePoint.SaveDataBase)).ToString();
                        numerc.SignalType = valuePoint.SignalType == true ? (byte)1 : (byte)0;
                        numerc.DataType = valuePoint.DisplayFormat;
                        if (valuePoint.Display == true)
                        {
                            numerc.ObjectAttribute.AddAttribute(UiClassID.UiDevicePointClass, 0x0700A002);
                        }
                        else
                        {
                            numerc.ObjectAttribute.RemoveAttribute(UiClassID.UiDevicePointClass, 0x0700A002);
                        }
                        createDevicePoint(numerc);
                    }
                    window.Close();
                };

            window.ShowDialog();
        }

        /// <summary>
        /// Creates a binary point from a BinaryDevicePoint form with the name, number, display
        /// attribute and direction taken from the form.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            UiMessageBox window = new UiMessageBox();
            BinaryDevicePoint binaryPoint = new BinaryDevicePoint();
            binaryPoint.Finshed += (isFinish) =>
                {
                    if (isFinish)
                    {
                        UiBinaryPoint binary = (UiBinaryPoint)UiNameObject.CreateObject(UiClassID.UiBinaryPointClass);

                        binary.FullName = binaryPoint.PointName;
                        binary.Index = binaryPoint.PointNumber;
                        if (binaryPoint.Display == true)
                        {
                            binary.ObjectAttribute.AddAttribute(UiClassID.UiDevicePointClass, 0x0700A002);
                        }
                        else
                        {
                            binary.ObjectAttribute.RemoveAttribute(UiClassID.UiDevicePointClass, 0x0700A002);
                        }
                        if (binaryPoint.Output == true)
                        {
                            // Direction is combined with bit operations: OR sets the Output bit
                            // and AND NOT clears it, leaving any other direction bits unchanged.
                            binary.Direction = binary.Direction | UiDevicePoint.IoDirection.Output;
                        }
                        else
                        {
                            binary.Direction = binary.Direction & ~UiDevicePoint.IoDirection.Output;
                        }
                        createDevicePoint(binary);
                        return;
                    }
                    window.Close();
                };
            window.Content = binaryPoint;
            window.ShowDialog();
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            UiMessageBox window = new UiMessageBox();
            BinaryDevicePoint binaryPoint = new BinaryDevicePoint();
            window.Content = binaryPoint;
        }
        #endregion
        /// <summary>
        /// Counts ticked rows but stops at two, because only none, one or several matter. One or
        /// more ticked rows enable delete; exactly one also enables edit. For example, three ticked
        /// rows stop the loop at two, which turns delete on and edit off. Every handler that
        /// changes IsSelected calls this afterwards.
        /// </summary>
        void SetControlEnable()
        {
            int selectedCount = 0;
            foreach (var item in PointDataSourse.Table.Rows)
            {
                var dr = item as DataRow;
                if (dr != null)
                {
                    // The value passes through ToString and Convert.ToBoolean, so the text "True"
                    // or "False" stored in the cell is parsed back.
                    bool isSel = Convert.ToBoolean(dr[IsSelectedStr].ToString());
                    if (isSel)
                    {
                        selectedCount++;
                        if (selectedCount > 1)
                            break;
                    }
                }
            }
            if (selectedCount > 0)
            {
                btnDelete.IsEnabled = true;
                btnEdit.IsEnabled = false;
                if (selectedCount == 1)
                {
                    btnEdit.IsEnabled = true;
                }
            }
            else
            {
                btnEdit.IsEnabled = false;
                btnDelete.IsEnabled = false;
            }
        }
        #region method
        /// <summary>
        /// 处理添加设备点逻辑
        /// </summary>
        /// <param name="classID"></param>
        void DoAddDevicePoint(int classID)
        {
            // Opens the add dialog for one class id. Digital, numeric and analog points use a
            // DeviceOptionWizardWindow with an alarm page appended; binary, date-time and string
            // points use a small DevicePopupDialog. Every branch proposes m_LaseIndex + 1 and
            // stores it before the user confirms. An unlisted class id opens nothing.
            DevicePopupDialog messageBox = null;
            DeviceOptionWizardWindow window = null;
            // Before the initial response has stored the connection, no dialog opens.
            if (m_Communication == null)
                return;
            // This point-class list is handed to each dialog. A dialog's SelectItem, when set,
            // supplies DevicePointType.
            List<UiDevicePointClass> devicePointClassList = DevicePointClassUtility.Singleton.GetDevicePointClassList(m_Communication.RemoteStringMachineCode);
            switch ((UiClassID)classID)
            {
                case UiClassID.UiDigitalPoint:
                    {
                        UiDigitalPoint newDigital = (UiDigitalPoint)UiNameObject.CreateObject(UiClassID.UiDigitalPoint);
                        // The wizard receives a fresh object, and FinishedEditDevicePoint hands
                        // back the object to fill; null means the wizard ended without a point, so
                        // the window only closes.
                        window = new DeviceOptionWizardWindow(m_Communication, newDigital.ObjectClassId, newDigital);
                        OpenAndCloseDevicePoint openAndClose = new OpenAndCloseDevicePoint(m_Communication);
                        openAndClose.NameObjectData = devicePointClassList;
                        openAndClose.PointNumber = m_LaseIndex + 1;
                        m_LaseIndex = openAndClose.PointNumber;
                        openAndClose.WizardContentTitle = Services.Text.GetText("DevicePoint.AddDigitalPoint");
                        window.AddContentControl(openAndClose);
                        window.Width = 950;
                        window.Height = 680;
                        window.FinishedEditDevicePoint += (devicePoint) =>
                            {
                                if (devicePoint != null)
                                {
                                    // An empty name shows a message and returns before the window
                                    // closes, so the user can correct the input.
                                    if (String.IsNullOrWhiteSpace(openAndClose.PointName))
                                    {
                                        VCom.Windows.UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.InputName"), null);
                                        return;
                                    }
                                    UiDigitalPoint digital = (UiDigitalPoint)devicePoint;
                                    digital.FullName = openAndClose.PointName;
                                    digital.Index = openAndClose.PointNumber;
                                    digital.Description =openAndClose.Desc;

                                    digital.Signal0Type = openAndClose.Value0SelectType;
                                    // Uses the same rule as Button_Click_1: Signal0Type 3 or 4
                                    // gives SignalType 1, and anything else gives 0.
                                    if (digital.Signal0Type == 3 || digital.Signal0Type == 4)
                                        digital.SignalType = (byte)1;
                                    else
                                        digital.SignalType = (byte)0;
                                    digital.Signal0Desc = openAndClose.Value0Value;
                                    digital.Signal1Desc = openAndClose.Value1Value;

                                    digital.PulseTime = openAndClose.PulseTime;
                                    digital.SaveToDBCondition = (Convert.ToInt32(openAndClose.SaveDataBase)).ToString();
                                    digital.IntervalTime = openAndClose.SaveintervalTime;
                                    //点类型
                                    if (openAndClose.SelectItem != null)
                                    {
                                        digital.DevicePointType = openAndClose.SelectItem.Id;
                                    }
                                    //方向
                                    if (openAndClose.Output == true)
                                    {
                                        digital.Direction = digital.Direction | UiDevicePoint.IoDirection.Output;
                                    }
                                    else
                                    {
                                        digital.Direction = digital.Direction & ~UiDevicePoint.IoDirection.Output;
                                    }
                                    if (openAndClose.Display == true)
                                    {
                                        digital.ObjectAttribute.AddAttribute(UiClassID.UiDevicePointClass, 0x0700A002);
                                    }
                                    else
                                    {
                                        digital.ObjectAttribute.RemoveAttribute(UiClassID.UiDevicePointClass, 0x0700A002);
                                    }

                                    // createDevicePoint waits for the server's reply, so the
                                    // wizard closes only after the point has been added or the
                                    // error shown.
                                    createDevicePoint(digital);
                                }
                                window.Close();
                            };
                    }
                    break;
                case UiClassID.UiNumericPoint:
                    {
                        UiNumericPoint newNumeric = (UiNumericPoint)UiNameObject.CreateObject(UiClassID.UiNumericPoint);
                        // The numeric branch follows the digital one, copying more fields from
                        // ValueDevicePoint, including conversion, value descriptions, units and
                        // save settings.
                        window = new DeviceOptionWizardWindow(m_Communication, newNumeric.ObjectClassId, newNumeric);
                        ValueDevicePoint valuePoint = new ValueDevicePoint(m_Communication, NameObject.Id, nameObject: null);
                        valuePoint.NameObjectData = devicePointClassList;
                        valuePoint.PointNumber = m_LaseIndex + 1;
                        m_LaseIndex = valuePoint.PointNumber;
                        valuePoint.WizardContentTitle = Services.Text.GetText("DevicePoint.AddNumericPoint");
                        valuePoint.Margin = new Thickness(5);
                        window.AddContentControl(valuePoint);
                        window.Width = 950;
                        window.Height = 680;
                        window.FinishedEditDevicePoint += (devicePoint) =>
                            {
                                if (devicePoint != null)
                                {
                                    if (String.IsNullOrWhiteSpace(valuePoint.PointName))
                                    {
                                        VCom.Windows.UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.InputName"), null);
                                        return;
                                    }
                                    UiNumericPoint numerc = (UiNumericPoint)devicePoint;
                                    numerc.Conversion = valuePoint.Conversion;
                                    numerc.FullName = valuePoint.PointName;
                                    numerc.Index = valuePoint.PointNumber;
                                    numerc.IntervalTime = valuePoint.SaveintervalTime;
                                    numerc.Values = valuePoint.DicValueDescription;
                                    //data save to db
                                    numerc.SaveToDBCondition = (Convert.ToInt32(valuePoint.SaveDataBase)).ToString();
                                    numerc.SignalType = valuePoint.SignalType == true ? (byte)1 : (byte)0;
                                    numerc.PointSaveToDB = valuePoint.PointSaveToDB;
                                    numerc.SaveThreshold = valuePoint.SaveThreshold;
                                    // PointIntervalTime is cast to uint for the point's field.
                                    numerc.PointIntervalTime = (uint)valuePoint.PointIntervalTime;
                                    numerc.Units = valuePoint.PointUnits;
                                    //格式为整数或小数，数据类型
                                    numerc.DataType = valuePoint.DisplayFormat;
                                    //点类型
                                    if (valuePoint.SelectItem != null)
                                    {
                                        numerc.DevicePointType = valuePoint.SelectItem.Id;
                                    }
                                    numerc.Description = valuePoint.Desc;
                                    if (valuePoint.Display == true)
                                    {
                                        numerc.ObjectAttribute.AddAttribute(UiClassID.UiDevicePointClass, 0x0700A002);
                                    }
                                    else
                                    {
                                        numerc.ObjectAttribute.RemoveAttribute(UiClassID.UiDevicePointClass, 0x0700A002);
                                    }
                                    //方向
                                    if (valuePoint.Output == true)
                                    {
                                        numerc.Direction = numerc.Direction | UiDevicePoint.IoDirection.Output;
                                    }
                                    else
                                    {
                                        numerc.Direction = numerc.Direction & ~UiDevicePoint.IoDirection.Output;
                                    }

                                    createDevicePoint(numerc);
                                }
                                window.Close();
                            };
                    }
                    break;
                case UiClassID.UiBinaryPointClass:
                    {
                        // The binary and string branches build the point object only inside the
                        // Finshed handler, because no wizard supplies one.
                        BinaryDevicePoint binary = new BinaryDevicePoint();
                        binary.NameObjectData = devicePointClassList;
                        binary.Comm = m_Communication;
                        binary.PointNumber = m_LaseIndex + 1;
                        m_LaseIndex = binary.PointNumber;
                        binary.Margin = new Thickness(5);
                        messageBox = new DevicePopupDialog();
                        messageBox.Header = Services.Text.GetText("DevicePoint.AddBinaryPoint");
                        messageBox.Width = 320;
                        messageBox.Height = 220;
                        binary.Finshed += (isFinish) =>
                        {
                            // A false isFinish skips creation and goes straight to closing the
                            // popup. An empty name returns before the close.
                            if (isFinish)
                            {
                                if (String.IsNullOrWhiteSpace(binary.PointName))
                                {
                                    VCom.Windows.UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.InputName"), null);
                                    return;
                                }
                                UiBinaryPoint binaryPoint = (UiBinaryPoint)UiNameObject.CreateObject(UiClassID.UiBinaryPointClass);

                                binaryPoint.FullName = binary.PointName;
                                binaryPoint.Index = binary.PointNumber;
                                //点类型
                                if (binary.SelectItem != null)
                                {
                                    binaryPoint.DevicePointType = binary.SelectItem.Id;
                                }
                                binaryPoint.Description = binary.Desc;
                                if (binary.Display == true)
                                {
                                    binaryPoint.ObjectAttribute.AddAttribute(UiClassID.UiDevicePointClass, 0x0700A002);
                                }
                                else
                                {
                                    binaryPoint.ObjectAttribute.RemoveAttribute(UiClassID.UiDevicePointClass, 0x0700A002);
                                }
                                if (binary.Output == true)
                                {
                                    binaryPoint.Direction = binaryPoint.Direction | UiDevicePoint.IoDirection.Output;
                                }
                                else
                                {
                                    binaryPoint.Direction = binaryPoint.Direction & ~UiDevicePoint.IoDirection.Output;
                                }
                                createDevicePoint(binaryPoint);
                            }
                            messageBox.Close();
                        };
                        messageBox.Content = binary;
                    }
                    break;
                // The date-time point takes a threshold and a date format from AmountTimePoint and
                // gets no direction change.
                case UiClassID.UiDateTimePointClass:
                    {
                        AmountTimePoint amountTime = new AmountTimePoint();
                        amountTime.NameObjectData = devicePointClassList;
                        amountTime.Comm = m_Communication;
                        amountTime.PointNumber = m_LaseIndex + 1;
                        m_LaseIndex = amountTime.PointNumber;
                        amountTime.Margin = new Thickness(5);
                        messageBox = new DevicePopupDialog();
                        messageBox.Header = Services.Text.GetText("DevicePoint.AddDateTimePoint");
                        messageBox.MinWidth = 0;
                        messageBox.Width =320;
                        messageBox.Height = 285;
                        amountTime.Finshed += (isFinish) =>
                        {
                            if (isFinish)
                            {
                                if (String.IsNullOrWhiteSpace(amountTime.PointName))
                                {
                                    VCom.Windows.UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.InputName"), null);
                                    return;
                                }
                                UiDateTimePoint amountTimePoint = (UiDateTimePoint)UiNameObject.CreateObject(UiClassID.UiDateTimePointClass);
                                amountTimePoint.FullName = amountTime.PointName;
                                amountTimePoint.Threshold = amountTime.Threshold;
                                amountTimePoint.Index = amountTime.PointNumber;
                                //点类型
                                if (amountTime.SelectItem != null)
                                {
                                    amountTimePoint.DevicePointType = amountTime.SelectItem.Id;
                                }
                                amountTimePoint.Description = amountTime.Desc;
                                if (amountTime.Display == true)
                                {
                                    amountTimePoint.ObjectAttribute.AddAttribute(UiClassID.UiDevicePointClass, 0x0700A002);
                                }
                                else
                                {
                                    amountTimePoint.ObjectAttribute.RemoveAttribute(UiClassID.UiDevicePointClass, 0x0700A002);
                                }
                                //方向设置无
                                amountTimePoint.DateType = amountTime.SelectedDTStringFormat;
                                createDevicePoint(amountTimePoint);
                            }
                            messageBox.Close();
                        };
                        messageBox.Content = amountTime;
                    }
                    break;
                case UiClassID.UiStringPointClass:
                    {
                        // The string point reuses the binary form with its output option made
                        // visible, so direction is set the same way as for binary points.
                        BinaryDevicePoint binary = new BinaryDevicePoint();
                        binary.NameObjectData = devicePointClassList;
                        binary.PointNumber = m_LaseIndex + 1;
                        binary.OutputVisibility = Visibility.Visible;//字符点设置方向为输出
                        binary.Comm = m_Communication;
                        m_LaseIndex = binary.PointNumber;
                        binary.Margin = new Thickness(5);
                        messageBox = new DevicePopupDialog();
                        messageBox.Header = Services.Text.GetText("DevicePoint.AddStringPoint");
                        messageBox.MinWidth = 0;
                        messageBox.Width = 300;
                        messageBox.Height = 220;
                        binary.Finshed += (isFinish) =>
                        {
                            if (isFinish)
                            {
                                if (String.IsNullOrWhiteSpace(binary.PointName))
                                {
                                    VCom.Windows.UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.InputName"), null);
                                    return;
                                }
                                UiStringPoint stringPoint = (UiStringPoint)UiNameObject.CreateObject(UiClassID.UiStringPointClass);

                                stringPoint.FullName = binary.PointName;
                                stringPoint.Index = binary.PointNumber;
                                //点类型
                                if (binary.SelectItem!=null)
                                {
                                    stringPoint.DevicePointType = binary.SelectItem.Id;
                                }
                                stringPoint.Description = binary.Desc;
                                if (binary.Display == true)
                                {
                                    stringPoint.ObjectAttribute.AddAttribute(UiClassID.UiDevicePointClass, 0x0700A002);
                                }
                                else
                                {
                                    stringPoint.ObjectAttribute.RemoveAttribute(UiClassID.UiDevicePointClass, 0x0700A002);
                                }
                                //方向
                                if (binary.Output == true)
                                {
                                    stringPoint.Direction = stringPoint.Direction | UiDevicePoint.IoDirection.Output;
                                }
                                else
                                {
                                    stringPoint.Direction = stringPoint.Direction & ~UiDevicePoint.IoDirection.Output;
                                }
                                createDevicePoint(stringPoint);
                            }
                            messageBox.Close();
                        };
                        messageBox.Content = binary;
                    }
                    break;
                case UiClassID.UiAnalogPoint:
                    {
                        UiAnalogPoint newAnalog = (UiAnalogPoint)UiNameObject.CreateObject(UiClassID.UiAnalogPoint);
                        window = new DeviceOptionWizardWindow(m_Communication, newAnalog.ObjectClassId, newAnalog);
                        // The analog form receives the device Id and the point-class list directly
                        // in its constructor instead of through NameObjectData.
                        var df = new SimulationDevicePoint(m_Communication, NameObject.Id, devicePointClassList, nameObject: null);
                        df.Margin = new Thickness(5);
                        df.WizardContentTitle = Services.Text.GetText("DevicePoint.AddSimulationDevicePoint");
                        df.PointNumber = m_LaseIndex + 1;
                        m_LaseIndex = df.PointNumber;
                        window.AddContentControl(df);
                        window.Width = 950;
                        window.Height = 680;
                        window.FinishedEditDevicePoint += (devicePoint) =>
                            {
                                if (devicePoint != null)
                                {
                                    if (String.IsNullOrWhiteSpace(df.PointName))
                                    {
                                        VCom.Windows.UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.InputName"), null);
                                        return;
                                    }
                                    // Accuracy must lie in 0 to 10 inclusive. The normal-state
                                    // minimum must not exceed the maximum: min 5 and max 3 is
                                    // rejected, while min 3 and max 3 passes. Each rejection
                                    // leaves the wizard open.
                                    if (df.AccuracyValue < 0 || df.AccuracyValue > 10)
                                    {
                                        VCom.Windows.UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("精度范围只能在0-10之间"), null);
                                        return;
                                    }
                                    if (df.CommonStateMinValue > df.CommonStateMaxValue)
                                    {
                                        VCom.Windows.UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("设备点正常状态设置错误！"), null);
                                        return;
                                    }
                                    UiAnalogPoint analogPoint = (UiAnalogPoint)devicePoint;
                                    analogPoint.MinValue = df.CommonStateMinValue;
                                    analogPoint.MaxValue = df.CommonStateMaxValue;
                                    analogPoint.Conversion = df.Conversion;
                                    analogPoint.FullName = df.PointName;
                                    analogPoint.Index = df.PointNumber;
                                    analogPoint.Units = df.PointUnits;
                                    // PointThreshold is cast to float for the point's Threshold
                                    // field.
                                    analogPoint.Threshold = (float)df.PointThreshold;
                                    analogPoint.PointSaveToDB = df.PointSaveToDB;
                                    analogPoint.SaveThreshold = df.SaveThreshold;
                                    analogPoint.PointIntervalTime = (uint)df.PointIntervalTime;
                                    analogPoint.SaveToDBCondition = (Convert.ToInt32(df.SaveToDataBase)).ToString();
                                    //点类型
                                    if (df.SelectItem != null)
                                    {
                                        analogPoint.DevicePointType = df.SelectItem.Id;
                                    }
                                    analogPoint.Description = df.Desc;
                                    if (df.Display == true)
                                    {
                                        analogPoint.ObjectAttribute.AddAttribute(UiClassID.UiDevicePointClass, 0x0700A002);
                                    }
                                    else
                                    {
                                        analogPoint.ObjectAttribute.RemoveAttribute(UiClassID.UiDevicePointClass, 0x0700A002);
                                    }
                                    //时间间隔
                                    analogPoint.IntervalTime = df.SaveTime;
                                    // Accuracy is stored as text in Format, so an accuracy of 2
                                    // becomes "2".
                                    analogPoint.Format = df.AccuracyValue.ToString();
                                    //方向
                                    if (df.Output == true)
                                    {
                                        analogPoint.Direction = analogPoint.Direction | UiDevicePoint.IoDirection.Output;
                                    }
                                    else
                                    {
                                        analogPoint.Direction = analogPoint.Direction & ~UiDevicePoint.IoDirection.Output;
                                    }

                                    createDevicePoint(analogPoint);
                                }
                                window.Close();
                            };

                    }
                    break;
                
            }
            // The alarm page is added after the branch's own page, then the wizard is shown
            // modally. Only the three wizard branches set window.
            if (window != null)
            {
                var cover = new BindDevicePointAlarmDialog();
                cover.WizardContentTitle = "全局自定义告警";
                cover.Communicator = m_Communication;
                window.AddContentControl(cover);
                window.ShowDialog();
            }
            // The popup branches are shown modally here, after their Finshed handlers are
            // attached.
            if (messageBox != null)
            {
                messageBox.ShowDialog();
            }
        }

        #endregion

        /// <summary>
        /// Opens help for this control with an empty topic.
        /// </summary>
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            WelneTro.Services.HelpService.Help.ShowHelp(this, "");
        }

        /// <summary>
        /// Repeats the class held in Tag, which EditPoint_Loaded or the last sub-button click set.
        /// With no Tag nothing happens.
        /// </summary>
        private void btnExAddPoint_MainButtonClick(object sender, RoutedEventArgs e)
        {
            if (btnExAddPoint.Tag == null)
                return;
            UiClassID objClsID = (UiClassID)btnExAddPoint.Tag;
            DoAddDevicePoint((int)objClsID);
        }

        /// <summary>
        /// Stores the chosen class in Tag so a later main-button click repeats the same choice.
        /// </summary>
        private void btnExAddPoint_SubButtonClick(object sender, RoutedEventArgs e)
        {
            if (btnExAddPoint.CurrentClickedItem == null)
                return;
            UiClassID objClsID = (UiClassID)btnExAddPoint.CurrentClickedItem.SubTag;
            btnExAddPoint.Tag = objClsID;
            DoAddDevicePoint((int)objClsID);
        }

        /// <summary>
        /// 窗口载入事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditPoint_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= EditPoint_Loaded;//防止重复载入
            // Makes the first split-button entry the default for the main button.
            if (ButtonItems != null && ButtonItems.Count > 0)
            {
                btnExAddPoint.MainContent = ButtonItems[0].SubContent;
                btnExAddPoint.Tag = ButtonItems[0].SubTag;
            }
        }

        /// <summary>
        /// 反选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSelectAgainst_Click(object sender, RoutedEventArgs e)
        {
            // Inverts every row's tick. A row whose value cannot be cast is left as it is, and the
            // buttons are refreshed afterwards.
            if (PointDataSourse == null || PointDataSourse.Table == null || PointDataSourse.Table.Rows.Count == 0)
                return;
            foreach (var item in PointDataSourse.Table.Rows)
            {
                var dr = item as DataRow;
                if (dr != null)
                {
                    try
                    {
                        bool isChecked = (bool)dr[IsSelectedStr];
                        dr[IsSelectedStr] = !isChecked;
                    }
                    catch
                    {
                    }
                }
            }
            SetControlEnable();
        }

        /// <summary>
        /// Ticks every row, then refreshes the edit and delete buttons.
        /// </summary>
        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (PointDataSourse == null || PointDataSourse.Table == null || PointDataSourse.Table.Rows.Count == 0)
                return;
            foreach (var item in PointDataSourse.Table.Rows)
            {
                var dr = item as DataRow;
                if (dr != null)
                {
                    try
                    {
                        dr[IsSelectedStr] = true;
                    }
                    catch
                    {
                    }
                }
            }
            SetControlEnable();
        }

        

        /// <summary>
        /// Ticks the rows whose point lacks attribute 0x0700A004, which are the rows
        /// btnDelete_Click would delete. Rows with that attribute keep their current tick rather
        /// than being cleared.
        /// </summary>
        private void btnSelectNotInherent_Click(object sender, RoutedEventArgs e)
        {
            if (PointDataSourse == null || PointDataSourse.Table == null || PointDataSourse.Table.Rows.Count == 0)
                return;
            foreach (var item in PointDataSourse.Table.Rows)
            {
                var dr = item as DataRow;
                if (dr != null)
                {
                    try
                    {
                        var nameObj = dr["DevicePointObject"] as UiNameObject;
                        if (nameObj == null)
                            continue;
                        if (!nameObj.NameObjectAttribute.TestAttribute(UiClassID.UiDevicePointClass, 0x0700A004))
                        {
                            dr[IsSelectedStr] = true;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            SetControlEnable();
        }

        /// <summary>
        /// The checkbox's Tag must hold its row's DataRowView. An indeterminate checkbox makes
        /// IsChecked.Value throw; that exception is caught, and the row keeps its value.
        /// </summary>
        private void ckbItemCheck_Click(object sender, RoutedEventArgs e)
        {
            var ck = sender as CheckBox;
            if (ck == null)
                return;
            var drView = ck.Tag as DataRowView;
            if (drView == null)
                return;
            try
            {
                drView[IsSelectedStr] = ck.IsChecked.Value;
            }
            catch
            {

            }
            SetControlEnable();
        }

        /// <summary>
        /// Opens the import dialog for the focused device node. The table is not reloaded here, so
        /// imported points appear only through creation indications that pass the parent check.
        /// </summary>
        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            if (m_FocusedNode != null)
            {
                GeneralLoadPointControl loadControl = new GeneralLoadPointControl();
                loadControl.Header = "设备点导入";
                loadControl.FocuseTreeNode = m_FocusedNode.DataNode;
                loadControl.Width = 700;
                loadControl.Height = 510;
                loadControl.ShowDialog();
            }
        }

        /// <summary>
        /// Opens the export dialog built from the focused tree node itself, unlike import, which
        /// receives the node's DataNode.
        /// </summary>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            if (m_FocusedNode != null)
            {
                GeneralLoadPointControl loadControl = new GeneralLoadPointControl(m_FocusedNode);
                loadControl.Header = "设备点导出";
                loadControl.Width = 700;
                loadControl.Height = 510;
                loadControl.ShowDialog();
            }
        }
    }
}
