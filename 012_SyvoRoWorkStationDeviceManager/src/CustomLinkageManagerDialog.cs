/*
 * Popup dialog that lists the custom linkages belonging to one device tree node and lets the user
 * add, edit and delete them. GetAllLinkage fills the list once at start-up with the node's child
 * linkages whose template ID matches the node's kind. After that, the list is kept current only by
 * server indications arriving on the shared communicator. A create indication adds a matching
 * linkage, and a modify indication refreshes an entry already shown. Add and edit only open
 * EditCustomLinkageDialog, so their results reach the list through those indications. Delete
 * removes the selected linkages one at a time, each request waiting for the previous reply. The
 * message subscription made in the constructor is removed when the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WelneTro;
using WelneTro.MessageCommonStruct;
using WelneTro.Tree;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using VCom.Windows;
using VCom.Windows.Common;
using WelneTro.Common;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// CustomLinkageManagerDialog.xaml 的交互逻辑
    /// </summary>
    public partial class CustomLinkageManagerDialog : BasePopupDialog
    {
        /// <summary>
        /// Communicator shared with the rest of the workstation; it is used for every object
        /// request, and its MessageBagReceived event drives the list updates.
        /// </summary>
        private UiServerTcpCommunication m_Communication;
        /// <summary>
        /// Device node whose linkages are shown; its class decides the template ID used for
        /// filtering, and its class and id are used to query child linkages.
        /// </summary>
        private UiTreeDataNode m_DeviceDataNode;
        /// <summary> 
        /// 构造函数 
        /// </summary> 
        /// <param name="communication">通信对象</param>
        /// <param name="node">设备树节点</param>
        public CustomLinkageManagerDialog(UiServerTcpCommunication communication, UiTreeDataNode node)
        {
            InitializeComponent();
            this.Header = "管理自定义联动";
            m_Communication = communication;
            // Subscribed before Init, so indications that arrive while the initial child query is
            // still pending are also handled.
            this.m_Communication.MessageBagReceived += new EventHandler<MessageBagEventArgs>(m_Communication_MessageBagReceived);
            // Closing is hooked so the MessageBagReceived handler is detached; otherwise the
            // communicator would keep calling into this closed dialog.
            this.Closing += new System.ComponentModel.CancelEventHandler(CustomLinkageManagerDialog_Closing);
            m_DeviceDataNode = node;
            Init();
        }

        /// <summary>
        /// Removing a newly built delegate with the same target and method detaches the handler
        /// added in the constructor.
        /// </summary>
        void CustomLinkageManagerDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.m_Communication.MessageBagReceived -= new EventHandler<MessageBagEventArgs>(m_Communication_MessageBagReceived);
        }

        /// <summary>
        /// Handles server indications for the whole communicator, so it filters by command and
        /// object before it touches the list. Messages with a null MessageBag are ignored.
        /// </summary>
        void m_Communication_MessageBagReceived(object sender, MessageBagEventArgs e)
        {
            if (e.MessageBag != null)
            {
                switch (e.MessageBag.Head.CommandID)
                {
                    // A newly created object is shown only if it is a linkage, uses this device
                    // kind's template ID, and is actually a child of m_DeviceDataNode. Three
                    // asynchronous lookups are chained to check this.
                    case CommandTypeEnum.CMD_IndicationCreateObjectsComplete:
                        {
                            // For this command the created object's identity is read from
                            // MessageData[1]; anything that is not a UiNameObject is ignored.
                            UiNameObject obj = e.MessageBag.MessageData[1] as UiNameObject;
                            if (obj != null)
                            {
                                if (UiNameObject.IsDerivedFrom(obj.ObjectClassId, UiClassID.UCLSID_LINKAGE))
                                {
                                    // Fetches the full object, because the indication carries only
                                    // identity and class. LinkageTemplateID is needed for the next
                                    // check.
                                    UiNameObjectManager.Single.GetNameObject((e as CommunicationEventArgs).Communication, obj.Id, obj.ObjectClassId,
                                        (UiNameObject newObj) =>
                                        {
                                            if (newObj != null)
                                            {
                                                UiLinkage uiLinkage = newObj as UiLinkage;
                                                // The same template choice as in GetAllLinkage:
                                                // non-block devices use 0x80000201, and nodes
                                                // derived from UCLSID_DDC_BLOCK_BASE use 0x80000200.
                                                // Both places must stay in step, or created linkages
                                                // and the initial list would disagree.
                                                uint templateID = 0x80000201;
                                                if (UiNameObject.IsDerivedFrom(m_DeviceDataNode.ObjectInfo.ObjectClassId, UiClassID.UCLSID_DDC_BLOCK_BASE))
                                                {
                                                    templateID = 0x80000200;
                                                }
                                                if (uiLinkage != null && uiLinkage.LinkageTemplateID == templateID)
                                                {
                                                    // Re-queries the node's child linkages, so that
                                                    // linkages created for other devices with the same
                                                    // template are not added here.
                                                    UiNameObjectManager.Single.GetChildNameObject(m_Communication, m_DeviceDataNode.ObjectInfo.ObjectClassId, m_DeviceDataNode.ObjectInfo.Id, UiClassID.UCLSID_LINKAGE,
                                                        (List<UiNameObject> linkageList) =>
                                                        {
                                                            // Membership is decided by Id alone. For example, a
                                                            // new linkage with Id 42 is added only if some
                                                            // returned child also has Id 42.
                                                            if (linkageList != null && linkageList.Any(child => child != null && child.Id == uiLinkage.Id))
                                                            {
                                                                LinkageInfo linkageInfo = new LinkageInfo();
                                                                linkageInfo.Name = uiLinkage.FullName;
                                                                linkageInfo.Description = uiLinkage.Description;
                                                                linkageInfo.CurrentLinkage = uiLinkage;
                                                                customLinkageListBox.SetItem(linkageInfo);
                                                            }
                                                        });
                                                }
                                            }
                                        });
                                }
                            }
                        }
                        break;
                    // Updates entries already shown when a linkage is modified. It never adds or
                    // removes entries.
                    case CommandTypeEnum.CMD_IndicationModifyObjectsComplete:
                        {
                            // MessageData[0] holds the save mode. A mode of 0 or Delete ends
                            // handling, so deletions are reflected only through DeleteLinkage.
                            UiObjectSaveMode uiObjectSaveMode = (UiObjectSaveMode)(e.MessageBag.MessageData[0]);
                            if (uiObjectSaveMode == 0 || uiObjectSaveMode == UiObjectSaveMode.Delete)
                            {
                                return;
                            }
                            // The modified object's identity is in MessageData[2] for this
                            // command, unlike index 1 for creation.
                            UiNameObject uiObjectIndentity = e.MessageBag.MessageData[2] as UiNameObject;
                            UiNameObjectManager.Single.GetNameObject((e as CommunicationEventArgs).Communication, uiObjectIndentity.Id, uiObjectIndentity.ObjectClassId,
                                (UiNameObject obj) =>
                                {
                                    if (obj != null)
                                    {
                                        UiLinkage newLinkage = obj as UiLinkage;
                                        if (newLinkage != null)
                                        {
                                            // Every shown entry with the same linkage Id gets the
                                            // fresh object, name and description. Objects that are
                                            // not linkages, or that are not in the list, change
                                            // nothing.
                                            foreach (object item in customLinkageListBox.DataItems)
                                            {
                                                LinkageInfo link = item as LinkageInfo;
                                                if (link != null && link.CurrentLinkage != null && link.CurrentLinkage.Id == newLinkage.Id)
                                                {
                                                    link.CurrentLinkage = newLinkage;
                                                    link.Name = newLinkage.FullName;
                                                    link.Description = newLinkage.Description;
                                                }
                                            }
                                        }
                                    }
                                });
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Column headers must be registered before the list is filled. The initial load is
        /// requested last.
        /// </summary>
        private void Init()
        {
            // Looks up the translated column titles for this dialog before the columns that use
            // them are added.
            Services.Text.GetText("自定义联动名称", this);
            Services.Text.GetText("自定义联动描述", this);
            this.customLinkageListBox.AddField("自定义联动名称", "DataItem.Name", 60);
            this.customLinkageListBox.AddField("自定义联动描述", "DataItem.Description", 60);
            this.customLinkageListBox.SelectedItemsChanged += new EventHandler<EventArgs>(customLinkageListBox_SelectedItemsChanged);
            GetAllLinkage();
        }

        /// <summary>
        /// Keeps the buttons in step with the selection. Edit needs exactly one selected item, and
        /// Delete needs at least one. A null selection disables both.
        /// </summary>
        private void customLinkageListBox_SelectedItemsChanged(object sender, EventArgs e)
        {
            List<object> selectInfos = this.customLinkageListBox.SelectedDataItem;
            if (selectInfos != null)
            {
                int selectedCount = selectInfos.Count;
                if (selectedCount == 0)
                {
                    this.btnDelete.IsEnabled = false;
                    this.btnEdit.IsEnabled = false;
                    return;
                }
                else if (selectedCount > 1)
                {
                    // Editing works on a single linkage, so more than one selection disables Edit
                    // while Delete stays enabled below.
                    this.btnEdit.IsEnabled = false;
                }
                else
                {
                    this.btnEdit.IsEnabled = true;
                }
                this.btnDelete.IsEnabled = true;
            }
            else
            {
                this.btnDelete.IsEnabled = false;
                this.btnEdit.IsEnabled = false;
            }
        }

        /// <summary>
        /// Loads the initial list by querying the node's child linkages and keeping those whose
        /// template ID fits the node kind. Children that are not UiLinkage objects are skipped. A
        /// null or empty reply leaves the list empty.
        /// </summary>
        private void GetAllLinkage()
        {
            // Must match the template choice in the create-indication handler; see there for the
            // two values.
            uint templateID = 0x80000201;
            if (UiNameObject.IsDerivedFrom(m_DeviceDataNode.ObjectInfo.ObjectClassId, UiClassID.UCLSID_DDC_BLOCK_BASE))
            {
                templateID = 0x80000200;
            }
            UiNameObjectManager.Single.GetChildNameObject(m_Communication, m_DeviceDataNode.ObjectInfo.ObjectClassId, m_DeviceDataNode.ObjectInfo.Id, UiClassID.UCLSID_LINKAGE,
                (List<UiNameObject> linkageList) => {
                    if (linkageList != null && linkageList.Count > 0)
                    {
                        foreach (UiNameObject obj in linkageList)
                        {
                            UiLinkage link = obj as UiLinkage;

                                if (link != null && link.LinkageTemplateID == templateID)
                                {
                                    LinkageInfo linkInfo = new LinkageInfo();
                                    linkInfo.Name = link.FullName;
                                    linkInfo.Description = link.Description;
                                    linkInfo.CurrentLinkage = link;
                                    this.customLinkageListBox.SetItem(linkInfo);
                                }
                             
                        }
                    }
            });
        }

        /// <summary>
        /// Only opens the editor with no linkage; the new linkage enters the list through the
        /// create-complete indication, not here.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            EditCustomLinkageDialog editLiakgeDialog = new EditCustomLinkageDialog(m_DeviceDataNode, null);
            editLiakgeDialog.ShowDialog(null, false, false);
        }

        /// <summary>
        /// Asks for confirmation, then collects the selected entries that carry a linkage object
        /// and deletes them in order. Selected items without a linkage are left out.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            UiMessageBox.ShowDialog("是否删除选中的自定义联动?", "提示", UiMessageButtons.OKCancel, (dialogResult)=>{
                if (dialogResult == DialogResult.OK)
                {
                    List<LinkageInfo> linkageList = new List<LinkageInfo>();
                    foreach (object obj in customLinkageListBox.SelectedDataItem)
                    {
                        LinkageInfo link = obj as LinkageInfo;
                        if (link != null && link.CurrentLinkage != null)
                        {
                            linkageList.Add(link);
                        }
                    }
                    // Starts the sequential chain at index 0; with an empty selection it returns
                    // at once.
                    DeleteLinkage(0, linkageList);
                }
            });
        }

        /// <summary>
        /// Deletes linkageList[index] and, from the reply callback, moves on to index + 1. Only one
        /// delete request is outstanding at a time. The chain ends once index reaches the count;
        /// with 3 items it makes calls for indexes 0, 1, 2 and stops at 3.
        /// </summary>
        private void DeleteLinkage(int index, List<LinkageInfo> linkageList)
        {
            if (index >= linkageList.Count)
            {
                return;
            }
            LinkageInfo link = linkageList[index];
            
            // A failed delete leaves its entry in the list but does not stop the chain; later
            // linkages are still attempted.
            UiNameObjectManager.Single.DeleteNameObject(m_Communication, link.CurrentLinkage.ObjectClassId, link.CurrentLinkage.Id, (errorCode) =>
                {
                    if (ResultCodeEnumJudgeHelper.IsSucceeded(errorCode))
                    {
                        // The list box is changed through the dialog's dispatcher, because this
                        // runs inside the delete reply callback.
                        this.Dispatcher.Invoke(new Action(() => { this.customLinkageListBox.DeleteItem(link); }));
                    }

                    // The next deletion is issued whether or not this one succeeded.
                    index++;
                    DeleteLinkage(index, linkageList);
                });  
        }

        /// <summary>
        /// Opens the editor on the first selected linkage; the button is enabled only for a single
        /// selection. Changes come back through the modify-complete indication.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            if (this.customLinkageListBox.SelectedDataItem != null && this.customLinkageListBox.SelectedDataItem.Count > 0)
            {
                LinkageInfo link = this.customLinkageListBox.SelectedDataItem[0] as LinkageInfo;
                if (link != null && link.CurrentLinkage != null)
                {
                    EditCustomLinkageDialog editLiakgeDialog = new EditCustomLinkageDialog(m_DeviceDataNode, link.CurrentLinkage);
                    editLiakgeDialog.ShowDialog(null, false, false);
                }
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog, which raises Closing and detaches the
            // message handler.
            this.DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
