/*
 * Builds one BatteryControl row per battery group inside batteryGroupGrid for a device tree node.
 * SetDeviceInfo stores the node and its communication service, then InitBatteryData asks
 * GetBatteryGroupCount to read the group-count point and the per-group node-count points from the
 * server in a single request. The asynchronous reply callback clears the grid and picks a
 * data-area stride from the group count. It then derives each group's start, cell-voltage and time
 * indexes from fixed offsets plus that stride. The tables filled by Init map group positions 0 to
 * 3 to point indexes, offsets and titles, so they must stay in step with each other and with
 * m_totalPoints.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VCom.Windows;

using WelneTro.Tree;
using VCom.Windows.Common;
using WelneTro;
using WelneTro.ControlHelper;
using WelneTro.UiObject;
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;

namespace SyvoRo.Common.NameObjectViewAbout
{
    /// <summary>
    /// BatteryGroupControl.xaml 的交互逻辑
    /// </summary>
    public partial class BatteryGroupControl : UserControl
    {
        /// <summary>
        /// Set by the constructor and replaced by SetDeviceInfo; InitBatteryData does nothing while
        /// it is null.
        /// </summary>
        UiTreeDataNode m_treeNode = null;//树节点
        UiServerTcpCommunication m_currentCommunication = null;//树节点所在通信服务

        /// <summary>
        /// Points requested in one message: 20 is the group-count point (m_groupCountIndex), and
        /// the other four are the node-count points of groups 0 to 3, matching m_batterGroupIndex.
        /// </summary>
        HashSet<int> m_totalPoints = new HashSet<int> { 20, 45, 75, 105, 135 }; //电池基本信息点ID集合
        /// <summary>
        /// Maps a group position to the point whose value is that group's node count; the same
        /// point index is the key in the dictionary returned by GetBatteryGroupCount.
        /// </summary>
        Dictionary<int, int> m_batterGroupIndex = new Dictionary<int, int>(); //电池组在数据点中的index
        /// <summary>
        /// Maps a group position to the point passed to BatteryControl as its charge-state index.
        /// </summary>
        Dictionary<int, int> m_batterGroupBaseInfoIndex = new Dictionary<int, int>();//电池组基本信息点在数据点中的index
        /// <summary>
        /// A returned point with this index is parsed as the group count; every other returned
        /// point is treated as a node count keyed by its index, so this value must also be in
        /// m_totalPoints.
        /// </summary>
        int m_groupCountIndex = 20;//电池组数量点在数据点中的Index
        /// <summary>
        /// Key 0 is the base of the start index, key 1 the base of the time index and key 2 the
        /// base of the cell-voltage index; each base is shifted by the stride times the group
        /// position.
        /// </summary>
        Dictionary<int, int> m_batteryGroupStartIndex = new Dictionary<int, int>();//电池组数据区起始偏移

        /// <summary>
        /// Suffixes appended to the title of group positions 0 to 3; a position without an entry
        /// gets an empty suffix.
        /// </summary>
        Dictionary<int, string> m_batteryGroupName = new Dictionary<int, string>();//电池组标题

        public BatteryGroupControl(UiTreeDataNode treeNode, UiServerTcpCommunication currentCommunication)
        {
            // Fills the lookup tables before anything reads them; no data is loaded here, so
            // SetDeviceInfo must later be called with a non-null service and node.
            Init();
            InitializeComponent();

            m_treeNode = treeNode;
            m_currentCommunication = currentCommunication;
        }
        private void Init()
        {
            m_batterGroupIndex[0] = 45;
            m_batterGroupIndex[1] = 75;
            m_batterGroupIndex[2] = 105;
            m_batterGroupIndex[3] = 135;

            m_batterGroupBaseInfoIndex[0] = 46;
            m_batterGroupBaseInfoIndex[1] = 76;
            m_batterGroupBaseInfoIndex[2] = 106;
            m_batterGroupBaseInfoIndex[3] = 136;

            m_batteryGroupStartIndex[0] = 165;
            m_batteryGroupStartIndex[1] = 421;
            m_batteryGroupStartIndex[2] = 293;

            m_batteryGroupName[0] = "一";
            m_batteryGroupName[1] = "二";
            m_batteryGroupName[2] = "三";
            m_batteryGroupName[3] = "四";
        }
        /// <summary>
        /// 设置面板上显示参数
        /// </summary>
        /// <param name="communication"></param>
        /// <param name="treeNode"></param>
        public void SetDeviceInfo(UiServerTcpCommunication communication, UiTreeDataNode treeNode)
        {
            // When either argument is null, the previous node, service and displayed rows are kept
            // unchanged.
            if (communication != null && treeNode != null)
            {
                m_currentCommunication = communication;
                m_treeNode = treeNode;
                InitBatteryData();
            }
        }
        private void InitBatteryData()
        {
            try
            {
                if (m_treeNode != null)
                {
                    int deviceId = m_treeNode.ObjectInfo.Id;                    
                    //初始化电池组数据
                    GetBatteryGroupCount(deviceId,m_totalPoints,new Action<int,Dictionary<int, int>>((batteryGroupCount,batteryGroupNodeCount)=> {

                        // Runs on every completed reply, so calling SetDeviceInfo again replaces
                        // the rows instead of stacking them; a zero or unsupported count leaves
                        // the grid empty.
                        Clear();

                        if (batteryGroupCount > 0)
                        {
                            // Stride between the data areas of consecutive groups; all three cases
                            // divide 128 points, e.g. 2 groups give 64, so group 1 starts at 165 +
                            // 64 = 229.
                            int startIndexStep = 0;

                            if (batteryGroupCount == 1)
                            {
                                startIndexStep = 128;
                            }
                            else if (batteryGroupCount == 2)
                            {
                                startIndexStep = 64;
                            }
                            else if (batteryGroupCount == 4)
                            {
                                startIndexStep = 32;
                            }

                            // Any other count, such as 3 or more than 4, draws nothing after the
                            // grid has been cleared.
                            if (startIndexStep == 0)
                            {
                                return;
                            }
                            //初始化Grid行
                            for (int i = 0; i < batteryGroupCount; i++)
                            {
                                // One auto-height row is added per group, even for a group whose
                                // node count later turns out to be missing.
                                batteryGroupGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                            }
                            //初始化电池组ui                            
                            for (int i = 0; i < batteryGroupCount; i++)
                            {
                                int batterGroupIndex = 0;
                                int batterGroupNodeCount = 0;
                                m_batterGroupIndex.TryGetValue(i, out batterGroupIndex);
                                // A group whose node-count point did not come back is skipped,
                                // leaving its row empty.
                                if (batteryGroupNodeCount.TryGetValue(batterGroupIndex, out batterGroupNodeCount))
                                {
                                    int startIndex = 0, timeIndex = 0, cellVoltageIndex = 0, chargeStateIndex = 0;
                                    // Worked example with 4 groups (stride 32) and i = 2: start
                                    // 165 + 64 = 229, time 421 + 64 = 485, cell voltage 293 + 64 =
                                    // 357, charge state 106.
                                    startIndex = m_batteryGroupStartIndex[0] + startIndexStep * i;
                                    timeIndex = m_batteryGroupStartIndex[1] + startIndexStep * i;
                                    cellVoltageIndex = m_batteryGroupStartIndex[2] + startIndexStep * i;
                                    m_batterGroupBaseInfoIndex.TryGetValue(i, out chargeStateIndex);

                                    BatteryControl batteryCtrl = new BatteryControl(m_currentCommunication, m_treeNode.ObjectInfo.Id, i, batterGroupNodeCount, 
                                        startIndex, cellVoltageIndex, timeIndex, chargeStateIndex);
                                    string batteryTile = "";
                                    m_batteryGroupName.TryGetValue(i, out batteryTile);
                                    batteryCtrl.BatteryTitle = string.Format("电池组{0}", batteryTile);
                                    // Every row but the first gets a 5-unit top gap.
                                    batteryCtrl.Margin = new Thickness(0, i==0?0:5, 0, 0);
                                    batteryGroupGrid.Children.Add(batteryCtrl);
                                    Grid.SetRow(batteryCtrl, i);
                                }
                            }                           
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                // Errors are only reported through the output helper; nothing is rethrown to the
                // caller.
                TestHelper.OutputMsg("显示蓄电池节信息出错，原因：" + ex.Message, true);
            }
        }
        /// <summary>
        /// 获取电池组数
        /// </summary>
        void GetBatteryGroupCount(int deviceId,HashSet<int> points,Action<int,Dictionary<int,int>> action)
        {
            // Captured by every reply callback of this request, so node counts arriving across
            // follow-up bags accumulate in this one dictionary.
            Dictionary<int,int> batteryGroupNodeCount = new Dictionary<int,int>();
            if (m_currentCommunication != null)
            {
                UiMessageBag msg = new UiMessageBag(MessageCode.ID_MSG_DEVICE_BAG, m_currentCommunication.TopLevelServerNO);
                List<DevicePointMsg> pointMsgList = new List<DevicePointMsg>();
                foreach (var pointIndex in points)
                {
                    DevicePointMsg pointMsg = new DevicePointMsg();
                    pointMsg.DeviceID = (uint)deviceId;
                    pointMsg.PointIndex = (uint)pointIndex;
                    pointMsg.Mask = 0xffffff;
                    pointMsgList.Add(pointMsg);
                }
                msg.MessageData.Add(pointMsgList);
                m_currentCommunication.SendMessageBag(msg,
                    new SendBagCallback((UiServerTcpCommunication comm, UiMessageBag rndMsg, UiMessageBag sndMsg) =>
                    {
                        // Reset for each reply bag, so the action receives the count read from the
                        // bag that ends the sequence.
                        int batteryGroupCount = 0;
                        if (rndMsg != null && ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode))
                        {
                            List<DevicePointMsgReturn> returnPointList = rndMsg.MessageData[0] as List<DevicePointMsgReturn>;
                            if (returnPointList != null && returnPointList.Count > 0)
                            {
                                try
                                {
                                    foreach (DevicePointMsgReturn point in returnPointList)
                                    {
                                        UiDevicePoint uiPoint = point.NameObject as UiDevicePoint;
                                        if (uiPoint != null)
                                        {
                                            if (uiPoint.Index == m_groupCountIndex)
                                            {
                                                // An unparsable value leaves the count at 0, which
                                                // makes the caller show no groups.
                                                int.TryParse(uiPoint.ValueString, out batteryGroupCount);
                                            }
                                            else
                                            {
                                                int nodeCount = 0;
                                                if (int.TryParse(uiPoint.ValueString, out nodeCount))
                                                {
                                                    // Keyed by point index, e.g. 45 for group 0; a later
                                                    // bag with the same point overwrites the earlier
                                                    // value, and unparsable values are dropped.
                                                    batteryGroupNodeCount[uiPoint.Index] = nodeCount;
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    TestHelper.OutputMsg("获取电池组数失败，原因:" + ex.Message, true);
                                }
                            }
                        }
                        // The action runs once, when a reply carries no follow-up flag or when no
                        // reply arrives.
                        if (rndMsg == null || !rndMsg.Head.HasFollowMsg)
                        {
                            if (action != null)
                            {
                                // Changes are collected first because assigning into
                                // batteryGroupNodeCount while enumerating it would throw.
                                Dictionary<int, int> removeNode = new Dictionary<int, int>();
                                foreach (var item in batteryGroupNodeCount)
                                {
                                    // Caps each node count at the group's share of the 128-point
                                    // area; with 4 groups a count of 40 becomes 128 / 4 = 32. With
                                    // a group count of 0, nothing is capped.
                                    if (batteryGroupCount != 0 && item.Value > 128 / batteryGroupCount)
                                    {
                                        removeNode[item.Key] = 128 / batteryGroupCount;
                                    }
                                }
                                foreach (var item in removeNode)
                                {
                                    batteryGroupNodeCount[item.Key] = item.Value;
                                }

                                action(batteryGroupCount, batteryGroupNodeCount);
                            }
                        }
                    }));
            }
            else
            {
                // Without a service the caller still runs, with zero groups, so the grid is
                // cleared.
                action(0, batteryGroupNodeCount);
            }
        }

        void Clear() 
        {
            // Each BatteryControl gets its own Clear call before it is detached from the grid.
            foreach (var item in batteryGroupGrid.Children)
            {
                BatteryControl batteryCtrl = item as BatteryControl;
                if (batteryCtrl != null)
                {
                    batteryCtrl.Clear();
                }
            }
            batteryGroupGrid.Children.Clear();
            // Row definitions are removed too, so rebuilt rows start again at row 0.
            batteryGroupGrid.RowDefinitions.Clear();
        }
    }
}
