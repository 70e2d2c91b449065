/*
 * Creates or edits a custom linkage, made of a condition on one point of the current device and an
 * action that writes an output value to a point that may be on another device. The constructor
 * takes the device's tree node and an optional existing linkage. When a linkage is given,
 * LoadEditLinkageParam copies its four condition params and its first action package into fields,
 * then queries each point through GetDevicePoint to fill the display paths and editor formats. The
 * two select buttons open SelectDevicePointDialog, each one excluding the point already chosen on
 * the other side, and store the chosen indexes and ids in shared fields. btnOK_Click checks the
 * input, rebuilds the conditions and one action package from those fields, and sends an add or
 * update request. The dialog closes with OK only when the server reports success.
 */
using System;
using System.Windows;
using VCom.Windows;
using WelneTro.UiObject;
using WelneTro.Tree;
using WelneTro.UiMessage;
using System.Collections.Generic;
using VCom.Windows.Common;
using WelneTro.MessageCommonStruct;
using WelneTro.Utility.MultiLanguage;
using System.Windows.Controls;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// EditCustomLinkageDialog.xaml 的交互逻辑
    /// </summary>
    public partial class EditCustomLinkageDialog : BasePopupDialog
    {
        #region 构造方法及属性

        /// <summary>
        /// Display text of the condition point, built as node FullPath + "/" + point FullName.
        /// btnOK_Click never reads it and uses m_SourceDevicePointIndex instead.
        /// </summary>
        public static readonly DependencyProperty SourceDevicePointProperty = DependencyProperty.Register("SourceDevicePoint", typeof(string), typeof(EditCustomLinkageDialog), new UIPropertyMetadata(""));

        public string SourceDevicePoint
        {
            get { return (string)GetValue(SourceDevicePointProperty); }
            set { SetValue(SourceDevicePointProperty, value); }
        }

        /// <summary>
        /// Display text of the output point, built the same way as SourceDevicePoint. btnOK_Click
        /// uses m_DescDeviceId and m_DescDevicePointIndex, not this text.
        /// </summary>
        public static readonly DependencyProperty DescDevicePointProperty = DependencyProperty.Register("DescDevicePoint", typeof(string), typeof(EditCustomLinkageDialog), new UIPropertyMetadata(""));

        public string DescDevicePoint
        {
            get { return (string)GetValue(DescDevicePointProperty); }
            set { SetValue(DescDevicePointProperty, value); }
        }

        /// <summary>
        /// Device whose id is stored as condition param 0. While it is null, both select buttons
        /// and OK do nothing.
        /// </summary>
        private WelneTro.Tree.UiTreeDataNode m_DeviceDataNode = null;
        /// <summary>
        /// Communicator taken from the device node. It carries the point queries, the selection
        /// dialogs and the add or update requests.
        /// </summary>
        private WelneTro.UiMessage.UiServerTcpCommunication m_Communication = null;
        /// <summary>
        /// Index of the condition point. -1 means none is chosen, and OK in add mode rejects that.
        /// </summary>
        private int m_SourceDevicePointIndex = -1;
        /// <summary>
        /// Null means add mode. In add mode it is set when CreateObject succeeds and reset to null
        /// when the server rejects the add.
        /// </summary>
        private WelneTro.UiObject.UiLinkage m_EditLinkage = null;
        /// <summary>
        /// Class id of the output device, as returned by the selection dialog.
        /// </summary>
        private WelneTro.UiObject.UiClassID m_DescDeviceClassId = WelneTro.UiObject.UiClassID.None;
        /// <summary>
        /// Index of the output point. -1 means none is chosen.
        /// </summary>
        private int m_DescDevicePointIndex = -1;
        private WelneTro.UiObject.UiDevicePoint m_DescDevicePoint = null;
        /// <summary>
        /// Id of the output device. 0 means none, and selection only accepts ids greater than 0.
        /// </summary>
        private int m_DescDeviceId = 0;

        /// <summary>
        /// InitializeComponent must run before LoadEditLinkageParam because loading writes into the
        /// named controls. The header starts as the add text and is replaced with the edit text
        /// when a linkage is passed.
        /// </summary>
        public EditCustomLinkageDialog(WelneTro.Tree.UiTreeDataNode dataNode, WelneTro.UiObject.UiLinkage editLinkage = null)
        {
            this.InitializeComponent();
            if (dataNode != null)
            {
                m_DeviceDataNode = dataNode;
                // Resolved only when a node is given. Without a node, both select buttons and OK
                // return early.
                m_Communication = WelneTro.Tree.UiTreeNodeHelper.GetMainCommunicator<WelneTro.UiMessage.UiServerTcpCommunication>(dataNode);
            }
            
            m_EditLinkage = editLinkage;
            this.Header = "添加自定义联动";
            if (editLinkage != null)
            {
                this.Header = "编辑自定义联动";
                LoadEditLinkageParam(editLinkage);
            }
        }

        #endregion

        #region 页面事件

        /// <summary>
        /// Offers only analog, digital and status points. Unlike the source picker, it passes true
        /// as the last argument and also accepts points on other devices.
        /// </summary>
        private void btnDescDevicePointSelect_Click(object sender, RoutedEventArgs e)
        {
            if (m_Communication == null ||
                m_DeviceDataNode == null)
            {
                return;
            }
            List<UiClassID> objClassIDList = new List<UiClassID>();
            objClassIDList.Add(UiClassID.AnalogPoint);
            objClassIDList.Add(UiClassID.DigitalPoint);
            objClassIDList.Add(UiClassID.StatusPoint);

            Dictionary<int, List<int>> exculdes = null;
            // Excludes the condition point so it cannot also be the output. Example: condition
            // index 3 on device 12 gives the exclusion map {12: [3]}.
            if(m_SourceDevicePointIndex >= 0)
            {
                exculdes = new Dictionary<int, List<int>>();
                List<int> indexes = new List<int>();
                indexes.Add(m_SourceDevicePointIndex);
                exculdes.Add(m_DeviceDataNode.ObjectInfo.Id, indexes);
            }
            SelectDevicePointDialog dialog = new SelectDevicePointDialog(m_Communication,
                m_DeviceDataNode.ObjectInfo.Id,
                m_DeviceDataNode.ObjectInfo.ObjectClassId,
                objClassIDList,
                exculdes,
                true);
            dialog.ShowDialog((object obj , UiWindowStateChangedEventArgs args) => 
            {
                // SelectedDeviceId must be greater than 0 because 0 means no output device
                // elsewhere in the dialog.
                if(dialog.DialogResult == DialogResult.OK &&
                    dialog.SelectedDevicePoint != null &&
                    dialog.SelectedDeviceId > 0)
                {
                    // The node is found by top-level server node id, class and id to build the
                    // display path. If it is not found, nothing is stored, so that pick is
                    // silently dropped.
                    UiTreeDataNode node = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetNode(
                        m_Communication.TopLevelServerNodeID,
                        dialog.SelectedDeviceClassId,
                        dialog.SelectedDeviceId);
                    if(node != null)
                    {
                        DescDevicePoint = node.FullPath + "/" + dialog.SelectedDevicePoint.FullName;
                        m_DescDevicePointIndex = dialog.SelectedDevicePoint.Index;
                        m_DescDeviceClassId = dialog.SelectedDeviceClassId;
                        m_DescDeviceId = dialog.SelectedDeviceId;
                        // Switches the output editor to the number type of the chosen point.
                        SetInputFormat(dialog.SelectedDevicePoint, txtOutputValue);
                    }
                }
            });
        }

        /// <summary>
        /// Picks the condition point. The path is always built from m_DeviceDataNode and
        /// SelectedDeviceId is never read, so the condition point is treated as belonging to the
        /// current device.
        /// </summary>
        private void btnSourceDevicePointSelect_Click(object sender, RoutedEventArgs e)
        {
            if (m_Communication == null ||
                m_DeviceDataNode == null)
            {
                return;
            }
            List<UiClassID> objClassIDList = new List<UiClassID>();
            objClassIDList.Add(UiClassID.AnalogPoint);
            objClassIDList.Add(UiClassID.DigitalPoint);
            objClassIDList.Add(UiClassID.StatusPoint);

            Dictionary<int, List<int>> exculdes = null;
            // Excludes the output point only once both its index and its device id are set.
            if (m_DescDevicePointIndex >= 0 && m_DescDeviceId > 0)
            {
                exculdes = new Dictionary<int, List<int>>();
                List<int> indexes = new List<int>();
                indexes.Add(m_DescDevicePointIndex);
                exculdes.Add(m_DescDeviceId, indexes);
            }
            SelectDevicePointDialog dialog = new SelectDevicePointDialog(m_Communication,
                m_DeviceDataNode.ObjectInfo.Id,
                m_DeviceDataNode.ObjectInfo.ObjectClassId,
                objClassIDList,
                exculdes,
                false);
            dialog.ShowDialog((object obj, UiWindowStateChangedEventArgs args) => 
            {
                if (dialog.DialogResult == DialogResult.OK &&
                    dialog.SelectedDevicePoint != null)
                {
                    SourceDevicePoint = m_DeviceDataNode.FullPath + "/" + dialog.SelectedDevicePoint.FullName;
                    m_SourceDevicePointIndex = dialog.SelectedDevicePoint.Index;
                    SetInputFormat(dialog.SelectedDevicePoint, txtComparePointValue);
                }
            });
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Only the name is trimmed. The compare and output values are checked as typed.
            if(string.IsNullOrEmpty(txtLinkageName.Text.Trim()))
            {
                UiMessageBox.ShowDialog("请输入自定义联动的名称!");
                return;
            }
            if (string.IsNullOrEmpty(txtComparePointValue.Text))
            {
                UiMessageBox.ShowDialog("请输入设备点比较的数值!");
                return;
            }
            if (string.IsNullOrEmpty(txtOutputValue.Text))
            {
                UiMessageBox.ShowDialog("请输入设备点输出数值!");
                return;
            }
            if (m_DeviceDataNode == null)
            {
                return;
            }
            // Rejects a condition and an action on the same point. Example: output device 12,
            // index 3, against current device 12 with condition index 3 is refused.
            if (m_DescDeviceId == m_DeviceDataNode.ObjectInfo.Id &&
                m_SourceDevicePointIndex == m_DescDevicePointIndex)
            {
                UiMessageBox.ShowDialog("触发条件与联动动作的设备点不能相同!");
                return;
            }
            // Add mode requires both indexes to be chosen. Edit mode relies on the values
            // LoadEditLinkageParam restored.
            if(m_EditLinkage == null)   //添加
            {
                if (m_SourceDevicePointIndex < 0)
                {
                    UiMessageBox.ShowDialog("请选择比较的设备点!");
                    return;
                }
                if (m_DescDevicePointIndex < 0)
                {
                    UiMessageBox.ShowDialog("请选择输出的设备点!");
                    return;
                }
                m_EditLinkage = UiNameObject.CreateObject(WelneTro.UiObject.UiClassID.CustomerLinkage)as UiLinkage;
                if(m_EditLinkage != null)
                {
                    m_EditLinkage.FullName = txtLinkageName.Text.Trim();
                    m_EditLinkage.Description = txtLinkageDescription.Text.Trim();
                    // The template id depends on whether the device class derives from Loop or
                    // from Device. If it derives from neither, the template id is left at its
                    // default.
                    if(UiNameObject.IsDerivedFrom(m_DeviceDataNode.ObjectInfo.ObjectClassId, UiClassID.Loop))
                    {
                        m_EditLinkage.LinkageTemplateID = 0x80000200u;
                    }
                    else if (UiNameObject.IsDerivedFrom(m_DeviceDataNode.ObjectInfo.ObjectClassId, UiClassID.Device))
                    {
                        m_EditLinkage.LinkageTemplateID = 0x80000201u;
                    }
                    //联动条件
                    m_EditLinkage.InsertConditionParam(new UiParamInfo() { Param = m_DeviceDataNode.ObjectInfo.Id.ToString() });
                    m_EditLinkage.InsertConditionParam(new UiParamInfo() { Param = m_SourceDevicePointIndex.ToString() });
                    m_EditLinkage.InsertConditionParam(new UiParamInfo() { Param = cmbCondition.Text });
                    m_EditLinkage.InsertConditionParam(new UiParamInfo() { Param = txtComparePointValue.Value });
                    //联动动作
                    UiActPackage actPackage = new UiActPackage();
                    UiActItem actItem = new UiActItem();
                    actItem.IsExecute = true;
                    actItem.DeviceID = (uint)m_DescDeviceId;
                    // Slot 0 holds the output point index and slot 1 the output value.
                    // LoadEditLinkageParam reads pars[0] and pars[1] with the same meaning.
                    UiActParam[] actParam = new UiActParam[2];
                    var temp = new UiParamInfo() { Param = m_DescDevicePointIndex.ToString() };
                    var addList = new List<UiParamInfo>();
                    addList.Add(temp);
                    actParam[0].ParamList = addList.ToArray();
                    temp = new UiParamInfo() { Param = txtOutputValue.Value };
                    addList = new List<UiParamInfo>();
                    addList.Add(temp);
                    actParam[1].ParamList = addList.ToArray();
                    actItem.SetParamItems(actParam);
                    actPackage.SetActItems(new UiActItem[] { actItem });
                    m_EditLinkage.InsertActPackage(actPackage);
                    // Registers the linkage under the current device's class and id. The dialog
                    // closes only from the asynchronous callback, when the server reports success.
                    UiNameObjectManager.Single.AddNameObject(m_Communication,
                        m_DeviceDataNode.ObjectInfo.ObjectClassId,
                        m_DeviceDataNode.ObjectInfo.Id,
                        m_EditLinkage,
                        (ResponseError errorCode) =>
                        {
                            if (ResultCodeEnumJudgeHelper.IsSucceeded(errorCode))
                            {
                                this.DialogResult = DialogResult.OK;
                            }
                            else
                            {
                                // Clearing the object keeps the dialog in add mode, so the next OK
                                // builds a new linkage instead of sending an update for one that
                                // was never stored.
                                m_EditLinkage = null;
                                UiMessageBox.ShowDialog("添加失败，原因：" + WelneTro.Utility.MultiLanguage.Services.GetText(errorCode), (dialogResult) =>
                                {
                                });
                            }
                        });                                 
                }
            }
            else                        //编辑
            {
                m_EditLinkage.FullName = txtLinkageName.Text.Trim();
                m_EditLinkage.Description = txtLinkageDescription.Text.Trim();

                // Edit mode replaces all conditions and action packages instead of patching them,
                // so the saved layout matches what the add path builds.
                m_EditLinkage.DeleteAllConditionParam();
                m_EditLinkage.DeleteAllActPackage();
                //联动条件
                m_EditLinkage.InsertConditionParam(new UiParamInfo() { Param = m_DeviceDataNode.ObjectInfo.Id.ToString() });
                m_EditLinkage.InsertConditionParam(new UiParamInfo() { Param = m_SourceDevicePointIndex.ToString() });
                m_EditLinkage.InsertConditionParam(new UiParamInfo() { Param = cmbCondition.Text });
                m_EditLinkage.InsertConditionParam(new UiParamInfo() { Param = txtComparePointValue.Value });
                //联动动作
                UiActPackage actPackage = new UiActPackage();
                UiActItem actItem = new UiActItem();
                actItem.IsExecute = true;
                actItem.DeviceID = (uint)m_DescDeviceId;
                UiActParam[] actParam = new UiActParam[2];
                var temp = new UiParamInfo() { Param = m_DescDevicePointIndex.ToString() };
                var addList = new List<UiParamInfo>();
                addList.Add(temp);
                actParam[0].ParamList = addList.ToArray();
                temp = new UiParamInfo() { Param = txtOutputValue.Value };
                addList = new List<UiParamInfo>();
                addList.Add(temp);
                actParam[1].ParamList = addList.ToArray();
                actItem.SetParamItems(actParam);
                actPackage.SetActItems(new UiActItem[] { actItem });
                m_EditLinkage.InsertActPackage(actPackage);
                // If the update fails, m_EditLinkage keeps its local changes. Pressing OK again
                // rebuilds its params from the current fields.
                UiNameObjectManager.Single.UpdateNameObject(m_Communication,
                    m_EditLinkage,
                    (ResponseError errorCode) =>
                    {
                        if(ResultCodeEnumJudgeHelper.IsSucceeded(errorCode))
                        {
                            this.DialogResult = DialogResult.OK;
                        }
                        else
                        {
                            UiMessageBox.ShowDialog("修改失败，原因：" + WelneTro.Utility.MultiLanguage.Services.GetText(errorCode), (dialogResult) =>
                            {
                            });
                        }
                    });
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without sending anything to the server.
            this.DialogResult = DialogResult.Cancel;
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// Fills the controls and fields from an existing linkage. Any param that is missing keeps
        /// its default: "&gt;" for the operator and empty text for the values. Convert.ToInt32
        /// throws FormatException if a stored id or index is not numeric.
        /// </summary>
        private void LoadEditLinkageParam(WelneTro.UiObject.UiLinkage link)
        {
            if (link != null)
            {
                this.txtLinkageName.Text = link.FullName;
                this.txtLinkageDescription.Text = link.Description;
                int sourceDeviceId = 0;
                string condition = ">";
                string desc = "";
                string output = "";

                UiParamInfo paramInfo;
                if (link.GetConditionParam(0, out paramInfo))
                {
                    sourceDeviceId = Convert.ToInt32(paramInfo.Param);
                }
                if (link.GetConditionParam(1, out paramInfo))
                {
                    m_SourceDevicePointIndex = Convert.ToInt32(paramInfo.Param);
                }
                if (link.GetConditionParam(2, out paramInfo))
                {
                    condition = paramInfo.Param;
                }
                if (link.GetConditionParam(3, out paramInfo))
                {
                    desc = paramInfo.Param;
                }
                // Only the first action of the first package is read, mirroring the single package
                // and single item that btnOK_Click writes.
                UiActPackage[] packareg = link.GetActPackageCollection();
                if (packareg != null && packareg.Length > 0)
                {
                    UiActItem[] items = packareg[0].GetActItems();
                    if (items != null && items.Length > 0)
                    {
                        m_DescDeviceId = (int)items[0].DeviceID;
                        UiActParam[] pars = items[0].GetParamItems();
                        // Both action params must be present. Otherwise the output index stays -1
                        // and the output value stays empty.
                        if (pars != null && pars.Length > 1)
                        {
                            if (pars[0].ParamList != null && pars[0].ParamList.Length > 0)
                            {
                                m_DescDevicePointIndex = Convert.ToInt32(pars[0].ParamList[0].Param);
                            }
                            if (pars[1].ParamList != null && pars[1].ParamList.Length > 0)
                            {
                                output = pars[1].ParamList[0].Param;
                            }
                        }
                    }
                }
                // Point lookups reply asynchronously. The plain text fields below are set at once,
                // while the display paths and editor formats are applied later when each reply
                // arrives.
                if (sourceDeviceId > 0)
                {
                    // The device node is looked up again by id, so a condition device that is not
                    // in the tree leaves SourceDevicePoint empty.
                    UiTreeDataNode sourceDeviceNode = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetDeviceNode(m_Communication.TopLevelServerNodeID, sourceDeviceId);
                    if (sourceDeviceNode != null)
                    {
                        GetDevicePoint(sourceDeviceNode.ObjectInfo.Id, m_SourceDevicePointIndex, (UiNameObject obj) =>
                        {
                            if(obj != null)
                            {
                                SourceDevicePoint = sourceDeviceNode.FullPath + "/" + obj.FullName;
                                SetInputFormat(obj, txtComparePointValue);
                            }
                        });
                        
                    }
                }
                // Sets the operator by its text, the same text that btnOK_Click stores from
                // cmbCondition.Text.
                this.cmbCondition.Text = condition;
                this.txtComparePointValue.Text = desc;
                // The output point is resolved the same way as the condition point. Its format is
                // applied to txtOutputValue when the reply comes back.
                if (m_DescDeviceId > 0)
                {
                    UiTreeDataNode descDeviceNode = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetDeviceNode(m_Communication.TopLevelServerNodeID, m_DescDeviceId);
                    if (descDeviceNode != null)
                    {
                        GetDevicePoint(descDeviceNode.ObjectInfo.Id, m_DescDevicePointIndex, (UiNameObject obj) =>
                        {
                            if (obj != null)
                            {
                                DescDevicePoint = descDeviceNode.FullPath + "/" + obj.FullName;
                                SetInputFormat(obj, txtOutputValue);
                            }
                        });
                    }
                }
                this.txtOutputValue.Text = output;
            }
        }

        /// <summary>
        /// An analog point sets the editor to Double, with precision taken from Format when Format
        /// parses as an integer. For example, "2" gives 2 decimals, and a non-numeric Format keeps
        /// the current precision. Any other point type sets Integer_Plus.
        /// </summary>
        private void SetInputFormat(UiNameObject obj, VCom.Windows.Controls.Editor.ValueEditor editor)
        {
            if (UiNameObject.IsDerivedFrom(obj.ObjectClassId, UiClassID.AnalogPoint))
            {
                editor.CheckType = VCom.Windows.Controls.Editor.ValueCheckType.Double;
                UiAnalogPoint ap = obj as UiAnalogPoint;
                if (ap != null)
                {
                    int point = 0;
                    if (int.TryParse(ap.Format, out point))
                    {
                        editor.Precision = point;
                    }
                }
            }
            else
            {
                editor.CheckType = VCom.Windows.Controls.Editor.ValueCheckType.Integer_Plus;
            }
        }

        /// <summary>
        /// Asks the server for one point by device id and index, requesting all fields. The
        /// callback gets the first returned object, or null when the reply is an error or empty.
        /// </summary>
        private void GetDevicePoint(int deviceId, int devicePointIndex, Action<UiNameObject> action)
        {
            UiMessageBag mb = new UiMessageBag(UiMessageType.GetSinglePointRequest,
                m_Communication.TopLevelServerNO);
            mb.MessageData.Add(deviceId);
            mb.MessageData.Add(devicePointIndex);
            mb.MessageData.Add(UiObjectSaveMode.All);
            m_Communication.SendMessageBag(mb, (commu, rndMsg, sndMsg) =>
            {
                UiNameObject obj = null;
                if(ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode) &&
                    rndMsg.MessageData.Count > 0)
                {
                    obj = rndMsg.MessageData[0] as UiNameObject;
                }
                // The action is called even when the result is null, so callers must check for
                // null themselves, as both callers in LoadEditLinkageParam do.
                if(action != null)
                {
                    action(obj);
                }
            });
        }

        #endregion
    }
}
