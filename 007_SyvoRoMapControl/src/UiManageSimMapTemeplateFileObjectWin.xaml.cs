/*
 * Lists the simple map template file objects on a server in a checkable list and lets the user
 * add, edit and delete them. Loading asks the server for the name object state tree of that class
 * and may get several reply messages; items are gathered across them and shown once the last one
 * arrives. Adding and editing open EditCustomSimplenessWin and reload the list when it returns OK.
 * Deleting sends one request per selected item in turn, each only after the previous one
 * succeeded, and then reloads.
 */
using System;
using WelneTro.UiMessage;
using VCom.Windows;
using SyvoRo.Data;
using WelneTro.UiObject;
using WelneTro.MessageCommonStruct;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// UiManageSimMapTemeplateFileObjectWin.xaml 的交互逻辑
    /// </summary>
    public partial class UiManageSimMapTemeplateFileObjectWin : BasePopupDialog
    {
        UiServerTcpCommunication m_TcpCom;

        /// <summary>
        /// The header is set before InitializeComponent, the two columns bind to the data item's
        /// FullName and Description, and the first load starts right away.
        /// </summary>
        public UiManageSimMapTemeplateFileObjectWin(UiServerTcpCommunication com)
        {
            this.Header = MultiLanguageHelper.GetMultiLanguage("UiManageSimMapTemeplateFileObjectWin.Header", this);
            InitializeComponent();
            m_TcpCom = com;
            lbchkCellTemeplates.AddField(MultiLanguageHelper.GetMultiLanguage("UiManageSimMapTemeplateFileObjectWin.Name", this), "DataItem.FullName", 60);
            lbchkCellTemeplates.AddField(MultiLanguageHelper.GetMultiLanguage("UiManageSimMapTemeplateFileObjectWin.Desc", this), "DataItem.Description", 60);
            LoadAllSimpleMapTemeplateData();
        }

        /// <summary>
        /// Delete is enabled for any selection, but edit only when exactly one item is selected;
        /// e.g. two selected items enable delete and disable edit. It is also called with null
        /// arguments after each load reply to refresh the buttons.
        /// </summary>
        void lbchkCellTemeplates_SelectedItemsChanged(object sender, EventArgs e)
        {
            if (lbchkCellTemeplates.SelectedItems.Count > 0)
            {
                this.btnDelete.IsEnabled = true;
                this.btnEdit.IsEnabled = false;
                if (lbchkCellTemeplates.SelectedItems.Count == 1)
                {
                    this.btnEdit.IsEnabled = true;
                }
            }
            else
            {
                this.btnDelete.IsEnabled = false;
                this.btnEdit.IsEnabled = false;
            }
        }
        private void LoadAllSimpleMapTemeplateData()
        {
            // Created once per load and captured by the callback, so items from every follow-up
            // reply are added to the same collection.
            ObservableCollection<NameObjectItemViewModel> alarmFilterList = new ObservableCollection<NameObjectItemViewModel>();

            UiMessageBag msg = new UiMessageBag((int)MessageRouteType.GET_NAME_OBJECT_STATE_TREE, m_TcpCom.TopLevelServerNO, MsgProperty.Normal, false);
            // The request holds the save mode, the class id, a false flag and the top level server
            // number, in that order.
            msg.MessageData.Add(UiObjectSaveMode.Temporary);
            msg.MessageData.Add(UiClassID.Id_SimpleMapTemplateFileObject);
            msg.MessageData.Add(false);
            msg.MessageData.Add(m_TcpCom.TopLevelServerNO.Value);

            m_TcpCom.SendMessageBag(msg, new SendBagCallback((com, responMsg, requestMsg) =>
            {
                if (responMsg != null)
                {
                    if (ResultCodeEnumJudgeHelper.IsSucceeded(responMsg.Head.ErrorCode)
                        && responMsg.MessageData.Count > 6)
                    {
                        List<UiNameObject> nameObjectStateTree = responMsg.MessageData[6] as List<UiNameObject>;
                        if (nameObjectStateTree != null)
                        {
                            UiSimpleMapTemplateFileObject fileObject;
                            foreach (var tnode in nameObjectStateTree)
                            {
                                fileObject = tnode as UiSimpleMapTemplateFileObject;
                                if (fileObject != null)
                                {
                                    alarmFilterList.Add(new NameObjectItemViewModel(fileObject));
                                }
                            }
                        }
                    }

                    // The list is replaced only when no more reply messages follow, so the view
                    // never shows a partial set.
                    if (!responMsg.Head.HasFollowMsg)
                    {
                        lbchkCellTemeplates.SetItems(alarmFilterList);
                    }
                }
                lbchkCellTemeplates_SelectedItemsChanged(null, null);
            }));
        }

        private void btnDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The index starts at 0, and deletion begins only after the user confirms with OK.
            List<object> listData = lbchkCellTemeplates.SelectedDataItem;
            int index = 0;
            if (listData != null && listData.Count > 0)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiManageSimMapTemeplateFileObjectWin.DeleteError", this), MultiLanguageHelper.GetMultiLanguage("Common.MsgBoxTitle.Tip"), UiMessageButtons.OKCancel, new UiMessageBox.OKAndCanelEvenTreatment(comeback =>
                {
                    if (comeback == DialogResult.OK)
                    {
                        RecursionDelectObject(listData, index);
                    }
                }));
            }
        }

        private void btnAdd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Passing null and no object opens the editor without an existing template, unlike the
            // edit path, which passes the fetched object.
            var customwin = new EditCustomSimplenessWin(m_TcpCom, null);
            customwin.Width += 30;
            customwin.Height -= 20;
            customwin.ShowDialog((obj, even) =>
            {
                if (customwin.DialogResult == DialogResult.OK)
                {
                    LoadAllSimpleMapTemeplateData();
                }
            });
        }

        private void btnEdit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            List<object> selectitem = lbchkCellTemeplates.SelectedDataItem;
            // Editing works on exactly one selected item; any other count shows a message.
            if (selectitem.Count != 1)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiManageSimMapTemeplateFileObjectWin.EditError", this));
                return;
            }

            UiSimpleMapTemplateFileObject simFileObject = selectitem[0] as UiSimpleMapTemplateFileObject;
            if (simFileObject != null)
            {
                // The full object is fetched again from the server before editing; if it comes
                // back null, no editor opens.
                UiNameObjectInfoManager infomanage = UiNameObjectInfoManager.GetNameObjectInfoManager();
                infomanage.GetNameObject<UiSimpleMapTemplateFileObject>(m_TcpCom, m_TcpCom.TopLevelServerNO, simFileObject.ObjectClassId, simFileObject.Id, (objectdata) =>
                {
                    if (objectdata != null)
                    {
                        simFileObject = objectdata;

                        var customwin = new EditCustomSimplenessWin(m_TcpCom, null, simFileObject);
                        customwin.Width += 30;
                        customwin.Height -= 20;
                        customwin.ShowDialog((obj, even) =>
                        {
                            if (customwin.DialogResult == DialogResult.OK)
                            {
                                LoadAllSimpleMapTemeplateData();
                            }
                        });
                    }
                });
            }
        }

        /// <summary>
        /// Deletes data[index] and recurses with the next index from the reply callback, so
        /// requests go out one at a time in list order. With three items, for example, the second
        /// is sent only after the first reply succeeded. Items that are not a UiNameObject are
        /// skipped without a request.
        /// </summary>
        private void RecursionDelectObject(List<object> data, int index)
        {
            if (data.Count > index)
            {
                UiNameObject fileobject = data[index] as UiNameObject;
                index++;

                if (fileobject != null)
                {
                    UiMessageBag msg = new UiMessageBag((int)MessageRouteType.DELETE_NAME_OBJECTSMT, m_TcpCom.TopLevelServerNO, MsgProperty.Normal, false);
                    msg.MessageData.Add(new UiObjectIdentity(fileobject.ObjectClassId, fileobject.Id));
                    m_TcpCom.SendMessageBag(msg, (m_com, responseMsg, requestMsg) =>
                    {
                        // Without a reply, the remaining items are not sent and the list is
                        // reloaded.
                        if (responseMsg == null)
                        {
                            LoadAllSimpleMapTemeplateData();
                            return;
                        }
                        // A failed delete shows the error text and stops; later items are not sent
                        // and the list is not reloaded.
                        if (ResultCodeEnumJudgeHelper.IsFailed(responseMsg.Head.ErrorCode))
                        {
                            UiMessageBox.ShowDialog(WelneTro.Utility.MultiLanguage.Services.GetText(responseMsg.Head.ErrorCode));
                            return;
                        }
                        RecursionDelectObject(data, index);
                    });
                }
                else
                {
                    RecursionDelectObject(data, index);
                }
            }
            else
            {
                // Reached after the last item, and reloads the list to show what remains.
                LoadAllSimpleMapTemeplateData();
            }
        }

        private void btnOk_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = VCom.Windows.DialogResult.OK;
        }

        private void btnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = VCom.Windows.DialogResult.Cancel;
        }
    }
}
