/*
 * Shows one battery group in a group box: a line with charge state and time, then one bordered
 * cell per node with its data value and voltage. The constructor builds the layout and sends one
 * device-point read for every needed point index. Reply messages, possibly several per request,
 * are gathered into one index-to-text map and drawn on the UI thread once the last message
 * arrives. Clear stops any reply that arrives later from being drawn.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiObject;

namespace WelneTro.ControlHelper
{
    /// <summary>
    /// 一个电池组: 标题, 充放电状态与时间, 每节电池的数据区值与电压(读一次设备点值)
    /// </summary>
    public class BatteryControl : UserControl
    {
        private readonly UiServerTcpCommunication m_Communication;
        private readonly int m_DeviceId;
        private readonly int m_NodeCount;
        private readonly int m_StartIndex;
        /// <summary>
        /// Point indexes are consecutive per node: node i reads m_StartIndex + i for its data value
        /// and m_CellVoltageIndex + i for its voltage.
        /// </summary>
        private readonly int m_CellVoltageIndex;
        private readonly int m_TimeIndex;
        private readonly int m_ChargeStateIndex;
        private readonly TextBlock m_Title = new TextBlock() { FontWeight = FontWeights.Bold };
        private readonly TextBlock m_State = new TextBlock();
        private readonly WrapPanel m_Nodes = new WrapPanel();
        /// <summary>
        /// Set by Clear and checked on the UI thread before drawing, so a reply landing after Clear
        /// is dropped.
        /// </summary>
        private bool m_Cleared;

        /// <param name="groupIndex">电池组序号(从0起)</param>
        /// <param name="nodeCount">电池节数</param>
        /// <param name="startIndex">本组数据区第一个点的Index</param>
        /// <param name="cellVoltageIndex">本组第一节电压点的Index</param>
        /// <param name="timeIndex">本组时间点的Index</param>
        /// <param name="chargeStateIndex">本组充放电状态点的Index</param>
        public BatteryControl(UiServerTcpCommunication communication, int deviceId, int groupIndex, int nodeCount,
            int startIndex, int cellVoltageIndex, int timeIndex, int chargeStateIndex)
        {
            m_Communication = communication;
            m_DeviceId = deviceId;
            m_NodeCount = nodeCount;
            m_StartIndex = startIndex;
            m_CellVoltageIndex = cellVoltageIndex;
            m_TimeIndex = timeIndex;
            m_ChargeStateIndex = chargeStateIndex;

            Content = new GroupBox() { Header = m_Title, Content = new StackPanel() { Children = { m_State, m_Nodes } } };
            // Runs from the constructor, so the read is sent as soon as the control is created,
            // before BatteryTitle is set.
            LoadValues();
        }

        public string BatteryTitle
        {
            get { return m_Title.Text; }
            set { m_Title.Text = value; }
        }

        /// <summary>
        /// 不再显示之后到达的应答
        /// </summary>
        public void Clear()
        {
            m_Cleared = true;
            m_Nodes.Children.Clear();
        }

        private void LoadValues()
        {
            if (m_Communication == null)
            {
                return;
            }
            // Request order is state, time, then data and voltage per node; with nodeCount 2,
            // startIndex 100 and cellVoltageIndex 200 this gives state, time, 100, 200, 101, 201.
            List<int> indexes = new List<int>() { m_ChargeStateIndex, m_TimeIndex };
            for (int i = 0; i < m_NodeCount; i++)
            {
                indexes.Add(m_StartIndex + i);
                indexes.Add(m_CellVoltageIndex + i);
            }
            List<DevicePointMsg> pointMsgList = new List<DevicePointMsg>();
            foreach (int index in indexes)
            {
                pointMsgList.Add(new DevicePointMsg() { DeviceID = (uint)m_DeviceId, PointIndex = (uint)index, Mask = 0xffffff });
            }
            UiMessageBag msg = new UiMessageBag(MessageCode.ID_MSG_DEVICE_BAG, m_Communication.TopLevelServerNO);
            msg.MessageData.Add(pointMsgList);
            // Shared by every reply message of this request so follow-up messages add to the same
            // map; a later value for the same index overwrites an earlier one.
            Dictionary<int, string> values = new Dictionary<int, string>();
            m_Communication.SendMessageBag(msg, (comm, rndMsg, sndMsg) =>
            {
                // A null reply ends handling without drawing, so the state line stays empty.
                if (rndMsg == null)
                {
                    return;
                }
                if (ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode))
                {
                    List<DevicePointMsgReturn> returnPointList = rndMsg.MessageData[0] as List<DevicePointMsgReturn>;
                    if (returnPointList != null)
                    {
                        foreach (DevicePointMsgReturn point in returnPointList)
                        {
                            UiDevicePoint uiPoint = point.NameObject as UiDevicePoint;
                            if (uiPoint != null)
                            {
                                values[uiPoint.Index] = uiPoint.ValueString;
                            }
                        }
                    }
                }
                // Drawing waits for the final message; a final failed reply still draws, showing
                // "-" for every point not supplied earlier.
                if (!rndMsg.Head.HasFollowMsg)
                {
                    // The update goes through the control's Dispatcher so the WPF elements are
                    // changed on their own thread.
                    Dispatcher.BeginInvoke(new Action(() => ShowValues(values)));
                }
            });
        }

        private void ShowValues(Dictionary<int, string> values)
        {
            if (m_Cleared)
            {
                return;
            }
            m_State.Text = string.Format("状态: {0}  时间: {1}", GetValue(values, m_ChargeStateIndex), GetValue(values, m_TimeIndex));
            // Old cells are removed first, so a redraw replaces them rather than appending.
            m_Nodes.Children.Clear();
            for (int i = 0; i < m_NodeCount; i++)
            {
                m_Nodes.Children.Add(new Border()
                {
                    BorderThickness = new Thickness(1),
                    BorderBrush = System.Windows.Media.Brushes.Gray,
                    Margin = new Thickness(2),
                    Padding = new Thickness(3),
                    Child = new TextBlock() { Text = string.Format("#{0}\n{1}\n{2}V", i + 1, GetValue(values, m_StartIndex + i), GetValue(values, m_CellVoltageIndex + i)) }
                });
            }
        }

        private static string GetValue(Dictionary<int, string> values, int index)
        {
            string value;
            // Indexes absent from the reply show as "-".
            return values.TryGetValue(index, out value) ? value : "-";
        }
    }
}
