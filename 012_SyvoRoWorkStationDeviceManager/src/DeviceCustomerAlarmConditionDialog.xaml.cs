/*
 * Lists the server's device point alarm conditions in a multi-select list and lets the user add,
 * edit, delete, export and import them, or, when opened as a selection window, only pick some. On
 * Loaded the list columns are built and InitData asks the server for every stored condition; each
 * returned item goes through AddCustomAlarmCondition, which wraps it, fills its device point text
 * and marks it selected if the caller preselected it. Add, edit, delete and import each send a
 * message to the server and change the list only from the reply or result code. Deletions and
 * edits are also recorded in lists a caller can read afterwards. Export and import turn conditions
 * into XML and back by reflection over public fields and writable properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using VCom.Windows;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using VCom.Windows.SystemDialogControl;
using WelneTro.Utility.MultiLanguage;
using WelneTro.MessageCommonStruct;
using System.Xml;
using WelneTro.UiMessageWorkStationStruct;
using System.Reflection;
using System.IO;
using VCom;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// DeviceCustomerAlarmConditionDialog.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceCustomerAlarmConditionDialog : BasePopupDialogWithComm
    {
        /// <summary>
        /// Read from the Communicator on Loaded and handed to the add and edit dialogs; it stays
        /// null when there is no Communicator.
        /// </summary>
        private string m_MachinceCode;//机器码
        /// <summary>
        /// Holds the caller's preselection until read; the SelectedAlarms getter overwrites it with
        /// the current list selection on every read.
        /// </summary>
        private List<CustomAlarmCondition> m_selectedAlarms;//选择的告警条件对象集合
        /// <summary>
        /// IDs to preselect; AddCustomAlarmCondition checks them independently of m_selectedAlarms,
        /// so a match in either source selects the row.
        /// </summary>
        private List<int> m_selectedAlarmIds;//设置所选的告警条件ID
        /// <summary>
        /// When true, Loaded hides Add, Edit and Delete, shows Cancel and swaps the header, so the
        /// dialog only serves to pick conditions.
        /// </summary>
        private bool m_asSelectedWindow = false;
        /// <summary>
        /// Filled by btnDelete_Click with each condition the server confirmed as deleted, in
        /// deletion order; nothing removes entries.
        /// </summary>
        private List<CustomAlarmCondition> m_deletedAlarms = new List<CustomAlarmCondition>();
        /// <summary>
        /// Filled by btnEdit_Click after each successful update; the same condition is appended
        /// again on every edit, so entries may repeat.
        /// </summary>
        private List<CustomAlarmCondition> m_changedAlarms = new List<CustomAlarmCondition>();

        public List<CustomAlarmCondition> SelectedAlarms
        {
            get
            {
                // Rebuilt from the list's current selection on each read, so it returns what the
                // user picked, not what was set; the cast throws if a selected item is not a
                // CustomAlarmCondition.
                m_selectedAlarms = (from alarm in AlarmConditionListBox.SelectedDataItem.Cast<CustomAlarmCondition>() select alarm).ToList();
                return m_selectedAlarms;
            }
            set
            {
                // Must be set before Loaded runs InitData, because rows are marked selected only
                // as they are added.
                m_selectedAlarms = value;
            }
        }

        public List<int> SelectedAlarmItems
        {
            set
            {
                // Write-only; it is read only in AddCustomAlarmCondition, so it has to be set
                // before the dialog loads.
                m_selectedAlarmIds = value;
            }
        }

        public List<CustomAlarmCondition> DeleteAlarms
        {
            get
            {
                // Meant to be read after the dialog closes to learn which conditions are already
                // gone from the server.
                return m_deletedAlarms;
            }
        }

        public List<CustomAlarmCondition> ChangedAlarms
        {
            get
            {
                // Meant to be read after the dialog closes; each entry already carries the updated
                // condition object.
                return m_changedAlarms;
            }
        }

        /// <summary>
        /// Pass true to open the dialog as a selection window without the editing buttons.
        /// </summary>
        public DeviceCustomerAlarmConditionDialog(bool asSelectedWindow=false)
        {
            InitializeComponent();
            m_asSelectedWindow = asSelectedWindow;
            // Column setup, the machine code lookup and the server query all wait for Loaded
            // rather than running in the constructor.
            this.Loaded += DeviceCustomerAlarmConditionDialog_Loaded;
        }

        private void DeviceCustomerAlarmConditionDialog_Loaded(object sender, EventArgs e)
        {
            //初始化按钮状态
            btnDelete.IsEnabled = false;
            // Both buttons start disabled because no row is selected yet; the SelectedItemsChanged
            // handler turns them on.
            btnEdit.IsEnabled = false;
            string nameHeader = WelneTro.Utility.MultiLanguage.Services.Text.GetText("DeviceCustomerAlarmConditionDialog.ConditionName", this);
            string descHeader = WelneTro.Utility.MultiLanguage.Services.Text.GetText("DeviceCustomerAlarmConditionDialog.ConditionDesc", this);
            // Each field binds to a property path on the row's DataItem, which is the
            // CustomAlarmCondition passed to SetItem.
            AlarmConditionListBox.AddField(nameHeader, "DataItem.Name", 100);
            AlarmConditionListBox.AddField(descHeader, "DataItem.Description");
            // This column header is a fixed text and is not looked up through the language service
            // like the others.
            AlarmConditionListBox.AddField("告警等级", "DataItem.AlarmLevelDesc");
            AlarmConditionListBox.AddField(MultiLanguageHelper.GetMultiLanguage("DeviceCustomerAlarmConditionDialog.DevicePointConditionDesc", this), "DataItem.DevicePointConditionDesc", 80);
            // Attached before InitData so the buttons follow every selection change after rows
            // start to arrive.
            AlarmConditionListBox.SelectedItemsChanged += new EventHandler<EventArgs>(AlarmConditionListBox_SelectedItemsChanged);
            // Without a Communicator the machine code stays null and InitData sends nothing, so
            // the list stays empty.
            if (Communicator != null)
            {
                m_MachinceCode = AlarmDataUtility.Singleton.GetMachineCode(Communicator);
            }
            //如果是选择窗口
            if (m_asSelectedWindow)
            {
                this.btnAdd.Visibility = Visibility.Collapsed;
                this.btnEdit.Visibility = Visibility.Collapsed;
                this.btnDelete.Visibility = Visibility.Collapsed;
                this.btnCancel.Visibility = Visibility.Visible;
                this.Header = MultiLanguageHelper.GetMultiLanguage("DeviceCustomerAlarmConditionDialog.SelectTitle", this);
            }
            // Runs after the header and buttons are set, so the query goes out only once the
            // dialog is ready to show its rows.
            InitData();
        }

        /// <summary>
        /// 添加自定义告警条件
        /// </summary>
        /// <param name="alarmCondition">数据项</param>
        private void AddCustomAlarmCondition(UiAlarmCondition alarmCondition)
        {
            // Called for rows from the initial query and for conditions returned by a successful
            // import; the machine code comes from the Communicator, not from m_MachinceCode.
            CustomAlarmCondition condition = new CustomAlarmCondition(Communicator.RemoteStringMachineCode, alarmCondition);
            // Fills the device point column text before the row is shown; conditions that are not
            // device point conditions keep no such text.
            GetConditionDesc(condition);
            bool isSelected = false;
            if (m_selectedAlarms != null)
            {
                // A preselected object counts only when exactly one entry in the caller's list has
                // this ID.
                var alarms = from f in m_selectedAlarms where f.ID == condition.ID select f;
                if (alarms.Count() == 1)
                {
                    isSelected = true;
                }
            }
            // The ID list can mark a row selected even when the object list did not.
            if (m_selectedAlarmIds != null && m_selectedAlarmIds.Contains(condition.ID))
            {
                isSelected = true;
            }
            // Adds the row with its selection state; a row counted as selected here is selected as
            // soon as it appears.
            AlarmConditionListBox.SetItem(condition, isSelected);
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void InitData()
        {
            UiMessageBag msg;
            if (Communicator != null)
            {
                // Asks the server for all stored objects of one class; the parameters are read by
                // the server in this order, so the four Add calls must keep it.
                msg = new UiMessageBag(MessageClassTag.c_ltQueryAttributeAllOfClassStaticly, ServerNO, MsgProperty.None, false);
                msg.MessageData.Add((UiObjectSaveMode)0x00FFFFFF);
                // Limits the query to device point alarm conditions, which is why only that class
                // is unwrapped in the reply.
                msg.MessageData.Add(UiClassID.UiDevicePointAlarmCondition);
                msg.MessageData.Add(true);
                msg.MessageData.Add(-1); //维护查询父操作项
                // The callback fills the list row by row when the reply arrives; a failed reply,
                // or one with fewer than seven data entries, leaves the list empty without a
                // message.
                Communicator.SendMessageBag(msg, delegate(UiServerTcpCommunication comm, UiMessageBag msgRnd, UiMessageBag msgRst)
                {
                    if (ResultCodeEnumJudgeHelper.IsSucceeded(msgRnd.Head.ErrorCode) && msgRnd.MessageData.Count >= 7)
                    {
                        // The object list sits at position 6 of the reply data, which is why at
                        // least seven entries are required above.
                        List<UiNameObject> items = msgRnd.MessageData[6] as List<UiNameObject>;
                        if (items != null && items.Count > 0)
                        {
                            foreach (UiNameObject item in items)
                            {
                                // Entries of any other class are skipped silently.
                                UiDevicePointAlarmCondition dataItem = item as UiDevicePointAlarmCondition;
                                if (dataItem != null)
                                {
                                    AddCustomAlarmCondition(dataItem);
                                }
                            }
                        }
                    }
                });
            }
        }

        private void AlarmConditionListBox_SelectedItemsChanged(object sender, EventArgs e)
        {
            // Edit needs exactly one selected row, Delete needs one or more; for example three
            // selected rows give Delete on and Edit off.
            List<object> selectedItems = AlarmConditionListBox.SelectedDataItem;
            if (selectedItems != null)
            {
                int count = selectedItems.Count;
                if (count == 0)
                {
                    btnDelete.IsEnabled = false;
                    btnEdit.IsEnabled = false;
                }
                else
                {
                    if (count == 1)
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
                // A null selection is treated like an empty one.
                btnDelete.IsEnabled = false;
                btnEdit.IsEnabled = false;
            }
        }

        #region import and export
        /// <summary>
        /// 转换Object to XML
        /// </summary>
        /// <param name="xml">xml文档</param>
        /// <param name="nodeName">节点名称</param>
        /// <param name="value">要转换的属性值</param>
        /// <param name="filterFileds">过滤的字段</param>
        private XmlElement ObjectToXmlNode(XmlDocument xmlDoc, string nodeName, object value, params string[] filterFileds)
        {
            // Always returns a new element named nodeName; a null value yields an empty element,
            // so the member is written but carries no text.
            XmlElement node = xmlDoc.CreateElement(nodeName);
            if (value == null)
            {
                return node;
            }
            Type type = value.GetType();
            // Simple values become the element text through ToString; an enum is written by name,
            // which the reader parses back with Enum.Parse.
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime))
            {
                node.InnerText = value.ToString();
            }
            else if (type.IsArray || type.IsGenericType)
            {//是数组  
                // Any array or generic type is written as a sequence: each item becomes a child
                // named after the item's runtime type, so a List of int holding 3 and 5 gives two
                // Int32 children with texts 3 and 5.
                IEnumerable values = value as IEnumerable;
                foreach (var item in values)
                {
                    // The filter names are not passed down, so they exclude members only at the
                    // top level of the object being written.
                    XmlElement childNode = ObjectToXmlNode(xmlDoc, item.GetType().Name, item);
                    if (childNode != null)
                    {
                        node.AppendChild(childNode);
                    }
                }
            }
            else
            {//是简单类  
                // Fields are written first and tagged with IsField, which CopyXmlNodeToObject uses
                // to choose between GetField and GetProperty.
                FieldInfo[] fieldIfs = type.GetFields(BindingFlags.Instance | BindingFlags.Public);

                foreach (FieldInfo field in fieldIfs)
                {
                    if (filterFileds == null || !filterFileds.Contains<string>(field.Name))
                    {
                        XmlElement childNode = ObjectToXmlNode(xmlDoc, field.Name, field.GetValue(value));
                        if (childNode != null)
                        {
                            childNode.SetAttribute("IsField", "1");
                            node.AppendChild(childNode);
                        }
                    }
                }
                PropertyInfo[] properties = type.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
                foreach (PropertyInfo property in properties)
                {
                    // Read-only properties are skipped because reading them back could not set
                    // them.
                    if (property.CanWrite)
                    {//可写属性  
                        if (filterFileds == null || !filterFileds.Contains<string>(property.Name))
                        {
                            XmlElement childNode = ObjectToXmlNode(xmlDoc, property.Name, property.GetValue(value, null));
                            if (childNode != null)
                                node.AppendChild(childNode);
                        }
                    }
                }
            }
            return node;
        }

        /// <summary>
        /// 从XmlNode中生成对象
        /// </summary>
        /// <param name="xmlNode">xml节点</param>
        /// <param name="valueType">要生成对象的类型</param>
        private object ObjectFromXmlNode(XmlNode xmlNode, Type valueType)
        {
            // A simple item (such as a linkage id) is written as its text, with no child elements.
            if (valueType.IsPrimitive || valueType == typeof(string))
            {
                // The value is parsed from the element text.
                return Convert.ChangeType(xmlNode.InnerText, valueType);
            }
            // Other types need a public parameterless constructor; the new object is then filled
            // from the child elements.
            object entity = Activator.CreateInstance(valueType);
            CopyXmlNodeToObject(xmlNode, entity);
            return entity;
        }

        /// <summary>
        /// 将XMLNode值拷贝到指定对象
        /// </summary>
        /// <param name="xmlNode">xml节点</param>
        /// <param name="value">要拷贝值的对象</param>
        private void CopyXmlNodeToObject(XmlNode xmlNode, object value)
        {
            Type type = value.GetType();
            // Each child element is matched by name to a public member of the target, so element
            // names must equal member names.
            foreach (XmlElement elementNode in xmlNode.ChildNodes)
            {
                if (elementNode.GetAttribute("IsField") == "1")
                {//是字段
                    FieldInfo fieldIf = type.GetField(elementNode.Name);
                    Type fieldType = fieldIf.FieldType;
                    if (fieldType.IsPrimitive || fieldType.IsEnum || fieldType == typeof(string) || fieldType == typeof(DateTime))
                    {//基本数据类型  
                        // Enums are parsed from the name or number that the writer produced; other
                        // simple types go through Convert.ChangeType from the text.
                        fieldIf.SetValue(value, fieldType.IsEnum ? Enum.Parse(fieldType, elementNode.InnerText) : Convert.ChangeType(elementNode.InnerText, fieldType));
                    }
                    else if (fieldType.IsArray || fieldType.IsGenericType)
                    {//数组或有泛型  
                        // The collection is created with its parameterless constructor and filled
                        // with one item per child element, typed by the first generic argument.
                        IList list = Activator.CreateInstance(fieldType) as IList;
                        foreach (XmlElement arrayEle in elementNode.ChildNodes)
                        {
                            Type arrayEleType = fieldType.GetGenericArguments()[0];
                            list.Add(ObjectFromXmlNode(arrayEle, arrayEleType));
                        }
                        fieldIf.SetValue(value, list);
                    }
                }
                else
                {
                    // Elements without the IsField tag are treated as properties, matching how
                    // ObjectToXmlNode writes writable properties.
                    PropertyInfo propertyIf = type.GetProperty(elementNode.Name);
                    Type propertyType = propertyIf.PropertyType;
                    if (propertyType.IsPrimitive || propertyType.IsEnum || propertyType == typeof(string) || propertyType == typeof(DateTime))
                    {//基本数据类型  
                        propertyIf.SetValue(value, propertyType.IsEnum ? Enum.Parse(propertyType, elementNode.InnerText) : Convert.ChangeType(elementNode.InnerText, propertyType), null);
                    }
                    else if (propertyType.IsArray)
                    {//数组  
                        int length = elementNode.ChildNodes.Count;
                        // Creating an instance of an array type runs the array constructor with
                        // the given length, so the array holds exactly one slot per child element.
                        Array list = propertyType.InvokeMember("Set", BindingFlags.CreateInstance, null, new object(), new object[] { length }) as Array;
                        for (int index = 0; index < length; index++)
                        {
                            XmlNode arrayEle = elementNode.ChildNodes[index];
                            // Children are placed by index, so the array keeps the order in which
                            // they were written.
                            list.SetValue(ObjectFromXmlNode(arrayEle, propertyType.GetElementType()), index);
                        }
                        propertyIf.SetValue(value, list, null);
                    }
                    else if (propertyType.IsGenericType)
                    {//泛型  
                        // The generic collection is filled through its Add method found by name,
                        // so the type must expose a single public Add.
                        object list = Activator.CreateInstance(propertyType);
                        foreach (XmlElement element in elementNode.ChildNodes)
                        {
                            Type eleType = propertyType.GetGenericArguments()[0];
                            object childEntity = ObjectFromXmlNode(element, eleType);
                            propertyType.GetMethod("Add").Invoke(list, new object[] { childEntity });
                        }
                        // Properties of other class types match none of the branches and keep
                        // whatever the constructor gave them.
                        propertyIf.SetValue(value, list, null);
                    }
                }
            }
        }


        private void btnExport_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty list exports nothing and shows no message.
                if (AlarmConditionListBox.DataItems.Count <= 0)
                {
                    return;
                }
                UiSaveFileDialog saveFileDlg = new UiSaveFileDialog();
                // The localized description is joined with the pattern to form one filter entry
                // for .dcac files.
                saveFileDlg.Filter = MultiLanguageHelper.GetMultiLanguage("DeviceCustomerAlarmConditionDialog.FileFilter", this) + "|*.dcac";
                saveFileDlg.ShowDialog((senderWin, argsWin) =>
                    {
                        // The work runs in the dialog's callback and only when the user confirmed
                        // a file name.
                        if (saveFileDlg.DialogResult == VCom.Windows.DialogResult.OK)
                        {
                            try
                            {
                                XmlDocument rootDoc = new XmlDocument();
                                // Every exported condition becomes a child of the single
                                // CustomAlarmCondition root, which the import looks up by name.
                                rootDoc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><CustomAlarmCondition></CustomAlarmCondition>");
                                XmlNode rootNode = rootDoc.SelectSingleNode("//CustomAlarmCondition");

                                // These members are left out of each condition's top-level
                                // element, so they are not carried across to another server by the
                                // file.
                                string[] fields = new string[] { "ObjectAttribute", "ObjectExtData", "ObjectProperty", "ServerNO", "Id" };
                                // Exports the wrapped server objects, not the CustomAlarmCondition
                                // rows, so the file holds only condition data.
                                var alarmConditions = from cac in AlarmConditionListBox.DataItems.OfType<CustomAlarmCondition>() select cac.AlarmCondition;
                                XmlElement alarmNode;
                                foreach (var ac in alarmConditions)
                                {
                                    alarmNode = ObjectToXmlNode(rootDoc, ac.GetType().Name, ac, fields);
                                    if (alarmNode != null)
                                    {
                                        // The numeric class ID is stored as an attribute so the
                                        // import can create an object of the same class before
                                        // filling it.
                                        alarmNode.SetAttribute("ObjectClassId", ((int)ac.ObjectClassId).ToString());
                                        rootNode.AppendChild(alarmNode);
                                    }
                                }
                                string fileName = ((UiSaveFileDialog)senderWin).FileName;
                                if (File.Exists(fileName))
                                {
                                    // An existing file is removed first, so the export always
                                    // replaces it rather than merging.
                                    File.Delete(fileName);
                                }
                                rootDoc.Save(fileName);
                                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("DeviceCustomerAlarmConditionDialog.ExportEnd", this));
                            }
                            catch (Exception eX)
                            {
                                // Failures while building or saving the file are shown as the
                                // exception text.
                                UiMessageBox.ShowDialog(eX.Message);
                            }
                        }
                    });

            }
            catch (Exception eX)
            {
                UiMessageBox.ShowDialog(eX.Message);
            }
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            try
            {
                UiOpenFileDialog openFileDlg = new UiOpenFileDialog();
                openFileDlg.Filter = MultiLanguageHelper.GetMultiLanguage("DeviceCustomerAlarmConditionDialog.FileFilter", this) + "|*.dcac";
                openFileDlg.ShowDialog((senderWin, argsWin) =>
                {
                    if (openFileDlg.DialogResult == VCom.Windows.DialogResult.OK)
                    {
                        try
                        {
                        XmlDocument rootDoc = new XmlDocument();
                        // With no resolver, loading does not fetch any external resource the file
                        // refers to.
                        rootDoc.XmlResolver = null;
                        rootDoc.Load(((UiOpenFileDialog)senderWin).FileName);
                        // If the file has no CustomAlarmCondition element the loop below throws on
                        // the null node, and the message is shown by the catch.
                        XmlNode rootNode = rootDoc.SelectSingleNode("//CustomAlarmCondition");

                        // Deferred query over the current rows, used to skip conditions whose Guid
                        // is already in the list.
                        var alarmConditions = from cac in AlarmConditionListBox.DataItems.OfType<CustomAlarmCondition>() select cac.AlarmCondition;
                        List<UiMessageBag> requestMessages = new List<UiMessageBag>();
                        foreach (XmlElement alarmNode in rootNode.ChildNodes)
                        {
                            int objectClassId = 0;
                            // Elements whose class attribute is missing or not a number are
                            // skipped silently.
                            if (int.TryParse(alarmNode.GetAttribute("ObjectClassId"), out objectClassId))
                            {
                                // Only classes that create a UiAlarmCondition are imported; other
                                // classes are skipped.
                                UiAlarmCondition dataItem = UiNameObject.CreateObject((UiClassID)objectClassId) as UiAlarmCondition;
                                if (dataItem != null)
                                {
                                    CopyXmlNodeToObject(alarmNode, dataItem);
                                    // A condition already present with the same Guid is not sent
                                    // again, so re-importing the same file adds nothing.
                                    if (!alarmConditions.Any(ac => ac.Guid == dataItem.Guid))
                                    {
                                        // Each new condition is sent as an add request with a null
                                        // parent identity of -1, like CreateAlarmCondition does.
                                        requestMessages.Add(new UiMessageBag(MessageClassTag.c_ltAddObject, Communicator.TopLevelServerNO, MsgProperty.None, false)
                                        { MessageData = new List<object>() { new UiObjectIdentity(UiClassID.NullObject, -1), dataItem } });
                                    }
                                }
                            }
                        }
                        if (requestMessages.Count > 0)
                        {
                            // Requests go out one after another, and the callback runs once per
                            // reply.
                            Communicator.SendMessageBagInSequence(requestMessages,
                                delegate(UiServerTcpCommunication comm, UiMessageBag respMsg, UiMessageBag sendMsg)
                                {
                                    // Null means success; any failure sets a string, empty when no
                                    // localized text exists, so a failure without text still shows
                                    // an empty message and adds no row.
                                    string errortext = null;
                                    if (ResultCodeEnumJudgeHelper.IsSucceeded(respMsg.Head.ErrorCode))
                                    {
                                        // A successful reply can still carry a failed result in
                                        // its first operation result, which is checked separately.
                                        var items = respMsg.MessageData.FirstOrDefault() as List<OperatingResultsStruct>;
                                        if (items != null && items.Count > 0)
                                        {
                                            var operatResult = items[0];
                                            var responseError = operatResult.OperationResult;
                                            if (ResultCodeEnumJudgeHelper.IsFailed(responseError))
                                            {
                                                errortext = WelneTro.Utility.MultiLanguage.Services.GetText(responseError);
                                                if (errortext == null)
                                                {
                                                    errortext = String.Empty;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        string errorMsg = WelneTro.Utility.MultiLanguage.Services.GetText(respMsg.Head.ErrorCode);
                                        errortext = errorMsg;
                                        if (errorMsg == null)
                                        {
                                            errortext = String.Empty;
                                        }
                                    }
                                    if (errortext == null)
                                    {
                                        // The stored condition returned by the server at position
                                        // 1 is added as the row, not the local object built from
                                        // the file.
                                        AddCustomAlarmCondition(respMsg.MessageData[1] as UiAlarmCondition);
                                    }
                                    else
                                    {
                                        UiMessageBox.ShowDialog(errortext);
                                    }

                                },
                                false, new Action(() => UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("DeviceCustomerAlarmConditionDialog.ImportEnd", this))));
                        }
                        else
                        {
                            // When every condition was already present or skipped, the completion
                            // message is shown right away.
                            UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("DeviceCustomerAlarmConditionDialog.ImportEnd", this));
                        }
                        }
                        catch (Exception eX)
                        {
                            UiMessageBox.ShowDialog(eX.Message);
                        }
                    }
                });
            }
            catch (Exception eX)
            {
                UiMessageBox.ShowDialog(eX.Message);
            }
        }
        #endregion

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Deferred query over the selection; it is evaluated again when the confirmation
            // callback enumerates it.
            var alarmClassList = (from alarm in AlarmConditionListBox.SelectedDataItem.Cast<CustomAlarmCondition>() select alarm);
            if (alarmClassList.Count() > 0)
            {
                string title = WelneTro.Utility.MultiLanguage.Services.Text.GetText("DeviceCustomerAlarmConditionDialog.RequestDelete", this);
                string text = WelneTro.Utility.MultiLanguage.Services.Text.GetText("DeviceCustomerAlarmConditionDialog.SureToDelete", this);
                UiMessageBox.ShowDialog(title, text, UiMessageIcons.Question, UiMessageButtons.OKAndCancel,
                    delegate(VCom.Windows.DialogResult dialogResult)
                    {
                        if (dialogResult == VCom.Windows.DialogResult.OK)
                        {
                            // One message object is reused, with its data cleared before each
                            // condition, so each request carries exactly one identity.
                            UiMessageBag msg = new UiMessageBag(MessageClassTag.c_ltDeleteObject, Communicator.TopLevelServerNO, MsgProperty.None, false);
                            foreach (CustomAlarmCondition alarm in alarmClassList)
                            {
                                msg.MessageData.Clear();
                                // The identity always uses the device point alarm condition class
                                // with the row's ID.
                                UiObjectIdentity objId = new UiObjectIdentity(UiClassID.UiDevicePointAlarmCondition, alarm.ID);
                                msg.MessageData.Add(objId);
                                // Waits for each reply before the next request, so deletions
                                // happen strictly one after another.
                                UiMessageBag rtnMsg = Communicator.SendMessageBagWait(msg);
                                if (!ResultCodeEnumJudgeHelper.IsSucceeded(rtnMsg.Head.ErrorCode))
                                {
                                    string errorText = WelneTro.Utility.MultiLanguage.Services.Text.GetText("DeviceCustomerAlarmConditionDialog.DeleteFail", this);
                                    // The localized text is formatted with the condition name, and
                                    // the server's error text is appended directly after it.
                                    UiMessageBox.ShowDialog(String.Format(errorText, alarm.Name) + WelneTro.Utility.MultiLanguage.Services.GetText(rtnMsg.Head.ErrorCode));
                                    // Stops at the first failure; conditions deleted before it
                                    // stay removed from the list and recorded in m_deletedAlarms.
                                    break;
                                }
                                else
                                {
                                    AlarmConditionListBox.DeleteItem(alarm);
                                    m_deletedAlarms.Add(alarm);
                                }
                            }
                        }
                    });
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            AddDeviceCustomAlarmCondition alarmCondition = new AddDeviceCustomAlarmCondition();
            // The add dialog gets the machine code read on Loaded, which may be null without a
            // Communicator.
            alarmCondition.MachineCode = m_MachinceCode;
            alarmCondition.ShowDialog(delegate(object senderX, UiWindowStateChangedEventArgs eX)
                {
                    // Only a confirmed add dialog creates anything; cancelling sends nothing.
                    if (alarmCondition.DialogResult == VCom.Windows.DialogResult.OK)
                    {
                        CreateAlarmCondition(alarmCondition);
                    }
                });
        }

        private void CreateAlarmCondition(AddDeviceCustomAlarmCondition alarmCondition)
        {
            // Builds a fresh device point condition and fills it from the values entered in the
            // add dialog.
            UiDevicePointAlarmCondition condition = UiNameObject.CreateObject(UiClassID.UiDevicePointAlarmCondition) as UiDevicePointAlarmCondition;
            // A fixed template value is set on every condition created here.
            condition.AlarmTemplate = -1845493757;
            condition.Description = alarmCondition.Desc;
            condition.FullName = alarmCondition.FullName;
            // A new Guid is what import compares to detect a condition already in the list.
            condition.Guid = Guid.NewGuid().ToString();
            condition.IsEnable = alarmCondition.IsExpressEnable;
            condition.DelayTime = alarmCondition.DelayTime;
            condition.ClearDelayTime = alarmCondition.DelayTimeEnd;
            condition.UpgradeTime1to2 = alarmCondition.TimeToImportant;
            condition.UpgradeTime2to3 = alarmCondition.TimeToUrgent;
            condition.GeneratAlarmClass = alarmCondition.nAlarmTypeID;
            condition.AlarmDesc = alarmCondition.AlarmDesc;
            // Parameters keep the dialog's order, and GetConditionDesc reads the first two for the
            // list text.
            foreach (UiParamInfo infos in alarmCondition.ParamInfo)
            {
                condition.InsertConditionParam(infos);
            }
            UiMessageBag msg = new UiMessageBag(MessageClassTag.c_ltAddObject, Communicator.TopLevelServerNO);
            // Position 0 is the parent identity, a null object with ID -1, and position 1 the new
            // condition.
            msg.MessageData.Add(new UiObjectIdentity(UiClassID.NullObject, -1));
            msg.MessageData.Add(condition);
            Communicator.SendMessageBag(msg, delegate(UiServerTcpCommunication comm, UiMessageBag rndMsg, UiMessageBag sndMsg)
            {
                if (!ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode))
                {
                    string errorMsg = WelneTro.Utility.MultiLanguage.Services.Text.GetText(rndMsg.Head.ErrorCode);
                    UiMessageBox.ShowDialog(errorMsg);
                }
                else
                {
                    // The row is built from the stored condition returned at reply position 1,
                    // which carries the ID the server gave it.
                    UiDevicePointAlarmCondition dataItem = rndMsg.MessageData[1] as UiDevicePointAlarmCondition;
                    if (dataItem != null)
                    {
                        CustomAlarmCondition cAlarmCondition = new CustomAlarmCondition(Communicator.RemoteStringMachineCode, dataItem);
                        GetConditionDesc(cAlarmCondition);
                        // The new row is added unselected, and it is not recorded in
                        // m_changedAlarms or m_deletedAlarms.
                        AlarmConditionListBox.SetItem(cAlarmCondition);
                    }
                }
            });
        }

        private void GetConditionDesc(CustomAlarmCondition alarmCondition)
        {
            UiDevicePointAlarmCondition condition = alarmCondition.AlarmCondition as UiDevicePointAlarmCondition;
            //显示[关联设备点]+[附加条件]
            if (condition != null && condition.ConditionParamCollection.Length >= 2)
            {
                // Each of the first two parameter values is preceded by a space, so parameters P1
                // and >5 give " P1 >5"; with fewer than two parameters the text is left as it was.
                alarmCondition.DevicePointCondition = " " + condition.ConditionParamCollection[0].Param + " " + condition.ConditionParamCollection[1].Param;
            }
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            // Edit is enabled only for one selected row, but the first row is used if more are
            // selected.
            var alarmClassList = (from alarm in AlarmConditionListBox.SelectedDataItem.Cast<CustomAlarmCondition>() select alarm);
            if (alarmClassList != null && alarmClassList.Count() > 0)
            {
                CustomAlarmCondition conditionModel = alarmClassList.ElementAt(0);
                if (conditionModel.AlarmCondition == null)
                {
                    // A row without a server object cannot be edited.
                    return;
                }
                AddDeviceCustomAlarmCondition alarmCondition = new AddDeviceCustomAlarmCondition(conditionModel.AlarmCondition);
                alarmCondition.MachineCode = m_MachinceCode;
                alarmCondition.ShowDialog(delegate(object senderX, UiWindowStateChangedEventArgs eX)
                {
                    if (alarmCondition.DialogResult == VCom.Windows.DialogResult.OK)
                    {
                        // The condition object held by the row is changed in place and then sent
                        // back to the server.
                        UiDevicePointAlarmCondition condition = conditionModel.AlarmCondition as UiDevicePointAlarmCondition;

                        // The row's ID and existing areas are copied onto the object so the server
                        // updates the same stored condition.
                        condition.Id = conditionModel.ID;
                        condition.AreaIDs = conditionModel.AlarmCondition.AreaIDs;
                        condition.Description = alarmCondition.Desc;
                        condition.AlarmDesc = alarmCondition.AlarmDesc;
                        condition.FullName = alarmCondition.FullName;
                        condition.IsEnable = alarmCondition.IsExpressEnable;
                        condition.DelayTime = alarmCondition.DelayTime;
                        condition.ClearDelayTime = alarmCondition.DelayTimeEnd;
                        condition.UpgradeTime1to2 = alarmCondition.TimeToImportant;
                        condition.UpgradeTime2to3 = alarmCondition.TimeToUrgent;
                        condition.GeneratAlarmClass = alarmCondition.nAlarmTypeID;
                        // Old parameters are removed first so the dialog's list replaces them
                        // rather than being appended.
                        condition.DeleteAllConditionParam();
                        foreach (UiParamInfo infos in alarmCondition.ParamInfo)
                        {
                            condition.InsertConditionParam(infos);
                        }

                        UiMessageBag message = new UiMessageBag(MessageClassTag.c_ltResetAttributeOfClassStaticly, Communicator.TopLevelServerNO);
                        // The update sends the object inside a one-element list.
                        message.MessageData.Add(new List<UiNameObject>() { condition });
                        Communicator.SendMessageBag(message, delegate(UiServerTcpCommunication comm, UiMessageBag rndMsg, UiMessageBag sndMsg)
                        {
                            // The row's name, description and device point text change only on
                            // success with a non-empty reply; a success without data changes
                            // nothing and shows nothing.
                            if (ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode) && rndMsg.MessageData.Count > 0)
                            {
                                if (ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode))
                                {
                                    conditionModel.Name = condition.FullName;
                                    conditionModel.Description = condition.Description;
                                    conditionModel.AlarmCondition = condition;
                                    // The same condition is appended on every successful edit.
                                    m_changedAlarms.Add(conditionModel);
                                    GetConditionDesc(conditionModel);
                                }
                                else
                                {
                                    UiMessageBox.ShowDialog(WelneTro.Utility.MultiLanguage.Services.GetText(rndMsg.Head.ErrorCode));
                                }
                            }
                            else
                            {
                                if (!ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode))
                                {
                                    // Failures show the localized error text for the server's
                                    // code.
                                    UiMessageBox.ShowDialog(WelneTro.Utility.MultiLanguage.Services.GetText(rndMsg.Head.ErrorCode));
                                }
                            }
                        });
                    }
                });
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Ends the dialog with OK; a caller then reading SelectedAlarms gets the rows selected
            // at that moment.
            this.DialogResult = VCom.Windows.DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Cancel is visible only in selection mode, where it ends the dialog without
            // confirming a choice.
            this.DialogResult = VCom.Windows.DialogResult.Cancel;
        }
    }
}
