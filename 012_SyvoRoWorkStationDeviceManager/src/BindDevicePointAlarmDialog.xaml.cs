/*
 * Lets a wizard page choose which alarm conditions are bound to a device point. EnterPage takes
 * the point's id set into DevicePointAlarmCondition, and InitData asks the top-level server for
 * every alarm condition, showing only those whose id is in that set. The add, delete and manage
 * buttons then edit the rows of m_devicePointAlarmListBox. ExitPage writes the set back to the
 * point, rebuilding it from the rows first only when the server reply has arrived. The id set and
 * the m_isInitialized flag are the state these steps share, so EnterPage must run before ExitPage.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using VCom.Windows;
using VCom.Windows.Controls;
using WelneTro.UiObject;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;
using WelneTro.Utility.MultiLanguage;

using WelneTro.Services;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// BindDevicePointAlarmDialog.xaml 的交互逻辑
    /// </summary>
    public partial class BindDevicePointAlarmDialog : BaseUserControl, IWizardContent
    {
        /// <summary>
        /// True once the server reply has filled the alarm-condition list for the current page.
        /// </summary>
        private bool m_isInitialized = false;

        /// <summary>
        /// Ids of the alarm conditions bound to the point. It is taken from the point in EnterPage,
        /// refilled by CalcPointAlarm and handed back in ExitPage, and it may be null until
        /// CalcPointAlarm creates it.
        /// </summary>
        private HashSet<int> DevicePointAlarmCondition { get; set; }

        /// <summary>
        /// Maps an alarm-condition object key to the ids of the linkages whose condition parameters
        /// name it, and is filled by AddAlarmCondition.
        /// </summary>
        Dictionary<UiMJobjectKey, List<int>> m_uiDevicePointAlarmCondition = new Dictionary<UiMJobjectKey, List<int>>();               //监控点报警条件

        List<int> m_OldLinkageIdList = new List<int>();

        List<UiNameObject> m_selectedNameObjects = new List<UiNameObject>();


        /// <summary>
        /// 点对象设置报警条件界面构造函数
        /// </summary>
        public BindDevicePointAlarmDialog()
        {
            this.InitializeComponent();
            this.Loaded += BindDevicePointAlarmDialog_Loaded;
        }

        private void BindDevicePointAlarmDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself so the two columns are added only on the first load, even
            // if the control is loaded again.
            this.Loaded -= BindDevicePointAlarmDialog_Loaded;

            // 设备点报警条件列表框
            m_devicePointAlarmListBox.AddField(MultiLanguageHelper.GetMultiLanguage("BindDevicePointAlarmDialog.BindDevicePointAlarmName",this), "DataItem.Name", 100d);
            m_devicePointAlarmListBox.AddField(MultiLanguageHelper.GetMultiLanguage("BindDevicePointAlarmDialog.BindDevicePointAlarmDesc",this), "DataItem.Description", 0d);
        }

        /// <summary>
        /// 初始化功能数据
        /// </summary>
        private void InitData(UiDevicePoint devicePoint = null)
        {
            // Cleared before the request so that an ExitPage arriving before the reply keeps the
            // point's set as it was instead of rebuilding it from a half-filled list.
            m_isInitialized = false;
            // With no communicator nothing is requested and the flag stays false, so ExitPage
            // passes the original set through unchanged.
            if (Communicator != null)
            {
                m_devicePointAlarmListBox.Clear();

                UiMessageBag msgSend = new UiMessageBag(UiClassIdDefineOnWorkStation.DataItem, Communicator.TopLevelServerNO, MsgProperty.Request);
                msgSend.MessageData.Add(UiObjectSaveMode.ValueAll);                                                 // 报警条件数据范围
                msgSend.MessageData.Add(UiClassIdDefineOnWorkStation.DevicePointAlarmCondition);                    //报警条件
                msgSend.MessageData.Add(true);                                                                      //所有对象
                msgSend.MessageData.Add(-1);
                Communicator.SendMessageBag(
                   msgSend,
                   delegate(UiServerTcpCommunication comm, UiMessageBag msgRnd, UiMessageBag msgRst)
                   {
                       // The reply must carry at least seven elements because the list sits at
                       // index 6. The flag is set even when that list is null or empty, and
                       // ExitPage then rebuilds the set from whatever rows are shown.
                       if (ResultCodeEnumJudgeHelper.IsSucceeded(msgRnd.Head.ErrorCode) && msgRnd.MessageData.Count >= 7 )
                       {
                           m_isInitialized = true;
                           List<UiNameObject> dataItems = msgRnd.MessageData[6] as List<UiNameObject>;
                           if (dataItems != null)
                           {
                               if ( dataItems.Count > 0 )
                               {
                                   foreach (UiNameObject obj in dataItems)
                                   {
                                       UiDevicePointAlarmCondition dataItem = obj as UiDevicePointAlarmCondition;
                                       if (dataItem != null)
                                       {
                                           // Only conditions already bound to the point become
                                           // rows; the rest of the server's list is ignored. For
                                           // example, if the point holds {3, 5} and the server
                                           // returns conditions 3 and 8, only 3 is shown, and
                                           // ExitPage later yields {3}.
                                           if (DevicePointAlarmCondition != null
                                                    && DevicePointAlarmCondition.Contains(dataItem.Id))
                                           {
                                               m_selectedNameObjects.Add(obj);
                                               CustomAlarmCondition newAlarm = new CustomAlarmCondition(Communicator.RemoteStringMachineCode, dataItem);
                                               m_devicePointAlarmListBox.SetItem(newAlarm);  // 显示刷新后的状态参数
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
        /// 增加报警
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        private void btnAddAlarm_Click(object sender, RoutedEventArgs e)
        {
            List<CustomAlarmCondition> listDevicePointAlarm = null;
            // The typed range variable casts each row to CustomAlarmCondition, so every row in the
            // list box is expected to be of that type.
            var query = from CustomAlarmCondition item in m_devicePointAlarmListBox.DataItems
                        select item;
            if (query != null)
            {
                listDevicePointAlarm = query.ToList();
            }
            DeviceCustomerAlarmConditionDialog addDlg = new DeviceCustomerAlarmConditionDialog(true);
            // The current rows go to the dialog as its preselection, so the user edits the
            // existing choice rather than starting from nothing.
            addDlg.SelectedAlarms = listDevicePointAlarm;
            addDlg.Communicator = this.Communicator;
            addDlg.ShowDialog(delegate(object ret, UiWindowStateChangedEventArgs send)
            {
                if (addDlg.DialogResult == DialogResult.OK)
                {
                    // On OK the rows are replaced wholesale by the dialog's selection; on any
                    // other result the list is left as it was.
                    m_devicePointAlarmListBox.Clear();

                    List<CustomAlarmCondition> al = addDlg.SelectedAlarms;
                    if (al != null)
                    {
                        foreach (CustomAlarmCondition alm in al)
                        {
                            m_devicePointAlarmListBox.SetItem(alm);
                        }
                    }
                }
            }, false);
        }

        /// <summary>
        /// 删除报警
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        private void btnDeleteAlarm_Click(object sender, RoutedEventArgs e)
        {
            var qeury = from CustomAlarmCondition f in m_devicePointAlarmListBox.SelectedDataItem
                        select f;

            if (qeury != null) 
            {
                foreach (CustomAlarmCondition item in qeury) 
                {
                    m_devicePointAlarmListBox.DeleteItem(item);
                }
            }
        }

        private void btnManage_DevicePointAlarm_Click(object sender, RoutedEventArgs e)
        {
            DeviceCustomerAlarmConditionDialog manageDlg = new DeviceCustomerAlarmConditionDialog(false);
            manageDlg.Communicator = this.Communicator;
            // This callback runs whatever the dialog result is, and it applies the dialog's
            // deletions and renames to the rows shown here.
            manageDlg.ShowDialog(delegate(object ret, UiWindowStateChangedEventArgs send)
            {
                List<CustomAlarmCondition> deleteAlarms = manageDlg.DeleteAlarms;
                List<CustomAlarmCondition> changedAlarms = manageDlg.ChangedAlarms;
                List<object> datas = m_devicePointAlarmListBox.DataItems;

                if (deleteAlarms != null)
                {
                    foreach (CustomAlarmCondition alarm in deleteAlarms)
                    {
                        // Rows are matched to the changed conditions by ID, and only the first
                        // matching row is removed or updated.
                        IEnumerable<object> pointAlarms = from n in datas where (n as CustomAlarmCondition).ID == alarm.ID select n;
                        if (pointAlarms.Count() > 0)
                        {
                            m_devicePointAlarmListBox.DeleteItem(pointAlarms.ElementAt(0));
                        }
                    }
                }

                if (changedAlarms != null)
                {
                    foreach (CustomAlarmCondition alarm in changedAlarms)
                    {
                        IEnumerable<object> pointAlarms = from n in datas where (n as CustomAlarmCondition).ID == alarm.ID select n;
                        if (pointAlarms.Count() > 0)
                        {
                            CustomAlarmCondition ca = pointAlarms.ElementAt(0) as CustomAlarmCondition;
                            if (ca != null)
                            {
                                // The matching row is edited in place, so it keeps its position
                                // and its ID in the list.
                                ca.Name = alarm.Name;
                                ca.Description = alarm.Description;
                            }
                        }
                    }
                }
            }, false);
        }

        /// <summary>
        /// Rebuilds the id set from the rows now shown. It reuses the existing set when there is
        /// one and otherwise creates it, and duplicate IDs collapse, so rows with IDs 4, 4 and 9
        /// give {4, 9}.
        /// </summary>
        private void CalcPointAlarm()
        {
            if (DevicePointAlarmCondition == null)
            {
                DevicePointAlarmCondition = new HashSet<int>();
            }
            else
            {
                DevicePointAlarmCondition.Clear();
            }

            var querys = from CustomAlarmCondition item in m_devicePointAlarmListBox.DataItems
                        select item;
            if (querys != null)
            {
                foreach (CustomAlarmCondition condition in querys)
                {
                    DevicePointAlarmCondition.Add(condition.ID);
                }
            }
        }

        #region IWizardContent 成员

        /// <summary>
        /// 参加到向导中
        /// </summary>
        /// <param name="initiator">启动的对象</param>
        /// <returns>是否进入页面成功</returns>
        public bool EnterPage(object initiator)
        {
            // The wizard's initiator must be a UiDevicePoint; anything else, including null, makes
            // the page refuse entry.
            if (initiator != null)
            {
                UiDevicePoint uiDevicePoint = initiator as UiDevicePoint;
                if (uiDevicePoint != null)
                {
                    this.DevicePointAlarmCondition = uiDevicePoint.DevicePointAlarmCondition;
                    InitData(uiDevicePoint);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 退出页面，选择下一页或是向导完成
        /// </summary>
        /// <param name="dataAccepter">数据接受者</param>
        /// <returns>退出页面是否共成</returns>
        public bool ExitPage(object dataAccepter)
        {
            if (dataAccepter != null)
            {
                UiDevicePoint uiDevicePoint = dataAccepter as UiDevicePoint;
                if (uiDevicePoint != null)
                {
                    // Once the list has loaded, the set is recomputed from the rows currently shown,
                    // so adds, deletes and manage-dialog removals all end up on the point.
                    if (m_isInitialized)
                    {
                        // Without a loaded list the rows say nothing about the binding, so the set
                        // received in EnterPage is passed back as it is.
                        CalcPointAlarm();
                    }
                    uiDevicePoint.DevicePointAlarmCondition = this.DevicePointAlarmCondition;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        ///计算设备点报警列表
        /// </summary>
        private void AddAlarmCondition(List<UiNameObject> linkageList)
        {
            // Each linkage's condition parameters hold comma-separated alarm-condition ids. Each
            // id is matched against the existing keys by class, id and top-level server number,
            // and the linkage id is appended to the matching key's list, or a new list is started.
            // For example, linkage 12 with the parameter "3,7" adds 12 under keys 3 and 7.
            foreach (UiLinkage linkage in linkageList)
            {
                UiParamInfo[] param = linkage.GetConditionParamCollection();
                for (int j = 0; j < param.Length; j++)
                {
                    string[] paramValue = param[j].Param.Split(',');
                    for (int i = 0; i < paramValue.Length; i++)
                    {
                        // Convert.ToInt32 throws a FormatException for any piece that is not an
                        // integer, such as a space-padded or empty entry.
                        int alarmItemId = Convert.ToInt32(paramValue[i]);
                        var query = from n in m_uiDevicePointAlarmCondition.Keys
                                    where n.ClassID == UiClassIdDefineOnWorkStation.DevicePointAlarmCondition && n.ID == alarmItemId && n.ServerNO == this.Communicator.TopLevelServerNO.Value
                                    select n;
                        if (query.Count() > 0)
                        {
                            m_uiDevicePointAlarmCondition[query.ElementAt(0)].Add(linkage.Id);
                        }
                        else
                        {
                            UiMJobjectKey newKey = new UiMJobjectKey();
                            newKey.ID = alarmItemId;
                            newKey.ClassID = UiClassIdDefineOnWorkStation.DevicePointAlarmCondition;
                            newKey.ServerNO = this.Communicator.TopLevelServerNO.Value;

                            m_uiDevicePointAlarmCondition[newKey] = new List<int> { linkage.Id };
                        }
                    }
                }
            }
        }

        #endregion

        #region IWizardContent 成员


        /// <summary>
        /// 图标
        /// </summary>
        public Uri IconPath
        {
            get;
            set;
        }

        /// <summary>
        /// 描述
        /// </summary>
        public string WizardContentDescription
        {
            get;
            set;
        }

        
        /// <summary>
        /// 事件标题
        /// </summary>
        public string WizardContentTitle
        {
            get;
            set;
        }

        #endregion
    }
}
