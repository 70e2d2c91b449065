/*
 * Shows a name and description for a simple map template file object. On OK, it sends the object
 * to the server as a new object when its Id is -1, or as an update otherwise. The dialog closes
 * with OK only from inside the reply callback, after the server's result text is shown.
 * FinishObject then returns the object, which on an add has been replaced by the one the server
 * sent back.
 */
using WelneTro.UiMessage;
using VCom.Windows;
using SyvoRo.Data;
using WelneTro.UiObject;
using WelneTro.MessageCommonStruct;
using WelneTro.Utility.MultiLanguage;
using System.Collections.Generic;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// SetSimpleMapTemeplateFileObject.xaml 的交互逻辑
    /// </summary>
    public partial class SetSimpleMapTemeplateFileObject : BasePopupDialog
    {
        UiSimpleMapTemplateFileObject m_FileObject;

        UiServerTcpCommunication m_tcpCom;

        /// <summary>
        /// The passed object must not be null, since its name and description are read at once and
        /// it is the object OK will change.
        /// </summary>
        public SetSimpleMapTemeplateFileObject(UiSimpleMapTemplateFileObject fileObject, UiServerTcpCommunication com)
        {
            InitializeComponent();

            this.txtName.Text = fileObject.FullName;
            this.txtDesc.Text = fileObject.Description;
            m_FileObject = fileObject;
            m_tcpCom = com;
        }

        public UiSimpleMapTemplateFileObject FinishObject
        {
            get { return m_FileObject; }
        }

        private void btnOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only an empty name is rejected; otherwise the text boxes are copied onto the object
            // before it is sent.
            if (txtName.Text == "")
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("SetSimpleMapTemeplateFileObject.NameError", this));
                return;
            }
            else
            {
                m_FileObject.FullName = txtName.Text;
                m_FileObject.Description = this.txtDesc.Text;
            }

            if (m_FileObject.Id == -1)
            {
                // A new object is given a file length of 1, fixed MD5 and file name strings, and a
                // matching one-byte payload before being added.
                m_FileObject.FileLength = 1;
                m_FileObject.FileMD5 = "123";
                m_FileObject.FileName = "123";
                m_FileObject.SetFileData(new byte[] { 1 });

                AddUiObject(m_FileObject);
            }
            else
            {
                EditUiObject(m_FileObject);
            }
        }


        private void btnCanel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = VCom.Windows.DialogResult.Cancel;
        }

        private void AddUiObject(UiNameObject nameobject)
        {
            UiMessageBag msg = new UiMessageBag((int)MessageRouteType.ADD_OR_UPDATE_NAME_OBJECT, m_tcpCom.TopLevelServerNO, MsgProperty.Normal, false);

            msg.MessageData.Add(new UiObjectIdentity(UiClassID.Invalid, -1));
            msg.MessageData.Add(nameobject);

            m_tcpCom.SendMessageBag(msg, (comm, msgRnd, msgRst) =>
            {
                // With no reply, the dialog stays open and no message is shown.
                if (msgRnd != null)
                {
                    //增加
                    if (msgRnd.MessageData != null && msgRnd.MessageData.Count > 1)
                    {
                        // The second element of the reply becomes the object FinishObject returns;
                        // if it is not a UiSimpleMapTemplateFileObject, the field becomes null.
                        this.m_FileObject = msgRnd.MessageData[1] as UiSimpleMapTemplateFileObject;
                    }

                    UiMessageBox.ShowDialog(WelneTro.Utility.MultiLanguage.Services.GetText(msgRnd.Head.ErrorCode));

                    this.DialogResult = VCom.Windows.DialogResult.OK;
                }
            });
        }

        private void EditUiObject(UiNameObject nameobject)
        {
            UiMessageBag msg = new UiMessageBag((int)MessageRouteType.UPDATE_NAME_OBJECTS, m_tcpCom.TopLevelServerNO, MsgProperty.Normal, false);
            // Updates send the object inside a one-element list.
            msg.MessageData.Add(new List<UiNameObject>() { nameobject });

            m_tcpCom.SendMessageBag(msg, (comm, msgRnd, msgRst) =>
            {
                if (msgRnd != null)
                {
                    UiMessageBox.ShowDialog(WelneTro.Utility.MultiLanguage.Services.GetText(msgRnd.Head.ErrorCode));

                    this.DialogResult = VCom.Windows.DialogResult.OK;
                }
            });
        }
    }
}
