/*
 * Wizard page where the user checks a device in a server tree, sees that device's points in a
 * grid, and turns the selected points and a date range into a query on the pointValue table.
 * Checking a tree node starts a short timer. Its tick asks the server for the device's point
 * sub-objects and fills the grid from the reply, dropping replies for a node that is no longer
 * selected. GenrateSQLDic and BuilderSQLStr read the selected grid rows, refill the shared
 * point-class and selected-point dictionaries, and pass a comma-joined index list to BuildSQL. A
 * device must have been checked before either builder runs, and ExitPage refuses a start time
 * later than the end time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using WelneTro.UiMessage;
using WelneTro.Common;
using WelneTro.Tree;
using VCom.Windows;
using WelneTro.Utility.MultiLanguage;
using WelneTro.MessageCommonStruct;
using WelneTro.UiObject;
using System.Windows.Markup;
using VCom.Windows.Controls;
using VCom.Windows.Controls.DateTimePicker;

namespace WelneTro.Reporting.Reports
{
    /// <summary>
    /// PointValueInfoCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class PointValueInfoCtrl : UserControl, IWizardContent
    {
        /// <summary>
        /// Recreated on every device check; the previous instance is stopped first, so at most one
        /// refresh is pending at a time.
        /// </summary>
        private DispatcherTimer m_DispatcherTimer;

        /// <summary>
        /// Rebuilt by GenrateSQLDic and BuilderSQLStr from the selected grid rows and keyed by
        /// point index; when two rows share an index, the first one is kept.
        /// </summary>
        public Dictionary<int, DevicePointTempEntity> dicSelectedDevicePoint;

        private UiTreeDataNode m_uiTreeDataNode = null;
        /// <summary>
        /// Point index whose grid row is marked selected when the grid is refilled; the default
        /// constructor leaves it at -1.
        /// </summary>
        private int m_devicePointIndex = -1;
        /// <summary>
        /// Point classes of the selected device's server, keyed by class Id; both SQL builders
        /// replace this instance, so read DicDevicePointClass after building.
        /// </summary>
        private Dictionary<int, UiDevicePointClass> m_dicDevicePointClass =
            new Dictionary<int, UiDevicePointClass>();

        /// <summary>
        /// Last tree node the user checked; the timer tick and both SQL builders read it when they
        /// run, not when the check happened.
        /// </summary>
        public UiTreeDataNode SelectDataNode
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the grid's selection list itself; its items are the DataRows built in
        /// ReFreshDevicePointGrid.
        /// </summary>
        public List<object> SelectedDataRow
        {
            get
            {
                return this.DataPresenter1.SelectedDataItem;
            }
        }

        public Dictionary<int, UiDevicePointClass> DicDevicePointClass
        {
            get { return this.m_dicDevicePointClass; }
        }

        /// <summary>
        /// Filled by the callback passed to DevicePointDegreeEntity.GetDevicePointDegree in
        /// GenrateSQLDic; it becomes null if the callback result is not a Dictionary&lt;long,
        /// int&gt;.
        /// </summary>
        public Dictionary<long, int> DicDevicePointDegree
        {
            get;
            set;
        }

        /// <summary>
        /// Holds a DataView of the point table; InitData sets an empty one, and the check handler
        /// sets a fresh empty one when a non-device node is checked.
        /// </summary>
        public static readonly DependencyProperty PointDataSourseProperty = DependencyProperty.Register(
            "PointData", typeof(DataView), typeof(PointValueInfoCtrl));
        public DataView PointDataSourse
        {
            get
            {
                return (DataView)this.GetValue(PointDataSourseProperty);
            }
            set
            {
                this.SetValue(PointDataSourseProperty, value);
            }
        }
        public static readonly DependencyProperty OrderColumnsProperty = DependencyProperty.Register("OrderColumns",
            typeof(List<string>), typeof(PointValueInfoCtrl),
            new UIPropertyMetadata(null));
        public List<string> OrderColumns
        {
            get { return (List<string>)GetValue(OrderColumnsProperty); }
            set { SetValue(OrderColumnsProperty, value); }
        }

        public static readonly DependencyProperty ParentContainerClassNameProperty =
            DependencyProperty.Register("ParentContainerClassName", typeof(string),
            typeof(PointValueInfoCtrl), new UIPropertyMetadata(""));

        public string ParentContainerClassName
        {
            get { return (string)GetValue(ParentContainerClassNameProperty); }
            set { SetValue(ParentContainerClassNameProperty, value); }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public PointValueInfoCtrl()
        {
            // InitializeComponent must run first because InitData uses the named controls
            // treeInfo, DataPresenter1, DateFrom and DateTo.
            InitializeComponent();
            this.DataPresenter1.SelectTextColor = Brushes.Black;
            InitData();
        }

        /// <summary>
        /// Constructor to Load Data
        /// </summary>
        /// <param name="node"></param>
        /// <param name="index"></param>
        public PointValueInfoCtrl(UiTreeDataNode node, int index)
        {
            // The node and index are stored before InitData, which reads m_uiTreeDataNode to
            // preselect that node in the tree.
            InitializeComponent();
            this.m_uiTreeDataNode = node;
            this.m_devicePointIndex = index;
            this.DataPresenter1.SelectTextColor = Brushes.Black;
            InitData();
        }

        /// <summary>
        /// InitData
        /// </summary>
        private void InitData()
        {
            // The filter item codes are passed as given; the same pair is used again below as the
            // checkbox visibility filter.
            this.treeInfo.FilterForLoadData = new FilterItem[]
            {
                new FilterItem(905) { IsControlSubs = true },
                new FilterItem(903) { IsControlSubs = true },
            };

            // Captured by the leaf callback below; a virtual node with this Id is not allowed as a
            // leaf.
            int ungroundContainerId = int.MinValue;
            ((TreeDataView)this.treeInfo.MainTreeView).LeafNodeAllowedCallback = treeDataNode =>
            {
                // Returns true for virtual nodes other than the one with Id int.MinValue and for
                // resource-group nodes; every other node gives false.
                if ((treeDataNode.IsVirtual && treeDataNode.ObjectInfo.Id != ungroundContainerId) ||
                    treeDataNode.ObjectInfo.ObjectClassId == UiClassID.RESOURCEGROUP)
                { return true; }
                return false;
            };
            ((TreeDataView)this.treeInfo.MainTreeView).NodeCheckedChanged += this.MainTreeView_NodeCheckedChanged;
            ((CheckboxTreeView)this.treeInfo.MainTreeView).CheckBoxVisibilityFilter
                = new FilterItem[]
                {
                    new FilterItem(905){ IsControlSubs = true },
                    new FilterItem(903){ IsControlSubs = true },
                };
            // Empty table with the same four columns the refresh fills, so the view has its shape
            // before any device is checked.
            DataTable table = this.CreateDataSource();
            this.PointDataSourse = table.DefaultView;

            // The default range covers yesterday and today: from midnight yesterday to one second
            // before midnight tonight, so at any time today the end is today 23:59:59.
            this.DateFrom.EditingDateTime = DateTime.Now.AddDays(-1).Date;
            this.DateTo.EditingDateTime = DateTime.Now.AddDays(1).Date.AddSeconds(-1);

            if (this.m_uiTreeDataNode != null)
            {
                // Runs only when a node was passed in; the dictionary is keyed by the node's
                // top-level server node Id and holds just that node's class Id and object Id.
                treeInfo.PreselectedNameObject = new Dictionary<int, IEnumerable<UiObjectIdentity>>();
                var lstObjId = new List<UiObjectIdentity>();
                lstObjId.Add(new UiObjectIdentity(m_uiTreeDataNode.ObjectInfo.ObjectClassId,
                    m_uiTreeDataNode.ObjectInfo.Id));
                this.treeInfo.PreselectedNameObject.Add(this.m_uiTreeDataNode.TopLevelServerNodeID,
                    lstObjId);
            }// 以前外面默认选中的设备Id
            // The fields read DataItem[...] by the column names created in CreateDataSource, so
            // renaming a column there breaks these bindings.
            this.DataPresenter1.AddField(MultiLanguageHelper.GetMultiLanguage("DevicePoint.PointIndex"),
                "DataItem[PointNumber]", 60);
            this.DataPresenter1.AddField(MultiLanguageHelper.GetMultiLanguage("DevicePoint.PointName"),
                "DataItem[PointName]", 60);
            this.DataPresenter1.AddField(MultiLanguageHelper.GetMultiLanguage("DevicePoint.PointType"),
                "DataItem[PointType]", 60);
        }

        /// <summary>
        /// Reacts only when a node becomes checked; unchecking leaves the grid and SelectDataNode
        /// as they are.
        /// </summary>
        void MainTreeView_NodeCheckedChanged(object sender, DataNodeCheckedChangedEventArgs e)
        {
            if (e.IsChecked == true && e.TreeDataNode != null)
            {
                this.SelectDataNode = e.TreeDataNode;
                // A node whose class does not derive from DEVICE has no points to list, so the
                // grid is emptied and no request is sent.
                if (!UiNameObject.IsDerivedFrom(this.SelectDataNode.ObjectInfo.ObjectClassId, UiClassID.DEVICE))
                {
                    this.PointDataSourse = CreateDataSource().DefaultView;
                    this.DataPresenter1.Clear();
                    return;
                }
                if (this.m_DispatcherTimer != null)
                {
                    this.m_DispatcherTimer.Stop();
                }

                this.m_DispatcherTimer = new DispatcherTimer();
                // The interval is 500 ms, so only the last node checked in a quick run refreshes.
                this.m_DispatcherTimer.Interval = TimeSpan.FromMilliseconds(500);
                // The tick stops its own timer so the refresh runs once, and it passes
                // SelectDataNode as it is at tick time, which is the last checked device.
                this.m_DispatcherTimer.Tick += (obj, args) =>
                {
                    (obj as DispatcherTimer).Stop();
                    ReFreshDevicePointGrid(this.SelectDataNode);
                };
                this.m_DispatcherTimer.Start();
            }
        }

        /// <summary>
        /// ReFreshDevicePointGrid
        /// </summary>
        /// <param name="dataNode"></param>
        private void ReFreshDevicePointGrid(UiTreeDataNode dataNode)
        {
            // The grid is cleared before the null check, so a node without a communicator ends
            // with an empty grid.
            UiServerTcpCommunication communicator = dataNode.GetMainCommunicator<UiServerTcpCommunication>();
            this.DataPresenter1.Clear();
            if (communicator != null)
            {
                // Rows are created from this table only for its column layout, then handed to the
                // grid one by one through SetItem.
                DataTable deviceTable = this.CreateDataSource();
                // Asks the node's server for this device's object list, limited by the filter
                // below to sub-objects of class DEVICEPOINT or classes derived from it.
                UiMessageBag msgBag = new UiMessageBag((int)MessageBagType.OBJECT_LIST, dataNode.ServerNO,
                    MsgProperty.FROM_WORK_STATION, false);
                msgBag.MessageData.Add(UiObjectSaveMode.Used);
                msgBag.MessageData.Add(new UiObjectIdentity(
                    dataNode.ObjectInfo.ObjectClassId,
                    dataNode.ObjectInfo.Id));
                msgBag.MessageData.Add(new List<GetSpecialSubObjectsType>
                {
                    new GetSpecialSubObjectsType()
                    {
                        ClassID = UiClassID.DEVICEPOINT,
                        IsDerivedClass = true
                    }
                });
                communicator.SendMessageBag(msgBag, (comm, rndMsg, sndMsg) =>
                    {
                        // Only a successful reply is used, and only while dataNode is still
                        // SelectDataNode, so a late reply for a device the user has moved away
                        // from is dropped.
                        if (ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode) && dataNode == this.SelectDataNode)
                        {
                            // The point list is read from position 2 of the reply data; any other
                            // type there gives null and leaves the grid empty.
                            List<UiNameObject> devicePointList = rndMsg.MessageData[2] as List<UiNameObject>;
                            if (devicePointList != null)
                            {
                                foreach (UiNameObject nameObj in devicePointList)
                                {
                                    DataRow dr = deviceTable.NewRow();

                                    dr["PointNumber"] = (nameObj as UiDevicePoint).Index;
                                    dr["PointName"] = (nameObj as UiDevicePoint).FullName;
                                    // The type column shows the localized text for the point's
                                    // class Id.
                                    dr["PointType"] = WelneTro.Utility.MultiLanguage.Services.GetText(nameObj.ObjectClassId);
                                    dr["DevicePointObject"] = nameObj;

                                    // The row is marked selected when its index equals the one
                                    // given to the constructor; with the default -1, no row is
                                    // preselected unless a point has that index.
                                    if ((nameObj as UiDevicePoint).Index == m_devicePointIndex)
                                    {
                                        this.DataPresenter1.SetItem(dr, true);
                                    }
                                    else
                                    {
                                        this.DataPresenter1.SetItem(dr, false);
                                    }
                                }
                            }
                        }
                    });
            }
        }

        /// <summary>
        /// 构造SQL语句
        /// </summary>
        /// <returns></returns>
        public Dictionary<UiServerTcpCommunication, string> GenrateSQLDic()
        {
            // Without a checked node there is no server or device Id, so a message is shown and
            // null is returned.
            if (this.SelectDataNode == null)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.
                    GetMultiLanguage("PointValueInfoCtrl.DeviceNodeIsNull", this));
                return null;
            }

            UiDevicePointClass pointClass = null;
            // A fresh dictionary on each call keeps classes from an earlier device's server from
            // lingering; a list that holds the same Id twice makes Add throw.
            this.m_dicDevicePointClass = new Dictionary<int, UiDevicePointClass>();
            UiServerTcpCommunication communicator = this.SelectDataNode.GetMainCommunicator<UiServerTcpCommunication>();
            if (communicator != null)
            {
                List<UiDevicePointClass> devicePointClass = DevicePointClassUtility.Singleton.GetDevicePointClassList(communicator.RemoteStringMachineCode);
                if (devicePointClass != null)
                {
                    foreach (UiDevicePointClass classObj in devicePointClass)
                    {
                        this.m_dicDevicePointClass.Add(classObj.Id, classObj);
                    }
                }
            }

            Dictionary<UiServerTcpCommunication, string> sqlDic = new Dictionary<UiServerTcpCommunication, string>();

            string selectedDeviceNumber = string.Empty;

            // An empty selection also returns null after a message, so callers must handle null in
            // both cases.
            if (this.DataPresenter1.SelectedDataItem.Count == 0)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.
                    GetMultiLanguage("PointValueInfoCtrl.DevicePointIsNull", this));
                return null;
            }

            this.dicSelectedDevicePoint = new Dictionary<int, DevicePointTempEntity>();

            Dictionary<int, List<int>> devicePointDic = new Dictionary<int, List<int>>();
            List<int> pointIndexList = new List<int>();

            // Each item is a DataRow from ReFreshDevicePointGrid; ItemArray positions 0 to 3
            // follow the column order of CreateDataSource: number, name, type text, point object.
            foreach (object item in this.DataPresenter1.SelectedDataItem)
            {
                DataRow row = item as System.Data.DataRow;
                DevicePointTempEntity tempEntity = new DevicePointTempEntity();

                int pointIndex = Convert.ToInt32(row.ItemArray[0]);
                string pointName = row.ItemArray[1].ToString();
                string pointClassDesc = row.ItemArray[2].ToString();
                var dp = (UiDevicePoint)row.ItemArray[3];
                // Builds the comma-joined list used in the SQL in clause; for example, rows with
                // indices 3 and 7 give "3,7".
                if (!string.IsNullOrEmpty(selectedDeviceNumber))
                {
                    selectedDeviceNumber += ",";
                }
                selectedDeviceNumber += pointIndex;
                tempEntity.Index = dp.Index;
                tempEntity.DevicePointName = pointName;
                // PointType stays null when the point's type Id has no matching class.
                if (this.m_dicDevicePointClass.TryGetValue(dp.DevicePointType, out pointClass))
                { tempEntity.PointType = pointClass.FullName; }
                // A repeated index keeps the first entity and appears only once in pointIndexList.
                if (!this.dicSelectedDevicePoint.ContainsKey(pointIndex))
                {
                    this.dicSelectedDevicePoint.Add(pointIndex, tempEntity);
                    pointIndexList.Add(pointIndex);
                }
            }

            // The degree lookup is keyed by the device's object Id and holds the list of distinct
            // selected indices.
            devicePointDic.Add(this.SelectDataNode.ObjectInfo.Id, pointIndexList);
            DevicePointDegreeEntity.GetDevicePointDegree(communicator, devicePointDic, result =>
            {
                this.DicDevicePointDegree = result as Dictionary<long, int>;
            });

            // A negative accuracy makes BuildSQL select the stored value without rounding.
            int accuracy = -1;
            string sql = this.BuildSQL(selectedDeviceNumber, accuracy);

            // The single entry maps the device's communicator to its query, so the result holds
            // the SQL for one server.
            if (!sqlDic.ContainsKey(this.SelectDataNode.GetMainCommunicator<UiServerTcpCommunication>()))
            {
                sqlDic.Add(this.SelectDataNode.GetMainCommunicator<UiServerTcpCommunication>(), sql);
            }

            return sqlDic;
        }

        /// <summary>
        /// SQL语句构造
        /// </summary>
        /// <returns></returns>
        public string BuilderSQLStr()
        {
            // Reads rows the same way as GenrateSQLDic but returns the SQL string alone and
            // requests no point degrees.
            if (this.DataPresenter1.SelectedDataItem.Count == 0)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.
                    GetMultiLanguage("PointValueInfoCtrl.DevicePointIsNull", this));
                return null;
            }

            UiDevicePointClass pointClass = null;
            this.m_dicDevicePointClass = new Dictionary<int, UiDevicePointClass>();
            // A device must have been checked before this call, since SelectDataNode is used here
            // directly.
            UiServerTcpCommunication communicator = this.SelectDataNode.GetMainCommunicator<UiServerTcpCommunication>();
            List<UiDevicePointClass> devicePointClass = DevicePointClassUtility.Singleton.GetDevicePointClassList(communicator.RemoteStringMachineCode);
            if (devicePointClass != null)
            {
                foreach (UiDevicePointClass classObj in devicePointClass)
                {
                    this.m_dicDevicePointClass.Add(classObj.Id, classObj);
                }
            }
            string selectedDeviceNumber = string.Empty;

            this.dicSelectedDevicePoint = new Dictionary<int, DevicePointTempEntity>();

            foreach (object item in this.DataPresenter1.SelectedDataItem)
            {
                DataRow row = item as System.Data.DataRow;
                DevicePointTempEntity tempEntity = new DevicePointTempEntity();

                int pointIndex = Convert.ToInt32(row.ItemArray[0]);
                string pointName = row.ItemArray[1].ToString();
                string pointClassDesc = row.ItemArray[2].ToString();
                var dp = (UiDevicePoint)row.ItemArray[3];
                if (!string.IsNullOrEmpty(selectedDeviceNumber))
                {
                    selectedDeviceNumber += ",";
                }
                selectedDeviceNumber += pointIndex;
                tempEntity.Index = dp.Index;
                if (this.m_dicDevicePointClass.TryGetValue(dp.DevicePointType, out pointClass))
                { tempEntity.PointType = pointClass.FullName; }
                tempEntity.DevicePointName = pointName;
                if (!this.dicSelectedDevicePoint.ContainsKey(pointIndex))
                {
                    this.dicSelectedDevicePoint.Add(pointIndex, tempEntity);
                }
            }

            this.CreateDataTable();

            int accuracy = -1;

            return this.BuildSQL(selectedDeviceNumber, accuracy);
        }

        /// <summary>
        /// sql生产的
        /// </summary>
        /// <param name="pointIndexStr"></param>
        /// <param name="accuracy"></param>
        /// <returns></returns>
        private string BuildSQL(string pointIndexStr, int accuracy)
        {
            // Example: accuracy -1, device Id 42, indices "3,7" and path A'B give select
            // date,value,nDeviceID,nIndex,'A''B' as DevicePath from pointValue where
            // nDeviceID='42' and nIndex in (3,7), followed by the date bounds and the ordering.
            StringBuilder stb = new StringBuilder();

            // With an accuracy of 0 or more, the value is rounded to that many digits and
            // converted to float before it is returned under the name value.
            if (accuracy >= 0)
            {
                stb.Append("select date,Convert(float,round(value," + accuracy + ")) as value,nDeviceID,nIndex,'");
            }
            else
            {
                stb.Append("select date,value,nDeviceID,nIndex,'");
            }

            // Single quotes in the path are doubled so the path stays one string literal; a null
            // path joins as an empty string, which gives ''.
            string devicePath = this.SelectDataNode.NameObjectPath == null
                ? null
                : this.SelectDataNode.NameObjectPath.Replace("'", "''");
            stb.Append(devicePath + "' as DevicePath from pointValue ");
            // The date bounds that follow include both ends and use the yyyy-MM-dd HH:mm:ss
            // format, which matches the second-precision end time set in InitData.
            stb.Append("where nDeviceID='" + this.SelectDataNode.ObjectInfo.Id + "' and nIndex in (" + pointIndexStr + ") ");

            //时间
            stb.Append(" and date>='" + this.DateFrom.EditingDateTime.ToString("yyyy-MM-dd HH:mm:ss")
                + "' and date<='" + this.DateTo.EditingDateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'");
            // Newest rows come first, then rows are ordered by device and point index.
            stb.Append(" order by date desc,nDeviceID,nIndex");
            return stb.ToString();
        }

        /// <summary>
        /// 报表结果集
        /// </summary>
        /// <returns></returns>
        public DataSet CreateDataTable()
        {
            // Shape of the report result: Date is typed DateTime, and the other four columns take
            // the DataColumn default type, string.
            DataTable dt = new DataTable();
            dt.Columns.Add("Date", typeof(DateTime));
            dt.Columns.Add("PointValue");
            dt.Columns.Add("PointClass");
            dt.Columns.Add("PointName");
            dt.Columns.Add("DevicePath");
            dt.TableName = "PointValueInfo";

            return new DataSet()
            {
                Tables = { dt }
            };
        }

        /// <summary>
        /// 报表数据集从左列表获取
        /// </summary>
        /// <returns></returns>
        private DataTable CreateDataSource()
        {
            // PointNumber is the primary key, so any table that receives rows holds each point
            // index once; DevicePointObject carries the point so the SQL builders can read its
            // Index and DevicePointType.
            DataTable dt = new DataTable();
            dt.Columns.Add("PointNumber", typeof(int));
            dt.Columns.Add("PointName");
            dt.Columns.Add("PointType");
            dt.Columns.Add("DevicePointObject", typeof(UiDevicePoint));

            dt.PrimaryKey = new DataColumn[] { dt.Columns["PointNumber"] };
            return dt;
        }

        public bool EnterPage(Object initiator)
        {
            // Entering the page needs no checks and always succeeds.
            return true;
        }

        public bool ExitPage(Object dataAccepter)
        {
            DateTime from = this.DateFrom.EditingDateTime;
            DateTime to = this.DateTo.EditingDateTime;
            // Equal start and end times pass; only a start later than the end keeps the user on
            // the page.
            if (from > to)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.
                    GetMultiLanguage("PointValueInfoCtrl.TimeError", this));
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Plain auto property; nothing in this class sets it.
        /// </summary>
        public Uri IconPath
        {
            get;set;
        }

        public string WizardContentDescription
        {
            // The setter ignores its value; the getter returns localized text looked up by key for
            // this control.
            set { }
            get
            {
                return WelneTro.Utility.MultiLanguage.Services.Text.GetText("PointValueInfoCtrl.WizardContentDescription", this);
            }
        }

        public string WizardContentTitle
        {
            // Works like the description: assignments are ignored, and the title comes from the
            // localized key.
            set { }
            get
            {
                return WelneTro.Utility.MultiLanguage.Services.Text.GetText("PointValueInfoCtrl.WizardContentTitle", this);
            }
        }
    }

    /// <summary>
    /// 设备点
    /// </summary>
    public class DevicePointTempEntity
    {
        /// <summary>
        /// 设备点索引
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// 设备点描述
        /// </summary>
        public string DevicePointName { get; set; }
        /// <summary>
        /// 设备点类型
        /// </summary>
        public string PointType { get; set; }
    }
}
