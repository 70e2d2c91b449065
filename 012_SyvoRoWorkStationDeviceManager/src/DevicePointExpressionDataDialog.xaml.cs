/*
 * Shows a device point expression read-only and, for each point reference the rich text control
 * turns into an image, asks the server for that point and lists its tree path in a grid. The image
 * handler reads the device ID and point index from the image tag with
 * UiDevicePointConvertContainer.GetNeedClassIdAndId. Rows are added to an observable collection
 * from the server callback. The collection is bound to the grid, so each reply appears as a new
 * row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using VCom.Windows;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using SyvoRo.Windows.Controls;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessageCommonStruct;
using WelneTro.Services;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// DevicePointExpressionDataDialog.xaml 的交互逻辑
    /// </summary>
    public partial class DevicePointExpressionDataDialog : BasePopupDialog
    {
        /// <summary>
        /// Replaces a parsed device reference of 0 or -1. The editor writes the edited device as
        /// 0xFFFFFFFF, which parses to -1.
        /// </summary>
        private int m_iDeviceID;
        private UiServerTcpCommunication m_com = null;
        /// <summary>
        /// One row per point reference the server resolves. It is bound as the grid's ItemsSource,
        /// so each Add shows up without a refresh.
        /// </summary>
        private ObservableCollection<DevicePointExpressionDataRecord> records = new ObservableCollection<DevicePointExpressionDataRecord>();
        public DevicePointExpressionDataDialog(string value, int deviceid,UiServerTcpCommunication com)
        {
            InitializeComponent();
            // Set before the text is added because the image handler uses m_com for the tree
            // lookup and the request.
            m_com = com;
            richText.TextConfigPath = UiServices.Path.AppPath + "\\config\\MatchingImageConfig.xml";
            this.richText.LoadConfig();
            // Attached before AddString so that any images raised while the expression text is
            // added reach the handler.
            this.richText.AddImageEvent += new Action<System.Windows.Controls.Image, InlineUIContainer>(richText_AddImageEvent);
            m_iDeviceID = deviceid;
            this.richText.AddString(value);
            this.richText.IsReadOnly = true;
            this.devicePointData.ItemsSource = records;
        }
        private void btnClock_Click(object sender, RoutedEventArgs e)
        {
            this.richText.GetFocuseLineText();
            this.Close();
        }

        /// <summary>
        /// Each point image gives at most one grid row. A tag that doesn't parse, an unknown device
        /// node, a failed reply or an empty reply adds nothing.
        /// </summary>
        void richText_AddImageEvent(System.Windows.Controls.Image arg1, InlineUIContainer arg2)
        {
            if (arg2.Tag != null)
            {
                string temps = arg2.Tag.ToString();
                int id = 0;
                int index = 0;
                // For a tag "FindDevicePoint(4294967295,3)...", the parser yields id -1 and index
                // 3, and the next check swaps -1 for m_iDeviceID.
                if (UiDevicePointConvertContainer.GetNeedClassIdAndId(temps, ref id, ref index))
                {
                    if (id == -1 || id == 0)
                    {
                        id = m_iDeviceID;
                    }
                    WelneTro.Tree.UiTreeDataNode node = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetDeviceNode(m_com.TopLevelServerNodeID, id);
                    // Without a device node under the top-level server no request is sent, so the
                    // point gets no row.
                    if (node == null)
                    {
                        return ;
                    }
                    
                    UiMessageBag messge = new UiMessageBag(UiMessage.Event.GetPointsInfo, m_com.TopLevelServerNO, MsgProperty.None, false);
                    List<DevicePointMsg> pointMsg = new List<DevicePointMsg>();
                    DevicePointMsg pointmsg = new DevicePointMsg();
                    pointmsg.DeviceID = (uint)id;
                    pointmsg.PointIndex = (uint)index;
                    pointmsg.Mask = 0xFFFFFF;
                    pointMsg.Add(pointmsg);
                    messge.MessageData.Add(pointMsg);
                    // The reply is read at position 0 as a list of point returns, and only its
                    // first entry is used.
                    m_com.SendMessageBag(messge, delegate(UiServerTcpCommunication comm, UiMessageBag rndMsg, UiMessageBag sndMsg)
                    {
                        if (ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode) && rndMsg.MessageData.Count > 0)
                        {
                            List<DevicePointMsgReturn> mepiont = (List<DevicePointMsgReturn>)rndMsg.MessageData[0];
                            if (mepiont != null && mepiont.Count > 0)
                            {
                                WelneTro.UiObject.UiDevicePoint temp = mepiont[0].NameObject as WelneTro.UiObject.UiDevicePoint;
                                if (temp != null)
                                {
                                    WelneTro.Tree.UiTreeDataNode dataNode = null;
                                    // Path is null when the point's parent device has no tree
                                    // node, but the row is still added.
                                    string fullpath = getTreeFullPath(m_com.TopLevelServerNodeID, temp.ParentDeviceID, temp, ref dataNode);
                                    DevicePointExpressionDataRecord recod = new DevicePointExpressionDataRecord();
                                    recod.Path = fullpath;
                                    records.Add(recod);
                                }
                            }
                        }
                    });
                }
            }
        }
        /// <summary>
        /// Returns "device node path/point full name", or null when the device node is not found.
        /// The found node, or null, is passed back through dataNode.
        /// </summary>
        private string getTreeFullPath(int serverNodId, int deviceId, WelneTro.UiObject.UiNameObject nameObject, ref WelneTro.Tree.UiTreeDataNode dataNode)
        {
            dataNode = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetDeviceNode(serverNodId, deviceId);
            if (dataNode == null)
            {
                return null;
            }
            return dataNode.FullPath + "/" + nameObject.FullName;
        }
    }
}
