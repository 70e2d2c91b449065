/*
 * Edits or creates a custom map cell. The user picks a cell file, whose bytes are kept and
 * previewed. On OK, the name, description, file name, MD5 and length are written onto a
 * UiMapCustomCellFileObject and sent to the server. The fields m_DataBytes and m_FileName carry
 * the chosen file, or the existing object's file, from the picker or constructor to btnOK_Click.
 * The object's Id decides the request: -1 goes through AddUiObject, any other value through
 * EditUiObject, both over the same UiServerTcpCommunication.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using WelneTro.Tree;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using VCom.Windows;
using VCom.Windows.SystemDialogControl;
using SyvoRo.Data;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessageWorkStationStruct;
using WelneTro.Services;
using WelneTro.TreeView;
using WelneTro.Utility.MultiLanguage;
using WelneTro;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// EditMapCellDetail.xaml 的交互逻辑
    /// </summary>
    public partial class EditMapCellDetail : BasePopupDialog
    {
        /// <summary>
        /// Object being edited; it stays null when the dialog is opened for a new cell, until OK
        /// creates one.
        /// </summary>
        UiMapCustomCellFileObject m_dataObject;

        string m_FileName = "";

        /// <summary>
        /// Raw cell file contents; null until a file is loaded, and OK refuses to save while it is
        /// null.
        /// </summary>
        byte[] m_DataBytes = null;

        UiServerTcpCommunication m_com;

        /// <summary>
        /// The header text is set before InitializeComponent, and the communication object is used
        /// for every send from this dialog.
        /// </summary>
        public EditMapCellDetail(UiServerTcpCommunication tcpcom)
        {
            this.Header = MultiLanguageHelper.GetMultiLanguage("EditMapCellDetail.Header", this);
            m_com = tcpcom;
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the first constructor so the header and controls exist before the text boxes
        /// are filled from the existing object.
        /// </summary>
        public EditMapCellDetail(UiMapCustomCellFileObject cellfileObject, UiServerTcpCommunication tcpcom)
            : this(tcpcom)
        {
            m_dataObject = cellfileObject;
            this.txtCellName.Text = cellfileObject.FullName;
            this.txtCellDesc.Text = cellfileObject.Description;

            m_DataBytes = cellfileObject.GetFileData();
            m_FileName = cellfileObject.FileName;

            // Only stored data gets a preview; with no data the image stays empty and the user
            // must pick a file before OK.
            if (m_DataBytes != null)
            {
                MapCustomCellDetail mc = MapCustomCellDetail.LoadCellDetail(m_DataBytes);
                this.imgPic.Source = mc.CellPic;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in order: first a blank or whitespace-only name, then missing file data;
            // each shows its message and leaves the dialog open.
            if (this.txtCellName.Text.Trim() == "")
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("EditMapCellDetail.CellNameError", this));
                return;
            }

            if (m_DataBytes == null)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("EditMapCellDetail.CellDataError", this));
                return;
            }

            if (m_dataObject == null)
            {
                m_dataObject = UiMapCustomCellFileObject.CreateObject();
            }

            m_dataObject.FullName = this.txtCellName.Text.Trim();
            m_dataObject.Description = txtCellDesc.Text;
            m_dataObject.FileName = m_FileName;
            // The MD5 and length come from the same bytes handed to SetFileData, so the three stay
            // consistent with one another.
            m_dataObject.FileMD5 = CommonUtility.GetMD5HashFromBytes(m_DataBytes);
            m_dataObject.FileLength = (ulong)m_DataBytes.Length;
            m_dataObject.SetFileData(m_DataBytes);

            // An Id of -1 marks an object the server has not stored yet.
            if (m_dataObject.Id == -1)
            {
                AddUiObject();
            }
            else
            {
                EditUiObject();
            }

            // Set once the send call returns; the server's answer is shown by the callback.
            this.DialogResult = VCom.Windows.DialogResult.OK;
        }

        private void AddUiObject()
        {
            // Sending needs the tree node for this communication; if none is found, nothing is
            // sent and no message is shown.
            UiTreeServerDataNode server = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetServerNodeByCommunication(m_com);
            if (server != null)
            {
                UiMessageBag msg = new UiMessageBag((int)MessageRouteType.ADD_OR_UPDATE_NAME_OBJECT, m_com.TopLevelServerNO, MsgProperty.Normal, false);
                // The request carries an identity of class Invalid and id -1, followed by the
                // object itself.
                msg.MessageData.Add(new UiObjectIdentity(UiClassID.Invalid, -1));
                msg.MessageData.Add(m_dataObject);

                m_com.SendMessageBag(msg, (comm, msgRnd, msgRst) =>
                {
                    if (msgRnd != null)
                    {
                        if (ResultCodeEnumJudgeHelper.IsSucceeded(msgRnd.Head.ErrorCode))
                        {
                            //如果操作成功，则弹出提示
                            UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("EditMapCellDetail.AddSuccess", this));
                        }
                        else
                        {
                            //失败则弹出提示
                            UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("EditMapCellDetail.AddFailed", this) + WelneTro.Utility.MultiLanguage.Services.GetText(msgRnd.Head.ErrorCode));
                        }
                    }
                });
            }
        }

        private void EditUiObject()
        {
            UiMessageBag msg = new UiMessageBag((int)MessageRouteType.UPDATE_NAME_OBJECTS, m_com.TopLevelServerNO, MsgProperty.Normal, false);
            msg.MessageData.Add(new List<UiNameObject>() { m_dataObject });

            m_com.SendMessageBag(msg, (comm, msgRnd, msgRst) =>
            {
                // The reply is expected to hold a list of operation results as its first element;
                // only the first result's text is shown.
                if (msgRnd != null && msgRnd.MessageData.Count > 0)
                {
                    List<OperatingResultsStruct> operatingResults = msgRnd.MessageData[0] as List<OperatingResultsStruct>;
                    if (operatingResults != null && operatingResults.Count > 0)
                    {
                        UiMessageBox.ShowDialog(WelneTro.Utility.MultiLanguage.Services.GetText(operatingResults[0].OperationResult));
                    }
                }
            });
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        private void btnSelectMapCell_Click(object sender, RoutedEventArgs e)
        {
            UiOpenFileDialog openFileDialog = new UiOpenFileDialog();
            openFileDialog.Filter = MultiLanguageHelper.GetMultiLanguage("EditMapCellDetail.SelectMapCellFilter", this);
            // The picker starts in the CustomizeCell folder under the application path.
            openFileDialog.InitDirectory = UiServices.Path.AppPath + "\\CustomizeCell";

            openFileDialog.ShowDialog((obj, even) =>
            {
                if (openFileDialog.FileName != null && openFileDialog.FileName != "" && openFileDialog.DialogResult == DialogResult.OK)
                {
                    // The file is read whole. An error while reading or loading it is shown in a message box.
                    try
                    {
                    byte[] datas = File.ReadAllBytes(openFileDialog.FileName);
                    if (datas != null)
                    {
                        // The file is parsed before any field changes, so a load error leaves the
                        // previous name, description, picture and data in place.
                        MapCustomCellDetail mc = MapCustomCellDetail.LoadCellDetail(datas);
                        this.txtCellDesc.Text = mc.CellDesc;
                        this.imgPic.Source = mc.CellPic;
                        // The name comes from the short file name with ".cell" removed wherever it
                        // appears, e.g. "road.cell" gives "road".
                        this.txtCellName.Text = openFileDialog.ShortFileName.Replace(".cell", "");
                        m_FileName = openFileDialog.ShortFileName;
                        m_DataBytes = datas;
                    }
                    }
                    catch (Exception ex)
                    {
                        UiMessageBox.ShowDialog(ex.Message);
                    }
                }
            });
        }
    }
}
