/*
 * Shows the alarm classes of one machine in a list, lets the user add, edit and delete them
 * through server messages, and keeps the rows in step with AlarmDataUtility's add, change and
 * delete events. On load the machine code is fetched, the level-name table and columns are built,
 * and the current classes are requested. The buttons only send requests: rows are added, removed
 * or refreshed solely by the event handlers, which look them up by object Id in m_AlarmClassList
 * under m_LockObject. A search action steps the selection through matching rows one hit at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using WelneTro.Common;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiMessageWorkStationStruct;
using WelneTro.UiObject;
using WelneTro.Utility.MultiLanguage;
using VCom.Windows;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// CustomAlarmClassManageDialog.xaml 的交互逻辑
    /// </summary>
    public partial class CustomAlarmClassManageDialog : BasePopupDialogWithComm
    {
        /// <summary>
        /// Set once in the Loaded handler; the event handlers compare each event's machine code
        /// with it, so events that arrive before loading only match if their machine code equals
        /// this still-unset value.
        /// </summary>
        private string m_MachineCode;
        /// <summary>
        /// Guards m_AlarmClassList in the three AlarmDataUtility event handlers.
        /// </summary>
        private object m_LockObject = new object();

        /// <summary>
        /// Maps a numeric AlarmLevel to its localized text; filled by Init and read by
        /// GetLevelName.
        /// </summary>
        private Dictionary<int, string> m_LevelList = new Dictionary<int, string>();
        /// <summary>
        /// Maps an alarm class object Id to its row wrapper, so an event's Id can find the row to
        /// update or remove.
        /// </summary>
        private Dictionary<int, CustomAlarmClass> m_AlarmClassList = new Dictionary<int, CustomAlarmClass>();

        /// <summary>
        /// The row the last search step landed on; the next step continues after it.
        /// </summary>
        private NameObjectItemViewModel m_oldSelectItem;

        public CustomAlarmClassManageDialog()
        {
            InitializeComponent();
            Loaded += CustomAlarmClassManageDialog_Loaded;
            Unloaded += CustomAlarmClassManageDialog_Unloaded;
            // Subscribed here and removed in the Unloaded handler; because the Loaded handler
            // detaches itself, nothing subscribes again if the dialog is loaded a second time.
            AlarmDataUtility.Singleton.AlarmInfoChanged += Singleton_ObjectInfoChanged;
            AlarmDataUtility.Singleton.AddedAlarm += Singleton_AddedAlarm;
            AlarmDataUtility.Singleton.DeletedAlarm += Singleton_DeletedAlarm;
            searchkey.SearchAction = SearchAlarmClass;
        }

        /// <summary>
        /// Each call with the same key moves to the next row whose name contains the key
        /// (case-sensitive), wrapping to the first. With matches at indices 2, 5 and 9 and the
        /// previous hit at 5, the selection moves to 9; from 9, the last match, it wraps to 2. An
        /// empty key, a changed key or an empty list resets the cursor.
        /// </summary>
        private void SearchAlarmClass(string key, bool isChecked)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                m_oldSelectItem = null;
                return;
            }
            if (key != searchkey.OldKey) m_oldSelectItem = null;
            var community = (m_serverList.DataContext as ListBoxWithCheckBox.CommunityViewModel);
            if (community == null || community.Members == null || community.Members.Count == 0)
            {
                m_oldSelectItem = null;
                return;
            }
            int i = -1;
            // IndexOf gives -1 if the previous hit has since been removed, so the loop below then
            // picks the first match.
            if (m_oldSelectItem != null) i = community.Members.IndexOf(m_oldSelectItem);
            // The query is lazy and runs again on each Count, LastOrDefault, FirstOrDefault and
            // foreach below.
            var items = community.Members.Where(a => ((CustomAlarmClass)a.DataItem).AlarmClassName.Contains(key));
            // No match leaves the selection and cursor unchanged.
            if (items == null || items.Count() == 0) return;
            if (m_oldSelectItem == null || m_oldSelectItem == items.LastOrDefault())
            {
                m_oldSelectItem = items.FirstOrDefault();
            }
            else
            {
                foreach (var memberItem in items)
                {
                    var index = community.Members.IndexOf(memberItem);
                    if (index > i)
                    {
                        m_oldSelectItem = memberItem;
                        break;
                    }
                }
            }
            if (m_oldSelectItem != null)
            {
                m_serverList.CurrentSelectedItem = m_oldSelectItem;
                // isChecked only ever checks a row, it never clears one.
                if (isChecked) m_oldSelectItem.IsChecked = true;
                m_serverList.ScrollToItem(m_oldSelectItem);
            }
        }

        private void CustomAlarmClassManageDialog_Unloaded(object sender, RoutedEventArgs e)
        {
            AlarmDataUtility.Singleton.AlarmInfoChanged -= Singleton_ObjectInfoChanged;
            AlarmDataUtility.Singleton.AddedAlarm -= Singleton_AddedAlarm;
            AlarmDataUtility.Singleton.DeletedAlarm -= Singleton_DeletedAlarm;
        }

        private void CustomAlarmClassManageDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching makes Init run only for the first Loaded event; Init must not run twice,
            // since a second pass would add duplicate keys to m_LevelList and Dictionary.Add would
            // throw.
            Loaded -= CustomAlarmClassManageDialog_Loaded;
            // The machine code must be known before Init, which uses it to request the class list.
            m_MachineCode = AlarmDataUtility.Singleton.GetMachineCode(this.Communicator);
            Init();
        }

        private void Singleton_DeletedAlarm(object sender, ObjectInfoChangeArgs e)
        {
            if (e.MachineCode == m_MachineCode && e.NameObject.ObjectClassId == UiClassID.AlarmClass)
            {
                lock (m_LockObject)
                {
                    CustomAlarmClass customAlarmClass;
                    // Events for Ids not in the list are ignored.
                    if (m_AlarmClassList.TryGetValue(e.NameObject.Id, out customAlarmClass))
                    {
                        m_AlarmClassList.Remove(e.NameObject.Id);
                        m_serverList.DeleteItem(customAlarmClass);
                    }
                }
            }
        }

        private void Singleton_AddedAlarm(object sender, ObjectInfoChangeArgs e)
        {
            if (e.MachineCode == m_MachineCode && e.NameObject.ObjectClassId == UiClassID.AlarmClass)
            {
                lock (m_LockObject)
                {
                    // Dictionary.Add below throws ArgumentException if a row with the same Id is
                    // already held.
                    CustomAlarmClass customAlarmClass = new CustomAlarmClass(e.NameObject as UiAlarmClass);
                    customAlarmClass.LevelName = GetLevelName(customAlarmClass.AlarmClass.Level);
                    customAlarmClass.IsCustomClass = customAlarmClass.AlarmClass.Inherent ? Services.Text.GetText("CustomAlarmClassManageDialog.Inherent", this) : Services.Text.GetText("CustomAlarmClassManageDialog.Custom", this);
                    m_serverList.SetItem(customAlarmClass, false);
                    m_AlarmClassList.Add(e.NameObject.Id, customAlarmClass);
                }
            }
        }

        void Singleton_ObjectInfoChanged(object sender, ObjectInfoChangeArgs e)
        {
            if (e.MachineCode == m_MachineCode && e.NameObject.ObjectClassId == UiClassID.AlarmClass)
            {
                lock (m_LockObject)
                {
                    CustomAlarmClass customAlarmClass;
                    if (m_AlarmClassList.TryGetValue(e.NameObject.Id, out customAlarmClass))
                    {
                        // Only the object, name, description, Id and level text are refreshed;
                        // IsCustomClass keeps the text it got when the row was created.
                        customAlarmClass.AlarmClass = e.NameObject as UiAlarmClass;
                        customAlarmClass.AlarmClassName = e.NameObject.FullName;
                        customAlarmClass.Description = e.NameObject.Description;
                        customAlarmClass.ID = e.NameObject.Id;
                        customAlarmClass.LevelName = GetLevelName(customAlarmClass.AlarmClass.Level);
                    }
                }
            }
        }

        public void Init()
        {
            // Only levels whose numeric value lies between DetailPrompt and CriticalErro inclusive
            // get a name; GetLevelName returns an empty string for the rest.
            foreach (int level in Enum.GetValues(typeof(AlarmLevel)))
            {
                if (level >= (int)AlarmLevel.DetailPrompt && level <= (int)AlarmLevel.CriticalErro)
                {
                    var value = Services.GetText((AlarmLevel)level);
                    m_LevelList.Add(level, value);
                }
            }

            string AlarmClassName = Services.Text.GetText("CustomAlarmClassManageDialog.AlarmClassName", this);
            string AlarmLevelName = Services.Text.GetText("CustomAlarmClassManageDialog.AlarmLevel", this);
            string AlarmClassDesc = Services.Text.GetText("CustomAlarmClassManageDialog.AlarmClassDesc", this);
            string InherentAlarmClass = Services.Text.GetText("CustomAlarmClassManageDialog.InherentAlarmClass", this);
            // Each column binds to a property of the row's DataItem (a CustomAlarmClass) by path,
            // all 60 wide.
            m_serverList.AddField(AlarmClassName, "DataItem.AlarmClassName", 60);
            m_serverList.AddField(AlarmLevelName, "DataItem.LevelName", 60);
            m_serverList.AddField(AlarmClassDesc, "DataItem.Description", 60);
            m_serverList.AddField(InherentAlarmClass, "DataItem.IsCustomClass", 60);

            // The level table is filled first so that GetLevelName can resolve levels for the rows
            // created in this callback.
            AlarmDataUtility.Singleton.GetAlarmClassList(m_MachineCode, alarmList =>
            {
                foreach (UiAlarmClass ac in alarmList)
                {
                    AddAlarmClassToUI(ac);
                }
            });
            // Hooked only after the rows are requested, so the Edit and Delete buttons keep their
            // initial state until the first selection change.
            m_serverList.SelectedItemsChanged += m_serverList_SelectedItemsChanged;
        }

        /// <summary>
        /// Shares its row-building steps with Singleton_AddedAlarm but takes no lock; a duplicate
        /// Id makes the Add below throw.
        /// </summary>
        private void AddAlarmClassToUI(UiAlarmClass alarmClass)
        {
            CustomAlarmClass customAlarmClass = new CustomAlarmClass(alarmClass);
            customAlarmClass.IsCustomClass = alarmClass.Inherent ? Services.Text.GetText("CustomAlarmClassManageDialog.Inherent", this) : Services.Text.GetText("CustomAlarmClassManageDialog.Custom", this);
            customAlarmClass.LevelName = GetLevelName(alarmClass.Level);
            m_serverList.SetItem(customAlarmClass, false);
            m_AlarmClassList.Add(alarmClass.Id, customAlarmClass);
        }

        /// <summary>
        /// Returns an empty string for a level outside the table, or if called before Init has
        /// filled it.
        /// </summary>
        private string GetLevelName(int level)
        {
            string levelName;
            if (m_LevelList.TryGetValue(level, out levelName))
            {
                return levelName;
            }
            return string.Empty;
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            AddCustomAlarmClass alarmDialog = new AddCustomAlarmClass();
            // The callback runs when the add dialog closes; anything other than Yes does nothing.
            alarmDialog.ShowDialog((senderX, eX) =>
            {
                if (alarmDialog.DialogResult == DialogResult.Yes)
                {
                    UiAlarmClass alarmClass = UiNameObject.CreateObject(UiClassID.AlarmClass) as UiAlarmClass;
                    alarmClass.Description = alarmDialog.Description;
                    alarmClass.FullName = alarmDialog.AlarmClassName;
                    alarmClass.Level = alarmDialog.Level;
                    // The request carries this identity first and the new object second; no row is
                    // added here, the list only gains the class through Singleton_AddedAlarm.
                    UiObjectIdentity identity = new UiObjectIdentity(UiClassID.Null, -1);

                    UiMessageBag msgBagData = new UiMessageBag(MsgOperator.AddNameObject, Communicator.TopLevelServerNO, default(MsgProperty), false);
                    msgBagData.MessageData = new List<object>();
                    msgBagData.MessageData.Add(identity);
                    msgBagData.MessageData.Add(alarmClass);

                    // Sent synchronously; only a failure code in the response head is reported.
                    UiMessageBag rspBag = Communicator.SendMessageBagWait(msgBagData);
                    if (!ResultCodeEnumJudgeHelper.IsSucceeded(rspBag.Head.ErrorCode))
                    {
                        string strErrorInfo = Services.GetText(rspBag.Head.ErrorCode);
                        UiMessageBox.ShowDialog(strErrorInfo, null);
                    }
                }
            });
        }

        /// <summary>
        /// Edit is enabled only for exactly one selected row, Delete for one or more; a null or
        /// empty selection disables both.
        /// </summary>
        void m_serverList_SelectedItemsChanged(object sender, EventArgs e)
        {
            List<object> selectedTags = m_serverList.SelectedDataItem;
            if (selectedTags != null)
            {
                int tagCnt = selectedTags.Count;
                if (tagCnt == 0)
                {
                    btnDelete.IsEnabled = false;
                    btnEdit.IsEnabled = false;
                }
                else
                {
                    if (tagCnt == 1)
                    {
                        btnEdit.IsEnabled = true;
                    }
                    else
                    {
                        btnEdit.IsEnabled = false;
                    }
                    btnDelete.IsEnabled = true;
                }
            }
            else
            {
                btnDelete.IsEnabled = false;
                btnEdit.IsEnabled = false;
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            string AlarmInfo, RequestDelete;
            AlarmInfo = Services.Text.GetText("CustomAlarmClassManageDialog.RequestDelete", this);
            RequestDelete = Services.Text.GetText("CustomAlarmClassManageDialog.SureToDelete", this);
            UiMessageBox.OKAndCanelEvenTreatment okTreatment = null;
            // Cast is lazy, so the list returned by SelectedDataItem is enumerated again when the
            // user confirms inside the callback.
            IEnumerable<CustomAlarmClass> alarmClassList = m_serverList.SelectedDataItem.Cast<CustomAlarmClass>();
            if (alarmClassList.Count() > 0)
                UiMessageBox.ShowDialog(AlarmInfo, RequestDelete, UiMessageIcons.Question, UiMessageButtons.OKAndCancel, okTreatment = (dialogResult =>
                {
                    if (dialogResult == DialogResult.Yes)
                    {
                        // One request bag is reused: its data is cleared and refilled with a
                        // single identity per class, so each class is deleted by its own
                        // synchronous request.
                        UiMessageBag msgBagReq = new UiMessageBag(MsgOperator.DeleteNameObject, Communicator.TopLevelServerNO, default(MsgProperty), false);
                        UiMessageBag msgBagRsp;

                        foreach (CustomAlarmClass alarmClass in alarmClassList)
                        {
                            msgBagReq.MessageData.Clear();
                            UiObjectIdentity objId = new UiObjectIdentity(UiClassID.AlarmClass, alarmClass.ID);
                            msgBagReq.MessageData.Add(objId);
                            msgBagRsp = Communicator.SendMessageBagWait(msgBagReq);

                            if (!ResultCodeEnumJudgeHelper.IsSucceeded(msgBagRsp.Head.ErrorCode))
                            {
                                UiMessageBox.ShowDialog(Services.GetText(msgBagRsp.Head.ErrorCode), null);
                                // The first failure is shown and the remaining classes are
                                // skipped; classes already deleted stay deleted, and rows
                                // disappear only through Singleton_DeletedAlarm.
                                break;
                            }
                        }
                    }
                }));
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            IEnumerable<CustomAlarmClass> alarmClassList = m_serverList.SelectedDataItem.Cast<CustomAlarmClass>();
            if (alarmClassList.Count() > 0)
            {
                // Edit is enabled only for a single selection, so the first selected row is the
                // one being edited.
                CustomAlarmClass customAlarmClass = alarmClassList.ElementAt(0);
                AddCustomAlarmClass alarmDialog = new AddCustomAlarmClass(customAlarmClass.AlarmClass);
                alarmDialog.ShowDialog((senderX, eX) =>
                {
                    if (alarmDialog.DialogResult == DialogResult.Yes)
                    {
                        // A fresh object is sent with the existing Id and only the name, level and
                        // description from the dialog; unlike the add request, the data is a
                        // single list of objects.
                        UiAlarmClass alarmClass = UiNameObject.CreateObject(UiClassID.AlarmClass) as UiAlarmClass;
                        alarmClass.Id = customAlarmClass.AlarmClass.Id;
                        alarmClass.FullName = alarmDialog.AlarmClassName;
                        alarmClass.Level = alarmDialog.Level;
                        alarmClass.Description = alarmDialog.Description;

                        UiMessageBag msgBagData = new UiMessageBag(MsgOperator.UpdateNameObject, Communicator.TopLevelServerNO, default(MsgProperty), false);

                        List<UiNameObject> alarmList = new List<UiNameObject>();
                        alarmList.Add(alarmClass as UiNameObject);
                        msgBagData.MessageData.Add(alarmList);
                        // Sent asynchronously; the row is refreshed only through
                        // Singleton_ObjectInfoChanged.
                        Communicator.SendMessageBag(msgBagData, (comm, rndMsg, sendMsg) =>
                        {
                            if (ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode))
                            {
                                // When the head reports success but the response has more than one
                                // data item, the first item is read as per-object results and the
                                // first result's code is shown as a message.
                                if (rndMsg.MessageData.Count > 1)
                                {
                                    List<OperatingResultsStruct> resultList = rndMsg.MessageData[0] as List<OperatingResultsStruct>;
                                    if (resultList != null && resultList.Count > 0)
                                    {
                                        string strErrorInfo = Services.GetText(resultList[0].OperationResult);
                                        UiMessageBox.ShowDialog(strErrorInfo, null);
                                    }
                                }
                            }
                            else
                            {
                                UiMessageBox.ShowDialog(Services.GetText(rndMsg.Head.ErrorCode), null);
                            }
                        });
                    }
                });
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The dialog answers Yes here and No in the cancel handler below.
            this.DialogResult = DialogResult.Yes;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = DialogResult.No;
        }
    }
}
