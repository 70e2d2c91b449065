/*
 * Shows the alarm conditions under the selected tree node in a popup list, loaded from the server
 * through the node's main TCP communicator, and lets the user add, edit and delete them. Init sets
 * up the columns and the selection handler, then reads the machine code and requests the list, but
 * only when a communicator exists. Every reply passes through AddAlarmCondition, which uses
 * m_AlarmConditionList, keyed by condition id, to update a known row or add a new one. Adding and
 * editing both run the same chain: save the condition, attach a linkage holding the chosen alarm
 * class, store the linkage id on the condition, then reload the condition so its row shows the
 * server's copy. Deleting sends one blocking request per selected row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using VCom.Windows;

using WelneTro.Utility.MultiLanguage;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using WelneTro.Tree;

namespace SyvoRo.WorkStation.DeviceManager
{
    ///<summary>
    /// 自定义报警条件列表.xaml 的交互逻辑
    ///</summary>
    public partial class CustomAlarmConditionList : BasePopupDialog  
    {
        /// <summary>
        /// The node must not be null, because Init reads it at once. InitializeComponent runs first
        /// because Init uses the list box and buttons that it creates.
        /// </summary>
        public CustomAlarmConditionList(UiTreeDataNode dataNode)
        {
            this.InitializeComponent();
            m_SelectDataNode = dataNode;
            this.Init();
        }
        /// <summary>
        /// The columns and the selection handler are always set up. Loading happens only when the
        /// node has a main communicator; otherwise the list stays empty and m_MachinceCode stays
        /// null.
        /// </summary>
        public void Init()
        {
            // Column headers are localized through this dialog's text keys.
            string strName = Services.Text.GetText("CustomAlarmConditionList.ConditionName", this);
            string strDesc = Services.Text.GetText("CustomAlarmConditionList.ConditionDesc", this);

            // Each column binds to a path on the row's DataItem and starts at a width of 60.
            AlarmConditionListBox.AddField(strName, "DataItem.Name", 60.0);
            AlarmConditionListBox.AddField(strDesc, "DataItem.Description", 60.0);

            AlarmConditionListBox.SelectedItemsChanged += new EventHandler<EventArgs>(AlarmConditionListBox_SelectedItemsChanged);


            m_Communication = m_SelectDataNode.GetMainCommunicator<UiServerTcpCommunication>();
            if (null != m_Communication)
            {
                // The machine code is read before the list is requested. It is then handed to
                // every CustomAlarmCondition wrapper and to the add and edit dialogs.
                m_MachinceCode = AlarmDataUtility.Singleton.GetMachineCode(m_Communication);
                GetConditionList();
            }
        }


        /// <summary>
        /// Merges one condition from the server into the list. If its Id is already in the cache,
        /// the cached wrapper gets the new object, description and full name, and no row is added.
        /// Otherwise a wrapper is built with the machine code, cached and shown. This is why
        /// reloads after add or edit refresh a row instead of duplicating it.
        /// </summary>
        void AddAlarmCondition(UiAlarmCondition alarmCondition)
        {
            if (this.m_AlarmConditionList.ContainsKey(alarmCondition.Id))
            {
                CustomAlarmCondition customAlarm = m_AlarmConditionList[alarmCondition.Id];
                customAlarm.AlarmCondition = alarmCondition;
                customAlarm.Description = alarmCondition.Description;
                customAlarm.Name = alarmCondition.FullName;
                return;
            }

            CustomAlarmCondition customAlarm2 = new CustomAlarmCondition(m_MachinceCode, alarmCondition);

            this.m_AlarmConditionList.Add(customAlarm2.ID, customAlarm2);
            AlarmConditionListBox.SetItem(customAlarm2, false);
        }

        /// <summary>
        /// Edit works on one condition and Delete works on many. So no selection (or a null
        /// selection) disables both, one row enables both, and, for example, three rows enable only
        /// Delete.
        /// </summary>
        void AlarmConditionListBox_SelectedItemsChanged(object sender, EventArgs e)
        {
            List<object> selectItems = AlarmConditionListBox.SelectedDataItem;
            if (selectItems != null)
            {
                int nCount = selectItems.Count;
                if (nCount == 0)
                {
                    btnDelete.IsEnabled = false;
                    btnEdit.IsEnabled = false;
                }
                else if (nCount == 1)
                {
                    btnEdit.IsEnabled = true;
                    btnDelete.IsEnabled = true;
                }
                else
                {
                    btnEdit.IsEnabled = false;
                    btnDelete.IsEnabled = true;
                }
            }
            else
            {
                btnDelete.IsEnabled = false;
                btnEdit.IsEnabled = false;
            }
        }

        /// <summary>
        /// Sends one of two request shapes, depending on whether the node is an area. For an area
        /// it asks for the area's object parameters and reads the objects from reply index 1. For
        /// any other node it asks for sub-objects of the alarm-condition class, derived classes
        /// included, and reads them from reply index 2. The reply is handled in a callback, so rows
        /// appear later.
        /// </summary>
        void GetConditionList()
        {
            if (m_SelectDataNode.ObjectInfo.ObjectClassId == UiClassID.UiClassID_UiArea)
            {
                UiMessageBag msg = new UiMessageBag(UiMessageXType_Server.UiMessageXType_GetObjectPara, m_SelectDataNode.ServerNO, MsgProperty.None);
                // This branch replaces MessageData with a new list before adding the id and save
                // mode. The other branch adds to the list the bag already has.
                msg.MessageData = new List<object>();
                msg.MessageData.Add(m_SelectDataNode.ObjectInfo.Id);
                msg.MessageData.Add(UiObjectSaveMode.MapByte_1DimDevice_AndAllTag);

                m_Communication.SendMessageBag(msg, delegate(UiServerTcpCommunication comm, UiMessageBag rndMsg, UiMessageBag sndMsg)
                {
                    if (rndMsg != null)
                    {
                        // The count check guards the read of index 1. A shorter reply, a null
                        // reply or an empty list adds nothing.
                        if (rndMsg.MessageData.Count > 1)
                        {
                            List<UiNameObject> list = rndMsg.MessageData[1] as List<UiNameObject>;

                            if (list != null && list.Count > 0)
                            {
                                foreach (UiNameObject item in list)
                                {
                                    // An item is kept only if its class id is exactly the
                                    // alarm-condition id and it also casts to UiAlarmCondition.
                                    if (item.ObjectClassId == UiClassID.UiClassID_UiAlarmCondition)
                                    {
                                        UiAlarmCondition alarmCondition = item as UiAlarmCondition;
                                        if (alarmCondition != null)
                                        {
                                            AddAlarmCondition(alarmCondition);
                                        }
                                    }
                                }
                            }
                        }
                    }
                });
            }
            else
            {
                // Payload order is save mode, then the node's identity, then the class filter.
                UiMessageBag msg = new UiMessageBag(UiMessageXType_Server.UiMessageXType_GetSubObjects, m_SelectDataNode.ServerNO, MsgProperty.None);
                msg.MessageData.Add(UiObjectSaveMode.MapByte_1DimDevice_AndAllTag);
                msg.MessageData.Add(new WelneTro.MessageCommonStruct.UiObjectIdentity(m_SelectDataNode.ObjectInfo.ObjectClassId, m_SelectDataNode.ObjectInfo.Id));
                msg.MessageData.Add(
                    new List<WelneTro.MessageCommonStruct.GetSpecialSubObjectsType>
                    {
                        new WelneTro.MessageCommonStruct.GetSpecialSubObjectsType { ClassID = UiClassID.UiClassID_UiAlarmCondition, IsDerivedClass = true }
                    }
                );

                m_Communication.SendMessageBag(msg, delegate(UiServerTcpCommunication comm, UiMessageBag rndMsg, UiMessageBag sndMsg)
                {
                    if (rndMsg != null)
                    {
                        // Here the object list sits at index 2, so at least three entries are
                        // needed.
                        if (rndMsg.MessageData.Count > 2)
                        {
                            List<UiNameObject> list = rndMsg.MessageData[2] as List<UiNameObject>;

                            if (list != null && list.Count > 0)
                            {
                                foreach (UiNameObject item in list)
                                {
                                    if (item.ObjectClassId == UiClassID.UiClassID_UiAlarmCondition)
                                    {
                                        UiAlarmCondition alarmCondition = item as UiAlarmCondition;
                                        if (alarmCondition != null)
                                        {
                                            AddAlarmCondition(alarmCondition);
                                        }
                                    }
                                }
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Creates a new linkage, or reuses modifyObject when one is given. It then sets a fixed
        /// template id, clears all action packages and condition parameters, and inserts exactly
        /// one parameter holding the alarm class id. Clearing first means a reused object ends up
        /// with only this one parameter.
        /// </summary>
        UiLinkage BuildUiLinkageObject(AddCustomAlarmCondition control, int nAlarnClassID, UiLinkage modifyObject = null)
        {
            UiLinkage linkageObject = null;

            if (modifyObject == null)
            {
                linkageObject = UiNameObject.CreateObject(UiClassID.UiClassID_UiLinkage) as UiLinkage;
            }
            else
            {
                linkageObject = modifyObject;
            }

            linkageObject.LinkageTemplateID = 0x8000000A;
            linkageObject.DeleteAllActPackage();
            linkageObject.DeleteAllConditionParam();

            UiParamInfo[] arrParam = new UiParamInfo[1];

            arrParam[0] = new UiParamInfo();
            // The cast to uint makes a negative id print as its unsigned value. For example, 5
            // gives "5" and -1 gives "4294967295".
            arrParam[0].Param = ((uint)nAlarnClassID).ToString();

            linkageObject.InsertConditionParam(arrParam[0]);

            return linkageObject;
        }



        /// <summary>
        /// Saves a linkage built from the dialog's nAlarmClass. On success the condition's
        /// LinkageIDs is replaced by a set holding only the saved linkage's id, the condition is
        /// sent back with SetObject, and the object is reloaded. A failed save shows the localized
        /// error text and reloads nothing. When no linkage is returned, the object is only
        /// reloaded.
        /// </summary>
        void AddCaptureConditionToObject(AddCustomAlarmCondition control, UiNameObject alarmConditionObject)
        {
            UiLinkage linkage = BuildUiLinkageObject(control, control.nAlarmClass);

            if (linkage != null)
            {
                // The request goes to the condition's own server number, not the selected node's.
                UiMessageBag msg = new UiMessageBag(UiMessageXType_Server.UiMessageXType_SaveObjectPara,
                    alarmConditionObject.ServerNO, MsgProperty.None);
                msg.MessageData.Add(new WelneTro.MessageCommonStruct.UiObjectIdentity(UiClassID.UiClassID_Start, -1));
                msg.MessageData.Add(linkage);

                m_Communication.SendMessageBag(msg, delegate(UiServerTcpCommunication comm, UiMessageBag responseMsg, UiMessageBag requestMsg)
                {
                    if (WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(responseMsg.Head.ErrorCode))
                    {
                        // Reply index 1 holds the saved linkage. Its Id is the value recorded on
                        // the condition.
                        UiLinkage newLinkage = responseMsg.MessageData[1] as UiLinkage;

                        UiAlarmCondition alarmcondition = alarmConditionObject as UiAlarmCondition;

                        if (alarmcondition != null)
                        {
                            HashSet<int> linkageIDs = new HashSet<int>();
                            linkageIDs.Add(newLinkage.Id);
                            // Assigning a new set drops any linkage ids the condition held before.
                            alarmcondition.LinkageIDs = linkageIDs;
                        }

                        UiMessageBag msg2 = new UiMessageBag(UiMessageXType_Server.UiMessageXType_SetObject,
                            alarmConditionObject.ServerNO, MsgProperty.None);

                        // The cast alarmcondition is sent, so the list holds null when the object
                        // passed in is not a UiAlarmCondition.
                        msg2.MessageData.Add(new List<UiNameObject> { (UiNameObject)alarmcondition });

                        // The SetObject reply is not inspected; the object is reloaded whatever
                        // its result.
                        m_Communication.SendMessageBag(msg2, delegate(UiServerTcpCommunication setComm, UiMessageBag setResponseMsg, UiMessageBag setRequestMsg)
                        {
                            GetObjectFromServer(alarmConditionObject);
                        });
                    }
                    else
                    {
                        UiMessageBox.ShowDialog(Services.GetText(responseMsg.Head.ErrorCode));
                    }
                });
            }
            else
            {
                GetObjectFromServer(alarmConditionObject);
            }
        }



        /// <summary>
        /// Builds a fresh condition from the dialog's values and asks the server to build it for
        /// the chosen devices. On success the object at reply index 0 goes through
        /// AddCaptureConditionToObject. The new row therefore appears only after the linkage step
        /// and the reload finish. On failure the error text is shown and nothing is added.
        /// </summary>
        void CreateAlarmCondition(AddCustomAlarmCondition alarmCondition)
        {
            UiAlarmCondition conditionObject = UiNameObject.CreateObject(UiClassID.UiClassID_UiAlarmCondition) as UiAlarmCondition;
            conditionObject.AlarmTemplate = alarmCondition.TemplateID;

            HashSet<int> areaList = new HashSet<int>();
            // The new condition belongs only to the selected node's id.
            areaList.Add(m_SelectDataNode.ObjectInfo.Id);

            conditionObject.Description = alarmCondition.Desc;
            conditionObject.FullName = alarmCondition.FullName;
            conditionObject.AreaIDs = areaList;
            conditionObject.GeneratAlarmClass = alarmCondition.nAlarmTypeID;
            conditionObject.IsEnable = alarmCondition.IsExpressEnable;
            conditionObject.DelayTime = alarmCondition.DelayTime;
            conditionObject.UpgradeTime1to2 = alarmCondition.TimeToImportant;
            conditionObject.UpgradeTime2to3 = alarmCondition.TimeToUrgent;

            // The dialog's parameters are copied in order onto the new object.
            foreach (UiParamInfo param in alarmCondition.ParamInfo)
            {
                conditionObject.InsertConditionParam(param);
            }

            UiMessageBag msg = new UiMessageBag(UiMessageXType_Server.UiMessageXType_BuildAlarmCondition, m_SelectDataNode.ServerNO, MsgProperty.None);
            List<WelneTro.MessageCommonStruct.UiObjectIdentity> objectIDs = new List<WelneTro.MessageCommonStruct.UiObjectIdentity>();

            foreach (int id in alarmCondition.DeviceIds)
            {
                objectIDs.Add(new WelneTro.MessageCommonStruct.UiObjectIdentity(UiClassID.UiClassID_UiDevice, id));
            }
            // Payload order is the device identity list at index 0, then the condition at index 1.
            msg.MessageData.Add(objectIDs);
            msg.MessageData.Add(conditionObject);
            m_Communication.SendMessageBag(msg, delegate(UiServerTcpCommunication comm, UiMessageBag rndMsg, UiMessageBag sndMsg)
            {
                if (!WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode))
                {
                    string strError = Services.Text.GetText(rndMsg.Head.ErrorCode);
                    UiMessageBox.ShowDialog(strError);
                }
                else
                {
                    if (rndMsg.MessageData.Count > 0)
                    {
                        // The reply object is passed on as the condition to link. If index 0 is
                        // not a UiNameObject, the chain stops and no row is added.
                        UiNameObject linkageObject = rndMsg.MessageData[0] as UiNameObject;
                        if (linkageObject != null)
                        {
                            AddCaptureConditionToObject(alarmCondition, linkageObject);
                        }
                    }
                }
            });
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Without a communicator nothing could be sent, so the dialog is not opened.
            if (null == m_Communication)
                return;
            AddCustomAlarmCondition alarmCondition = new AddCustomAlarmCondition(m_SelectDataNode);
            alarmCondition.MachineCode = m_MachinceCode;

            // The callback runs when the dialog window changes state. Only an OK result leads to a
            // create request.
            alarmCondition.ShowDialog(delegate(object senderX, VCom.Windows.UiWindowStateChangedEventArgs eX)
            {
                if (alarmCondition.DialogResult == DialogResult.OK)
                {
                    CreateAlarmCondition(alarmCondition);
                }
            });
        }

        /// <summary>
        /// Requests a single object by class id and id with the full save mode. If the reply
        /// succeeds and the first object at index 1 is a UiAlarmCondition, it goes to
        /// AddAlarmCondition. A failed or empty reply changes nothing and shows no message.
        /// </summary>
        void GetObjectFromServer(UiNameObject nameObject)
        {
            UiMessageBag msg = new UiMessageBag(UiMessageXType_Server.UiMessageXType_GetObject, nameObject.ServerNO, MsgProperty.None);
            // MessageData is replaced with a new list so the save mode sits at index 0 and the
            // identity list at index 1.
            msg.MessageData = new List<object>();
            msg.MessageData.Add(UiObjectSaveMode.MapByte_1DimDevice_AndAllTag);
            List<WelneTro.MessageCommonStruct.UiObjectIdentity> identities = new List<WelneTro.MessageCommonStruct.UiObjectIdentity>();
            identities.Add(new WelneTro.MessageCommonStruct.UiObjectIdentity(nameObject.ObjectClassId, nameObject.Id));
            msg.MessageData.Add(identities);

            m_Communication.SendMessageBag(msg, delegate(UiServerTcpCommunication comm, UiMessageBag rndMsg, UiMessageBag sendMsg)
            {
                if (WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode))
                {
                    if (rndMsg.MessageData.Count > 1)
                    {
                        List<UiNameObject> list = rndMsg.MessageData[1] as List<UiNameObject>;

                        if (list != null && list.Count > 0)
                        {
                            UiAlarmCondition alarmCondition = list[0] as UiAlarmCondition;

                            if (alarmCondition != null)
                            {
                                AddAlarmCondition(alarmCondition);
                            }
                        }
                    }
                }
            });
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Cast is deferred, so the selection is enumerated once when counted and again inside
            // the confirmation callback.
            IEnumerable<CustomAlarmCondition> alarmClassList = AlarmConditionListBox.SelectedDataItem.Cast<CustomAlarmCondition>();

            if (alarmClassList.Count() > 0)
            {
                string title = Services.Text.GetText("CustomAlarmConditionList.RequestDelete", this);
                string message = Services.Text.GetText("CustomAlarmConditionList.SureToDelete", this);

                UiMessageBox.ShowDialog(title, message, UiMessageIcons.Question, UiMessageButtons.OKCancel,
                    delegate(DialogResult dialogResult)
                    {
                        if (dialogResult == DialogResult.OK)
                        {
                            UiMessageBag msg = new UiMessageBag(
                                UiMessageXType_Server.UiMessageXType_DeleteObject,
                                m_SelectDataNode.ServerNO, MsgProperty.None);

                            // One bag is reused for every condition, and its data is cleared
                            // before each identity is added.
                            UiMessageBag rstMsg = null;
                            foreach (CustomAlarmCondition alarmCondition in alarmClassList)
                            {
                                msg.MessageData.Clear();
                                WelneTro.MessageCommonStruct.UiObjectIdentity ident
                                    = new WelneTro.MessageCommonStruct.UiObjectIdentity(UiClassID.UiClassID_UiAlarmCondition, alarmCondition.ID);

                                msg.MessageData.Add(ident);

                                // Each delete waits for its reply before the next is sent, so
                                // failures are reported in selection order.
                                rstMsg = m_Communication.SendMessageBagWait(msg);
                                if (!WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(rstMsg.Head.ErrorCode))
                                {
                                    string title2 = Services.Text.GetText("CustomAlarmConditionList.DeleteFail", this);
                                    // The localized DeleteFail text is used as a format string
                                    // with the condition's name as its first argument, and the
                                    // server's error text is appended.
                                    string showInfo = string.Format(title2, alarmCondition.Name) +
                                        Services.GetText(rstMsg.Head.ErrorCode);

                                    UiMessageBox.ShowDialog(showInfo);
                                    // Stops at the first failure. Rows already deleted stay
                                    // removed, and the rest stay in the list.
                                    break;
                                }
                                AlarmConditionListBox.DeleteItem(alarmCondition);
                            }
                        }
                    }
                    );
            }
        }

        /// <summary>
        /// Edits the first selected condition, since Edit is enabled only for a single selection.
        /// Wrappers without an AlarmCondition are skipped. On OK the wrapper's own UiAlarmCondition
        /// is changed in place before the request is sent, so the local object holds the new values
        /// whatever the server answers.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            IEnumerable<CustomAlarmCondition> alarmClassList = AlarmConditionListBox.SelectedDataItem.Cast<CustomAlarmCondition>();
            if (alarmClassList != null)
            {
                if (alarmClassList.Count() > 0)
                {
                    CustomAlarmCondition conditionModel = alarmClassList.ElementAt(0);
                    if (conditionModel.AlarmCondition == null)
                        return;

                    AddCustomAlarmCondition alarmCondition = new AddCustomAlarmCondition(conditionModel.AlarmCondition, m_SelectDataNode);
                    alarmCondition.MachineCode = m_MachinceCode;
                    alarmCondition.ShowDialog(delegate(object senderX, VCom.Windows.UiWindowStateChangedEventArgs eX)
                    {
                        if (alarmCondition.DialogResult == DialogResult.OK)
                        {
                            UiAlarmCondition conditionObject = conditionModel.AlarmCondition;
                            // The wrapper's ID is written back so the set request targets the
                            // existing condition.
                            conditionObject.Id = conditionModel.ID;
                            conditionObject.AreaIDs = conditionModel.AlarmCondition.AreaIDs;
                            conditionObject.AlarmTemplate = alarmCondition.TemplateID;
                            conditionObject.Description = alarmCondition.Desc;
                            conditionObject.FullName = alarmCondition.FullName;
                            conditionObject.IsEnable = alarmCondition.IsExpressEnable;
                            conditionObject.DelayTime = alarmCondition.DelayTime;
                            conditionObject.UpgradeTime1to2 = alarmCondition.TimeToImportant;
                            conditionObject.UpgradeTime2to3 = alarmCondition.TimeToUrgent;
                            conditionObject.GeneratAlarmClass = alarmCondition.nAlarmTypeID;

                            // Old parameters are removed first; otherwise the dialog's parameters
                            // would be added next to them.
                            conditionObject.DeleteAllConditionParam();
                            foreach (UiParamInfo param in alarmCondition.ParamInfo)
                            {
                                conditionObject.InsertConditionParam(param);
                            }


                            List<WelneTro.MessageCommonStruct.UiObjectIdentity> objectIDs = new List<WelneTro.MessageCommonStruct.UiObjectIdentity>();

                            foreach (int id in alarmCondition.DeviceIds)
                            {
                                objectIDs.Add(new WelneTro.MessageCommonStruct.UiObjectIdentity(UiClassID.UiClassID_UiDevice, id));
                            }

                            // Linkage ids are cleared before saving. AddCaptureConditionToObject
                            // stores the new linkage id after the save succeeds.
                            conditionObject.LinkageIDs = new  HashSet<int>();

                            // Uses the same payload layout as the build request: device identities
                            // first, then the condition.
                            UiMessageBag msg = new UiMessageBag(UiMessageXType_Server.UiMessageXType_SetAlarmCondition, m_SelectDataNode.ServerNO, MsgProperty.None);
                            msg.MessageData.Add(objectIDs);
                            msg.MessageData.Add(conditionObject);

                            m_Communication.SendMessageBag(msg, delegate(UiServerTcpCommunication comm, UiMessageBag rndMsg, UiMessageBag sndMsg)
                            {
                                if (WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode))
                                {
                                    // A success reply with no data ends the edit with no linkage
                                    // step and no reload.
                                    if (rndMsg.MessageData.Count > 0)
                                    {
                                        UiNameObject nameObject = rndMsg.MessageData[0] as UiNameObject;
                                        // The reply's object is linked to the chosen alarm class
                                        // and reloaded so the row shows the server's saved values.
                                        AddCaptureConditionToObject(alarmCondition, nameObject);
                                    }
                                }
                                else if (!WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode))
                                {
                                    // Shows the server's localized error text. The in-place
                                    // changes made above stay on the local object.
                                    UiMessageBox.ShowDialog(Services.GetText(rndMsg.Head.ErrorCode));
                                }
                            });
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Only closes with OK; changes have already been sent by the add, edit and delete
        /// handlers.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Only closes with Cancel; requests already sent are not undone.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Supplies the server number, object id and communicator for every request built in this
        /// dialog.
        /// </summary>
        WelneTro.Tree.UiTreeDataNode m_SelectDataNode;

        /// <summary>
        /// Cache of shown conditions keyed by id, which lets reloads update existing rows instead
        /// of adding duplicates.
        /// </summary>
        Dictionary<int, CustomAlarmCondition> m_AlarmConditionList = new Dictionary<int, CustomAlarmCondition>();

        /// <summary>
        /// Stays null when the node has no main communicator; Add then does nothing.
        /// </summary>
        WelneTro.UiMessage.UiServerTcpCommunication m_Communication = null;

        /// <summary>
        /// Set once in Init and passed to wrappers and dialogs; null if no communicator was found.
        /// </summary>
        string m_MachinceCode = null;
    }
}
