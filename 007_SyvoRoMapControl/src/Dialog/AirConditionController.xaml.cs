/*
 * A WPF popup dialog that shows and controls an air-conditioning device bound to a tree node.
 * Setting TreeDataNode sends an object read and subscribes to the communicator's
 * MessageBagReceived. Both the read reply and later real-time point messages map device point
 * index 2 (mode), 3 (temperature, stored 16 below the shown value) and 4 (on/off) into text boxes.
 * Each button handler builds a DEVICE_WRITE message whose data packs a point index and a value as
 * two 4-byte integers, sends it synchronously, and shows the server's error text if the reply
 * reports failure. A checkbox state is loaded from an XML config at construction and written back
 * when the dialog closes, which is also when the subscription is removed.
 */
namespace SyvoRo.MapControl.Dialog
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Xml;
    using WelneTro.MessageCommonStruct;
    using WelneTro.Services;
    using WelneTro.Tree;
    using WelneTro.UiMessage;
    using WelneTro.UiMessageDeviceStruct;
    using WelneTro.UiObject;
    using WelneTro.Utility.MultiLanguage;
    using VCom.Windows;
    using ResultCodeEnum = WelneTro.MessageCommonStruct.ResponseError;

    /// <summary>
    /// AirConditionController.xaml 的交互逻辑
    /// </summary>
    public partial class AirConditionController : BasePopupDialog
    {
        /// <summary>
        /// 对象节点
        /// </summary>
        private UiTreeDataNode m_TreeNode;

        /// <summary>
        /// Initializes a new instance of the <see cref="AirConditionController" /> class.
        /// </summary>
        public AirConditionController()
        {
            // InitializeComponent has to run before LoadConfig, because LoadConfig sets chkistrue,
            // which only exists once the XAML has been loaded; hooking Closed here ensures the
            // unsubscribe and config save run however the dialog is closed.
            this.InitializeComponent();
            this.LoadConfig();
            this.Closed += this.AirConditionController_Closed;
        }

        /// <summary>
        /// 对象节点
        /// </summary>
        public UiTreeDataNode TreeDataNode
        {
            get { return this.m_TreeNode; }
            set
            {
                // The node is stored before LoadAirCondition runs because that method reads
                // m_TreeNode; every assignment triggers a fresh read, and assigning null just
                // clears the node without sending anything.
                this.m_TreeNode = value;
                this.LoadAirCondition();
            }
        }

        /// <summary>
        /// 读取保存的配置
        /// </summary>
        private void LoadConfig()
        {
            // When the file is missing, the checkbox keeps its XAML default and no file is created
            // here; bool.Parse accepts only "True"/"False" (case-insensitive), so any other
            // attribute text throws FormatException out of the constructor.
            string fileName = UiServices.Path.ConfigPath + "\\ShowAirControl.xml";
            if (File.Exists(fileName))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(fileName);

                string isTrunStr = doc.DocumentElement.GetAttribute("IsTrun");
                if (!string.IsNullOrEmpty(isTrunStr))
                {
                    this.chkistrue.IsChecked = bool.Parse(isTrunStr);
                }
            }
        }

        /// <summary>
        /// The handler was only attached once a node was set, so with no node there is nothing to
        /// detach; the config is saved in either case.
        /// </summary>
        private void AirConditionController_Closed(object sender, EventArgs e)
        {
            if (this.m_TreeNode != null)
            {
                this.m_TreeNode.GetMainCommunicator<UiServerTcpCommunication>().MessageBagReceived -= this.AirConditionController_MessageBagReceived;
            }

            this.WriteConfig();
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        private void WriteConfig()
        {
            // Only an existing file is updated, so if the config file does not exist the checkbox
            // state is not persisted; IsChecked is a bool?, and a null value writes an empty
            // attribute, which LoadConfig's empty check then skips.
            string fileName = UiServices.Path.ConfigPath + "\\ShowAirControl.xml";
            if (File.Exists(fileName))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(fileName);

                doc.DocumentElement.SetAttribute("IsTrun", this.chkistrue.IsChecked.ToString());
                doc.Save(fileName);
            }
        }

        /// <summary>
        /// 加载空调的信息
        /// </summary>
        private void LoadAirCondition()
        {
            if (this.m_TreeNode != null)
            {
                // The OBJECT_READ payload is, in order: save mode All, the identity built from the
                // node's class id and object id, and a filter list asking for sub-objects of the
                // input-device class including derived classes, which is where the points read in
                // the callback come from.
                UiMessageBag message = new UiMessageBag(UiMessageCommonStructID.OBJECT_READ, this.m_TreeNode.ServerNO, MsgProperty._NULL);
                message.MessageData = new List<object>();
                message.MessageData.Add(UiObjectSaveMode.All);
                message.MessageData.Add(new UiObjectIdentity(this.m_TreeNode.ObjectInfo.ObjectClassId, this.m_TreeNode.ObjectInfo.Id));
                List<GetSpecialSubObjectsType> subTypeList = new List<GetSpecialSubObjectsType>();
                subTypeList.Add(new GetSpecialSubObjectsType() { ClassID = UiClassID._INPUTDEVICE, IsDerivedClass = true });

                message.MessageData.Add(subTypeList);

                // Removing before adding keeps exactly one subscription even when TreeDataNode is
                // set repeatedly on the same communicator.
                this.m_TreeNode.GetMainCommunicator<UiServerTcpCommunication>().MessageBagReceived -= this.AirConditionController_MessageBagReceived;
                this.m_TreeNode.GetMainCommunicator<UiServerTcpCommunication>().MessageBagReceived += this.AirConditionController_MessageBagReceived;
                this.m_TreeNode.GetMainCommunicator<UiServerTcpCommunication>().SendMessageBag(
                    message,
                    (tcpCom, responseMsg, requestMsg) =>
                    {
                        // The callback only acts on a reply with exactly three data items, the
                        // third being taken as the list of the device's sub-objects; any other
                        // shape leaves the display unchanged.
                        if (responseMsg != null && responseMsg.MessageData.Count == 3)
                        {
                            foreach (UiDevicePoint devicePoint in (List<UiNameObject>)responseMsg.MessageData[2])
                            {
                                // Index 3 is shown as raw value plus 16 in both txtCur and
                                // txtTemperature; for example a raw 9 becomes 25. txtTemperature
                                // is the set-point that the plus and minus buttons step from.
                                if (devicePoint.Index == (uint)3)
                                {
                                    UiNumericPoint numericPoint = devicePoint as UiNumericPoint;
                                    if (numericPoint != null)
                                    {
                                        this.txtCur.Text = this.txtTemperature.Text = (numericPoint.Value + 16).ToString();
                                    }
                                }
                                else if (devicePoint.Index == (uint)2)
                                {
                                    UiNumericPoint numericPoint = devicePoint as UiNumericPoint;
                                    if (numericPoint == null)
                                    {
                                        continue;
                                    }

                                    // Mode values 0 to 3 select the Cold, Hot, Dry and Auto labels
                                    // in that order, matching the values the mode buttons write;
                                    // any other value shows the Other label.
                                    switch (numericPoint.Value)
                                    {
                                        case 0:
                                            this.txtMode.Text = MultiLanguageHelper.GetMultiLanguage("AirConditionController.BtnCold", this);
                                            break;

                                        case 1:
                                            this.txtMode.Text = MultiLanguageHelper.GetMultiLanguage("AirConditionController.BtnHot", this);
                                            break;

                                        case 2:
                                            this.txtMode.Text = MultiLanguageHelper.GetMultiLanguage("AirConditionController.BtnDry", this);
                                            break;
                                        case 3:
                                            this.txtMode.Text = MultiLanguageHelper.GetMultiLanguage("AirConditionController.BtnAuto", this);
                                            break;
                                        default:
                                            this.txtMode.Text = MultiLanguageHelper.GetMultiLanguage("AirConditionController.BtnOther", this);
                                            break;
                                    }
                                }
                                else if (devicePoint.Index == (uint)4)
                                {
                                    // Index 4 is read as a digital point; 0 and 1 set the off and
                                    // on labels, and any other value leaves txtState as it was.
                                    UiDigitalPoint numericPoint = devicePoint as UiDigitalPoint;
                                    if (numericPoint != null)
                                    {
                                        switch (numericPoint.Value)
                                        {
                                            case 0:
                                                this.txtState.Text = MultiLanguageHelper.GetMultiLanguage("AirConditionController.ShutDown", this);
                                                break;
                                            case 1:
                                                this.txtState.Text = MultiLanguageHelper.GetMultiLanguage("AirConditionController.Boot", this);
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    });
            }
        }

        /// <summary>
        /// 需要监听设备状态变化
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">事件类型</param>
        private void AirConditionController_MessageBagReceived(object sender, MessageBagEventArgs e)
        {
            // Only real-time point responses with more than two data items whose second item
            // equals this node's object id are handled, so pushes for other devices sharing the
            // communicator are ignored; m_TreeNode is not null-checked because the handler is
            // attached only after a node is set.
            UiMessageBag msg = e.MessageBag;
            if (msg.CmdID == UiMessageDeviceStructID.DEVICE_READ_ALL_RT_PT_RESPONSE && msg.MessageData.Count > 2
                && this.m_TreeNode.ObjectInfo.Id == (int)msg.MessageData[1])
            {
                foreach (DevicePoint devicePoint in (List<DevicePoint>)msg.MessageData[2])
                {
                    if (devicePoint.DeviceIndex == (uint)3)
                    {
                        int value;
                        // DeviceData is converted through ToString and parsed, so any value whose
                        // text is an integer works, for example "7" shows 23; unlike the initial
                        // read, only txtCur is updated here, so pushes never move the
                        // txtTemperature set-point the buttons use.
                        if (int.TryParse(devicePoint.DeviceData.ToString(), out value))
                        {
                            this.txtCur.Text = (value + 16).ToString();
                        }
                    }
                    else if (devicePoint.DeviceIndex == (uint)2)
                    {
                        int value;
                        // A mode value that is not an integer skips just this point; the loop
                        // carries on with the rest.
                        if (!int.TryParse(devicePoint.DeviceData.ToString(), out value))
                        {
                            continue;
                        }

                        switch (value)
                        {
                            case 0:
                                this.txtMode.Text = MultiLanguageHelper.GetMultiLanguage("AirConditionController.BtnCold", this);
                                break;

                            case 1:
                                this.txtMode.Text = MultiLanguageHelper.GetMultiLanguage("AirConditionController.BtnHot", this);
                                break;

                            case 2:
                                this.txtMode.Text = MultiLanguageHelper.GetMultiLanguage("AirConditionController.BtnDry", this);
                                break;
                            case 3:
                                this.txtMode.Text = MultiLanguageHelper.GetMultiLanguage("AirConditionController.BtnAuto", this);
                                break;
                            default:
                                this.txtMode.Text = MultiLanguageHelper.GetMultiLanguage("AirConditionController.BtnOther", this);
                                break;
                        }
                    }
                    else if (devicePoint.DeviceIndex == (uint)4)
                    {
                        int value;
                        // As in the initial read, only 0 and 1 change the state label; other
                        // integers and unparsable text leave it untouched.
                        if (int.TryParse(devicePoint.DeviceData.ToString(), out value))
                        {
                            switch (value)
                            {
                                case 0:
                                    this.txtState.Text = MultiLanguageHelper.GetMultiLanguage("AirConditionController.ShutDown", this);
                                    break;
                                case 1:
                                    this.txtState.Text = MultiLanguageHelper.GetMultiLanguage("AirConditionController.Boot", this);
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 开机
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">路由事件参数</param>
        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            // Power-on payload: object id, the SET_COMMAND action, a count of 1, then point index
            // 4 and value 1 packed as bytes, then an empty byte array. The call blocks until the
            // reply arrives; a null reply is ignored silently, and the displayed state is left for
            // the read and push handlers to update.
            UiMessageBag message = new UiMessageBag(UiMessageDeviceStructID.DEVICE_WRITE, this.m_TreeNode.ServerNO, MsgProperty._NULL);
            message.MessageData.Add(this.m_TreeNode.ObjectInfo.Id);
            message.MessageData.Add(DeviceAction.DEVICE_ACTION_LOCAL_CMD_SET_COMMAND);
            message.MessageData.Add(1);

            // BitConverter uses the machine's byte order; on a little-endian machine this gives 04
            // 00 00 00 followed by 01 00 00 00, eight bytes in all.
            byte[] data = BitConverter.GetBytes(4).Concat(BitConverter.GetBytes(1)).ToArray();
            message.MessageData.Add(data);
            message.MessageData.Add(new byte[0]);

            UiMessageBag responMsg = this.m_TreeNode.ServerNode.GetMainCommunicator<UiServerTcpCommunication>().SendMessageBagWait(message);
            if (responMsg != null && ResultCodeEnumJudgeHelper.IsFailed(responMsg.Head.ErrorCode))
            {
                UiMessageBox.ShowDialog(Services.GetText(responMsg.Head.ErrorCode));
            }
        }

        /// <summary>
        /// 关机
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">路由事件参数</param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Identical to power-on except the value packed after index 4 is 0, the value the
            // display handlers show as the off label.
            UiMessageBag message = new UiMessageBag(UiMessageDeviceStructID.DEVICE_WRITE, this.m_TreeNode.ServerNO, MsgProperty._NULL);
            message.MessageData.Add(this.m_TreeNode.ObjectInfo.Id);
            message.MessageData.Add(DeviceAction.DEVICE_ACTION_LOCAL_CMD_SET_COMMAND);
            message.MessageData.Add(1);

            byte[] data = BitConverter.GetBytes(4).Concat(BitConverter.GetBytes(0)).ToArray();
            message.MessageData.Add(data);
            message.MessageData.Add(new byte[0]);

            UiMessageBag responMsg = this.m_TreeNode.ServerNode.GetMainCommunicator<UiServerTcpCommunication>().SendMessageBagWait(message);
            if (responMsg != null && ResultCodeEnumJudgeHelper.IsFailed(responMsg.Head.ErrorCode))
            {
                UiMessageBox.ShowDialog(Services.GetText(responMsg.Head.ErrorCode));
            }
        }

        /// <summary>
        /// 温度递减
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">路由事件参数</param>
        private void btnReduce_Click(object sender, RoutedEventArgs e)
        {
            // The set-point is taken from txtTemperature, so if its text is not an integer nothing
            // is sent. The lower bound is 16, meaning a raw value of 0: at 16 the click does
            // nothing. Otherwise one is subtracted and the raw value sent is value minus 16, for
            // example 25 becomes 24 and 8 is written to index 3.
            int value;
            if (int.TryParse(this.txtTemperature.Text, out value))
            {
                if (value <= 16)
                {
                    return;
                }

                value -= 1;
                UiMessageBag message = new UiMessageBag(UiMessageDeviceStructID.DEVICE_WRITE, this.m_TreeNode.ServerNO, MsgProperty._NULL);
                message.MessageData.Add(this.m_TreeNode.ObjectInfo.Id);
                // Temperature and mode writes use the SET_COMMAND_BY_NUM action, while power on
                // and off use SET_COMMAND.
                message.MessageData.Add(DeviceAction.DEVICE_ACTION_LOCAL_CMD_SET_COMMAND_BY_NUM);
                message.MessageData.Add(1);

                byte[] data = BitConverter.GetBytes(3).Concat(BitConverter.GetBytes(value - 16)).ToArray();
                message.MessageData.Add(data);
                message.MessageData.Add(new byte[0]);

                UiMessageBag responMsg = this.m_TreeNode.ServerNode.GetMainCommunicator<UiServerTcpCommunication>().SendMessageBagWait(message);
                // The text box is advanced only after a reply that is not a failure; a null reply
                // leaves it unchanged, so the shown set-point stays at the last value the server
                // accepted.
                if (responMsg != null)
                {
                    if (ResultCodeEnumJudgeHelper.IsFailed(responMsg.Head.ErrorCode))
                    {
                        UiMessageBox.ShowDialog(Services.GetText(responMsg.Head.ErrorCode));
                        return;
                    }
                    this.txtTemperature.Text = value.ToString();
                }
            }
        }

        /// <summary>
        /// 温度递增
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">路由事件参数</param>
        private void btnPlus_Click(object sender, RoutedEventArgs e)
        {
            int value;
            if (int.TryParse(this.txtTemperature.Text, out value))
            {
                // The upper bound is 29, a raw value of 13, so the shown set-point stays within 16
                // to 29; for example 28 becomes 29 and 13 is written, while at 29 nothing is sent.
                if (value >= 29)
                {
                    return;
                }
                value += 1;
                UiMessageBag message = new UiMessageBag(UiMessageDeviceStructID.DEVICE_WRITE, this.m_TreeNode.ServerNO, MsgProperty._NULL);
                message.MessageData.Add(this.m_TreeNode.ObjectInfo.Id);
                message.MessageData.Add(DeviceAction.DEVICE_ACTION_LOCAL_CMD_SET_COMMAND_BY_NUM);
                message.MessageData.Add(1);

                byte[] data = BitConverter.GetBytes(3).Concat(BitConverter.GetBytes(value - 16)).ToArray();
                message.MessageData.Add(data);
                message.MessageData.Add(new byte[0]);

                UiMessageBag responMsg = this.m_TreeNode.ServerNode.GetMainCommunicator<UiServerTcpCommunication>().SendMessageBagWait(message);
                // As with the decrement, the set-point text is updated only after a reply that
                // does not report failure; on failure the server's error text is shown and the old
                // value is kept.
                if (responMsg != null)
                {
                    if (ResultCodeEnumJudgeHelper.IsFailed(responMsg.Head.ErrorCode))
                    {
                        UiMessageBox.ShowDialog(Services.GetText(responMsg.Head.ErrorCode));
                        return;
                    }
                    this.txtTemperature.Text = value.ToString();
                }
            }
        }

        /// <summary>
        /// 制冷
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">路由事件参数</param>
        private void btnRefrigeration_Click(object sender, RoutedEventArgs e)
        {
            // Writes 0 to point index 2, the value the display handlers show with the Cold label;
            // the mode text itself is not changed here.
            UiMessageBag message = new UiMessageBag(UiMessageDeviceStructID.DEVICE_WRITE, this.m_TreeNode.ServerNO, MsgProperty._NULL);
            message.MessageData.Add(this.m_TreeNode.ObjectInfo.Id);
            message.MessageData.Add(DeviceAction.DEVICE_ACTION_LOCAL_CMD_SET_COMMAND_BY_NUM);
            message.MessageData.Add(1);

            byte[] data = BitConverter.GetBytes(2).Concat(BitConverter.GetBytes(0)).ToArray();
            message.MessageData.Add(data);
            message.MessageData.Add(new byte[0]);

            UiMessageBag responMsg = this.m_TreeNode.ServerNode.GetMainCommunicator<UiServerTcpCommunication>().SendMessageBagWait(message);
            if (responMsg != null && ResultCodeEnumJudgeHelper.IsFailed(responMsg.Head.ErrorCode))
            {
                UiMessageBox.ShowDialog(Services.GetText(responMsg.Head.ErrorCode));
            }
        }

        /// <summary>
        /// 除湿
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">路由事件参数</param>
        private void btnDehumidifier_Click(object sender, RoutedEventArgs e)
        {
            // Writes 2 to point index 2, which the display handlers map to the Dry label.
            UiMessageBag message = new UiMessageBag(UiMessageDeviceStructID.DEVICE_WRITE, this.m_TreeNode.ServerNO, MsgProperty._NULL);
            message.MessageData.Add(this.m_TreeNode.ObjectInfo.Id);
            message.MessageData.Add(DeviceAction.DEVICE_ACTION_LOCAL_CMD_SET_COMMAND_BY_NUM);
            message.MessageData.Add(1);

            byte[] data = BitConverter.GetBytes(2).Concat(BitConverter.GetBytes(2)).ToArray();
            message.MessageData.Add(data);
            message.MessageData.Add(new byte[0]);

            UiMessageBag responMsg = this.m_TreeNode.ServerNode.GetMainCommunicator<UiServerTcpCommunication>().SendMessageBagWait(message);
            if (responMsg != null && ResultCodeEnumJudgeHelper.IsFailed(responMsg.Head.ErrorCode))
            {
                UiMessageBox.ShowDialog(Services.GetText(responMsg.Head.ErrorCode));
            }
        }

        /// <summary>
        /// 自动
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">路由事件参数</param>
        private void btnAutomatic_Click(object sender, RoutedEventArgs e)
        {
            // Writes 3 to point index 2, which the display handlers map to the Auto label.
            UiMessageBag message = new UiMessageBag(UiMessageDeviceStructID.DEVICE_WRITE, this.m_TreeNode.ServerNO, MsgProperty._NULL);
            message.MessageData.Add(this.m_TreeNode.ObjectInfo.Id);
            message.MessageData.Add(DeviceAction.DEVICE_ACTION_LOCAL_CMD_SET_COMMAND_BY_NUM);
            message.MessageData.Add(1);

            byte[] data = BitConverter.GetBytes(2).Concat(BitConverter.GetBytes(3)).ToArray();
            message.MessageData.Add(data);
            message.MessageData.Add(new byte[0]);

            UiMessageBag responMsg = this.m_TreeNode.ServerNode.GetMainCommunicator<UiServerTcpCommunication>().SendMessageBagWait(message);
            if (responMsg != null && ResultCodeEnumJudgeHelper.IsFailed(responMsg.Head.ErrorCode))
            {
                UiMessageBox.ShowDialog(Services.GetText(responMsg.Head.ErrorCode));
            }
        }

        /// <summary>
        /// 制热
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">路由事件参数</param>
        private void btnHeating_Click(object sender, RoutedEventArgs e)
        {
            // Writes 1 to point index 2, which the display handlers map to the Hot label; as with
            // the other mode buttons, a null reply is ignored without any message.
            UiMessageBag message = new UiMessageBag(UiMessageDeviceStructID.DEVICE_WRITE, this.m_TreeNode.ServerNO, MsgProperty._NULL);
            message.MessageData.Add(this.m_TreeNode.ObjectInfo.Id);
            message.MessageData.Add(DeviceAction.DEVICE_ACTION_LOCAL_CMD_SET_COMMAND_BY_NUM);
            message.MessageData.Add(1);

            byte[] data = BitConverter.GetBytes(2).Concat(BitConverter.GetBytes(1)).ToArray();
            message.MessageData.Add(data);
            message.MessageData.Add(new byte[0]);

            UiMessageBag responMsg = this.m_TreeNode.ServerNode.GetMainCommunicator<UiServerTcpCommunication>().SendMessageBagWait(message);
            if (responMsg != null && ResultCodeEnumJudgeHelper.IsFailed(responMsg.Head.ErrorCode))
            {
                UiMessageBox.ShowDialog(Services.GetText(responMsg.Head.ErrorCode));
            }
        }
    }
}
