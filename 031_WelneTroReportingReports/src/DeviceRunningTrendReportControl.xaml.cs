/*
 * Wizard page for a device running-trend report: the user picks a date range, a monitor-point node
 * in a tree and a device point class, then ticks device points. Checking or selecting a tree node
 * resolves the first selected node derived from SvrMonitorPoint into SelectedDevice. That setter
 * and the class combo both trigger RefreshDevicePoint. It clears the point list and its summary
 * text, then sends a blocking GetDescendantObject request. The returned points are filtered by
 * class and loaded unchecked. Public getters and setters let a caller read or restore the chosen
 * points, point class, dates and tree selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;

using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;
using WelneTro.UiObject;
using WelneTro.Tree;

using VCom.Windows.Controls;
using VCom.Windows;
using VCom.Windows.Controls.DateTimePicker;
using WelneTro.Utility.MultiLanguage;

namespace WelneTro.Reporting.Reports
{
    /// <summary>
    /// DeviceRunningTrendReportControl.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceRunningTrendReportControl : BaseWizardPage
    {
        #region 属性
        /// <summary>
        /// Point class chosen in the combo; GetDevicePoints filters by its Id, and an Id of -1
        /// admits every point type.
        /// </summary>
        public static readonly DependencyProperty DevicePointClassProperty =
            DependencyProperty.Register("DevicePointClass", typeof(UiDevicePointClass), typeof(DeviceRunningTrendReportControl), new UIPropertyMetadata(null));

        public static readonly DependencyProperty SaveFileNameProperty =
    DependencyProperty.Register("SaveFileName", typeof(string), typeof(DeviceRunningTrendReportControl), new UIPropertyMetadata(""));

        /// <summary>
        /// Defaults to WindSpeed, AirPresure, Ups and Humidity, set in the constructor.
        /// </summary>
        public static readonly DependencyProperty UnVisibleChartTypeProperty =
            DependencyProperty.Register("UnVisibleChartType", typeof(List<ChartType>), typeof(DeviceRunningTrendReportControl), new UIPropertyMetadata(null));

        /// <summary>
        /// Read straight from the picker each time, so the value reflects whatever the user is
        /// editing at that moment.
        /// </summary>
        public DateTime BeginDate
        {
            get { return this.dtBeginDate.EditingDateTime; }
        }

        public DateTime EndDate
        {
            get { return this.dtEndDate.EditingDateTime; }
        }

        public NameObjectSelector Selector
        {
            get { return m_tree; }
        }

        public UiDevicePointClass DevicePointClass
        {
            get { return (UiDevicePointClass)GetValue(DevicePointClassProperty); }
            set { SetValue(DevicePointClassProperty, value); }
        }

        public string SaveFileName
        {
            get { return (string)GetValue(SaveFileNameProperty); }
            set { SetValue(SaveFileNameProperty, value); }
        }

        public List<ChartType> UnVisibleChartType
        {
            get { return (List<ChartType>)GetValue(UnVisibleChartTypeProperty); }
            set { SetValue(UnVisibleChartTypeProperty, value); }
        }

        /// <summary>
        /// Builds a fresh two-item list (Temperature, AirPresure) on every read, so changes made by
        /// a caller are not kept.
        /// </summary>
        public List<ChartType> ListChartTypes
        {
            get { return new List<ChartType>() { ChartType.Temperature, ChartType.AirPresure }; }
        }
        #endregion

        #region 私有成员
        private Dictionary<int, string> m_DevictTypes = null;
        /// <summary>
        /// Point classes keyed by class Id, supplied by the constructor;
        /// SetSelectedDevicePointClass looks ids up here.
        /// </summary>
        private Dictionary<int, UiDevicePointClass> m_DevicePointTypes = null;
        /// <summary>
        /// One-shot flag read by MainTreeView_SelectionChanged.
        /// </summary>
        private bool m_IsUseSelectionChanged = false;
        private UiObjectIdentity m_SelectedDevice = new UiObjectIdentity();
        /// <summary>
        /// Tree node behind SelectedDevice; GetDevicePoints needs it to find the communicator, and
        /// it is null when nothing qualifying is selected.
        /// </summary>
        private UiTreeDataNode m_SelectedNode = null;
        #endregion

        public DeviceRunningTrendReportControl(Dictionary<int, UiDevicePointClass> devicePointTypes)
        {
            this.InitializeComponent();
            m_DevicePointTypes = devicePointTypes;
            // The default range covers the whole current day, from 00:00:00 to 23:59:59 (midnight
            // of tomorrow minus one second).
            this.dtBeginDate.EditingDateTime = DateTime.Now.Date;
            this.dtEndDate.EditingDateTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

            UnVisibleChartType = new List<ChartType>() { ChartType.WindSpeed, ChartType.AirPresure, ChartType.Ups, ChartType.Humidity };
            // The tree, list and combo are initialised before the combo's SelectionChanged handler
            // is attached below.
            InitTreeInfo();
            InitListBox();
            InitDevicePointClass();
            this.Loaded += IDCLogReportControl_Loaded;
            this.cmbDevicePointValueType.SelectionChanged += cmbDevicePointValueType_SelectionChanged;
        }

        private void IDCLogReportControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void InitTreeInfo()
        {
            ////设置过滤器
            m_tree.FilterForLoadData = new FilterItem[] { new FilterItem { ClassaID = (int)UiClassID.SvrMonitorPoint, Enable = true, IsControlSubs = true } };

            (m_tree.MainTreeView as WelneTro.Tree.TreeDataView).NodeCheckedChanged += MainTreeView_NodeCheckedChanged;
            // Selection changes reach the point-loading path only when IsUseSelectionChanged has
            // been set beforehand.
            m_tree.MainTreeView.SelectionChanged += MainTreeView_SelectionChanged;
            m_tree.WizardContentDescription = "test";
            m_tree.WizardContentTitle = Utility.MultiLanguage.Services.Text.GetText("AlarmSearch.ChooiceAlarmServerOrDervice", this);
        }

        /// <summary>
        /// When set to true, the next tree selection change re-runs the checked-changed logic once
        /// and then resets the flag.
        /// </summary>
        public bool IsUseSelectionChanged
        {
            get { return m_IsUseSelectionChanged; }
            set { m_IsUseSelectionChanged = value; }
        }

        private void MainTreeView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsUseSelectionChanged)
            {
                // The flag is cleared before the handler runs, so only one selection change is
                // forwarded per arming.
                IsUseSelectionChanged = false;
                MainTreeView_NodeCheckedChanged(sender, null);
            }
        }

        /// <summary>
        /// 初始化ListBox
        /// </summary>
        private void InitListBox()
        {
            //加载监控点
            this.lbDevicePoints.AddField(MultiLanguageHelper.GetMultiLanguage("DevicePointClassControl.PintIndex", this), "DataItem.Index", 60);
            // Columns bind to the point's Index and FullName, each 60 wide.
            this.lbDevicePoints.AddField(MultiLanguageHelper.GetMultiLanguage("DevicePointClassControl.Name", this), "DataItem.FullName", 60);
            this.lbDevicePoints.SelectedItemsChanged += lbDevicePoints_SelectedItemsChanged;
        }

        private void InitDevicePointClass()
        {
            this.cmbDevicePointValueType.ItemsSource = m_DevicePointTypes.Values;
            if (m_DevicePointTypes != null && m_DevicePointTypes.Count > 0)
            {
                // Picks whichever class the dictionary enumerates first as the initial choice.
                this.DevicePointClass = m_DevicePointTypes.Values.First<UiDevicePointClass>();
            }
        }

        /// <summary>
        /// 选择的设备如果发生变化
        /// </summary>
        public UiObjectIdentity SelectedDevice
        {
            get { return m_SelectedDevice; }
            private set
            {
                // Reloading happens only when the new identity compares unequal to the current
                // one.
                if (m_SelectedDevice != value)
                {
                    m_SelectedDevice = value;
                    RefreshDevicePoint();
                }
            }
        }
        /// <summary>
        /// 返回选择的设备点
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, UiDevicePoint> GetSelectedDevicePoints()
        {
            // Keyed by point Index; if two selected items share an Index, the first one kept wins.
            Dictionary<int, UiDevicePoint> dicSelects = new Dictionary<int, UiDevicePoint>();
            if (this.lbDevicePoints.SelectedDataItem != null && this.lbDevicePoints.SelectedDataItem.Count > 0)
            {
                foreach (UiDevicePoint devicePoint in this.lbDevicePoints.SelectedDataItem)
                {
                    if (!dicSelects.ContainsKey(devicePoint.Index))
                    {
                        dicSelects.Add(devicePoint.Index, devicePoint);
                    }
                }
            }
            return dicSelects;
        }
        /// <summary>
        /// 设置选择的设备点
        /// </summary>
        /// <param name="points"></param>
        public void SetSelectedDevicePoints(HashSet<int> points)
        {
            // A null or empty set leaves all current checks as they are, rather than clearing
            // them.
            if (points != null && points.Count > 0)
            {
                if (this.lbDevicePoints.DataItems != null && this.lbDevicePoints.DataItems.Count > 0)
                {
                    foreach (UiDevicePoint devicePoint in this.lbDevicePoints.DataItems)
                    {
                        // Every loaded point is forced to match the set: points in it are checked
                        // and all others unchecked, e.g. {1, 3} over points 1–4 checks 1 and 3 and
                        // unchecks 2 and 4.
                        if (devicePoint != null && points.Contains(devicePoint.Index))
                        {
                            this.lbDevicePoints.SetItemIsChecked(devicePoint, true);
                        }
                        else if (devicePoint != null)
                        {
                            this.lbDevicePoints.SetItemIsChecked(devicePoint, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 返回选择的设备点值类型
        /// </summary>
        /// <returns></returns>
        public int GetSelectedDevicePointClass()
        {
            // Returns -1 when no class is chosen, the same value GetDevicePoints treats as "all
            // types".
            int id = -1;
            if (this.DevicePointClass != null)
            {
                id = this.DevicePointClass.Id;
            }
            return id;
        }
        /// <summary>
        /// 设置选择的设备点值类型
        /// </summary>
        /// <param name="devicePointClass"></param>
        public void SetSelectedDevicePointClass(int devicePointClass)
        {
            // Unknown ids are ignored, so the current class stays selected.
            if (m_DevicePointTypes != null && m_DevicePointTypes.Count > 0 && m_DevicePointTypes.ContainsKey(devicePointClass))
            {
                this.DevicePointClass = m_DevicePointTypes[devicePointClass];
            }
        }

        /// <summary>
        /// Also called with null event args from MainTreeView_SelectionChanged, so the argument is
        /// not used.
        /// </summary>
        private void MainTreeView_NodeCheckedChanged(object sender, DataNodeCheckedChangedEventArgs e)
        {
            UiObjectIdentity selectedDevice = new UiObjectIdentity();
            UiTreeDataNode selectedNode = null;
            if (m_tree.SelectionTreeDataNode != null && m_tree.SelectionTreeDataNode.Count() > 0)
            {
                foreach (UiTreeDataNode d in m_tree.SelectionTreeDataNode)
                {
                    // Takes the first selected node whose class is known and derives from
                    // SvrMonitorPoint; other selected nodes are skipped.
                    if (d.ObjectInfo.ObjectClassId != UiClassID.NullClassId && UiNameObject.IsDerivedFrom(d.ObjectInfo.ObjectClassId, UiClassID.SvrMonitorPoint))
                    {
                        selectedNode = d;
                        break;
                    }
                }
            }
            // With no qualifying node, an empty identity is assigned, which leads to an empty
            // point list.
            if (selectedNode != null)
            {
                selectedDevice.ClassId = selectedNode.ObjectInfo.ObjectClassId;
                selectedDevice.Id = selectedNode.ObjectInfo.Id;
            }
            // The node is stored before SelectedDevice is set, because that setter calls
            // GetDevicePoints, which reads m_SelectedNode.
            m_SelectedNode = selectedNode;
            SelectedDevice = selectedDevice;
        }

        private void RefreshDevicePoint()
        {
            // Clearing first means a failed or empty server reply leaves both the list and the
            // summary text empty.
            this.lbDevicePoints.Clear();
            this.txtDevicePoints.Clear();
            GetDevicePoints();
        }

        private void cmbDevicePointValueType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RefreshDevicePoint();
        }

        private void GetDevicePoints()
        {
            // Nothing is fetched until both a monitor-point node and a point class are present.
            if (m_SelectedNode != null && this.DevicePointClass != null)
            {
                UiServerTcpCommunication communicator = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(m_SelectedNode);
                if (communicator != null)
                {
                    // The payload order is save mode, parent identity, wanted sub-object types
                    // (DevicePoint and derived classes), and sort order; the point list is read
                    // from MessageData[2] of the reply.
                    UiMessageBag bag = new UiMessageBag(UiFunctionCode.GetDescendantObject, communicator.TopLevelServerNO);
                    bag.MessageData.Add(UiObjectSaveMode.MainAndSubset);
                    UiObjectIdentity deviceObj = m_SelectedDevice;
                    bag.MessageData.Add(deviceObj);
                    List<GetSpecialSubObjectsType> GetSpecialSubObjectsTypeList = new List<GetSpecialSubObjectsType>();
                    GetSpecialSubObjectsType objtype = new GetSpecialSubObjectsType();
                    objtype.ClassID = UiClassID.DevicePoint;
                    objtype.IsDerivedClass = true;
                    GetSpecialSubObjectsTypeList.Add(objtype);
                    bag.MessageData.Add(GetSpecialSubObjectsTypeList);
                    // Asking for index-ascending order means the list shows points sorted by Index
                    // without any sorting on this side.
                    bag.MessageData.Add((int)UiDevicePointSortType.IndexAsc);

                    UiMessageBag retBag = communicator.SendMessageBagWait(bag);
                    if (retBag != null && ResultCodeEnumJudgeHelper.IsSucceeded(retBag.Head.ErrorCode) && retBag.MessageData.Count > 0)
                    {
                        List<UiNameObject> devicePoints = retBag.MessageData[2] as List<UiNameObject>;
                        if (devicePoints != null && devicePoints.Count > 0)
                        {
                            foreach (UiDevicePoint devicePoint in devicePoints)
                            {
                                // Points are added unchecked, so a reload drops any earlier ticks.
                                if (this.DevicePointClass.Id == -1 || this.DevicePointClass.Id == devicePoint.DevicePointType)
                                {
                                    this.lbDevicePoints.SetItem(devicePoint, false);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the summary text from scratch on each change, joining full names with a
        /// full-width semicolon, e.g. "A；B".
        /// </summary>
        private void lbDevicePoints_SelectedItemsChanged(object sender, EventArgs e)
        {
            StringBuilder sbInfo = new StringBuilder();
            if (this.lbDevicePoints.SelectedDataItem != null && this.lbDevicePoints.SelectedDataItem.Count > 0)
            {
                foreach (UiDevicePoint devicePoint in this.lbDevicePoints.SelectedDataItem)
                {
                    if (sbInfo.Length > 0)
                    {
                        sbInfo.Append("；");
                    }
                    sbInfo.Append(devicePoint.FullName);
                }
            }
            this.txtDevicePoints.Text = sbInfo.ToString();
        }

        public override bool ExitPage(object dataAccepter)
        {
            // Rejects a start later than the end, or a start year before 1900; it shows the search
            // tip and returns false, and returns true otherwise.
            if (this.BeginDate > this.EndDate || this.BeginDate.Year < 1900)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("IntegrationWorkStation.Reporting.SearchTipInfo"), null);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Groups selected monitor-point nodes by their server node, and returns an empty map when
        /// there is no tree or no checked server node. With isChecked true, it also drops nodes
        /// whose checkbox in the view is cleared or undetermined.
        /// </summary>
        public Dictionary<UiTreeServerDataNode, List<UiTreeDataNode>> GetSelectNodes(
            bool isChecked = false)
        {
            if (m_tree.MainTreeView == null)
            {
                return new Dictionary<UiTreeServerDataNode, List<UiTreeDataNode>>();
            }
            Dictionary<UiTreeServerDataNode, List<UiTreeDataNode>> dic =
                new Dictionary<UiTreeServerDataNode, List<UiTreeDataNode>>();
            UiTreeNode firstServerNode = m_tree.MainTreeView.RootNode.FirstChildNode;
            if (firstServerNode != null)
            {
                // Unchecked top-level server nodes are skipped; the body runs for the first
                // checked one and then breaks.
                do
                {
                    if (((TreeDataViewNode)firstServerNode).IsChecked == false)
                    {
                        firstServerNode = firstServerNode.NextSiblingNode;
                        continue;
                    }
                    // This filter is set on the selector before SelectionTreeDataNode is read, and
                    // it accepts only nodes of a known class derived from SvrMonitorPoint.
                    m_tree.ValidateData = (dataNode) =>
                                         {
                                             bool result = false;
                                             if (dataNode.ObjectInfo.ObjectClassId != UiClassID.NullClassId
                                                 && UiNameObject.IsDerivedFrom(dataNode.ObjectInfo.ObjectClassId,
                                                                               UiClassID.SvrMonitorPoint))
                                             {
                                                 result = true;
                                             }
                                             return result;
                                         };
                    // The loop walks the selector's whole selection; it is not limited to the
                    // checked server found above.
                    foreach (UiTreeDataNode dataNode in m_tree.SelectionTreeDataNode)
                    {
                        if (isChecked)
                        {
                            (m_tree.MainTreeView as TreeDataView).BringTreeNodeIntoView(dataNode);
                            UiTreeNode treeNode = (m_tree.MainTreeView as TreeDataView).GetViewNodeByDataNode(dataNode);
                            if (treeNode != null)
                            {
                                CheckboxTreeViewNode checkNode = treeNode as CheckboxTreeViewNode;
                                if (checkNode != null)
                                {
                                    // A null IsChecked means a partly checked node, which is
                                    // skipped just like an unchecked one.
                                    if (checkNode.IsChecked.HasValue == false)
                                        continue;
                                    if (checkNode.IsChecked.Value == false)
                                        continue;
                                }
                            }
                        }

                        // The list for each server is created the first time that server appears,
                        // and later nodes are appended to it.
                        List<UiTreeDataNode> ls;
                        if (dic.TryGetValue(dataNode.ServerNode, out ls))
                        {
                            ls.Add(dataNode);
                        }
                        else
                        {
                            ls = new List<UiTreeDataNode>();
                            ls.Add(dataNode);
                            dic.Add(dataNode.ServerNode, ls);
                        }
                    }
                    // Leaves after the first checked server, so the do-while loop only repeats
                    // while skipping unchecked siblings.
                    break;
                }
                while (firstServerNode != null);
            }
            return dic;
        }
    }
}
