/*
 * Editor row for one term of a device-point condition: the user picks a point, an operator and a
 * constant, plus an optional relation that joins this term to the next row. DevicePointFormat
 * turns the selection into a FindDevicePoint script fragment, and SetConversion parses such a
 * fragment back, asking the server for the point to fill the path box. The Add and Delete buttons
 * are shown only while the mouse is over the control and just raise Added and Deleted so the owner
 * can insert or remove rows. Communication must be set before SetConversion, or no point lookup
 * happens.
 */
using System;
using System.Linq;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using VCom.Windows.Common;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Text.RegularExpressions;
using VCom.Windows;
using WelneTro.Tree;
using WelneTro.MessageCommonStruct;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// UiDevicePointConvert.xaml 的交互逻辑
    /// </summary>
    public partial class UiDevicePointConvert : UserControl
    {
        public event EventHandler<EventArgs> Added;
        public event EventHandler<EventArgs> Deleted;

        /// <summary>
        /// 消息
        /// </summary>
        public WelneTro.UiMessage.UiServerTcpCommunication Communication
        {
            get;
            set;
        }

        /// <summary>
        /// 得到设备转换以后的表达式
        /// </summary>
        public string DevicePointFormat
        {
            // Returns an empty string until a point has been selected. As a side effect an empty
            // value box is set to "0", and text that is not a decimal is written as 0.
            get
            {
                var p = m_SelectPoint as UiDevicePoint;

                if (p == null) return "";
                if (string.IsNullOrEmpty(txtPointValue.Text))
                {
                    txtPointValue.Text = "0";
                }
                decimal val;
                if (!decimal.TryParse(txtPointValue.Text, out val))
                {
                    val = 0;
                }

                string deviceid = null;
                // A point on the same device as this row's device id is written as 4294967295, the
                // UInt32.MaxValue that SetConversion maps back to the origin point's parent
                // device; points on other devices keep their own parent id.
                if (this.m_nDeviceID != p.ParentDeviceID)
                {
                    deviceid = p.ParentDeviceID.ToString();
                }
                else
                {
                    deviceid = "4294967295";
                }
                var str = "(FindDevicePoint({0},{1}).Attribute(PointOriginalValue).OutputValue() {2} {3})";
                str = str + " " + (combRelation.Visibility == System.Windows.Visibility.Visible ? combRelation.Text : "");
                // Example: device 12, point index 3, operator ">", value 5 and a visible relation
                // "&&" give "(FindDevicePoint(12,3).Attribute(PointOriginalValue).OutputValue() >
                // 5) &&"; a hidden relation leaves a trailing space instead.
                return string.Format(str, deviceid, p.Index, combOprator.Text, val);
            }
        }

        void btnAddPoint_Click(object sender, RoutedEventArgs e)
        {

        }

        private UiNameObject m_SelectPoint = null;
        private UiNameObject m_OriginDevicePoint = null;
        private int m_nDeviceID = -1;
        /// <summary>
        /// originDevicePoint supplies the parent device used when a parsed fragment carries the
        /// UInt32.MaxValue device id; nDeviceID is the device that DevicePointFormat compares
        /// against.
        /// </summary>
        public UiDevicePointConvert(UiNameObject originDevicePoint, int nDeviceID)
        {
            this.InitializeComponent();
            this.m_OriginDevicePoint = originDevicePoint;
            this.m_nDeviceID = nDeviceID;
            InitOperator();
        }

        /// <summary>
        /// Clears the point and both text boxes but not the operator or relation choices, so
        /// DevicePointFormat returns an empty string until a point is set again.
        /// </summary>
        public void ClearData()
        {
            m_OriginDevicePoint = null;
            m_SelectPoint = null;
            txtPointPath.Text = "";
            txtPointValue.Text = "";
        }

        void InitOperator()
        {
           // Both combo boxes get the same list of arithmetic, logical and comparison operators.
           var operators= new string[]{"+","-","*","/","||","&&","<","<=",">",">=","==","!="};
           foreach (var o in operators)
           {
               combOprator.Items.Add(o);
               combRelation.Items.Add(o);
           }
        }

        public void SetRalationVisibility(Visibility isVisible)
        {
            combRelation.Visibility = isVisible;
        }

        public void SetConversion(string conversion)
        {
            // Tokens are signed numbers and operators, so names such as FindDevicePoint and the
            // parentheses are skipped. Example: the fragment shown for DevicePointFormat yields
            // 12, 3, ">", 5 and "&&", read as device id, point index, operator, value and
            // relation.
            string BaseScriptRegex = @"-?\d+(\.[0-9]{1,})?|[+\-*/]|[|&]{2}|(>=)|(<=)|(==)|(!=)|[><=]";
            var regBase = new Regex(BaseScriptRegex);
            var vals = regBase.Matches(conversion);
            try
            {
                // With fewer than four tokens the controls stay unchanged; a fifth token also sets
                // the relation.
                if (vals.Count > 3)
                {
                    // Convert.ToUInt32 throws on a negative or oversized number; the empty catch
                    // below swallows it and leaves the row as it was up to that point.
                    var deviceID = Convert.ToUInt32(vals[0].Value.Trim());
                    var pointIndex = Convert.ToUInt32(vals[1].Value.Trim());

                    UiDevicePoint p = m_OriginDevicePoint as UiDevicePoint;
                    if (p != null)
                    {
                        deviceID = (deviceID == UInt32.MaxValue ? Convert.ToUInt32(p.ParentDeviceID) : deviceID);
                    }
                    // The selected point and the path text are set in the reply callback of the
                    // request this sends, not here.
                    GetDevicePointPath((int)deviceID, (int)pointIndex);
                    txtPointValue.Text = vals[3].Value;
                    combOprator.Text = vals[2].Value;
                }
                if (vals.Count > 4)
                {
                    combRelation.Text = vals[4].Value;
                }
            }
            catch
            {

            }
        }

        void GetDevicePointPath(int deviceId, int pointIndex)
        {
            if (Communication != null)
            {
                // Nothing is requested if Communication is unset or the device has no node in the
                // top-level server's tree; the node is kept so the reply can build the path.
                this.m_OriginDataNode = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetDeviceNode(Communication.TopLevelServerNodeID, deviceId);
                if (m_OriginDataNode != null)
                {
                    UiMessageBag msg =
                        new UiMessageBag(UiMessageType.GetSinglePointRequest, Communication.TopLevelServerNO);
                    msg.MessageData.Add(deviceId);
                    msg.MessageData.Add(pointIndex);
                    msg.MessageData.Add(UiObjectSaveMode.AllField);
                    Communication.SendMessageBag(msg,
                        (WelneTro.UiMessage.UiServerTcpCommunication comm, WelneTro.UiMessage.UiMessageBag rndMsg, WelneTro.UiMessage.UiMessageBag sndMsg) =>
                        {
                            // Only a successful reply that carries a name object selects it, and
                            // the path box then shows the device node's path followed by the
                            // point's full name.
                            if (WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode) && rndMsg.MessageData.Count > 0)
                            {
                                UiNameObject devicePoint = rndMsg.MessageData[0] as UiNameObject;
                                if (devicePoint != null)
                                {
                                    m_SelectPoint = devicePoint;
                                    txtPointPath.Text = m_OriginDataNode.NameObjectPath + "/" + devicePoint.FullName;
                                }
                            }
                        });
                }
            }
        }

        UiTreeDataNode m_OriginDataNode = null;



        void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            if (Added != null)
            {
                Added(this,e);
            }
        }

        void btnDel_Click(object sender, RoutedEventArgs e)
        {
            if (Deleted != null)
            {
                Deleted(this, e);
            }
        }

        private void DevicePointConvert_MouseEnter(object sender, MouseEventArgs e)
        {
            // The buttons appear only while hovering; Hidden in the leave handler keeps their
            // layout space, so the row does not resize.
            this.btnAdd.Visibility = System.Windows.Visibility.Visible;
            this.btnDel.Visibility = System.Windows.Visibility.Visible;
            this.Cursor = Cursors.Hand;
        }

        private void DevicePointConvert_MouseLeave(object sender, MouseEventArgs e)
        {

            this.btnAdd.Visibility = System.Windows.Visibility.Hidden;
            this.btnDel.Visibility = System.Windows.Visibility.Hidden;
            this.Cursor = Cursors.None;
        }

    }
}
