/*
 * Edits the list of TCP ports that a data collection server listens on. When the dialog is built,
 * it queries the top-level server for every ModbusCollectServer object and picks the one whose
 * machine code matches the connected remote machine. It then fills the list with that server's
 * ports. Add, edit and delete change only the list rows, and each add or edit is checked for
 * duplicates. Nothing is sent until OK, which copies the rows into the server object's PortList
 * and pushes it through UiNameObjectManager; the dialog closes with OK only after that update
 * succeeds.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using VCom.Windows;
using VCom.Windows.Helper;
using WelneTro.Utility.MultiLanguage;
using VCom.Windows.Common;
using WelneTro.MessageCommonStruct;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// Interaction logic for ListenPortSettingDialog.xaml
    /// </summary>
    public partial class ListenPortSettingDialog : BasePopupDialog
    {
        /// <summary>
        /// Connection used for both the lookup query and the final update. It is assigned before
        /// Init runs because the query reads its server number and machine code.
        /// </summary>
        UiServerTcpCommunication m_Communication;
        /// <summary>
        /// Server object found by the lookup. It stays null if no server matched, and then OK does
        /// nothing.
        /// </summary>
        UiModbusCollectServer   m_CurrentServerObject;

        public ListenPortSettingDialog(UiServerTcpCommunication communication)
        {
            // Must run first, because it creates lbPort and the buttons that Init configures.
            InitializeComponent();

            m_Communication =   communication;

            Init();
        }

        void Init()
        {
            Header  =   "设置服务监听端口";

            lbPort.AddOrderField("序号", 60);
            // Each row is a ListenPortInfo, and the column binds to its Port through
            // DataItem.Port.
            lbPort.AddField("端口号", "DataItem.Port", 200);

            lbPort.SelectedItemsChanged +=new EventHandler<EventArgs>(lbPort_SelectedItemsChanged);

            // The reply arrives in a callback, so the list fills after the constructor returns. A
            // null result means no matching server was found and shows an error instead.
            GetCollectServerObject((UiNameObject obj) =>
            {
                m_CurrentServerObject   =   obj as UiModbusCollectServer;

                if (m_CurrentServerObject != null)
                {
                    if (m_CurrentServerObject.PortList != null)
                    {
                        foreach (int port in m_CurrentServerObject.PortList)
                        {
                            lbPort.SetItem(new ListenPortInfo(port), false);
                        }
                    }
                }
                else
                {
                    UiMessageBox.ShowDialog("无法获取数据采集服务对象!");
                }
            });
        }

        /// <summary>
        /// Keeps the buttons in step with the selection. With nothing selected both are disabled,
        /// any selection enables Delete, and Edit is enabled only for exactly one row; for example,
        /// two selected rows leave Delete on and Edit off.
        /// </summary>
        void lbPort_SelectedItemsChanged(object sender, EventArgs e)
        {
            if (lbPort.SelectedItems.Count == 0)
            {
                btnEdit.IsEnabled = false;

                btnDelete.IsEnabled = false;
            }
            else
            {
                // Edit starts disabled here and is turned back on just below when exactly one row
                // is selected.
                btnEdit.IsEnabled = false;

                btnDelete.IsEnabled = true;

                if (lbPort.SelectedItems.Count == 1)
                {
                    btnEdit.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Queries all ModbusCollectServer objects on the top-level server and passes the one
        /// matching the remote machine code, or null, to action.
        /// </summary>
        void GetCollectServerObject(Action<UiNameObject> action)
        {
            UiMessageBag    reqMsg  =   new WelneTro.UiMessage.UiMessageBag(MessageClassTag.c_ltQueryAttributeAllOfClassStaticly, m_Communication.TopLevelServerNO);
            reqMsg.MessageData.Add((UiObjectSaveMode)(0x00FFFFFF));
            reqMsg.MessageData.Add(UiClassID.ModbusCollectServer);
            reqMsg.MessageData.Add(true);
            reqMsg.MessageData.Add(m_Communication.TopLevelServerNO.Value);

            // Lower-cased here and on each candidate so that the comparison ignores case.
            string  machineCode =   m_Communication.RemoteStringMachineCode.ToLower();

            m_Communication.SendMessageBag(reqMsg, (comm, rndMsg, rstMsg) =>
            {
                UiNameObject    obj =   null;

                // The object list is read from element 6, so the reply needs at least seven
                // elements. A failed reply or a shorter one leaves obj null.
                if (rndMsg.Head.ErrorCode.IsSucceeded() &&
                    rndMsg.MessageData != null &&
                    rndMsg.MessageData.Count > 6)
                {
                    var list    =   rndMsg.MessageData[6] as List<UiNameObject>;

                    // The first server whose converted machine code equals the remote one is used,
                    // and the loop stops there.
                    foreach (UiNameObject item in list)
                    {
                        var modbusCollectServer =   item as UiModbusCollectServer;
                        if (modbusCollectServer != null &&
                            ParseUtility.ConvertMachineCodeToString(modbusCollectServer.MachineCode).ToLower() == machineCode)
                        {
                            obj =   modbusCollectServer;
                            break;
                        }
                    }
                }

                // action runs on every reply, including when nothing matched, so the caller must
                // handle null.
                if (action != null)
                {
                    action(obj);
                }
            });
        }

        void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (m_Communication != null &&
                m_CurrentServerObject != null)
            {
                // A set drops repeated ports, so rows 502, 502 and 503 are stored as {502, 503}.
                HashSet<int>    hashSet =   new HashSet<int>();

                foreach (object dataItem in lbPort.DataItems)
                {
                    ListenPortInfo  item    =   dataItem as ListenPortInfo;
                    if (item != null)
                    {
                        hashSet.Add(item.Port);
                    }
                }

                // The server object is changed here, before the update is sent.
                m_CurrentServerObject.PortList  =   hashSet;

                // DialogResult is set only on success. On failure the error text is shown and the
                // dialog stays open, so the user can retry or cancel.
                UiNameObjectManager.Single.UpdateNameObject(m_Communication, m_CurrentServerObject, (errorCode) =>
                    {
                        if (errorCode.IsSucceeded())
                        {
                            DialogResult    =   DialogResult.OK;
                        }
                        else
                        {
                            UiMessageBox.ShowDialog("设置失败，原因: " + Services.GetText(errorCode));
                        }
                    });
            }
        }

        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult    =   DialogResult.Cancel;
        }

        /// <summary>
        /// Adds a row only after EditPortDialog returns OK. CheckValue rejects any port already in
        /// the list; with 502 listed, entering 502 fails and 503 passes.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            var dialog  =   new EditPortDialog();
            dialog.Header   =   "添加端口号";
            dialog.CheckValue   =   (tempValue) =>
                {
                    foreach (object dataItem in lbPort.DataItems)
                    {
                        ListenPortInfo  item    =   dataItem as ListenPortInfo;
                        if (item != null &&
                            tempValue == item.Port)
                        {
                            return  false;
                        }
                    }

                    return  true;
                };

            dialog.ShowDialog((obj, args) =>
                {
                    if (dialog.DialogResult == DialogResult.OK)
                    {
                        lbPort.SetItem(new ListenPortInfo(dialog.Port), false);
                    }
                }, false, false);
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Edits the first selected row; the selection handler enables this button only when
            // exactly one row is selected.
            if (lbPort.SelectedDataItem != null &&
                lbPort.SelectedDataItem.Count > 0)
            {
                ListenPortInfo  portInfo    =   lbPort.SelectedDataItem[0] as ListenPortInfo;
                if (portInfo != null)
                {
                    var dialog  =   new EditPortDialog();
                    dialog.Header = "编辑端口号";
                    dialog.Port = portInfo.Port;
                    dialog.CheckValue   =   (tempValue) =>
                        {
                            foreach (object dataItem in lbPort.DataItems)
                            {
                                ListenPortInfo  item    =   dataItem as ListenPortInfo;
                                // The row being edited is skipped by reference, so keeping its own
                                // port passes but taking another row's port fails. With 502 and
                                // 503 listed, editing 502 to 502 passes and 502 to 503 fails.
                                if (item != null &&
                                    portInfo != item &&
                                    tempValue == item.Port)
                                {
                                    return  false;
                                }
                            }

                            return  true;
                        };

                    dialog.ShowDialog((obj, args) =>
                    {
                        if (dialog.DialogResult == DialogResult.OK)
                        {
                            // Updates the existing row object in place rather than adding a new
                            // row.
                            portInfo.Port   =   dialog.Port;
                        }
                    }, false, false);
                }
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Removes the selected rows only after the user confirms. Like add and edit, this
            // changes only the list until OK is pressed.
            UiMessageBox.ShowDialog("是否删除选中的端口号?", "提示", UiMessageButtons.OKAndCanel, (dialogResult) =>
                {
                    if (dialogResult == DialogResult.OK)
                    {
                        lbPort.DeleteSelectedItem();
                    }
                });
        }
    }
}
