/*
 * Shows the device point classes of the connected server in a list and lets the user add, edit and
 * delete them. Init fills the list and a dictionary keyed by class id from
 * DevicePointClassUtility.Singleton, then subscribes to the singleton's added, changed and deleted
 * events; OnClosing removes those subscriptions. The add, update and delete actions send messages
 * to the top-level server through the communication object. Their reply handlers only report
 * errors and never touch the list; rows change only through the singleton events. Events whose
 * machine code differs from the remote machine code of this connection are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WelneTro.UiMessage;
using VCom.Windows;
using System.Collections;
using WelneTro.MessageCommonStruct;
using WelneTro.Utility.MultiLanguage;
using WelneTro.UiObject;
using WelneTro.UiMessageWorkStationStruct;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// DevicePointClassManageDiaolg.xaml 的交互逻辑
    /// </summary>
    public partial class DevicePointClassManageDiaolg : BasePopupDialog
    {
        /// <summary>
        /// Channel used both to send every message and to supply the machine code that filters the
        /// singleton's data and events.
        /// </summary>
        private UiServerTcpCommunication m_Communication = null;
        /// <summary>
        /// Holds the same info objects that the list rows display, so the event handlers can find a
        /// row by class id. Only Init and the added handler insert entries, and neither inserts an
        /// id that is already present.
        /// </summary>
        private Dictionary<Int32, DevicePointClassInfo> m_DevicePointClassInfoList = new Dictionary<Int32, DevicePointClassInfo>();

        public DevicePointClassManageDiaolg(UiServerTcpCommunication communication)
        {
            // InitializeComponent has to run before Init because Init configures m_serverList. The
            // communication field also has to be set before Init, which reads its machine code.
            this.InitializeComponent();
            this.m_Communication = communication;
            this.Init();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            // These unsubscribe the handlers Init attached. The singleton keeps references to the
            // handlers, so without this the closed dialog would stay reachable and would go on
            // handling events.
            DevicePointClassUtility.Singleton.DevicePointClassAdded -= Singleton_DevicePointClassAdded;
            DevicePointClassUtility.Singleton.DevicePointClassChanged -= Singleton_DevicePointClassChanged;
            DevicePointClassUtility.Singleton.DevicePointClassDeleted -= Singleton_DevicePointClassDeleted;
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Passes null instead of an existing class, unlike the edit button, which passes the
            // selected row's class.
            EditDevicePointClassDialog dialog = new EditDevicePointClassDialog(null);
            // Runs when the dialog's window state changes. A class is sent to the server only when
            // the dialog result is OK.
            dialog.ShowDialog(delegate(Object obj, UiWindowStateChangedEventArgs args)
            {
                if (dialog.DialogResult == DialogResult.OK)
                {
                    this.AddDevicePointClass(dialog.CurrentDevicePointClass);
                }
            });
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Takes every selected row. Inherent classes are filtered out later, inside
            // DeleteDevicePointClass.
            IEnumerable<DevicePointClassInfo> dpcIfoList = this.m_serverList.SelectedDataItem.Cast<DevicePointClassInfo>();
            this.DeleteDevicePointClass(dpcIfoList);
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Only the first selected row is edited. The selection handler enables this button
            // only when exactly one row is selected.
            if (this.m_serverList.SelectedItems.Count > 0)
            {
                DevicePointClassInfo info = this.m_serverList.SelectedItems[0].DataItem as DevicePointClassInfo;
                // An inherent class, or a row whose data is not a DevicePointClassInfo, shows a
                // localized error message instead of opening the editor.
                if (info != null && !info.DevicePointClass.Inherent)
                {
                    EditDevicePointClassDialog dialog = new EditDevicePointClassDialog(info.DevicePointClass);
                    dialog.ShowDialog(delegate(Object obj, UiWindowStateChangedEventArgs args)
                    {
                        if (dialog.DialogResult == DialogResult.OK)
                        {
                            this.UpdateDevicePointClass(dialog.CurrentDevicePointClass);
                        }
                    });
                }
                else
                {
                    UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("DevicePointClassManageDiaolg.EditError", this), null);
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #region 添加一个设备点类

        /// <summary>
        /// 添加一个设备点类
        /// </summary>
        /// <param name="devicePointClass"></param>
        private void AddDevicePointClass(UiDevicePointClass devicePointClass)
        {
            // The message data carries two items in order: a parent identity of class AreaClass
            // with id -1, then the new class itself.
            UiObjectIdentity parentDeviceClass = new UiObjectIdentity(UiClassID.AreaClass, -1);
            UiMessageBag msg = new UiMessageBag(MsgOperator.AddNameObject, this.m_Communication.TopLevelServerNO);
            msg.MessageData = new List<Object>();
            msg.MessageData.Add(parentDeviceClass);
            msg.MessageData.Add(devicePointClass);

            // The reply arrives asynchronously. A failure code is turned into text and shown. On
            // success nothing happens here; the new row appears only if the singleton later raises
            // DevicePointClassAdded.
            this.m_Communication.SendMessageBag(msg, delegate(UiServerTcpCommunication comm, UiMessageBag rndMsg, UiMessageBag sndMsg)
            {
                if (!ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode))
                {
                    String operatingResultStr = Services.GetText(rndMsg.Head.ErrorCode);
                    UiMessageBox.ShowDialog(operatingResultStr, null);
                }
            });
        }

        #endregion

        #region 更新一个设备点类

        /// <summary>
        /// 更新一个设备点类
        /// </summary>
        /// <param name="devicePointClass"></param>
        private void UpdateDevicePointClass(UiDevicePointClass devicePointClass)
        {
            UiMessageBag msg = new UiMessageBag(MsgOperator.UpdateNameObject, this.m_Communication.TopLevelServerNO);
            List<UiNameObject> updateNameObjectList = new List<UiNameObject>();
            updateNameObjectList.Add(devicePointClass);
            // The single data item is a list of name objects, which here holds just the one edited
            // class.
            msg.MessageData.Add(updateNameObjectList);

            this.m_Communication.SendMessageBag(msg, delegate(UiServerTcpCommunication comm, UiMessageBag rndMsg, UiMessageBag sendMsg)
            {
                // A message is shown only when the reply succeeded and carries more than one data
                // item. The first item is read as a list of per-object results, and the text of
                // its first result is appended to the localized edit-failure text.
                if (ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode) && rndMsg.MessageData.Count > 1)
                {
                    List<OperatingResultsStruct> resultList = rndMsg.MessageData[0] as List<OperatingResultsStruct>;
                    if (resultList != null && resultList.Count > 0)
                    {
                        String operatingResultStr = Services.GetText(resultList[0].OperationResult);
                        UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("DevicePointClassManageDiaolg.EditDevicepointFail", this) + operatingResultStr, null);
                    }
                }
            });
        }
        #endregion

        #region 删除设备点类

        /// <summary>
        /// 删除设备点集合
        /// </summary>
        /// <param name="devicePointClassInfoList"></param>
        private void DeleteDevicePointClass(IEnumerable<DevicePointClassInfo> devicePointClassInfoList)
        {
            UiMessageBox.OKAndCanelEvenTreatment treatment = null;
            // An empty selection shows no prompt and sends nothing.
            if (devicePointClassInfoList.Count() > 0)
            {
                String message = MultiLanguageHelper.GetMultiLanguage("DevicePointClassManageDiaolg.IsDeleteDevicePointClass", this);
                String caption = MultiLanguageHelper.GetMultiLanguage("Common.AppTitle");
                UiMessageIcons icon = UiMessageIcons.Question;
                UiMessageButtons buttons = UiMessageButtons.OKCancel;
                if (treatment == null)
                {
                    // Deletion runs only when the message box reports DialogResult.Yes; any other
                    // result does nothing.
                    treatment = delegate(DialogResult dialogResult)
                    {
                        if (dialogResult == DialogResult.Yes)
                        {
                            UiMessageBag msg = new UiMessageBag(MsgOperator.DeleteNameObject, this.m_Communication.TopLevelServerNO);
                            // One message bag is reused, and its data is cleared before each
                            // class, so every request carries exactly one identity. Each request
                            // is sent with SendMessageBagWait and waits for its reply. Inherent
                            // classes are skipped. The first failure shows its error text and
                            // stops the loop, so classes deleted earlier in the loop stay deleted.
                            // For example, if the second of three requests fails, only the first
                            // class is removed and the third is never sent.
                            foreach (DevicePointClassInfo dpcInfo in devicePointClassInfoList)
                            {
                                if (!dpcInfo.DevicePointClass.Inherent)
                                {
                                    UiDevicePointClass dpc = dpcInfo.DevicePointClass;
                                    msg.MessageData.Clear();
                                    UiObjectIdentity obj = new UiObjectIdentity(UiClassID.DevicePointClass, dpc.Id);
                                    msg.MessageData.Add(obj);
                                    UiMessageBag rndMessage = this.m_Communication.SendMessageBagWait(msg);
                                    if (!ResultCodeEnumJudgeHelper.IsSucceeded(rndMessage.Head.ErrorCode))
                                    {
                                        UiMessageBox.ShowDialog(Services.GetText(rndMessage.Head.ErrorCode), null);
                                        break;
                                    }
                                }
                            }
                        }
                    };
                }

                // The confirmation uses OK and Cancel buttons; the treatment delegate receives the
                // user's choice.
                UiMessageBox.ShowDialog(message, caption, icon, buttons, treatment);
            }    
        }
        #endregion

        #region 初始化设备点类树列表
        /// <summary>
        /// 初始化设备点类树列表
        /// </summary>
        private void Init()
        {
            // The two columns bind to the row object's FullName and Description through the
            // DataItem path, each with a width argument of 60.
            this.m_serverList.AddField(MultiLanguageHelper.GetMultiLanguage("DevicePointClassManageDiaolg.Name", this), "DataItem.FullName", 60);
            this.m_serverList.AddField(MultiLanguageHelper.GetMultiLanguage("DevicePointClassManageDiaolg.Description", this), "DataItem.Description", 60);
            this.m_serverList.SelectedItemsChanged += new EventHandler<EventArgs>(m_serverList_SelectedItemsChanged);

            // Paired with the three unsubscriptions in OnClosing.
            DevicePointClassUtility.Singleton.DevicePointClassAdded += Singleton_DevicePointClassAdded;
            DevicePointClassUtility.Singleton.DevicePointClassChanged += Singleton_DevicePointClassChanged;
            DevicePointClassUtility.Singleton.DevicePointClassDeleted += Singleton_DevicePointClassDeleted;

            // Fetches only the classes for this connection's remote machine code. A null result
            // leaves the list empty.
            List<UiDevicePointClass> devicePointClassList = DevicePointClassUtility.Singleton.GetDevicePointClassList(this.m_Communication.RemoteStringMachineCode);
            if (devicePointClassList != null)
            {
                foreach(UiDevicePointClass var in devicePointClassList)
                {
                    // When two classes share an id, only the first one gets a row.
                    if (!this.m_DevicePointClassInfoList.ContainsKey(var.Id))
                    {
                        DevicePointClassInfo info = new DevicePointClassInfo();
                        info.Id = var.Id;
                        info.FullName = var.FullName;
                        info.Description = var.Description;
                        info.DevicePointClass = var;

                        // The second argument is true for non-inherent classes here, while the
                        // added handler always passes false.
                        this.m_serverList.SetItem(info, var.Inherent == false);
                        this.m_DevicePointClassInfoList.Add(info.Id, info);
                    }
                }
            }
        }

        #endregion

        #region 设备点类删除

        /// <summary>
        /// 设备点类删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Singleton_DevicePointClassDeleted(object sender, ObjectInfoChangeArgs e)
        {
            // Null arguments and events for other machine codes are ignored.
            if (e != null && e.MachineCode == this.m_Communication.RemoteStringMachineCode)
            {
                DevicePointClassInfo dpcInfo;
                // Ids with no row are ignored. The row is removed from the list, but its
                // dictionary entry is kept, so a later added event with the same id fails the
                // ContainsKey check and adds no row.
                if (this.m_DevicePointClassInfoList.TryGetValue(e.NameObject.Id, out dpcInfo))
                {
                    this.m_serverList.DeleteItem(dpcInfo);
                }
            }
        }
        #endregion

        #region 设备点类修改

        /// <summary>
        /// 设备点类修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Singleton_DevicePointClassChanged(object sender, ObjectInfoChangeArgs e)
        {
            if (e != null && e.MachineCode == this.m_Communication.RemoteStringMachineCode)
            {
                // Name objects that are not UiDevicePointClass are ignored.
                UiDevicePointClass devicePointClass = e.NameObject as UiDevicePointClass;
                if (devicePointClass != null)
                {
                    DevicePointClassInfo dpcInfo;
                    // Updates the existing row object in place. An id that has no dictionary entry
                    // is ignored rather than added.
                    if (this.m_DevicePointClassInfoList.TryGetValue(devicePointClass.Id, out dpcInfo))
                    {
                        dpcInfo.Id = devicePointClass.Id;
                        dpcInfo.FullName = devicePointClass.FullName;
                        dpcInfo.Description = devicePointClass.Description;
                        dpcInfo.DevicePointClass = devicePointClass;
                    }
                }
            }
        }
        #endregion

        #region 设备点类添加

        /// <summary>
        /// 设备点类添加
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Singleton_DevicePointClassAdded(object sender, ObjectInfoChangeArgs e)
        {
            if (e != null && e.MachineCode == this.m_Communication.RemoteStringMachineCode)
            {
                UiDevicePointClass devicePointClass = e.NameObject as UiDevicePointClass;
                if (devicePointClass != null)
                {
                    // An id already in the dictionary is skipped, so a repeated added event never
                    // creates a second row.
                    if (!this.m_DevicePointClassInfoList.ContainsKey(devicePointClass.Id))
                    {
                        DevicePointClassInfo info = new DevicePointClassInfo();
                        info.Id = devicePointClass.Id;
                        info.FullName = devicePointClass.FullName;
                        info.Description = devicePointClass.Description;
                        info.DevicePointClass = devicePointClass;

                        // Unlike Init, which passes true for non-inherent classes, this always
                        // passes false.
                        this.m_serverList.SetItem(info, false);
                        this.m_DevicePointClassInfoList.Add(info.Id,info);
                    }
                }
            }
        }

        #endregion

        #region 列表选择项改变
        /// <summary>
        /// 列表选择项改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_serverList_SelectedItemsChanged(object sender, EventArgs e)
        {
            // Button states follow the selection count. No selection, or a null selection list,
            // disables both buttons. One selected row enables edit and delete. More than one
            // enables delete only; for example, selecting three rows leaves edit disabled and
            // delete enabled.
            List<object> selectedDataList = this.m_serverList.SelectedDataItem;
            if (selectedDataList != null)
            {
                Int32 selectedCount = selectedDataList.Count;

                if (selectedCount == 0)
                {
                    btnDelete.IsEnabled = false;
                    btnEdit.IsEnabled = false;
                    return;
                }
                else if (selectedCount == 1)
                {
                    btnEdit.IsEnabled = true;
                }
                else
                {
                    btnEdit.IsEnabled = false;
                }

                btnDelete.IsEnabled = true;
            }
            else
            {
                btnDelete.IsEnabled = false;
                btnEdit.IsEnabled = false;
            }
        }
        #endregion
    }
}
