/*
 * Dialog that lists alarm filter ways from the server and offers add, edit and delete. init clears
 * the grid and asks the server for every object of the filter way class; rows appear only when the
 * reply arrives. Add and edit open AlarmFilterWayWin and reload the whole list when it closes with
 * OK. Edit first fetches a full copy of the selected way before opening the editor. Delete sends
 * one request per selected way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using VCom.Windows;
using WelneTro.UiObject;
using WelneTro.Utility;
using WelneTro.UiMessage;
using WelneTro.Utility.MultiLanguage;
using WelneTro.MessageCommonStruct;
namespace SyvoRo.WorkStation.DeviceMonitor
{
    public partial class ManagerAlarmFilterWayWin : VCom.Windows.BasePopupDialog
    {
        /// <summary>
        /// Connection used for every request and passed on to the editor.
        /// </summary>
        private WelneTro.UiMessage.UiServerTcpCommunication m_Communication;
        public ManagerAlarmFilterWayWin(WelneTro.UiMessage.UiServerTcpCommunication com)
        {
            m_Communication = com;
            InitializeComponent();
            // Two columns, bound to FullName and Description of each row's filter way.
            m_AlarmlinkageData.AddField(MultiLanguageHelper.GetMultiLanguage("ManagerAlarmFilterWayWin.Name",this), "DataItem.FullName", 60);
            m_AlarmlinkageData.AddField(MultiLanguageHelper.GetMultiLanguage("ManagerAlarmFilterWayWin.Desc",this), "DataItem.Description", 60);
            init();
        }

        private void init()
        {

            this.m_AlarmlinkageData.Clear();
            
            // The query data is save mode NONE, the filter way class ID, false and the top-level
            // server number, in that order.
            var messbag = new UiMessageBag(12, m_Communication.TopLevelServerNO, 0);
            messbag.MessageData.Add(UiObjectSaveMode.NONE);
            messbag.MessageData.Add(UiClassID.UiAlarmFilterWay);
            messbag.MessageData.Add(false);
            messbag.MessageData.Add(m_Communication.TopLevelServerNO.Value);
            m_Communication.SendMessageBag(messbag, (WelneTro.UiMessage.UiServerTcpCommunication com, WelneTro.UiMessage.UiMessageBag responMsg,
                     WelneTro.UiMessage.UiMessageBag requestMsg) =>
                     {
                         if (responMsg != null && ResultCodeEnumJudgeHelper.IsSucceeded(responMsg.Head.ErrorCode))
                         {
                             // Results are read from the seventh data item (index 6), so a reply
                             // with six or fewer items adds no rows. Items that are not filter
                             // ways are skipped.
                             if (responMsg.MessageData.Count > 6)
                             {
                                 List<UiNameObject> objList = responMsg.MessageData[6] as List<UiNameObject>;
                                 if (objList != null)
                                 {
                                     foreach (UiNameObject item in objList)
                                     {
                                         UiAlarmFilterWay alarmWay = item as UiAlarmFilterWay;
                                         if (alarmWay != null)
                                             this.m_AlarmlinkageData.SetItem(alarmWay);
                                     }
                                 }
                             }
                         }
                     }
            );
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            var alarmFilterwin = new AlarmFilterWayWin(m_Communication, null);
            // The editor sets OK right after sending its save request. The reload request
            // therefore goes out after the save request but does not wait for its answer.
            alarmFilterwin.ShowDialog((obj, even) =>
            {
                if (alarmFilterwin.DialogResult == VCom.Windows.DialogResult.OK)
                {
                    init();
                }
            });
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ManagerAlarmFilterWayWin.DeleteMessage",this),
                MultiLanguageHelper.GetMultiLanguage("ManagerAlarmFilterWayWin.DeleteTitle",this), 
                UiMessageButtons.Cancel, new UiMessageBox.OKAndCanelEvenTreatment((dialog) =>
                    {
                        if (dialog == DialogResult.OK)
                        {
                            // Sends one delete request per selected filter way, carrying its class
                            // ID and id. Selected items that are not filter ways are skipped.
                            foreach (var temp in this.m_AlarmlinkageData.SelectedDataItem)
                            {
                                var alarmFilterWay = temp as UiAlarmFilterWay;
                                if (alarmFilterWay != null)
                                {
                                    var messbag = new UiMessageBag(2, m_Communication.TopLevelServerNO, 0);
                                    messbag.MessageData.Add(new UiObjectIdentity(alarmFilterWay.ObjectClassId, alarmFilterWay.Id));
                                    m_Communication.SendMessageBag(messbag, (com, rndMsg, rstMsg) =>
                                                {
                                                    if (ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode))
                                                    {
                                                        // This removes whatever rows are selected when the
                                                        // reply arrives, rather than the row for this one
                                                        // way.
                                                        this.m_AlarmlinkageData.DeleteSelectedItem();
                                                    }
                                                    else
                                                    {
                                                        UiMessageBox.ShowDialog(@"删除告警分类方式失败，原因:" + Services.GetText(rndMsg.Head.ErrorCode));
                                                    }
                                                });
                                }
                            }
                        }
                    }));
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Editing requires exactly one selected row.
            if (this.m_AlarmlinkageData.SelectedItems != null && this.m_AlarmlinkageData.SelectedItems.Count == 1)
            {
                UiAlarmFilterWay alarmFilterWay = null;
                alarmFilterWay = this.m_AlarmlinkageData.SelectedDataItem[0] as UiAlarmFilterWay;
                // The request carries save mode ALL and a list holding the selected way's
                // identity. The reply's second data item holds the returned objects, and replies
                // that are null or have fewer than two items are ignored.
                var messBag = new UiMessageBag(7, m_Communication.TopLevelServerNO, 0);
                messBag.MessageData = new List<object>
                    {
                        UiObjectSaveMode.ALL,
                        new List<UiObjectIdentity>{new UiObjectIdentity(alarmFilterWay.ObjectClassId, alarmFilterWay.Id)}
                    };
                m_Communication.SendMessageBag(messBag, (tcpcom, getResopseObject, getRequestMsg) =>
                {
                    if (getResopseObject == null)
                    {
                        return;
                    }
                    if (getResopseObject.MessageData.Count < 2)
                    {
                        return;
                    }
                    var datalist = getResopseObject.MessageData[1] as List<UiNameObject>;
                    // The first returned object replaces the local reference, so the editor works
                    // on the server's copy rather than on the grid row object.
                    alarmFilterWay = datalist[0] as UiAlarmFilterWay;
                    if (alarmFilterWay != null)
                    {
                        AlarmFilterWayWin alarmFilterwin = new AlarmFilterWayWin(m_Communication, alarmFilterWay);
                        alarmFilterwin.ShowDialog((obj, even) =>
                        {
                            if (alarmFilterwin.DialogResult == VCom.Windows.DialogResult.OK)
                            {
                                init();
                            }
                        });
                    }
                });
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog without reloading or sending anything.
            this.Close();
        }
    }
}
