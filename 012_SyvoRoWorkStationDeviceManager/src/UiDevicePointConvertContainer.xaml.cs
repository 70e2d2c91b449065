/*
 * Edits a device point expression in a rich text control that shows each point reference as an
 * image. References are added as FindDevicePoint(device,index).Attribute(...).OutputValue() text
 * by a single or batch point selector, by file import or as typed operators. When the control
 * raises AddImageEvent, the handler resolves the image tag to a device point. It uses points
 * remembered from single selection first and otherwise asks the server for the device's points. It
 * then gives the image a path tooltip and a context menu. The current text can be exported, read
 * back through DevicePointExpress, or shown in DevicePointExpressionDataDialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using WelneTro.UiObject;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using SyvoRo.Windows.Controls;
using VCom.Windows;
using WelneTro.Services;
using System.Text.RegularExpressions;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// UiDevicePointConvertContainer.xaml 的交互逻辑
    /// </summary>
    public partial class UiDevicePointConvertContainer : UserControl
    {
        /// <summary>
        /// Used for tree lookups, point requests and the selector dialogs. Set in the constructor
        /// after the image handler is attached but before any text is added.
        /// </summary>
        UiServerTcpCommunication Communication = null;
        private string m_DevicePointExpress;
        private UiNameObject m_OriginDevicePoint;
        /// <summary>
        /// Maps an expression string inserted by single point selection to the chosen point. An
        /// image whose tag equals a key is resolved without a server request.
        /// </summary>
        private Dictionary<string, UiNameObject> m_dicStringObject = new Dictionary<string, UiNameObject>();
        /// <summary>
        /// The device being edited. It decides PointOriginalValue versus PointValue, and it
        /// replaces parsed device references of 0 or -1.
        /// </summary>
        private int m_iDeviceID;
        public UiDevicePointConvertContainer( UiServerTcpCommunication communication, UiNameObject originDevicePoint,int iDeviceID)
        {
            InitializeComponent();
            // Any failure while loading the button images is swallowed, so the control still
            // builds, only without those icons.
            try
            {
                InitControlImage();
            }
            catch
            {
            }
            this.richText.TextConfigPath = UiServices.Path.AppPath + "\\config\\MatchingImageConfig.xml";
            this.richText.LoadConfig();
            this.richText.AddImageEvent += new Action<System.Windows.Controls.Image, InlineUIContainer>(richText_AddImageEvent);
            this.Communication = communication;
            this.m_OriginDevicePoint = originDevicePoint;
            m_iDeviceID = iDeviceID;
            // Operators offered in the combo box; btnSetMake_Click inserts the selected text as
            // is.
            string[] setMark = new string[] { "+", "-", "*", "/", "||", "&&", "<", "<=", ">", ">=", "==", "!=" };
            foreach (string item in setMark)
            {
                this.commark.Items.Add(item);
            }
        }
        /// <summary>
        /// Each image path is built from the application folder. A missing file throws into the
        /// constructor's catch.
        /// </summary>
        void InitControlImage()
        {
            this.btnAddPoint.Content = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri(UiServices.Path.AppPath + "\\Images\\ExpressionImage\\AddPoint.png")) };
            this.btnExportDevicePoint.Content = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri(UiServices.Path.AppPath + "\\Images\\ExpressionImage\\Export.png")) };
            this.btnImporDevicePoint.Content = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri(UiServices.Path.AppPath + "\\Images\\ExpressionImage\\Import.png")) };
            this.btnBatchAddPointExpression.Content = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri(UiServices.Path.AppPath + "\\Images\\ExpressionImage\\BatchAdd.ico")) };
            this.btnLookDevicePoint.Content = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri(UiServices.Path.AppPath + "\\Images\\ExpressionImage\\Look.ico")) };
        }       
        private string getTreeFullPath(int serverNodId, int deviceId, UiNameObject nameObject, ref WelneTro.Tree.UiTreeDataNode dataNode)
        {
            dataNode = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetDeviceNode(serverNodId, deviceId);
            if (dataNode == null)
            {
                return null;
            }
            return dataNode.FullPath + "/" + nameObject.FullName;
        }
        /// <summary>
        /// Tries the local map first, then falls back to parsing the tag and looking up the
        /// device's points on the server.
        /// </summary>
        void richText_AddImageEvent(System.Windows.Controls.Image arg1, InlineUIContainer arg2)
        {
            UiNameObject temp = null;
            if (arg2.Tag != null && m_dicStringObject.TryGetValue(arg2.Tag.ToString(), out temp))
            {
                setRelevanceParament(arg1, arg2, temp);
                return;
            }
            if (arg2.Tag != null)
            {
                string temps = arg2.Tag.ToString();
                int id = 0;
                int index = 0;
                // Non-matching tags return false here and the image is left without a tooltip or
                // menu.
                if (GetNeedClassIdAndId(temps, ref id, ref index))
                {
                    if (id == -1 || id == 0)
                    {
                        id = m_iDeviceID;
                    }
                    WelneTro.Tree.UiTreeDataNode node = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetDeviceNode(Communication.TopLevelServerNodeID, id);
                    if (node == null)
                    {
                        return;
                    }
                  
                    // Requests all sub-objects of the device node whose class is UiDevicePoint or
                    // derived from it, with full object info.
                    UiMessageBag messge = new UiMessageBag(UiLinkNameObjectCommandId.GetSpecialSubObjectsReqCmdId, node.ServerNO, MsgProperty.None, false);
                    messge.MessageData = new List<object>();
                    messge.MessageData.Add(UiObjectSaveMode.ObjectAllInfo);
                    messge.MessageData.Add(new UiObjectIdentity(node.ObjectInfo.ObjectClassId, node.ObjectInfo.Id));
                    messge.MessageData.Add(new List<GetSpecialSubObjectsType>() { new GetSpecialSubObjectsType() { ClassID = UiClassID.UiDevicePoint, IsDerivedClass = true } });
                    Communication.SendMessageBag(messge, delegate(UiServerTcpCommunication tcpcom, UiMessageBag responMsg, UiMessageBag requestMsg)
                         {
                             if (responMsg == null)
                             {
                                 return;
                             }
                             // The response is read at position 2 below, so a count below 3
                             // returns here.
                             if (responMsg.MessageData.Count < 3)
                             {
                                 return;
                             }
                             List<UiNameObject> devicepoints = (List<UiNameObject>)responMsg.MessageData[2];
                             foreach (var item in devicepoints)
                             {
                                 UiDevicePoint devicepoint = item as UiDevicePoint;
                                 // The first point whose Index equals the index parsed from the
                                 // tag is used; if none matches, the image stays unchanged.
                                 if (devicepoint.Index == index)
                                 {
                                     setRelevanceParament(arg1, arg2, devicepoint);
                                     break;
                                 }
                             }
                         });
                }
            }
        }

        /// <summary>
        /// The tooltip text is null when the point's parent device has no tree node. The point is
        /// kept as the menu's DataContext.
        /// </summary>
        void setRelevanceParament(System.Windows.Controls.Image arg1, InlineUIContainer arg2, UiNameObject nameObject)
        {
            UiDevicePoint temp = nameObject as UiDevicePoint;
            ToolTip toolTip = new ToolTip();
            WelneTro.Tree.UiTreeDataNode dataNode=null;
            toolTip.Content=   getTreeFullPath(Communication.TopLevelServerNodeID, temp.ParentDeviceID, temp, ref dataNode);
            arg1.ToolTip = toolTip;
            ContextMenu menu = new ContextMenu();
            MenuItem editmenu = new MenuItem();
            editmenu.Header = MultiLanguageHelper.GetMultiLanguage("UiDevicePointConvertContainer.EditPoint", this);
            menu.Items.Add(editmenu);
            arg1.ContextMenu = menu;
            menu.DataContext = temp;
            editmenu.Click += delegate(object obj, RoutedEventArgs routEvent)
            {
                MenuItem item=obj as MenuItem;
            };
        }
        /// <summary>
        /// Only the first "(digits,digits)" group counts, so
        /// "FindDevicePoint(4294967295,3).Attribute(PointValue)" gives deviceID -1 (uint 4294967295
        /// cast to int) and index 3. Regex.Match never returns null: without a match the value is
        /// empty, uint.Parse("") throws, and the catch returns false. Numbers too large for uint,
        /// or for int in the index, also end in false.
        /// </summary>
        public static bool GetNeedClassIdAndId(string value, ref int deviceID, ref int index)
        {
            try
            {
                Match m = Regex.Match(value, @"\(\d+,\d+\)");
                if (m != null)
                {
                    string token = m.Value;
                    token = token.Replace("(", "").Replace(")", "");
                    string[] parts = token.Split(',');
                    deviceID = (int)uint.Parse(parts[0]);
                    index = int.Parse(parts[1]);
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                return false;
            }
            return false;
        }
        /// <summary>
        /// Read-only access to the current expression, taken from the rich text control each time
        /// it is read.
        /// </summary>
        public string DevicePointExpress
        {
            get
            {
                return richText.GetAllTexts();
            }
        }

        /// <summary>
        /// Null or empty input leaves the text unchanged.
        /// </summary>
        public void Convert(string conversion)
        {
            if (!String.IsNullOrEmpty(conversion))
            {
                richText.AddString(conversion);
            }
        }

        /// <summary>
        /// Hides the relation part of the last row and shows it on the row before. With 3 rows, row
        /// 2 is hidden and row 1 shown; with 1 row, only row 0 is hidden.
        /// </summary>
        private void ReFreshDevicePointConvertUI()
        {
            if (DevicePointConvertStkPanel.Children.Count == 1)
            {
                ReFreshDevicePointConvertUI(Visibility.Hidden, 0);
            }
            else
            {
                int count = DevicePointConvertStkPanel.Children.Count;
                ReFreshDevicePointConvertUI(Visibility.Hidden, count - 1);
                ReFreshDevicePointConvertUI(Visibility.Visible, count - 2);
            }
        }

        private void ReFreshDevicePointConvertUI(Visibility visible, int index)
        {
            UiDevicePointConvert countVisi = DevicePointConvertStkPanel.Children[index] as UiDevicePointConvert;
            if (countVisi != null)
                countVisi.SetRalationVisibility(visible);
        }

        /// <summary>
        /// The panel always keeps a row: deleting the only one clears its data instead of removing
        /// it.
        /// </summary>
        void ctrl_Deleted(object sender, EventArgs e)
        {
            if (DevicePointConvertStkPanel.Children.Count == 1)
            {
                UiDevicePointConvert ctrlOrigin = DevicePointConvertStkPanel.Children[0] as UiDevicePointConvert;
                if (ctrlOrigin != null)
                    ctrlOrigin.ClearData();
            }
            else
            {
                UiDevicePointConvert ctrl = sender as UiDevicePointConvert;
                if (ctrl != null)
                {
                    DevicePointConvertStkPanel.Children.Remove(ctrl);
                    ReFreshDevicePointConvertUI();
                }
            }
        }

        void ctrl_Added(object sender, EventArgs e)
        {
        }

        private void btnSetMake_Click(object sender, RoutedEventArgs e)
        {
            // e.Source == sender skips routed clicks raised by elements inside the button, and an
            // empty combo text inserts nothing.
            if (this.commark.Text != "" && e.Source == sender)
            {
                this.richText.AddString(commark.Text);
            }
        }

        private void btnAddDevicePoint_Click(object sender, RoutedEventArgs e)
        {
            UiDevicePointSelector devicePointSelector = new UiDevicePointSelector(Communication, null, null, null);
            EventHandler<UiWindowStateChangedEventArgs> handler = delegate(object senderX, UiWindowStateChangedEventArgs eX)
            {
                if (devicePointSelector.DialogResult == DialogResult.OK)
                {
                    if (devicePointSelector.SelectedDevicePoint != null)
                    {
                        // A point on the edited device is written with device 0xFFFFFFFF and
                        // PointOriginalValue, and any other point with its own device ID and
                        // PointValue. For device 5 and point index 3 on it, the text is
                        // "FindDevicePoint(4294967295,3).Attribute(PointOriginalValue).OutputValue()".
                        uint selid = (uint)(devicePointSelector.SelectedDevicePoint as UiDevicePoint).ParentDeviceID;
                        string attribute = "";
                        if (selid == m_iDeviceID)
                        {
                            attribute = "PointOriginalValue";
                        }
                        else
                        {
                            attribute = "PointValue";
                        }
                        if (selid == m_iDeviceID)
                        {
                            selid = 0xFFFFFFFF;
                        }
                        string conversion = string.Format("FindDevicePoint({0},{1}).Attribute({2}).OutputValue()", selid, (devicePointSelector.SelectedDevicePoint as UiDevicePoint).Index, attribute);
                        // The map entry is stored before AddString so that the image handler can
                        // find the point. The key check avoids Dictionary.Add throwing when the
                        // same point is inserted twice.
                        if (!m_dicStringObject.ContainsKey(conversion))
                        {
                            m_dicStringObject.Add(conversion, devicePointSelector.SelectedDevicePoint);
                        }
                        this.richText.AddString(conversion);
                    }
                }
            };
            devicePointSelector.ShowDialog(handler, false, false);
        }

        private void btnBatchAddPointExpression_Click(object sender, RoutedEventArgs e)
        {
            CustomMultiDevicePointSelector mudevicepoint = new CustomMultiDevicePointSelector(Communication, null, null, null, true);
            EventHandler<UiWindowStateChangedEventArgs> handler = delegate(object obj, UiWindowStateChangedEventArgs even)
            {
                if (mudevicepoint.DialogResult == DialogResult.OK)
                {
                    string conversion = "";
                    // DicSelectedDevicePointList maps device ID to point indexes. Unlike single
                    // selection, the key is written as is, even for the edited device, and nothing
                    // goes into the local map, so images are resolved by the server request.
                    foreach (var date in mudevicepoint.DicSelectedDevicePointList)
                    {
                        foreach (var item in date.Value)
                        {

                            // SelectSymbol goes before every expression once the text is
                            // non-empty. With empty text, points A and B and symbol "+", the
                            // result is "A+B".
                            if (!string.IsNullOrEmpty(this.richText.GetAllText()))
                            {
                                this.richText.AddString(mudevicepoint.SelectSymbol);
                            }
                            string attribute = "";
                            if (date.Key == m_iDeviceID)
                            {
                                attribute = "PointOriginalValue";
                            }
                            else
                            {
                                attribute = "PointValue";
                            }
                            conversion = string.Format("FindDevicePoint({0},{1}).Attribute({2}).OutputValue()", date.Key, item, attribute);
                            this.richText.AddString(conversion);
                        }
                    }
                }
            };
            mudevicepoint.ShowDialog(handler, false, false);
        }

        private void btnExportDevicePoint_Click(object sender, RoutedEventArgs e)
        {
            string content = this.richText.GetAllText();
            System.Windows.Forms.SaveFileDialog fileDialog = new System.Windows.Forms.SaveFileDialog();
            fileDialog.Filter = "设备点导出文件|*.DevicePointFile";
            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Writes the full text with ASCII encoding to the file the user picks; cancelling
                // the dialog writes nothing.
                System.IO.File.WriteAllText(fileDialog.FileName, content, Encoding.ASCII);
            }
        }
        private void btnImporDevicePoint_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
            fileDialog.Filter = "设备点导出文件|*.DevicePointFile";
            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string content = System.IO.File.ReadAllText(fileDialog.FileName, Encoding.ASCII);
                // Every "(digits," is rewritten to the edited device, so "(12,3)" becomes "(5,3)"
                // when m_iDeviceID is 5. PointValue then becomes PointOriginalValue; existing
                // "PointOriginalValue" does not contain "PointValue", so it is left alone.
                string newStr = System.Text.RegularExpressions.Regex.Replace(content, @"\(\d+,", "(" + m_iDeviceID + ",");
                newStr = newStr.Replace("PointValue", "PointOriginalValue");
                this.richText.AddString(newStr);
            }
        }

        private void btnLookDevicePoint_Click(object sender, RoutedEventArgs e)
        {
            string contstr = this.richText.GetAllText();
            // The dialog lists each referenced point's tree path, using m_iDeviceID for references
            // to device 0 or -1.
            DevicePointExpressionDataDialog dialg = new DevicePointExpressionDataDialog(contstr, m_iDeviceID, this.Communication);
            dialg.ShowDialog(null, false, false);

        }
    }
}
