/*
 * Dialog that creates or edits an alarm filter way, which holds a name, a description and a list
 * of filter types. The constructor picks the mode from whether a way was passed in, and builds a
 * blank one when none was. Add, edit and delete change the way's filter type list directly and
 * then rebuild the grid with init. The edit and delete handlers rely on grid row positions
 * matching indexes in that list. OK copies the text boxes onto the way, sends it to the server as
 * a new object or as an update, and sets the result to OK without waiting for the reply.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WelneTro.UiObject;
using WelneTro.UiMessage;
using WelneTro.Utility;
using VCom.Windows;
using WelneTro.Tree;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessageWorkStationStruct;
using WelneTro.Utility.MultiLanguage;
namespace SyvoRo.WorkStation.DeviceMonitor
{
    public partial class AlarmFilterWayWin : VCom.Windows.BasePopupDialog
    {
        /// <summary>
        /// The filter way being edited. Filter type changes are applied to it as soon as they are
        /// made, so they stay on the object even if the dialog is later cancelled.
        /// </summary>
        private UiAlarmFilterWay m_alarmFilerWay;
        /// <summary>
        /// True only when no filter way was passed in; btnOk_Click uses it to choose between
        /// sending a new object and sending an update.
        /// </summary>
        private bool isCreate = false;
        /// <summary>
        /// Connection passed to the filter type sub-dialogs and used for the save messages.
        /// </summary>
        private WelneTro.UiMessage.UiServerTcpCommunication m_com;
        public AlarmFilterWayWin(WelneTro.UiMessage.UiServerTcpCommunication  com,UiAlarmFilterWay alarmFilterWay = null)
        {
            m_com = com;
            if (alarmFilterWay == null)
            {
               isCreate = true;
               // A fresh object from the class-ID factory; its current name and description still
               // fill the text boxes below.
               alarmFilterWay = (UiAlarmFilterWay)UiNameObject.CreateObject(UiClassID.UiAlarmFilterWay);

            }
            m_alarmFilerWay = alarmFilterWay;
            // InitializeComponent has to run before txtName, txtDesc and m_AlarmFilterType are
            // used, because WPF creates those controls from the markup here.
            InitializeComponent();
            this.txtName.Text = alarmFilterWay.FullName;
            this.txtDesc.Text = alarmFilterWay.Description;
            
           // A single column, 60 wide, bound to StrName of each row's UiFilterTypeData wrapper.
           m_AlarmFilterType.AddField(MultiLanguageHelper.GetMultiLanguage("AlarmFilterWayWin.FieldName",this), "DataItem.StrName",60);
            init();
        }

        /// <summary>
        /// Rebuilds every row: it clears the grid and adds one wrapper per filter type in list
        /// order, copying StrName so the column can show it. A null way or a null list leaves the
        /// grid empty. Each wrapper keeps a reference to its filter type so that edit can reach it.
        /// </summary>
        private void init()
        {
            m_AlarmFilterType.Clear();
            if (m_alarmFilerWay != null)
            {
                var filterTypes = m_alarmFilerWay.FilterTypeList;
                if (filterTypes != null)
                {
                    foreach (var select in filterTypes)
                    {
                        UiFilterTypeData temp = new UiFilterTypeData();
                        temp.FilterTypeData = select;
                        temp.StrName = select.StrName;
                        m_AlarmFilterType.SetItem(temp);
                    }
                }
            }
        }


        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // A blank filter type is handed to the sub-dialog. If that dialog returns an object
            // through UiFilterType, that object is inserted instead.
            UiFilterType filterType = new UiFilterType();
            AlarmFilterWayTypeWin win = new AlarmFilterWayTypeWin(filterType,m_com);

            // The callback runs when the sub-dialog closes, and only an OK result changes the
            // list.
            win.ShowDialog((obj, even) =>
            {
                if (win.DialogResult == DialogResult.OK)
                {
                    if (win.UiFilterType != null)
                        filterType = win.UiFilterType;
                    m_alarmFilerWay.InsertFilterType(filterType);
                    init();
                }
            });
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected the button does nothing; otherwise it asks for a Yes/No
            // confirmation first.
            if (this.m_AlarmFilterType.SelectedDataItem.Count > 0)
            {
                string message = MultiLanguageHelper.GetMultiLanguage("AlarmFilterWayWin.IsDelete", this);
                string title = MultiLanguageHelper.GetMultiLanguage("Common.MesageBoxTitle");
                UiMessageButtons buttons = UiMessageButtons.YesNo;
                VCom.Windows.UiMessageBox.ShowDialog(message, title, buttons,
                    new VCom.Windows.UiMessageBox.OKAndCanelEvenTreatment((result) =>
                    {
                        if (result == VCom.Windows.DialogResult.Yes)
                        {
                            var indexes = new List<int>();
                            foreach (var temp in this.m_AlarmFilterType.SelectedDataItem)
                            {
                                if (temp is UiFilterTypeData)
                                {
                                    // The indexes are read from the list before anything is
                                    // removed, and are deleted from the highest down so each
                                    // deletion leaves the remaining indexes valid.
                                    indexes.Add(this.m_AlarmFilterType.DataItems.IndexOf(temp));
                                }
                            }
                            if (indexes.Count > 0)
                            {
                                // Example: if rows 3 and 1 are selected, the list becomes [1, 3]
                                // and then [3, 1]. Deleting 3 first keeps index 1 pointing at the
                                // same item.
                                indexes.Sort();
                                indexes.Reverse();
                                foreach (var index in indexes)
                                {
                                    m_alarmFilerWay.DelFilterType(index);
                                }
                                // This removes every selected row at once.
                                m_AlarmFilterType.DeleteSelectedItem();
                            }
                        }
                    }));
            }
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Editing requires exactly one selected row.
            if (this.m_AlarmFilterType.SelectedItems != null && this.m_AlarmFilterType.SelectedItems.Count == 1)
            {
                if (this.m_AlarmFilterType.SelectedDataItem[0] is UiFilterTypeData)
                {
                    var tempfilterType = (UiFilterTypeData)(this.m_AlarmFilterType.SelectedDataItem[0]);
                    // The row's position in the grid is used as the index into the way's filter
                    // type list when the result is written back.
                    var index = this.m_AlarmFilterType.DataItems.IndexOf(tempfilterType);
                    // The sub-dialog receives the existing filter type object held by the row, not
                    // a copy made here.
                    AlarmFilterWayTypeWin win = new AlarmFilterWayTypeWin(tempfilterType.FilterTypeData, m_com);
                    win.ShowDialog((obj, even) =>
                    {
                        if (win.DialogResult == DialogResult.OK)
                        {
                            if (win.UiFilterType != null)
                                tempfilterType.FilterTypeData = win.UiFilterType;
                            // Replaces the entry at the same index, then init rebuilds all rows
                            // from the updated list.
                            m_alarmFilerWay.SetFilterType(index, tempfilterType.FilterTypeData);
                            init();
                        }
                    });
                }
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // A name that is null, empty or only whitespace shows an error and keeps the dialog
            // open, and nothing is sent.
            if (this.txtName.Text == null || this.txtName.Text.Trim() == "")
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("AlarmFilterWayWin.NameError", this));
                return;
            }
            // The untrimmed text is stored, so leading or trailing spaces remain in the name.
            m_alarmFilerWay.FullName = txtName.Text;
            m_alarmFilerWay.Description = txtDesc.Text;

            if (isCreate)
            {
                CreateAlarmFilterType();
            }

            else
            {
                EditAlarmFiltertype();
            }
            // The result is set right after the request is sent. The server reply arrives later in
            // the callback, so a failure only shows a message box after the caller has already
            // seen OK.
            DialogResult = VCom.Windows.DialogResult.OK;
        }
        /// <summary>
        /// Sends the new way to the server. The bag's data is the identity of the server tree node
        /// for this connection, followed by the filter way itself. An error box appears only when a
        /// reply arrives and its head error code counts as failed.
        /// </summary>
        private void CreateAlarmFilterType()
        {
            var messbag = new UiMessageBag(1, m_com.TopLevelServerNO, 0);
            messbag.MessageData = new List<Object>();
            // Looks up the tree node whose connection is m_com; its class ID and id form the
            // identity sent ahead of the filter way.
            var serverNode = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetServerNodeByCommunication(m_com);
            messbag.MessageData.Add(new UiObjectIdentity(serverNode.ObjectInfo.ObjectClassId, serverNode.ObjectInfo.Id));
            messbag.MessageData.Add(m_alarmFilerWay);
            m_com.SendMessageBag(messbag, (WelneTro.UiMessage.UiServerTcpCommunication com, WelneTro.UiMessage.UiMessageBag responMsg,
                            WelneTro.UiMessage.UiMessageBag requestMsg) =>
                            {
                               if (responMsg != null && ResultCodeEnumJudgeHelper.IsFailed(responMsg.Head.ErrorCode))
                               {
                                   VCom.Windows.UiMessageBox.ShowDialog(Services.GetText(responMsg.Head.ErrorCode));
                               }
                            });

        }

        /// <summary>
        /// Sends the way wrapped in a list of UiNameObject. The reply's first data item is read as
        /// a list of operation results, and only the first result is checked. A failure shows a
        /// fixed message followed by the text for that result code.
        /// </summary>
        private void EditAlarmFiltertype()
        {
            var sendBag = new UiMessageBag(13, m_com.TopLevelServerNO);
            sendBag.MessageData.Add(new List<UiNameObject> { m_alarmFilerWay });
            m_com.SendMessageBag(sendBag, (WelneTro.UiMessage.UiServerTcpCommunication com, WelneTro.UiMessage.UiMessageBag responBag,
                WelneTro.UiMessage.UiMessageBag requestMsg) =>
                {
                    if (responBag != null && responBag.MessageData.Count > 0)
                    {
                        var listRst = responBag.MessageData[0]
                            as List<OperatingResultsStruct>;
                        if (listRst.Count > 0)
                        {
                            var rstObject = listRst[0];
                            if (ResultCodeEnumJudgeHelper.IsFailed(rstObject.OperationResult))
                            {
                                VCom.Windows.UiMessageBox.ShowDialog("修改告警分类方式失败，原因：" + Services.GetText(rstObject.OperationResult));
                            }
                        }
                    }
                });
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel does not undo filter type changes that were already applied to the way
            // object.
            base.DialogResult = VCom.Windows.DialogResult.Cancel;
        }
    }
}
