/*
 * A WPF user control that edits an alarm template's arguments: a condition picked from a combo
 * box, a number typed in a text box, and, when the device panel is shown, a device point. On first
 * load it restores these controls from the stored argument list, whose layout depends on whether
 * the panel is visible; in the panel case it asks the server, over two chained requests, for the
 * device and point so it can show the point's path. The AlarmTemplateArgs getter rebuilds the list
 * in that same layout from the current controls. DeviceID exposes the device found by that lookup
 * or chosen in the selection dialog. Key and text-change handlers keep the number box parseable as
 * a double.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelneTro.MessageCommonStruct;
using WelneTro.Tree;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using VCom.Windows;
using VCom.Windows.Controls;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// UCAlarmTemplateEdit.xaml の相互作用ロジック
    /// </summary>
    public partial class UCAlarmTemplateEdit : UCAlarmTemplateBase
    {
        #region フィールド
        /// <summary>
        /// -1 until a point is resolved, either by the server lookup or by the selection dialog.
        /// </summary>
        private int m_DevicePointId = -1;
        /// <summary>
        /// Written into the argument list by the getter, so it is emitted as "-1" if no point was
        /// ever resolved.
        /// </summary>
        private int m_DevicePointIndex = -1;
        /// <summary>
        /// Holds at most one device ID, because every writer clears the list before adding.
        /// </summary>
        private List<int> m_DeviceID = new List<int>();
        /// <summary>
        /// Filled by the setter before load and read by the Loaded handler; the getter later clears
        /// and refills this same instance.
        /// </summary>
        private List<string> m_AlarmTemplateArgs = new List<string>();
        /// <summary>
        /// The communicator, identity and server number are captured only on load with the panel
        /// shown and a node present; otherwise they stay unset, and ShowDevicePoint does no server
        /// work without the communicator.
        /// </summary>
        private UiServerTcpCommunication m_communication;//通信
        private UiObjectIdentity m_contion;//識別情報
        private WelneTro.UiObject.UiServerNO m_serverNo;//サーバ番号
        #endregion
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UCAlarmTemplateEdit()
        {
            this.InitializeComponent();
            // Restoring is deferred to Loaded so that ObjectNode, IsShowDevicePanel and the
            // arguments, which are assigned after construction, are available.
            this.Loaded += new RoutedEventHandler(UCAlarmTemplateEdit_Loaded);
        }

        /// <summary>
        /// 該当のテンプレートにより、機器点を指定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void UCAlarmTemplateEdit_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes first so the restore runs only once, even if the control is loaded
            // again.
            this.Loaded -= new RoutedEventHandler(UCAlarmTemplateEdit_Loaded);

            if (IsShowDevicePanel)
            {
                m_devicePointPanel.Visibility = System.Windows.Visibility.Visible;
                if (this.ObjectNode != null)
                {
                    this.m_communication = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(this.ObjectNode);
                    this.m_contion = new UiObjectIdentity(this.ObjectNode.ObjectInfo.ObjectClassId, this.ObjectNode.ObjectInfo.Id);
                    this.m_serverNo = this.ObjectNode.ServerNO;
                    // Panel layout: [0] a fixed value, [1] point index, [2] condition, [3] number.
                    // For example, with {..., "5", condition, "12.5"}, point 5 is looked up, the
                    // condition is selected and "12.5" is shown.
                    if (m_AlarmTemplateArgs != null && m_AlarmTemplateArgs.Count > 1)
                    {
                        int index = -1;
                        if (int.TryParse(m_AlarmTemplateArgs[1], out index))
                        {
                            ShowDevicePoint(index);
                        }
                    }
                    if (m_AlarmTemplateArgs != null && m_AlarmTemplateArgs.Count > 2)
                    {
                        InitCondition(m_AlarmTemplateArgs[2]);
                    }
                    if (m_AlarmTemplateArgs != null && m_AlarmTemplateArgs.Count > 3)
                    {
                        double data = 0;
                        // Parsing and reformatting normalizes the text, e.g. "012.50" becomes
                        // "12.5"; an unparseable entry leaves the box as it is.
                        if (double.TryParse(m_AlarmTemplateArgs[3],out data))
                        {
                            tbNumber.Text = data.ToString();
                        }
                    }
                }
            }
            else
            {
                m_devicePointPanel.Visibility = System.Windows.Visibility.Collapsed;
                // Without the panel the layout is shorter: [0] condition, [1] number.
                if (m_AlarmTemplateArgs != null && m_AlarmTemplateArgs.Count > 0)
                {
                    InitCondition(m_AlarmTemplateArgs[0]);
                }
                if (m_AlarmTemplateArgs != null && m_AlarmTemplateArgs.Count > 1)
                {
                    double data = 0;
                    if (double.TryParse(m_AlarmTemplateArgs[1], out data))
                    {
                        tbNumber.Text = data.ToString();
                    }
                }
            }
        }
        #endregion

        #region メソッド定義
        /// <summary>
        /// デバイスポイントの名前と親IDをセットする
        /// 保存しておく。
        /// </summary>
        /// <param name="devicePointIndex"></param>
        private void ShowDevicePoint(int devicePointIndex)
        {
            // The first request fetches the alarm condition expression for AlarmConditionID; slot
            // 2 of its response is read as a list of name objects, and the first one is taken as
            // the device. The second request asks for that device's point at the given index. The
            // device ID is stored after the first reply, but the point index and ID only after the
            // second succeeds.
            if (this.m_communication != null)
            {
                UiMessageBag mb = new UiMessageBag(10, m_serverNo, MsgProperty.None, false);
                mb.MessageData = new List<object>
                {
                    UiObjectSaveMode.AllAttribute,
                    new UiObjectIdentity(UiClassID.AlarmConditionExpression,this.AlarmConditionID)
                };
                this.m_communication.SendMessageBag(mb, (comm, response, req) =>
                    {
                        if (ResultCodeEnumJudgeHelper.IsSucceeded(response.Head.ErrorCode))
                        {
                            List<UiNameObject> deviceList = response.MessageData[2] as List<WelneTro.UiObject.UiNameObject>;
                            if (deviceList != null && deviceList.Count > 0)
                            {
                                UiNameObject device = deviceList[0];
                                m_DeviceID.Clear();
                                m_DeviceID.Add(device.Id);
                                // This request goes to the communicator's top-level server number,
                                // not to the node's server number used above.
                                UiMessageBag messageBag = new UiMessageBag(UiMessageType.GetSinglePointRequest, this.m_communication.TopLevelServerNO, MsgProperty.None, false);
                                messageBag.MessageData.Add(device.Id);
                                messageBag.MessageData.Add(devicePointIndex);
                                messageBag.MessageData.Add(UiObjectSaveMode.AllAttribute);
                                this.m_communication.SendMessageBag(messageBag, (commu, rndMsg, sndMsg) =>
                                    {
                                        if (ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode) && rndMsg.MessageData.Count > 0)
                                        {
                                            WelneTro.UiObject.UiNameObject devicePoint = rndMsg.MessageData[0] as WelneTro.UiObject.UiNameObject;
                                            if (devicePoint != null)
                                            {
                                                // If the device node is not in the tree, the display
                                                // text is left unchanged, but the index and ID are
                                                // still stored.
                                                WelneTro.Tree.UiTreeDataNode pNode = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetDeviceNode(commu.TopLevelServerNodeID, device.Id);
                                                if (pNode != null)
                                                {
                                                    tbDevicePoint.Text=pNode.NameObjectPath + "/" + devicePoint.FullName;
                                                }
                                                // The stored index is the one requested, not a value
                                                // read back from the response.
                                                m_DevicePointIndex = devicePointIndex;
                                                this.m_DevicePointId = devicePoint.Id;
                                            }
                                        }
                                    });
                            }
                        }
                    });
            }
        }
        /// <summary>
        /// 条件を初期化する
        /// </summary>
        /// <param name="condition"></param>
        private void InitCondition(string condition)
        {
            // Matches by comparing each item's Content to the string, so Content must be a string
            // equal to the stored text; if nothing matches, the current selection stays.
            foreach (ComboBoxItem item in cmbCondition.Items)
            {
                if (item.Content.Equals(condition))
                {
                    cmbCondition.SelectedItem = item;
                    break;
                }
            }
        }
        #endregion

        #region プロパティ定義

        /// <summary>
        /// アラームを発生させる機器ID
        /// </summary>
        public override List<int> DeviceID
        {
            get { return this.m_DeviceID; }
        }

        /// <summary>
        /// 個々のアラームテンプレートにおける処理のため，アラームテンプレート引数を取得・編集する
        /// </summary>
        public override List<string> AlarmTemplateArgs
        {
            get 
            {
                // Each read rebuilds the list from the controls, discarding whatever the setter
                // stored.
                m_AlarmTemplateArgs.Clear();
                // Uses the panel's visibility, which the Loaded handler sets from
                // IsShowDevicePanel, so the output layout matches what the loader expects.
                if (m_devicePointPanel.Visibility != Visibility.Collapsed)
                {
                    // A fixed first entry; the loader never reads index 0 in this layout and takes
                    // the point index from index 1.
                    m_AlarmTemplateArgs.Add("4294967295");
                    m_AlarmTemplateArgs.Add(m_DevicePointIndex.ToString());
                }
                ComboBoxItem item = cmbCondition.SelectedItem as ComboBoxItem;
                m_AlarmTemplateArgs.Add(item.Content.ToString());
                // The number text is written as shown, which the handlers below keep parseable.
                m_AlarmTemplateArgs.Add(tbNumber.Text.ToString());
                return m_AlarmTemplateArgs; 
            }
            set { m_AlarmTemplateArgs = value; }
        }
        #endregion

        #region  Num check
        /// <summary>
        /// Allows only numpad digits and decimal, and top-row digits and period without Shift; a
        /// second period is refused. Every other key, including Backspace, Delete, arrows and
        /// minus, is marked handled and so suppressed.
        /// </summary>
        private void tbCount_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (   ((e.Key >= Key.NumPad0) && (e.Key <= Key.NumPad9))
                || (e.Key == Key.Decimal))
            {
                // 小数が2つある場合は処理しない
                if (   tb.Text.Contains(".")
                    && (e.Key == Key.Decimal))
                {
                    e.Handled = true;
                }
                else
                {
                    e.Handled = false;
                }
            }
            else if (   ((e.Key >= Key.D0) && (e.Key <= Key.D9)) // テンキー以外の数字キー、小数点
                     || (e.Key == Key.OemPeriod))
            {
                // Requires the modifiers to be exactly not Shift, since Shift with a top-row key
                // yields a symbol rather than a digit.
                if (e.KeyboardDevice.Modifiers != ModifierKeys.Shift) // Shiftは無効
                {
                    // 小数が2つある場合は処理しない
                    if (   tb.Text.Contains(".")
                        && (e.Key == Key.OemPeriod))
                    {
                        e.Handled = true;
                    }
                    else
                    {
                        e.Handled = false;
                    }
                }
                else
                {
                    e.Handled = true;
                }
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Only the first change is examined. Inserted text that makes the whole text unparseable
        /// is removed again; e.g. pasting "a" into "12" at offset 2 gives "12a", which is cut back
        /// to "12" with the caret at 2.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;

            TextChange[] chgList = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(chgList, 0);

            int offset = chgList[0].Offset;

            // added characters
            if (chgList[0].AddedLength > 0)
            {
                double num = 0;
                if (!double.TryParse(tb.Text, out num))
                {
                    tb.Text = tb.Text.Remove(offset, chgList[0].AddedLength);
                    // Restores the caret to where the rejected text was inserted, since resetting
                    // Text moves it.
                    tb.Select(offset, 0);
                }
            }
            // remove changed char
            if (chgList[0].RemovedLength > 0)
            {
                // A removal that leaves text which cannot be parsed, such as deleting the only
                // digit of "5", resets the box to "0".
                double num = 0;
                if (!double.TryParse(tb.Text, out num))
                {
                    tb.Text = "0";
                }
            }
        }
        #endregion

        #region UiEventHandlers

        /// <summary>
        /// Opens the point-selection dialog with the communicator, identity and server number
        /// captured on load. On OK with a selection, it stores the point's ID, its index when it is
        /// a UiDevicePoint, the display path and the parent device as the single DeviceID.
        /// </summary>
        private void btnDeviceSelect_Click(object sender, RoutedEventArgs e)
        {
            {
                EditDevicePointSelect frm = new EditDevicePointSelect(this.m_communication, this.m_contion, this.m_serverNo);
                frm.ShowDialog((result, arg) =>
                {
                    if (frm.DialogResult == DialogResult.OK && frm.SelectedDevicePoint != null)
                    {
                        this.m_DevicePointId = frm.SelectedDevicePoint.Id;//デバイスポイントのID
                        if (frm.SelectedDevicePoint is UiDevicePoint)
                        {
                            this.m_DevicePointIndex = (frm.SelectedDevicePoint as UiDevicePoint).Index;//デバイスポイントのインデックス
                        }
                        // The path is built the same way as in ShowDevicePoint: the parent
                        // device's name path, "/", then the point's full name.
                        WelneTro.Tree.UiTreeDataNode node = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetDeviceNode(this.m_communication.TopLevelServerNodeID, (frm.SelectedDevicePoint as UiDevicePoint).ParentDeviceID);
                        if (node != null)
                        {
                            tbDevicePoint.Text= node.NameObjectPath + "/" + frm.SelectedDevicePoint.FullName;//表示
                        }
                        // The selected point's parent device replaces any earlier device, keeping
                        // DeviceID to one entry.
                        this.m_DeviceID.Clear();
                        this.m_DeviceID.Add((frm.SelectedDevicePoint as UiDevicePoint).ParentDeviceID);
                    }
                }, false, false);
            }
        }

        #endregion

    }
}
