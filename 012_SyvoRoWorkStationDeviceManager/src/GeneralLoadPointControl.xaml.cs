/*
 * Lets a user view, export and import the device points of one device node on the tree, talking to
 * the server through that node's main TCP communicator. In file mode, rows read from an .xls file
 * are validated, turned into UiDevicePoint objects keyed by point index and compared with the
 * points the server already holds. The resulting save, delete and create messages are then sent
 * one by one by sendMsg, which advances MsgIndex, the progress bar and the PlanValueChanage event.
 * In view mode, server points are converted back into grid rows for display and export, with
 * formulas switching between a "(^," placeholder and the device id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Data;
using VCom.Windows;
using VCom.Windows.Controls;
using VCom.Windows.Controls.Editor;
using VCom.Windows.Editor;
using WelneTro;
using WelneTro.UiObject;
using VCom.Windows.UiDataGridViewControl;
using WelneTro.Common;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.Utility.MultiLanguage;
using WelneTro.Tree;
using System.Windows.Threading;
using VCom.Windows.Dialog;
using System.Security.Cryptography;
using VCom.Windows.Helper;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// GeneralLoadPoint.xaml 的交互逻辑
    /// </summary>
    public partial class GeneralLoadPointControl : BasePopupDialog
    {
        /// <summary>
        /// The device node being edited. Its ObjectInfo supplies the server number, class id and id
        /// for every request, and the id written into formulas; it also picks the communicator. The
        /// parameterless constructor leaves it null until FocuseTreeNode is assigned, and the
        /// single-device addNewDevicePoint returns without doing anything while it is null.
        /// </summary>
        private UiTreeDataNode m_FocuseTreeNode = null;      
        /// <summary>
        /// Grid rows: either the server's points (node constructor) or a validated Excel file
        /// (btnChangeFile_Click). Both import buttons treat null or an empty collection as "no file
        /// chosen" and show the SelectExcel message.
        /// </summary>
        private ObservableCollection<GeneralDevicePoint> m_GeneralDevicePointData;//表格的绑定数组

        /// <summary>
        /// Import mode, used without a node: export is hidden, the progress bar and the batch
        /// import button are shown, and the grid stays empty until a file is chosen.
        /// </summary>
        public GeneralLoadPointControl()
        {
            InitializeComponent();

            //这里只会出现导入文件的界面
            this.btnExport.Visibility = System.Windows.Visibility.Collapsed;
            this.proBar.Visibility = System.Windows.Visibility.Visible;
            this.btnAnyImport.Visibility = Visibility.Visible;
        }

        public GeneralLoadPointControl(UiTreeNode treeNode)
        {
            InitializeComponent();

            // The cast throws InvalidCastException if treeNode is not a TreeDataViewNode; a null
            // treeNode passes the cast and returns at once, leaving an empty dialog with the
            // buttons as the XAML defines them.
            TreeDataViewNode node = (TreeDataViewNode)treeNode;
            if (node == null)
            {
                return;
            }

            m_FocuseTreeNode = node.DataNode;

            // loadDevicePointData binds the grid to a new collection right away and fills it later
            // as server responses arrive, so rows appear after this constructor has returned.
            loadDevicePointData(node.DataNode.ObjectInfo);//显示数据
            // View mode: file selection, single import, progress bar and batch import are hidden,
            // which leaves export and close.
            this.stpChangeFile.Visibility = System.Windows.Visibility.Collapsed;
            this.btnImport.Visibility = Visibility.Collapsed;
            this.proBar.Visibility = System.Windows.Visibility.Collapsed;
            this.btnAnyImport.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Assigning this does not reload the grid; it only changes the node that later requests
        /// and formula conversions use.
        /// </summary>
        public UiTreeDataNode FocuseTreeNode
        {
            get { return m_FocuseTreeNode; }
            set { this.m_FocuseTreeNode = value; }
        }

        #region 导入设备
        /// <summary>
        /// 单个添加按钮的点击
        /// </summary>
       private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            // The rows are not validated again here, because btnChangeFile_Click only stores a
            // collection that passed loadExcelFileError.
            if (m_GeneralDevicePointData == null || m_GeneralDevicePointData.Count == 0)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("GeneralLoadPointControl.SelectExcel", this));
                return;
            }
            //添加设备
            if (m_GeneralDevicePointData != null)
            {
                // Only failure is reported here; success is announced by sendMsg's own message box
                // or by an ImportEnd handler. BeginInvoke queues the failure box on this dialog's
                // dispatcher instead of showing it from inside the response callback.
                addNewDevicePoint(m_GeneralDevicePointData, (result, errorCode) =>
                  {
                      if (!result)
                      {
                          this.Dispatcher.BeginInvoke(new Action(() =>
                          {
                              UiMessageBox.ShowDialog("设备点导入失败，原因：" + Services.GetText(errorCode));
                          }));
                      }
                  }
                );
            }
        }

        /// <summary>
        /// 判断GeneralDevicePoint中的表格数据是否有错误
        /// </summary>
        private bool loadExcelFileError(ObservableCollection<GeneralDevicePoint> obgeneralDevice)
        {
            // Returns true when all rows are acceptable and false right after showing the first
            // problem. lisIndexi holds the indexes of rows that already passed, so its count plus
            // one is the 1-based number of the row being checked, which the error messages show.
            List<int> lisIndexi = new List<int>();
            foreach (GeneralDevicePoint device in obgeneralDevice)
            {
                // Point indexes must be unique because addNewDevicePoint keys its dictionary by
                // index. Example: rows with indexes 1, 2, 1 fail on the third row, reported with
                // index 1.
                if (lisIndexi.Contains(device.PointIndex))
                {
                    UiMessageBox.ShowDialog(string.Format(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.LoadGeneralDevicePointIndexRepeat"), device.PointIndex));
                    return false;
                }
                // An empty description means no value list. A non-empty one must contain a comma;
                // when it also has semicolons, every "key,text" pair needs a comma and an integer
                // key. Example: "0,Off;1,On" passes, "0,Off;On" fails on "On", and "0,Off;" fails
                // on the empty last segment. A single pair without ";" such as "x,On" is not
                // key-checked.
                if (device.DynamicPointOrValuePoint != "")
                {
                    if (device.DynamicPointOrValuePoint.IndexOf(",") == -1)
                    {
                        UiMessageBox.ShowDialog(string.Format(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.NumValuePointError"), lisIndexi.Count + 1, device.PointIndex));
                        return false;
                    }
                    else if (device.DynamicPointOrValuePoint.IndexOf(";") != -1)
                    {
                        string[] strDeviceDesc = device.DynamicPointOrValuePoint.Split(';');
                        foreach (string item in strDeviceDesc)
                        {
                            if (item.IndexOf(',') == -1)
                            {
                                UiMessageBox.ShowDialog(string.Format(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.NumValuePointError"), lisIndexi.Count + 1, device.PointIndex));
                                return false;
                            }

                            string[] keyvalue = item.Split(',');
                            int key;
                            if (!int.TryParse(keyvalue[0], out key))
                            {
                                UiMessageBox.ShowDialog(string.Format(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.NumValuePointError"), lisIndexi.Count + 1, device.PointIndex));
                                return false;
                            }
                        }
                    }
                }
                // Added only after every check on the row passed, which keeps the row number and
                // the duplicate check in step.
                lisIndexi.Add(device.PointIndex);
            }
            return true;
        }

        /// <summary>
        /// Brings the focused device's points in line with the rows: it builds the new points,
        /// fetches the existing ones, and turns the difference into a queue that sendMsg sends in
        /// order. action gets false and the server error on the first failing message, or true when
        /// all succeed. Existing points whose index is not among the rows are left on the server.
        /// </summary>
        public void addNewDevicePoint(ObservableCollection<GeneralDevicePoint> obgeneralDevice, Action<bool, ResponseError> action)
        {
            if (m_FocuseTreeNode == null)
                return;
            if (m_FocuseTreeNode != null)
            {
                // Keyed by point index. Add throws ArgumentException on a repeated index, which
                // loadExcelFileError rules out for rows loaded from a file.
                Dictionary<int, UiDevicePoint> dicDevicePoint = new Dictionary<int, UiDevicePoint>();
                UiDevicePoint devicePoint;
                foreach (GeneralDevicePoint item in obgeneralDevice)
                {
                    // PointClassId picks the concrete point class; setGeneralDevicePointData then
                    // fills the common fields plus those of an analog, digital or numeric point
                    // and replaces "(^," in formulas with this device's id.
                    devicePoint = UiNameObject.CreateObject((UiClassID)item.PointClassId) as UiDevicePoint;
                    setGeneralDevicePointData(ref devicePoint, item, m_FocuseTreeNode.ObjectInfo.Id);
                    dicDevicePoint.Add(devicePoint.Index, devicePoint);
                }
                // The online-status point uses index 9999. If a row already has index 9999, the
                // row wins and the built-in point is left out.
                UiDevicePoint onlinePoint = CreateOnlineStatusPoint();
                if (onlinePoint != null && !dicDevicePoint.ContainsKey(onlinePoint.Index))
                {
                    dicDevicePoint.Add(onlinePoint.Index, onlinePoint);
                }
                //获取原来数据有哪些需要更新的
                UiMessageBag getOnePoint = new UiMessageBag(UiUcMessageCommon.AlarmEditor_GetAllDevicePointBU,
                    m_FocuseTreeNode.ObjectInfo.ServerNO, (MsgProperty)0, false);
                getOnePoint.MessageData = new List<object>();
                getOnePoint.MessageData.Add((UiObjectSaveMode)(0x00ffffff));
                getOnePoint.MessageData.Add(new UiObjectIdentity(m_FocuseTreeNode.ObjectInfo.ObjectClassId, m_FocuseTreeNode.ObjectInfo.Id));
                // Asks for the device's children of class UiDevicePoint with IsDerivedClass set,
                // so that points of the concrete point classes come back together.
                List<GetSpecialSubObjectsType> subClassIds = new List<GetSpecialSubObjectsType>();
                subClassIds.Add(new GetSpecialSubObjectsType()
                {
                    ClassID = UiClassID.UiDevicePoint,
                    IsDerivedClass = true
                });
                getOnePoint.MessageData.Add(subClassIds);
                List<UiMessageBag> uiMsg_List = new List<UiMessageBag>();//所有的消息

                // Captured by the response callback, so a point list split over several response
                // parts accumulates here before the comparison runs.
                List<UiNameObject> allOldDevicePoint = new List<UiNameObject>();
                UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(m_FocuseTreeNode).SendMessageBag(getOnePoint,
                    (com, responseMsg, requestMsg) =>
                    {
                        // Only responses with three data items are used, the third being the point
                        // list. For a null or differently shaped response nothing is queued, the
                        // buttons stay as they are and action is never called.
                        if (responseMsg != null && responseMsg.MessageData.Count == 3)
                        {
                            List<UiNameObject> devicePoints = responseMsg.MessageData[2] as List<UiNameObject>;//获取原来的点
                            if (devicePoints != null)
                            {
                                allOldDevicePoint.AddRange(devicePoints);
                            }
                            // HasFollowMsg means more parts are coming. The comparison waits for
                            // the last part so that no existing point is missed and no index is
                            // created twice.
                            if (responseMsg.Head.HasFollowMsg)
                                return;
                            foreach (UiDevicePoint item in allOldDevicePoint)
                            {
                                // Matched by index. Same class: ChangePro puts the new values onto
                                // the existing object and a save message updates it, keeping its
                                // id. Different class: a delete of the old object and a create of
                                // the new one are queued. Example: existing index 5 is analog and
                                // the row says digital, so delete then create. Either way the
                                // index leaves the dictionary so the loop below does not create it
                                // again.
                                if (dicDevicePoint.TryGetValue(item.Index, out devicePoint))
                                {
                                    if (devicePoint.ObjectClassId == item.ObjectClassId)//修改 包括点的索引值没有变化的 包括点的索引值已经发生改变了的
                                    {
                                        UiMessageBag changePoint = new UiMessageBag(UiUcMessageCommon.AlarmEditor_SaveObjects
                                   , m_FocuseTreeNode.ServerNO, (MsgProperty)0, false);
                                        changePoint.MessageData = new List<object>();
                                        //修改点的属性
                                        UiDevicePoint p = ComDevicePoint.ChangePro(item, devicePoint);//修改属性
                                        changePoint.MessageData.Add(new List<UiNameObject>() { p });
                                        uiMsg_List.Add(changePoint);
                                    }
                                    else//点的类型,索引值都改变了 先删除后添加
                                    {
                                        //添加删除设备命令
                                        UiMessageBag deleteMsg = new UiMessageBag(UiUcMessageCommon.AlarmEditor_DeleteObjects
                                            , m_FocuseTreeNode.ServerNO, (MsgProperty)0, false);
                                        deleteMsg.MessageData = new List<object>();
                                        deleteMsg.MessageData.Add(new UiObjectIdentity(item.ObjectClassId, item.Id));
                                        // The delete is queued before the create, and sendMsg
                                        // sends only after the previous message succeeded, so the
                                        // old object is removed before its replacement with the
                                        // same index is created.
                                        uiMsg_List.Add(deleteMsg);

                                        //添加新增设备命令
                                        UiMessageBag addMsg = new UiMessageBag(UiUcMessageCommon.AlarmEditor_CreateObject,
                                            m_FocuseTreeNode.ObjectInfo.ServerNO, (MsgProperty)0, false);
                                        addMsg.MessageData = new List<object>();
                                        addMsg.MessageData.Add(new UiObjectIdentity(m_FocuseTreeNode.ObjectInfo.ObjectClassId, m_FocuseTreeNode.ObjectInfo.Id));
                                        addMsg.MessageData.Add(devicePoint);
                                        uiMsg_List.Add(addMsg);
                                    }
                                    dicDevicePoint.Remove(item.Index);
                                }
                            }
                            // Whatever is left has no existing point with that index, so each one
                            // becomes a create message under the focused device.
                            foreach (KeyValuePair<int, UiDevicePoint> item in dicDevicePoint)
                            {
                                UiMessageBag msgObject = new UiMessageBag(UiUcMessageCommon.AlarmEditor_CreateObject,
                                             m_FocuseTreeNode.ObjectInfo.ServerNO, (MsgProperty)0, false);
                                msgObject.MessageData = new List<object>();
                                msgObject.MessageData.Add(new UiObjectIdentity(m_FocuseTreeNode.ObjectInfo.ObjectClassId, m_FocuseTreeNode.ObjectInfo.Id));
                                msgObject.MessageData.Add(item.Value);
                                uiMsg_List.Add(msgObject);
                            }
                        }
                        if (uiMsg_List.Count > 0)
                        {
                            if (responseMsg.Head.HasFollowMsg)
                            {
                                return;
                            }
                            // The close button is hidden and every action disabled while the queue
                            // runs. sendMsg turns them back on at the end only when no ImportEnd
                            // handler is attached.
                            this.CloseButtonVisibility = Visibility.Hidden;
                            btnLoadFile.IsEnabled = false;
                            btnImport.IsEnabled = false;
                            btnExport.IsEnabled = false;
                            btnClose.IsEnabled = false;
                            proBar.Minimum = 0;
                            // Maximum is count - 1 while sendMsg sets Value to the number of
                            // messages already sent. With 4 messages, Maximum is 3 and the last
                            // success sets Value to 4, which the WPF ProgressBar coerces to 3, a
                            // full bar.
                            proBar.Maximum = uiMsg_List.Count - 1;
                            // sendMsg starts from the current MsgIndex, which is 0 here because
                            // every finished run resets it.
                            sendMsg(uiMsg_List, action);
                        }
                    });

            }
        }

        /// <summary>
        /// 主方法批量导入设备点
        /// </summary>
        public void addNewDevicePoint(ObservableCollection<GeneralDevicePoint> obgeneralDevice, UiNameObject nameObject, UiServerTcpCommunication communication, Action<bool, ResponseError, int> action)
        {
            // Imports the rows as new points under nameObject without fetching or comparing
            // existing points, so every row plus the online-status point becomes a create message
            // sent through SendMessageBagInSequence. action gets (false, error, remaining) for
            // each failed response, and (true, None, 0) from the completion callback, or at once
            // when nothing is queued.
            TestHelper.OutputMsg("开始导入设备点，数量：" + obgeneralDevice.Count, true);
            List<UiMessageBag> uiMsg_List = new List<UiMessageBag>();//所有的消息
            UiDevicePoint devicePoint;
            //创建saveMsg
            foreach (GeneralDevicePoint item in obgeneralDevice)
            {
                //创建Device
                devicePoint = UiNameObject.CreateObject((UiClassID)item.PointClassId) as UiDevicePoint;
                // Formulas get nameObject's id, so a "(^," placeholder refers to the target device
                // rather than to the focused one.
                setGeneralDevicePointData(ref devicePoint, item, nameObject.Id);
                UiMessageBag createMsg = new UiMessageBag(UiUcMessageCommon.AlarmEditor_CreateObject, communication.TopLevelServerNO, (MsgProperty)0, false);
                createMsg.MessageData = new List<object>();
                createMsg.MessageData.Add(new UiObjectIdentity(nameObject.ObjectClassId, nameObject.Id));
                createMsg.MessageData.Add(devicePoint);
                uiMsg_List.Add(createMsg);
            }

            // Unlike the single-device overload, the online point is added whenever it was
            // created, even if a row also uses index 9999.
            UiDevicePoint onlinePoint = CreateOnlineStatusPoint();
            if (onlinePoint != null)
            {
                UiMessageBag onlineMsg = new UiMessageBag(UiUcMessageCommon.AlarmEditor_CreateObject, communication.TopLevelServerNO, (MsgProperty)0, false);
                onlineMsg.MessageData = new List<object>();
                onlineMsg.MessageData.Add(new UiObjectIdentity(nameObject.ObjectClassId, nameObject.Id));
                onlineMsg.MessageData.Add(onlinePoint);
                uiMsg_List.Add(onlineMsg);
            }
            if (uiMsg_List.Count > 0)
            {
                TestHelper.OutputMsg("发送添加设备点命令到服务器，数量：" + uiMsg_List.Count, true);
                // count starts at the number of messages and drops by one for each response that
                // is not a failure, a null response included. On a failure it is the number not
                // yet confirmed. Example: 5 messages, two succeed, the third fails: action(false,
                // error, 3).
                int count = uiMsg_List.Count;
                communication.SendMessageBagInSequence(uiMsg_List, (comm, rndMsg, sndMsg) =>
                {
                    if (rndMsg != null && ResultCodeEnumJudgeHelper.IsFailed(rndMsg.Head.ErrorCode))
                    {
                        TestHelper.OutputMsg("添加设备点失败，原因：" + Services.GetText(rndMsg.Head.ErrorCode), true);
                        if (action != null)
                        {
                            action(false, rndMsg.Head.ErrorCode, count);
                        }
                    }
                    else
                    {
                        count--;
                        if (rndMsg == null)
                        {
                            TestHelper.OutputMsg("添加设备点失败，服务器返回失败!", true);
                        }
                    }
                }, true, new Action(() =>
                {
                    // Completion callback given to SendMessageBagInSequence; it reports success
                    // with zero remaining.
                    if (action != null)
                    {
                        action(true, ResponseError.None, 0);
                    }
                }));
            }
            else
            {
                if (action != null)
                {
                    action(true, ResponseError.None, 0);
                }
            }
        }

        /// <summary>
        /// 创建在线状态点
        /// </summary>
        /// <returns></returns>
        private UiDevicePoint CreateOnlineStatusPoint()
        {
            //构造在线状态点信息
            UiDevicePoint newObject = UiNameObject.CreateObject(UiClassID.UiNumericPoint) as UiDevicePoint;
            // Builds a numeric input point at index 9999 whose values map 0 and 1 to the fixed
            // offline and online labels, flagged to be saved to the database and shown. When
            // CreateObject does not give a UiDevicePoint the method returns null, and both callers
            // then skip the point.
            if (newObject != null)
            {
                newObject.FullName = "在线状态";
                newObject.Index = 9999;
                newObject.Direction = UiDevicePoint.IoDirection.Input;
                newObject.ObjectAttribute.AddAttribute(UiClassID.UiDevicePoint, ObjectPointAttributeDefine.SaveToDB);
                newObject.ObjectAttribute.AddAttribute(UiClassID.UiDevicePoint, ObjectPointAttributeDefine.IsShowContent);
                newObject.ObjectAttribute.AddAttribute(UiClassID.UiDevicePoint, ObjectPointAttributeDefine.IsUsePulseLength);
                newObject.ObjectAttribute.TestAttribute(UiClassID.UiDevicePoint, ObjectPointAttributeDefine.IsUsePulseLength);
                // With condition "0", GetGeneralDevicePointData reads this point back as IsSave 0,
                // even though the SaveToDB attribute is set above.
                newObject.SaveToDBCondition = "0";
                newObject.IntervalTime = 0;
                newObject.DevicePointType = 0;

                UiNumericPoint numPoint = (UiNumericPoint)newObject;
                Dictionary<int, string> valueList = new Dictionary<int, string>();
                numPoint.Units = "";
                valueList.Add(0, "离线");
                valueList.Add(1, "在线");
                numPoint.Values = valueList;
                numPoint.PointIntervalTime = 0;
                numPoint.PointSaveToDB = false;
                numPoint.SaveThreshold = 0;
                numPoint.Conversion = "";
                numPoint.DataType = 0;
            }
            return newObject;
        }

        #region  //添加设备点 所需的变量事件接口等
        /// <summary>
        /// Backing delegates for the explicit add/remove accessors; MsgIndex and sendMsg raise the
        /// events by invoking these fields directly.
        /// </summary>
        private Action<int> PlanValueChanageAction;
        public event Action<int> PlanValueChanage
        {
            add { PlanValueChanageAction += value; }
            remove { PlanValueChanageAction -= value; }
        }

        private Action ImportEndAction;
        /// <summary>
        /// Raised once when a sendMsg run ends, after success or failure. While it has a
        /// subscriber, the success box is not shown and the buttons disabled by addNewDevicePoint
        /// are not re-enabled.
        /// </summary>
        public event Action ImportEnd
        {
            add { ImportEndAction += value; }
            remove { ImportEndAction -= value; }
        }

        /// <summary>
        /// Position of the next message in the running sendMsg queue. It is one field for the whole
        /// dialog, so only one queue can run at a time, which the disabled buttons enforce during a
        /// run.
        /// </summary>
        private int m_iMsgIndex = 0;
        /// <summary>
        /// 当前发送的设备点编号
        /// </summary>
        public int MsgIndex
        {
            get { return m_iMsgIndex; }
            set
            {
                // Every assignment raises PlanValueChanage with the new value, including the reset
                // to 0 when a run ends.
                m_iMsgIndex = value;
                if (PlanValueChanageAction != null)
                {
                    PlanValueChanageAction(value);
                }
            }
        }
        /// <summary>
        /// 开始发送
        /// </summary>
        /// <param name="listMsg">批量发送的消息包的集合</param>
        private void sendMsg(List<UiMessageBag> listMsg, Action<bool, ResponseError> action)
        {
            // Sends listMsg strictly one at a time: each success increments MsgIndex and calls
            // sendMsg again from the response callback, so message n+1 leaves only after message n
            // succeeded. A null or failed response stops the run. Either way the run ends by
            // calling action once, clearing listMsg and resetting MsgIndex. A null listMsg does
            // nothing and never calls action.
            if (listMsg != null)
            {
                // Example with 3 messages: indexes 0, 1 and 2 are sent; when MsgIndex reaches 3
                // the else branch finishes the run. An empty list goes straight to that branch.
                if (listMsg.Count > MsgIndex)
                {
                    UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(m_FocuseTreeNode)
                        .SendMessageBag(listMsg[MsgIndex], (com, responseMsg, requestMsg) =>
                            {
                                if (responseMsg != null && ResultCodeEnumJudgeHelper.IsSucceeded(responseMsg.Head.ErrorCode))//校验 处理
                                    {
                                        // Incrementing through the property raises
                                        // PlanValueChanage before the next message is sent.
                                        MsgIndex++;
                                        this.proBar.Value = MsgIndex;
                                        sendMsg(listMsg, action);
                                        
                                    }
                                    else//当发生错误的时候 就断开
                                    {
                                        if (action != null)
                                        {
                                            // A null response is reported as false with
                                            // ResponseError.None, so callers cannot tell it from a
                                            // server error code by the code alone.
                                            action(false, responseMsg != null ? responseMsg.Head.ErrorCode : ResponseError.None);
                                        }
                                        // The list passed by addNewDevicePoint is emptied in
                                        // place, and MsgIndex returns to 0 so the next run starts
                                        // from the first message.
                                        listMsg.Clear();
                                        MsgIndex = 0;
                                        if (ImportEndAction != null)
                                        {
                                            ImportEndAction();
                                        }
                                        else
                                        {
                                            // Without an ImportEnd handler, the controls disabled
                                            // by addNewDevicePoint are re-enabled so the user can
                                            // load another file or retry.
                                            this.CloseButtonVisibility = Visibility.Visible;
                                            btnLoadFile.IsEnabled = true;
                                            btnImport.IsEnabled = true;
                                            btnExport.IsEnabled = true;
                                            btnClose.IsEnabled = true;
                                        }
                                        return;
                                    }

                            });
                }
                else
                {
                    // Reached when MsgIndex equals the count: every message succeeded, or the list
                    // was empty from the start.
                    if (action != null)
                    {
                        action(true, ResponseError.None);
                    }
                    listMsg.Clear();
                    MsgIndex = 0;
                    if (ImportEndAction != null)
                    {
                        ImportEndAction();
                    }
                    else
                    {
                        // The success box is shown only while this dialog is still loaded; the
                        // buttons are re-enabled either way.
                        if (this.IsLoaded)
                        {
                            UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("GeneralLoadPointControl.ImportSuccess", this)
                                , MultiLanguageHelper.GetMultiLanguage("Common.MsgBoxTitle.Tip"), UiMessageIcons.Information, UiMessageButtons.OK);
                        }
                        this.CloseButtonVisibility = Visibility.Visible;
                        btnLoadFile.IsEnabled = true;
                        btnImport.IsEnabled = true;
                        btnExport.IsEnabled = true;
                        btnClose.IsEnabled = true;
                    }
                }
            }
        }
        #endregion
        #endregion  //添加设备点

        #region 功能函数
        /// <summary>
        /// 将表格中的数据赋值给 设备点
        /// </summary>
        /// <param name="devicePoint"></param>
        /// <param name="data"></param>
        private void setGeneralDevicePointData(ref UiDevicePoint devicePoint, GeneralDevicePoint data,int deivceId)
        {
            // Copies one grid row into devicePoint, which is modified in place: common fields
            // first, then the fields of its concrete class chosen by ObjectClassId. deivceId
            // replaces "(^," in formulas. Point classes other than the three handled cases get
            // only the common fields.
            devicePoint.FullName = data.PointName;
            devicePoint.Index = data.PointIndex;
            // PointInputOutPut holds the numeric value of the IoDirection enum.
            devicePoint.Direction = (UiDevicePoint.IoDirection)data.PointInputOutPut;

            //能否显示
            if (data.IsDisplay == 1)
            {
                // Only the value 1 sets the attribute; any other value removes it, so the
                // attribute always matches the row rather than keeping a previous state.
                devicePoint.ObjectAttribute.AddAttribute(UiClassID.UiDevicePoint, ObjectPointAttributeDefine.IsShowContent);
            }
            else
            {
                devicePoint.ObjectAttribute.RemoveAttribute(UiClassID.UiDevicePoint, ObjectPointAttributeDefine.IsShowContent);
            }

            //是否数字低低
            if (data.Isless == 1)
            {
                // Isless maps onto the IsUsePulseLength attribute; GetGeneralDevicePointData reads
                // the same attribute back into Isless.
                devicePoint.ObjectAttribute.AddAttribute(UiClassID.UiDevicePoint, ObjectPointAttributeDefine.IsUsePulseLength);
            }
            else
            {
                devicePoint.ObjectAttribute.RemoveAttribute(UiClassID.UiDevicePoint, ObjectPointAttributeDefine.IsUsePulseLength);
            }
            //无用
            devicePoint.ObjectAttribute.TestAttribute(UiClassID.UiDevicePoint, ObjectPointAttributeDefine.IsUsePulseLength);

            //能否保存
            devicePoint.SaveToDBCondition = (data.IsSave == 1) ? "1" : "0";
            //设备点保存的时间间隔
            devicePoint.IntervalTime = (data.SaveTime);
            //设备点类型
            devicePoint.DevicePointType = data.DevicePointTypeId;
            switch (devicePoint.ObjectClassId)
            {
                case UiClassID.UiAnalogPoint://模拟点
                    UiAnalogPoint analogPoint = (UiAnalogPoint)devicePoint;
                    analogPoint.Units = data.Unit;
                    // Accuracy is stored as text in Format; the reverse mapping parses it back
                    // with int.TryParse.
                    analogPoint.Format = data.Accuracy.ToString();
                    analogPoint.Conversion = formatInputExpression(data.Formula, deivceId);
                    // The cast to uint wraps a negative PointSaveTime to a very large value.
                    analogPoint.PointIntervalTime = (uint)data.PointSaveTime;
                    // Convert.ToBoolean turns any non-zero IsPointSave into true.
                    analogPoint.PointSaveToDB = Convert.ToBoolean(data.IsPointSave);
                    // A null threshold keeps the point's default. Otherwise the text must parse as
                    // a float; float.Parse throws on anything else, and because the points are
                    // built before any message is sent, nothing reaches the server.
                    if (data.SaveThreshold != null)
                    {
                         analogPoint.SaveThreshold = float.Parse(data.SaveThreshold);
                    }
                    break;
                case UiClassID.UiDigitalPoint://数字点
                    UiDigitalPoint digitalPoint = (UiDigitalPoint)devicePoint;
                    // Signal type and descriptions are set only when the row has a description;
                    // PulseTime below is copied either way.
                    if (data.DynamicPointOrValuePoint != "")
                    {
                        Dictionary<int, string> strShow;
                        // FormatDescription turns the "key,text;key,text" string into a map. Only
                        // keys 0 and 1 are used, as Signal0Desc and Signal1Desc; any other key is
                        // ignored.
                        strShow = ComDevicePoint.FormatDescription(data.DynamicPointOrValuePoint);
                        digitalPoint.Signal0Type = data.OpenAndClose0Value;
                        // Either pulse-control type for state 0 sets SignalType to 1; every other
                        // type gives 0.
                        if (digitalPoint.Signal0Type == (byte)DigitalPointSignalTypeEnum.PulseContrlFromOpen || digitalPoint.Signal0Type == (byte)DigitalPointSignalTypeEnum.PulseContrlFromClose)
                        {
                            digitalPoint.SignalType = 0x01;
                        }
                        else
                        {
                            digitalPoint.SignalType = 0x00;
                        }
                        string strDescription;
                        if (strShow.TryGetValue(0, out strDescription))
                        {
                            digitalPoint.Signal0Desc = strDescription;
                        }
                        if (strShow.TryGetValue(1, out strDescription))
                        {
                            digitalPoint.Signal1Desc = strDescription;
                        }
                    }
                    digitalPoint.PulseTime = data.OpenAndClosePulseLength;
                    break;
                case UiClassID.UiNumericPoint://数字值点
                    UiNumericPoint numPoint = (UiNumericPoint)devicePoint;
                    // A fresh map each time, so an empty description leaves Values empty instead
                    // of keeping earlier entries.
                    Dictionary<int, string> valueList = new Dictionary<int, string>();
                    numPoint.Units = data.Unit;
                    if (data.DynamicPointOrValuePoint != "")
                    {
                        Dictionary<int, string> strShowPoint = ComDevicePoint.FormatDescription(data.DynamicPointOrValuePoint);
                        foreach (KeyValuePair<int, string> item in strShowPoint)
                        {
                            valueList.Add(item.Key, item.Value);
                        }
                    }
                    numPoint.Values = valueList;
                    numPoint.PointIntervalTime = (uint)data.PointSaveTime;
                    numPoint.PointSaveToDB = Convert.ToBoolean(data.IsPointSave);
                    if (data.SaveThreshold != null)
                    {
                        // Numeric thresholds go through int.Parse, so a value such as "2.5" that
                        // an analog point accepts throws here.
                        numPoint.SaveThreshold = int.Parse(data.SaveThreshold);
                    }
                    numPoint.Conversion = formatInputExpression(data.Formula, deivceId);
                    numPoint.DataType = data.DevicePointDisplayFormat;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 加载数据
            /// </summary>
        /// <param name="nameObject"></param>
        private void loadDevicePointData(ItemDisplayer nameObject)
        {
            // The collection is bound to the grid and stored in m_GeneralDevicePointData before
            // any request, so both share it and rows show up as responses add them. Two requests
            // are chained: the focused object by id, then, only if it is a UiDeviceBase, all of
            // its points.
            ObservableCollection<GeneralDevicePoint> obsGeneralDevicePoint = new ObservableCollection<GeneralDevicePoint>();
            this.DataPresenter1.ItemsSource = obsGeneralDevicePoint;
            m_GeneralDevicePointData = obsGeneralDevicePoint;

            // A null nameObject leaves the grid bound to the empty collection.
            if (nameObject != null)//选择设备
            {
                //请求设备点信息
                UiMessageBag getMsg_GetObjectByID = new
                    UiMessageBag(UiUcMessageCommon.AlarmEditor_GetObjectsByIDs,
                    m_FocuseTreeNode.ObjectInfo.ServerNO, (MsgProperty)0, false);
                getMsg_GetObjectByID.MessageData = new List<object>();
                getMsg_GetObjectByID.MessageData.Add((UiObjectSaveMode)(0x00ffffff));
                getMsg_GetObjectByID.MessageData.Add(new List<UiObjectIdentity>() { new UiObjectIdentity(m_FocuseTreeNode.ObjectInfo.ObjectClassId, m_FocuseTreeNode.ObjectInfo.Id) });
                UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(m_FocuseTreeNode).SendMessageBag(getMsg_GetObjectByID, (tcpcom, getResopseObject, getRequestMsg) =>
                {
                    if (getResopseObject == null)
                    {
                        return;
                    }
                    if (getResopseObject.MessageData.Count < 1)
                    {
                        return;
                    }
                    // The object list is the second data item; only its first element is
                    // inspected.
                    List<UiNameObject> deviceList = getResopseObject.MessageData[1] as List<UiNameObject>;
                    UiDeviceBase device = deviceList[0] as UiDeviceBase;
                    // Points are requested only for devices; any other object kind leaves the grid
                    // empty.
                    if (device != null)
                    {
                        //注册数据库返回来的具体设备信息：该设备下的所以点的基本属性
                        UiMessageBag getMsg_GetSubKeyObjectByID = new
                            UiMessageBag(UiUcMessageCommon.AlarmEditor_GetAllDevicePointBU,
                            nameObject.ServerNO, (MsgProperty)0, false);
                        getMsg_GetSubKeyObjectByID.MessageData = new List<object>();
                        getMsg_GetSubKeyObjectByID.MessageData.Add((UiObjectSaveMode)(0x00ffffff));
                        // This request uses nameObject's server number and identity, while the
                        // communicator still comes from the focused node.
                        getMsg_GetSubKeyObjectByID.MessageData.Add(new UiObjectIdentity(nameObject.ObjectClassId, nameObject.Id));
                        List<GetSpecialSubObjectsType> subClassIds = new List<GetSpecialSubObjectsType>();
                        subClassIds.Add(new GetSpecialSubObjectsType()
                        {
                            ClassID = UiClassID.UiDevicePoint,
                            IsDerivedClass = true
                        });
                        getMsg_GetSubKeyObjectByID.MessageData.Add(subClassIds);
                        UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(m_FocuseTreeNode).SendMessageBag(getMsg_GetSubKeyObjectByID, (tcpCom, responseMsg, requestMsg) =>
                            {
                                if (responseMsg != null && responseMsg.MessageData.Count == 3)
                                {
                                    // Each point in the third data item becomes one row, added to
                                    // the bound collection so the grid updates as it arrives.
                                    foreach (UiDevicePoint item in (List<UiNameObject>)responseMsg.MessageData[2])
                                    {
                                        GeneralDevicePoint genDevicePoint = new GeneralDevicePoint();
                                        GetGeneralDevicePointData(ref genDevicePoint, item);
                                        obsGeneralDevicePoint.Add(genDevicePoint);
                                    }
                                }
                            });
                    }
                });

            }
        }

        /// <summary>
        /// 将Uidevicepoint 转化为 GeneralDevicePointData
        /// </summary>
        /// <param name="genDeviPoint"></param>
        /// <param name="devicePoint"></param>
        private void GetGeneralDevicePointData(ref GeneralDevicePoint genDeviPoint, UiDevicePoint devicePoint)
        {
            // Reverse of setGeneralDevicePointData, used to fill the grid for display and export:
            // common fields, then class-specific ones, with the focused device's id in formulas
            // turned back into the "(^," placeholder.
            genDeviPoint.PointClassId = (int)devicePoint.ObjectClassId;
            genDeviPoint.PointName = devicePoint.FullName;
            genDeviPoint.PointIndex = devicePoint.Index;
            genDeviPoint.PointInputOutPut = (int)(devicePoint.Direction);
            //设置保存时间
            genDeviPoint.SaveTime = devicePoint.IntervalTime < 0 ? 0 : devicePoint.IntervalTime;
            //设置 是否显示 是否数字低低 是否保存
            genDeviPoint.IsDisplay = devicePoint.NameObjectAttribute.TestAttribute(UiClassID.UiDevicePoint, ObjectPointAttributeDefine.IsShowContent) ? 1 : 0;
            genDeviPoint.Isless = devicePoint.NameObjectAttribute.TestAttribute(UiClassID.UiDevicePoint, ObjectPointAttributeDefine.IsUsePulseLength) ? 1 : 0;
            // Any condition other than "0" or empty counts as saved; for example "1" or "2" give
            // IsSave 1.
            genDeviPoint.IsSave = (devicePoint.SaveToDBCondition == "0" || devicePoint.SaveToDBCondition == "") ? 0 : 1;//获取点保存的条件
            genDeviPoint.DevicePointTypeId = devicePoint.DevicePointType;
            switch (devicePoint.ObjectClassId)
            {
                case UiClassID.UiAnalogPoint:
                    UiAnalogPoint analogPoint = (UiAnalogPoint)devicePoint;
                    genDeviPoint.Unit = analogPoint.Units;//单位
                    int iAccuracy;
                    // If Format is not an integer, Accuracy keeps its default value.
                    if (int.TryParse(analogPoint.Format, out iAccuracy))
                        genDeviPoint.Accuracy = iAccuracy;
                    genDeviPoint.IsPointSave = Convert.ToInt32(analogPoint.PointSaveToDB);
                    genDeviPoint.PointSaveTime = (int)analogPoint.PointIntervalTime;
                    genDeviPoint.EditTextCheckType = ValueCheckType.Singed;
                    genDeviPoint.SaveThreshold = analogPoint.SaveThreshold.ToString();
                    // Formula and SavePointExpression receive the same placeholder form of the
                    // conversion.
                    genDeviPoint.Formula = genDeviPoint.SavePointExpression = formatExpression(analogPoint.Conversion);
                    break;
                case UiClassID.UiDigitalPoint:
                    UiDigitalPoint digitalPoint = (UiDigitalPoint)devicePoint;
                    genDeviPoint.OpenAndClose0Value = digitalPoint.Signal0Type;
                    genDeviPoint.OpenAndClose0Description = digitalPoint.Signal0Desc;//格式化输出sig0 sig1
                    genDeviPoint.OpenAndClose1Description = digitalPoint.Signal1Desc;
                    genDeviPoint.OpenAndClosePulseLength = digitalPoint.PulseTime;
                    // Rebuilds the description in the "key,text;key,text" form that
                    // loadExcelFileError and FormatDescription accept. Example: "Off" and "On"
                    // give "0,Off;1,On"; only Signal1Desc "On" gives "1,On"; both empty give "".
                    string strOpenAndCloseDescription = "";
                    if (digitalPoint.Signal0Desc != "")
                    {
                        strOpenAndCloseDescription = "0," + digitalPoint.Signal0Desc;
                    }
                    if (strOpenAndCloseDescription != "" && digitalPoint.Signal1Desc != "")
                    {
                        strOpenAndCloseDescription += ";";
                    }
                    if (digitalPoint.Signal1Desc != "")
                    {
                        strOpenAndCloseDescription += "1," + digitalPoint.Signal1Desc;
                    }
                    genDeviPoint.DynamicPointOrValuePoint = strOpenAndCloseDescription;
                    genDeviPoint.OpenAndClosePulseLength = digitalPoint.PulseTime;
                    break;
                case UiClassID.UiNumericPoint:
                    UiNumericPoint numPoint = (UiNumericPoint)devicePoint;
                    genDeviPoint.Unit = numPoint.Units;//单位
                    // Joins Values in the dictionary's enumeration order; {0:"Low", 1:"High"}
                    // gives "0,Low;1,High", the format setGeneralDevicePointData parses back.
                    string strNumerics = "";
                    foreach (KeyValuePair<int, string> item in numPoint.Values)
                    {
                        if (strNumerics != "")
                        {
                            strNumerics += ";" + item.Key + "," + item.Value;
                        }
                        else
                        {
                            strNumerics += item.Key + "," + item.Value;
                        }
                    }
                    genDeviPoint.DynamicPointOrValuePoint = strNumerics;//数值描述
                    genDeviPoint.IsPointSave = Convert.ToInt32(numPoint.PointSaveToDB);
                    genDeviPoint.PointSaveTime = (int)numPoint.PointIntervalTime;
                    genDeviPoint.EditTextCheckType = ValueCheckType.Int;
                    genDeviPoint.SaveThreshold = numPoint.SaveThreshold.ToString();
                    genDeviPoint.Formula = genDeviPoint.SavePointExpression = formatExpression(numPoint.Conversion);
                    genDeviPoint.DevicePointDisplayFormat = numPoint.DataType;//数据类型
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 将输入表达式中的(^, 替换为当前设备的deviceid
        /// </summary>
        /// <param name="strExpression"></param>
        /// <returns></returns>
        private string formatInputExpression(string strExpression, int deviceid)
        {
            // Replaces every "(^," with "(" + deviceid + ","; for example "(^,3)*2" with deviceid
            // 42 becomes "(42,3)*2". Null or empty input is returned unchanged.
            if (!string.IsNullOrEmpty(strExpression))
            {
                strExpression = strExpression.Replace("(^,", ("(" + deviceid + ","));
            }
            return strExpression;
        }

        /// <summary>
        /// 格式化表达式
        /// </summary>
        /// <param name="strExpression"></param>
        /// <returns></returns>
        private string formatExpression(string strExpression)
        {
            // Undoes formatInputExpression for display. GetNeedClassIdAndId reads two numbers from
            // the expression; if the first equals the focused node's Id, every "(<that number>,"
            // becomes "(^,". Example: Id 42 and "(42,3)*2" give "(^,3)*2" when the first number
            // comes back as 42. A first number of -1 is looked for in its uint form,
            // "(4294967295,". Expressions naming another object are left as they are.
            if (m_FocuseTreeNode != null && strExpression != null && strExpression != "")
            {
                int iClassId = 0;
                int iDeviceId = 0;
                UiDevicePointConvertContainer.GetNeedClassIdAndId(strExpression, ref iClassId, ref iDeviceId);
                if (m_FocuseTreeNode.ObjectInfo.Id == iClassId)
                {
                    strExpression = strExpression.Replace("(" + iClassId + ",", "(^,");
                }
                else if (iClassId == -1)
                {
                    strExpression = strExpression.Replace("(" + (uint)iClassId + ",", "(^,");
                }
            }
            return strExpression;
        }

        /// <summary>
        /// 格式化表达式
        /// </summary>
        /// <param name="strExpression"></param>
        /// <returns></returns>
        private string formatExpression(string strExpression, int deviceid)
        {
            // Fills every "(^," with the focused node's Id; without a focused node, or for null or
            // empty text, the expression is returned unchanged.
            if (m_FocuseTreeNode != null && strExpression != null && strExpression != "")
            {
                int iDeviceId = m_FocuseTreeNode.ObjectInfo.Id;
                strExpression = strExpression.Replace("(^,", "(" + iDeviceId + ",");
            }
            return strExpression;
        }


        #endregion
        #region 导出监测点
        /// <summary>
        /// 导出按钮的点击
        /// </summary>
      private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            // isExport stays false when the save dialog is cancelled, the file name is empty or
            // there is no focused node, and in each of these cases the failure message is shown.
            // After a successful export the dialog closes once the message box is dismissed.
            bool isExport = false;
            //先选择保存的路径
            System.Windows.Forms.SaveFileDialog saveFile = new System.Windows.Forms.SaveFileDialog();
            saveFile.Filter = MultiLanguageHelper.GetMultiLanguage("GeneralLoadPointControl.DevicePointFile", this) + "|*.xls";
            if (saveFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (saveFile.FileName != null && saveFile.FileName != "" && m_FocuseTreeNode != null)//设备ID不为空，文件名不能为空
                {
                    DataSet ds = new DataSet();
                    // The grid rows are written as they are, formulas still in placeholder form,
                    // as the single table of the DataSet.
                    DataTable dtAddress = ArrayToDataTable(m_GeneralDevicePointData);
                    ds.Tables.Add(dtAddress);
                    isExport = ExcelHepler.Export(ds, saveFile.FileName);
                }
            }
            if (isExport)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("GeneralLoadPointControl.ExportSuccess", this), (dialogResult) =>
                {
                    this.Close();
                });
            }
            else
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("GeneralLoadPointControl.ExportFailed", this));
            }
        }

        /// <summary>
        /// 将数组转换为datatable
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private DataTable ArrayToDataTable(ObservableCollection<GeneralDevicePoint> data)
        {
            // Columns are added by name only, so each one is a string column; values are assigned
            // by column name, and rows keep the order of data.
            DataTable dt = new DataTable();
            dt.Columns.Add("DeviceClassId");
            dt.Columns.Add("PointIndex");
            dt.Columns.Add("PointClassId");
            dt.Columns.Add("PointName");
            dt.Columns.Add("PointInputOutPut");
            dt.Columns.Add("OpenAndClose0Value");
            dt.Columns.Add("OpenAndClose1Value");
            dt.Columns.Add("OpenAndClosePulseLength");
            dt.Columns.Add("Unit");
            dt.Columns.Add("Formula");
            dt.Columns.Add("DynamicPointOrValuePoint");
            dt.Columns.Add("SaveTime");
            dt.Columns.Add("Accuracy");
            dt.Columns.Add("IsDisplay");
            dt.Columns.Add("IsSave");
            dt.Columns.Add("IsPointSave");
            dt.Columns.Add("PointSaveTime");
            dt.Columns.Add("SaveThreshold");
            dt.Columns.Add("Isless");
            dt.Columns.Add("SavePointExpression");
            dt.Columns.Add("DevicePointDisplayFormat");
            foreach (GeneralDevicePoint item in data)
            {
                DataRow dr = dt.NewRow();
                dr["DeviceClassId"] = item.DeviceClassId;
                dr["PointIndex"] = item.PointIndex;
                dr["PointClassId"] = item.PointClassId;
                dr["PointName"] = item.PointName;
                dr["PointInputOutPut"] = item.PointInputOutPut;
                dr["OpenAndClose0Value"] = item.OpenAndClose0Value;
                dr["OpenAndClose1Value"] = item.OpenAndClose1Value;
                dr["OpenAndClosePulseLength"] = item.OpenAndClosePulseLength;
                dr["Unit"] = item.Unit;
                dr["Formula"] = item.Formula;
                dr["DynamicPointOrValuePoint"] = item.DynamicPointOrValuePoint;
                dr["SaveTime"] = item.SaveTime;
                dr["Accuracy"] = item.Accuracy;
                dr["IsDisplay"] = item.IsDisplay;
                dr["IsSave"] = item.IsSave;
                dr["Isless"] = item.Isless;
                dr["IsPointSave"] = item.IsPointSave;
                dr["PointSaveTime"] = item.PointSaveTime;
                dr["SaveThreshold"] = item.SaveThreshold;
                dr["SavePointExpression"] = item.Threshold;
                dr["DevicePointDisplayFormat"] = item.DevicePointDisplayFormat;
                dt.Rows.Add(dr);
            }
            return dt;
        }
        #endregion

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #region 批量导入

        private void btnAnyImport_Click(object sender, RoutedEventArgs e)
        {
            // Batch import needs rows from a file, then chains three steps: fetch the focused
            // object, ask the server which object keys and subclasses the selection tree should
            // load, and let the user pick the target devices.
            if (m_GeneralDevicePointData == null || m_GeneralDevicePointData.Count == 0)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("GeneralLoadPointControl.SelectExcel", this));
                return;
            }
            UiServerTcpCommunication com = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(m_FocuseTreeNode);
            // Without a communicator the click does nothing and shows no message.
            if (com == null)
                return;
            //获取可导入的设备信息
            loadNameObject(com, nameobject =>
                {
                    // The fetched object is only checked for null; the following request takes the
                    // server number and class id from the focused node.
                    if (nameobject == null)
                        return;
                    //获取消息
                    UiMessageBag msg_GetClassIdByKey =
                        new UiMessageBag(UiMessageArguement.UiMsgArgValue_SecurityCell_GetCellDeleAndSubTypes,
                        com.TopLevelServerNO, (MsgProperty)0, false);
                    msg_GetClassIdByKey.MessageData.Add(m_FocuseTreeNode.ObjectInfo.ServerNO.Value);
                    msg_GetClassIdByKey.MessageData.Add(m_FocuseTreeNode.ObjectInfo.ObjectClassId);
                    msg_GetClassIdByKey.MessageData.Add(true);
                    com.SendMessageBag(msg_GetClassIdByKey, (subcom, responseMsg, requestMsg) =>
                        {
                            if (responseMsg != null && ResultCodeEnumJudgeHelper.IsSucceeded(responseMsg.Head.ErrorCode))
                            {
                                if (responseMsg.MessageData.Count > 0)
                                {
                                    // The first data item lists the object keys and subclass ids
                                    // that become the selection tree's load filters.
                                    List<MjObjectKeyAndSubClassID> listKeyObject = responseMsg.MessageData[0] as List<MjObjectKeyAndSubClassID>;
                                    showSelectNameObjectWin(listKeyObject,subcom);
                                }
                            }
                        });
                });
        }

        /// <summary>
        /// 获取可导入到树上的设备信息
        /// </summary>
        /// <param name="com"></param>
        /// <param name="loadNameObject"></param>
        private void loadNameObject(UiServerTcpCommunication com, Action<UiNameObject> loadNameObject)
        {
            // Fetches the focused object by id and hands the first object of the returned list to
            // loadNameObject. A null response, an empty data list or an empty object list end
            // without calling it.
            UiMessageBag getMsg_GetObjectByID =
                 new UiMessageBag(UiUcMessageCommon.AlarmEditor_GetObjectsByIDs,
                 com.TopLevelServerNO, (MsgProperty)0, false);
            getMsg_GetObjectByID.MessageData.Add((UiObjectSaveMode)(0x00ffffff));
            getMsg_GetObjectByID.MessageData.Add(new List<UiObjectIdentity>() { new UiObjectIdentity(m_FocuseTreeNode.ObjectInfo.ObjectClassId, m_FocuseTreeNode.ObjectInfo.Id) });
            UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(m_FocuseTreeNode).SendMessageBag(getMsg_GetObjectByID, (tcpcom, getResopseObject, getrequestMsg) =>
            {
                if (getResopseObject == null)
                {
                    return;
                }
                if (getResopseObject.MessageData.Count < 1)
                {
                    return;
                }
                List<UiNameObject> deviceList = getResopseObject.MessageData[1] as List<UiNameObject>;

                if (deviceList != null && deviceList.Count > 0)
                {
                    UiNameObject device = deviceList[0] as UiNameObject;
                    if (device != null && loadNameObject != null)
                    {
                        loadNameObject(device);
                    }
                }
            });
        }

        /// <summary>
        /// 弹出批量导入设备点选择设备界面
        /// </summary>
        /// <param name="listKeyObject">支持批量导入的设备类型结合</param>
        /// <param name="com"></param>
        private void showSelectNameObjectWin(List<MjObjectKeyAndSubClassID> listKeyObject,UiServerTcpCommunication com)
        {
            // Opens a multi-select tree from the root of the focused node's tree.
            // FilterForLoadData holds one single-node filter per entry of listKeyObject, and
            // checkbox visibility follows the UiTreeViewNameObject and Error class filters.
            NameObjectSelectDialog uitree = new NameObjectSelectDialog();
            uitree.Header = MultiLanguageHelper.GetMultiLanguage("GeneralLoadPointControl.SelectImportDevice", this);
            uitree.Selector.RootNode = (UiTreeDataNode)m_FocuseTreeNode.Tree.RootNode;
            FilterItem[] filterItems = new FilterItem[listKeyObject.Count];
            for (int i = 0; i < filterItems.Length; i++)
            {
                filterItems[i] = new FilterItem { ClassaID = listKeyObject[i].MjClass.ClassID , Id = listKeyObject[i].MjClass.ID, IsSingleNodeFilter = true };
            }
            uitree.Selector.FilterForLoadData = filterItems;
            uitree.Selector.MultiSelect = true;
            ((CheckboxTreeView)uitree.Selector.MainTreeView).CheckBoxVisibilityFilter = new FilterItem[] {new FilterItem 
                    {
                        ClassaID=(int)UiClassID.UiTreeViewNameObject,IsControlSubs =true },
                        new FilterItem
                        {
                            ClassaID= (int)UiClassID.Error,Enable=false
                        }
                    };
            // A node is valid only if its class derives from UiTreeViewNameObject and not from
            // Error; a null node or one without ObjectInfo is invalid.
            uitree.Selector.ValidateData = (uiTreeDataNode) =>
            {
                bool ret = false;
                if (uiTreeDataNode != null && uiTreeDataNode.ObjectInfo != null)
                {
                    ret = UiNameObject.IsDerivedFrom(uiTreeDataNode.ObjectInfo.ObjectClassId, UiClassID.UiTreeViewNameObject) &&
                        !UiNameObject.IsDerivedFrom(uiTreeDataNode.ObjectInfo.ObjectClassId, UiClassID.Error);
                }
                return ret;
            };
            uitree.ShowDialog((obj, args) =>
                {
                    // On OK, the identities of all selected nodes go to BatchImprotPointWin with
                    // the communicator and the current rows; with nothing selected no window
                    // opens.
                    if (uitree.DialogResult == DialogResult.OK)
                    {
                        IEnumerable<UiTreeDataNode> selectedNodes = uitree.Selector.SelectionTreeDataNode;
                        List<UiTreeDataNode> nodeList = selectedNodes.ToList();
                        List<UiObjectIdentity> lisObjectIds = new List<UiObjectIdentity>();
                        foreach (UiTreeDataNode node in nodeList)
                        {
                            lisObjectIds.Add(new UiObjectIdentity(node.ObjectInfo.ObjectClassId, node.ObjectInfo.Id));
                        }
                        if (lisObjectIds.Count > 0)
                        {
                            BatchImprotPointWin ip = new BatchImprotPointWin(lisObjectIds, com, m_GeneralDevicePointData, false);
                            ip.Header = MultiLanguageHelper.GetMultiLanguage("GeneralLoadPointControl.BatchImportDevicePoint", this);
                            ip.Width = 700;
                            ip.Height = 500;
                            ip.ShowDialog(null, false, false);
                        }
                    }
                }, false, false);
        }

        #endregion

        /// <summary>
        /// 选择文件
        /// </summary>
      private void btnChangeFile_Click(object sender, RoutedEventArgs e)
        {
            // Cleared first, so a cancelled dialog, an unreadable file or rows that fail
            // validation all leave no rows, and both import buttons then ask for a file again.
            m_GeneralDevicePointData = null;
            System.Windows.Forms.OpenFileDialog openFile = new System.Windows.Forms.OpenFileDialog();
            openFile.AddExtension = true;
            openFile.Filter = MultiLanguageHelper.GetMultiLanguage("GeneralLoadPointControl.DevicePointFile", this)+"|*.xls";;
            if (openFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.txtFilePath.Text = openFile.FileName;
                LoadGeneralPointData loadData = new LoadGeneralPointData();
                string strReason;
                // GetExcelPointData returns the rows and a reason text; null or zero rows shows
                // the load error with that reason appended in brackets.
                ObservableCollection<GeneralDevicePoint> pointData = loadData.GetExcelPointData(openFile.FileName, out strReason);
                if (pointData == null || pointData.Count == 0)
                {
                    UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.ExcelLoadError") + "[" + strReason + "]");
                }
                else
                {
                    // Rows that fail loadExcelFileError are dropped after its message is shown;
                    // returning here skips the ItemsSource assignment below.
                    if (!loadExcelFileError(pointData))
                    {
                        return;
                    }
                    m_GeneralDevicePointData = pointData;
                }
            }
            // Binds the grid to the new rows, or to null after a cancel or a load error, which
            // empties it.
            this.DataPresenter1.ItemsSource = m_GeneralDevicePointData;
        }
    }
}
