/*
 * Popup dialog with two modes chosen by whether a tree node is given. With a node, it builds a
 * grid of a template combo box, a full-screen check box and X/Y ratio boxes, and fills the combo
 * asynchronously from the server. OK keeps the chosen template, and the caller then takes
 * GetCellExtData. LoadCellExtData can prefill the check box and ratios from existing bytes before
 * that. Without a node, loading the dialog opens SetSimpleMapTemeplateFileObject for the template
 * object and adopts that window's result object and dialog result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using VCom.Windows;
using WelneTro.MessageCommonStruct;
using WelneTro.Tree;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// 简易画面设置。
    /// 有节点时为地图项选择简易画面模板、显示模式和屏幕比例，结果由 GetCellExtData 写成
    /// ShowCustomSimplenessControl.LoadCellExtData 读取的扩展数据；
    /// 没有节点时编辑模板对象本身（名称和描述）。
    /// </summary>
    public class EditCustomSimplenessWin : BasePopupDialog
    {
        private UiServerTcpCommunication m_TcpCom;
        private UiTreeDataNode m_Node;
        private UiSimpleMapTemplateFileObject m_FileObject;
        /// <summary>
        /// Filled only by LoadCellExtData and written back by GetCellExtData. Nothing in this
        /// dialog edits the entries, so they pass through unchanged.
        /// </summary>
        private Dictionary<UiMJobjectKey, List<string>> m_DicCellCorrespondence = new Dictionary<UiMJobjectKey, List<string>>();

        private ComboBox m_cmbTemplate = new ComboBox() { DisplayMemberPath = "FullName" };
        private CheckBox m_chkFull = new CheckBox() { Content = MultiLanguageHelper.GetMultiLanguage("EditCustomSimplenessWin.Full") };
        /// <summary>
        /// Both ratio boxes start at "0". Their text must parse as a double for OK to be accepted.
        /// </summary>
        private TextBox m_txtXRatio = new TextBox() { Text = "0" };
        private TextBox m_txtYRatio = new TextBox() { Text = "0" };

        public EditCustomSimplenessWin(UiServerTcpCommunication com, UiTreeDataNode node, UiSimpleMapTemplateFileObject fileObject = null)
        {
            m_TcpCom = com;
            m_Node = node;
            m_FileObject = fileObject;
            this.Width = 360;
            this.Height = 240;
            if (node == null)
            {
                // 编辑模板对象：打开名称描述窗口，其结果即本窗口的结果
                this.Loaded += (sender, e) => EditFileObject();
                return;
            }

            Grid grid = new Grid() { Margin = new Thickness(10) };
            // Five auto-height rows: four field rows plus row 4 for the buttons.
            for (int i = 0; i < 5; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            }
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            AddRow(grid, 0, MultiLanguageHelper.GetMultiLanguage("EditCustomSimplenessWin.Template"), m_cmbTemplate);
            AddRow(grid, 1, "", m_chkFull);
            AddRow(grid, 2, "X:", m_txtXRatio);
            AddRow(grid, 3, "Y:", m_txtYRatio);

            Button btnOk = new Button() { Content = MultiLanguageHelper.GetMultiLanguage("Common.OK"), Width = 75, Margin = new Thickness(5) };
            btnOk.Click += btnOk_Click;
            Button btnCancel = new Button() { Content = MultiLanguageHelper.GetMultiLanguage("Common.Cancel"), Width = 75, Margin = new Thickness(5) };
            btnCancel.Click += (sender, e) => { this.DialogResult = DialogResult.Cancel; };
            StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(btnOk);
            buttons.Children.Add(btnCancel);
            Grid.SetRow(buttons, 4);
            Grid.SetColumnSpan(buttons, 2);
            grid.Children.Add(buttons);
            this.Content = grid;
            LoadTemplates();
        }

        private static void AddRow(Grid grid, int row, string label, FrameworkElement element)
        {
            TextBlock text = new TextBlock() { Text = label, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(5) };
            Grid.SetRow(text, row);
            grid.Children.Add(text);
            element.Margin = new Thickness(5);
            Grid.SetRow(element, row);
            Grid.SetColumn(element, 1);
            grid.Children.Add(element);
        }

        private void EditFileObject()
        {
            // Without a passed object, a fresh template object is created so the inner window
            // always has something to edit.
            UiSimpleMapTemplateFileObject fileObject = m_FileObject ?? UiNameObject.CreateObject(UiClassID.SimpleMapTemplateFileObject) as UiSimpleMapTemplateFileObject;
            SetSimpleMapTemeplateFileObject setWin = new SetSimpleMapTemeplateFileObject(fileObject, m_TcpCom);
            setWin.Header = this.Header;
            setWin.ShowDialog((obj, args) =>
            {
                // The inner window's object and result become this dialog's own, so the caller
                // reads them from here.
                m_FileObject = setWin.FinishObject;
                this.DialogResult = setWin.DialogResult;
            });
        }

        /// <summary>
        /// 取服务器上的简易画面模板列表
        /// </summary>
        private void LoadTemplates()
        {
            UiMessageBag msg = new UiMessageBag((int)MessageRouteType.GET_NAME_OBJECT_STATE_TREE, m_TcpCom.TopLevelServerNO, MsgProperty.Normal, false);
            msg.MessageData.Add(UiObjectSaveMode.Temporary);
            msg.MessageData.Add(UiClassID.Id_SimpleMapTemplateFileObject);
            msg.MessageData.Add(false);
            msg.MessageData.Add(m_TcpCom.TopLevelServerNO.Value);
            m_TcpCom.SendMessageBag(msg, (com, responseMsg, requestMsg) =>
            {
                // The reply is used only when it succeeded and holds more than six items. Element
                // 6 is taken as the list of objects.
                if (responseMsg == null || !ResultCodeEnumJudgeHelper.IsSucceeded(responseMsg.Head.ErrorCode) || responseMsg.MessageData.Count <= 6)
                {
                    return;
                }
                List<UiNameObject> templates = responseMsg.MessageData[6] as List<UiNameObject>;
                if (templates == null)
                {
                    return;
                }
                // The send callback may run off the UI thread, so combo changes are marshalled
                // through the Dispatcher.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (UiNameObject template in templates)
                    {
                        UiSimpleMapTemplateFileObject fileObject = template as UiSimpleMapTemplateFileObject;
                        if (fileObject == null)
                        {
                            continue;
                        }
                        m_cmbTemplate.Items.Add(fileObject);
                        // Preselects the template whose Id matches the object passed in.
                        if (m_FileObject != null && m_FileObject.Id == fileObject.Id)
                        {
                            m_cmbTemplate.SelectedItem = fileObject;
                        }
                    }
                }));
            });
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            double x, y;
            UiSimpleMapTemplateFileObject fileObject = m_cmbTemplate.SelectedItem as UiSimpleMapTemplateFileObject;
            // Refuses to close when no template is chosen or either ratio fails to parse. The same
            // message is shown in every case.
            if (fileObject == null || !double.TryParse(m_txtXRatio.Text, out x) || !double.TryParse(m_txtYRatio.Text, out y))
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("EditeMapControl.PlsSelectBindingObject"));
                return;
            }
            // Keeps the chosen template so GetCellExtData writes its Id.
            m_FileObject = fileObject;
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// 读入地图项已有的扩展数据（格式同 GetCellExtData）
        /// </summary>
        public void LoadCellExtData(byte[] bytes)
        {
            // Twelve bytes is the fixed head: version, template id and entry count. Shorter input
            // leaves every field as it was.
            if (bytes == null || bytes.Length < 12)
            {
                return;
            }
            int index = 0;
            CustomSimplenessVersion version = (CustomSimplenessVersion)BitConverter.ToInt32(bytes, index);
            index += 4;
            // The stored template id is skipped. m_FileObject is not changed by loading.
            index += 4; // 模板对象编号，即构造时的文件对象
            // The old map is replaced even when the entry count is zero.
            m_DicCellCorrespondence = new Dictionary<UiMJobjectKey, List<string>>();
            int nameCount = BitConverter.ToInt32(bytes, index);
            index += 4;
            for (int i = 0; i < nameCount; i++)
            {
                // Each entry is ClassID, ID, ServerNO, a string count, and then for each string a
                // 4-byte length followed by that many Encoding.Default bytes. Example: one entry
                // holding one 3-byte string takes 16 + 4 + 3 = 23 bytes.
                UiMJobjectKey key = new UiMJobjectKey();
                key.ClassID = BitConverter.ToInt32(bytes, index);
                index += 4;
                key.ID = BitConverter.ToInt32(bytes, index);
                index += 4;
                key.ServerNO = BitConverter.ToInt32(bytes, index);
                index += 4;
                int count = BitConverter.ToInt32(bytes, index);
                index += 4;
                List<string> strList = new List<string>();
                for (int j = 0; j < count; j++)
                {
                    int length = BitConverter.ToInt32(bytes, index);
                    index += 4;
                    strList.Add(Encoding.Default.GetString(bytes, index, length));
                    index += length;
                }
                m_DicCellCorrespondence[key] = strList;
            }
            // The display mode is read only for versions above Base, and the two ratios only for
            // versions above AddSizeRatio.
            if (version > CustomSimplenessVersion.Base)
            {
                m_chkFull.IsChecked = (CustomSimpleWinModel)BitConverter.ToInt32(bytes, index) == CustomSimpleWinModel.Full;
                index += 4;
            }
            if (version > CustomSimplenessVersion.AddSizeRatio)
            {
                // Ratios are shown with double.ToString and read back with double.TryParse, both
                // in the current culture.
                m_txtXRatio.Text = BitConverter.ToDouble(bytes, index).ToString();
                index += 8;
                m_txtYRatio.Text = BitConverter.ToDouble(bytes, index).ToString();
                index += 8;
            }
        }

        /// <summary>
        /// 写出扩展数据：版本、模板对象编号、对应关系、显示模式、屏幕比例
        /// </summary>
        public byte[] GetCellExtData()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ms);
            // Always writes the Version3 head and every trailing field: the display mode and both
            // ratios.
            writer.Write((int)CustomSimplenessVersion.Version3);
            // -1 stands for "no template" when none was chosen.
            writer.Write(m_FileObject == null ? -1 : m_FileObject.Id);
            writer.Write(m_DicCellCorrespondence.Count);
            foreach (KeyValuePair<UiMJobjectKey, List<string>> pair in m_DicCellCorrespondence)
            {
                writer.Write(pair.Key.ClassID);
                writer.Write(pair.Key.ID);
                writer.Write(pair.Key.ServerNO);
                writer.Write(pair.Value.Count);
                foreach (string str in pair.Value)
                {
                    // Each string is written as a length prefix plus its Encoding.Default bytes,
                    // matching the loop in LoadCellExtData. BinaryWriter writes ints
                    // little-endian, which agrees with BitConverter on little-endian hosts.
                    byte[] strBytes = Encoding.Default.GetBytes(str);
                    writer.Write(strBytes.Length);
                    writer.Write(strBytes);
                }
            }
            writer.Write((int)(m_chkFull.IsChecked == true ? CustomSimpleWinModel.Full : CustomSimpleWinModel.Default));
            double x, y;
            // double.TryParse sets its out value to 0 on failure, so unparseable ratio text is
            // written as 0.
            double.TryParse(m_txtXRatio.Text, out x);
            double.TryParse(m_txtYRatio.Text, out y);
            writer.Write(x);
            writer.Write(y);
            // Flush makes sure everything written has reached the MemoryStream before ToArray
            // copies it.
            writer.Flush();
            return ms.ToArray();
        }
    }
}
