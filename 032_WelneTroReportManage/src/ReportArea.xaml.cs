/*
 * Shows the report catalogue in four ways: a tree of report types, a list of the selected type's
 * reports, expandable per-type panels of report cards and a strip of recently opened reports. It
 * also imports exported reports from a *.data file. The constructor loads the catalogue through
 * InformationCardHelper, then posts InitReportType and InitAllReport to the dispatcher, so the
 * expanders exist before cards are placed in them. Opening a report by card click or list
 * double-click moves it to the end of m_RecentReportInfoList, which RefreshRecentReport shows
 * newest first and saves back. When InformationCardHelper raises ReportModelChanged, the type tree
 * and the panels are rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using WelneTro.ReportManage;
using SyvoRo.Windows.Controls;
using VCom.Windows.Controls;
using VCom.Windows;
using DialogResult = VCom.Windows.DialogResult;

using System.Windows.Threading;
using System.Xml;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using VCom.Windows.UiDataGridViewControl;
using WelneTro.Utility.MultiLanguage;
using WelneTro.UiMessage;
using SyvoRo.Data;
using WelneTro.Services;

namespace WelneTro.ReportManage
{ 
    /// <summary>
    /// ReportArea.xaml 的交互逻辑
    /// </summary>
    public partial class ReportArea : UserControl
    {
        List<UiServerTcpCommunication> m_listCommunications;
        private bool m_isOpened;
        /// <summary>
        /// Recently opened reports, oldest first and newest last; entries are copies made by
        /// GetInformationCardByKey and may be null when a key had no card in the catalogue.
        /// </summary>
        private ObservableCollection<InformationCard> m_RecentReportInfoList = new ObservableCollection<InformationCard>();
        /// <summary>
        /// One Expander per report type, rebuilt by InitReportType; each Tag holds its ReportType
        /// and each Content a WrapPanel, which GetReportType and InitAllReport rely on.
        /// </summary>
        private ObservableCollection<Expander> m_Expanders = new ObservableCollection<Expander>();
        public ReportArea()
        {
            InitializeComponent();
            // ReportManage's static delegates let ReportMainMenuHandler switch the view (0 icons,
            // 1 list) and start an import in this control.
            ReportManage.ReportViewChanged += ShowView;
            ReportManage.ImportReportList += ImportReportList;
            // These two calls run before InitRecentReport, which looks keys up in
            // InformationCardHelper.m_AllReportInfoList.
            InformationCardHelper.GetReportTypes();
            InformationCardHelper.GetReportModel();
            InitRecentReport();
            // InitReportType and InitAllReport only queue their work on the dispatcher; queued in
            // this order, the expanders are built before InitAllReport places cards in them.
            InitReportType();
            InitAllReport();

            if (ServerManager.GlobalServerManager != null)
            {
                m_listCommunications = ServerManager.GlobalServerManager.Communications;
            }
            //有新的报表加入
            InformationCardHelper.ReportModelChanged += new Action(InformationCardHelper_ReportModelChanged);
            dgvReportList.PreviewMouseRightButtonDown += new MouseButtonEventHandler(dgvReportList_PreviewMouseRightButtonDown);
            Loaded += ReportArea_Loaded;            
        }

        void ReportArea_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again each time the control re-enters the visual tree; unsubscribing
            // first builds the context menu only once.
            Loaded -= ReportArea_Loaded;
            ContextMenu = CreateContextMenu();
        }

        #region 处理报表列表项右键菜单事件
        void dgvReportList_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Cleared first, so a click outside any row, or on a report without a template path,
            // shows no menu.
            dgvReportList.ContextMenu = null;
            DataGridRow row = dgvReportList.RowFromMousePos();

            if (row != null)
            {
                var info = row.Item as InformationCard;

                if (info != null)
                {
                    if (!string.IsNullOrEmpty(info.TemplatePath))
                    {
                        ContextMenu menu = new ContextMenu();
                        MenuItem deletePartMenu = new MenuItem();
                        deletePartMenu.Header = MultiLanguageHelper.GetMultiLanguage("Common.Delete");
                        // The handler captures this row's card, so Delete acts on the report that
                        // was right-clicked.
                        deletePartMenu.Click += (menuSender, args) =>
                        {
                            card_DeleteReportTemplate(info);
                        };
                        menu.Items.Add(deletePartMenu);
                        dgvReportList.ContextMenu = menu;
                    }
                }        
            }
        }
        #endregion

        /// <summary>
        /// Builds the control's menu: a display submenu whose two checkable items act as a pair
        /// (icons raise ReportViewChanged(0), list raises 1) and an item that opens
        /// ReportTypeManageDialog. It also applies the stored view status once, since it runs from
        /// the first Loaded.
        /// </summary>
        private ContextMenu CreateContextMenu()
        {
            ContextMenu contextMenu = new ContextMenu();
            
            //显示
            MenuItem showMenu = new MenuItem();
            showMenu.Header = MultiLanguageHelper.GetMultiLanguage("ReportManage.Menu.ShowType");
             
            MenuItem iconMenu = new MenuItem();
            MenuItem listMenu = new MenuItem();

            iconMenu.IsCheckable = true;
            iconMenu.Header = MultiLanguageHelper.GetMultiLanguage("ReportManage.Menu.Icon");
            iconMenu.Click += new RoutedEventHandler((obj, args) =>
            {
                ReportManage.ReportViewChanged(0);
                // IsCheckable toggles the clicked item by itself, so both checks are set
                // explicitly to keep exactly one item checked even when the already checked item
                // is clicked again.
                iconMenu.IsChecked = true;
                listMenu.IsChecked = false;
            });
            showMenu.Items.Add(iconMenu);

            listMenu.Header = MultiLanguageHelper.GetMultiLanguage("ReportManage.Menu.List");
            listMenu.IsCheckable = true;
            listMenu.Click += new RoutedEventHandler((obj, args) =>
            {
                ReportManage.ReportViewChanged(1);
                listMenu.IsChecked = true;
                iconMenu.IsChecked = false;
            });
            showMenu.Items.Add(listMenu);

            contextMenu.Items.Add(showMenu);

            //报表管理
            MenuItem reportManageMenu = new MenuItem();
            reportManageMenu.Header = MultiLanguageHelper.GetMultiLanguage("ReportTypeManageDialog.Header", typeof(ReportTypeManageDialog));

            reportManageMenu.Click += new RoutedEventHandler((obj, args) =>
            { 
                ReportTypeManageDialog dialog = new ReportTypeManageDialog();

                dialog.ShowDialog((sender, e) =>
                {
                    // The catalogue is read again after the dialog closes, so type changes made in
                    // the dialog are picked up.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        InformationCardHelper.GetReportModel();
                    }),null);
                }, false, false); 
            });

            contextMenu.Items.Add(reportManageMenu);

            //设置报表显示方式            
            int currentViewStatus = ReportManage.GetCurrentViewStatus();
            // Applies the stored view through the delegate the constructor subscribed ShowView to;
            // 0 checks the icon item and any other value the list item.
            ReportManage.ReportViewChanged(currentViewStatus);

            if (currentViewStatus == 0)
            {
                iconMenu.IsChecked = true;
            }
            else
            {
                listMenu.IsChecked = true; 
            }
            return contextMenu;
        }

        #region 通过文件导入报表
        /// <summary>
        /// Reads a BinaryFormatter list of ReportExportEntity from a chosen *.data file and merges
        /// it into two XML files: the button catalogue at CUSTOMER_FILENAME and the type relations
        /// in ReportRelation.xml. Each template is written under FILEPATH. Both XML files are saved
        /// only after every entity has been processed, so any early return leaves them unwritten.
        /// Afterwards the catalogue is reloaded.
        /// </summary>
        private void ImportReportList()
        {
            if (ServerManager.GlobalServerManager == null)
            {
                return;
            }
            // At least one server connection is required; the first one's WorkStationType is what
            // every imported entity must match.
            if (ServerManager.GlobalServerManager.Communications.Count == 0)
            {
                return;
            }
            UiServerTcpCommunication communication = ServerManager.GlobalServerManager.Communications[0];

            System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
            fileDialog.Filter = "*.data(*.data)|*.data";

            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string fileName = fileDialog.FileName;
               
                if (string.IsNullOrEmpty(fileName))
                {
                    return;
                }

                string keyPath = InformationCardHelper.CUSTOMER_FILENAME;

                // Template files are written into FILEPATH, so it must exist before
                // templateDoc.Save.
                if (!Directory.Exists(InformationCardHelper.FILEPATH))
                {
                    Directory.CreateDirectory(InformationCardHelper.FILEPATH);
                }
                XmlDocument keyDoc = new XmlDocument();
                // With no catalogue file yet, it starts from an empty ReportButtons root so new
                // Button elements can be appended to DocumentElement.
                if (!File.Exists(keyPath))
                {
                    keyDoc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?><ReportButtons></ReportButtons>");
                }
                else
                {
                    // Attributes are reset to Normal so that a read-only catalogue can be
                    // overwritten by keyDoc.Save after the loop.
                    File.SetAttributes(keyPath, FileAttributes.Normal);
                    keyDoc.Load(keyPath);
                }

                // Unlike the catalogue, this relation file must already exist; Load throws when it
                // is missing and nothing is imported.
                string typePath = WelneTro.Services.UiServices.Path.WorkStationConfigPath + "\\" + ReportManage.FolderName + "\\ReportRelation.xml";
                XmlDocument typeDoc = new XmlDocument();
                typeDoc.Load(typePath);

                using (FileStream fileStream = new FileStream(fileName, FileMode.Open))
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    // The binder limits which types the stream may name; see ReportExportBinder.
                    binaryFormatter.Binder = new ReportExportBinder();
                    // The as cast yields null when the root object is not a List of
                    // ReportExportEntity; a null or empty list skips the merge and still shows the
                    // success message, because recordSame stays 0.
                    List<ReportExportEntity> list = binaryFormatter.Deserialize(fileStream) as List<ReportExportEntity>;

                    int recordSame = 0;
                    if (list != null && list.Count > 0)
                    {
                        foreach (ReportExportEntity entity in list)
                        {
                            // A single entity from another workstation type aborts the whole
                            // import before either XML file is saved.
                            if (entity.ExportWorkStationType != communication.WorkStationType.ToString()) 
                            {
                                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ReportArea.MsgTips", this), (UiMessageBox.OKAndCanelEvenTreatment)null);
                                return;
                            }

                            #region 在keyDoc 中创建按钮节点关系
                            // A Button whose ReportKey child equals the entity's key is a
                            // duplicate; duplicates are counted and skipped entirely, so neither
                            // their template nor their type relation is written.
                            XmlNodeList keyNodeList = keyDoc.DocumentElement.SelectNodes("descendant::Button[ReportKey='" + entity.ReportKey + "']");
                            if (keyNodeList != null && keyNodeList.Count > 0)
                            {
                                recordSame++;
                            }
                            else
                            {
                                XmlElement button = keyDoc.CreateElement("Button");
                                keyDoc.DocumentElement.AppendChild(button);
                                //图标名称 
                                CreateXmlElement("ReportKey", keyDoc, entity.ReportKey, button);
                                CreateXmlElement("ReportName", keyDoc, entity.ReportName, button);
                                CreateXmlElement("ImageURL", keyDoc, entity.ImageURL, button);
                                CreateXmlElement("Title", keyDoc, entity.Title, button);
                                CreateXmlElement("Description", keyDoc, entity.Description, button);
                                CreateXmlElement("LibraryName", keyDoc, entity.LibraryName, button);
                                CreateXmlElement("ParentLibraryName", keyDoc, entity.ParentLibraryName, button);

                                // Only the file name after the last directory separator is kept and
                                // appended to FILEPATH. For example, "D:\x\R1.xml" becomes FILEPATH +
                                // "R1.xml". Two entities with the same file name therefore write
                                // to the same path.
                                string templatePath = InformationCardHelper.FILEPATH + System.IO.Path.GetFileName(entity.TemplatePath);
                                CreateXmlElement("TemplatePath", keyDoc, templatePath, button);

                                XmlDocument templateDoc = new XmlDocument();
                                // With no resolver, loading the template content does not fetch
                                // external DTDs or entities.
                                templateDoc.XmlResolver = null;
                                //报表
                                if (!string.IsNullOrEmpty(entity.ReportTemplateContent))
                                {
                                    // LoadXml throws on malformed content, and the exception
                                    // leaves this method with neither XML file saved.
                                    templateDoc.LoadXml(entity.ReportTemplateContent);
                                }
                                else
                                {
                                    // An entity without template content stops the import here;
                                    // template files already written for earlier entities stay on
                                    // disk, but the catalogue files are not saved.
                                    TestHelper.OutputMsg("ReportTemplateContent Is Null!", true);
                                    return;
                                }
                                if (File.Exists(templatePath))
                                {
                                    File.Delete(templatePath);
                                }
                                templateDoc.Save(templatePath);
                                #endregion

                                #region 在typeDoc 中创建模板对应关系
                                // Direct ReportTypeKey children of the root; the last of them is
                                // the fallback type for an export type that is not found.
                                XmlNodeList typeNodeList = typeDoc.DocumentElement.SelectNodes("ReportTypeKey");
                                {
                                    if (keyNodeList != null)
                                    {
                                        // Searches the whole document for a ReportTypeKey whose
                                        // value attribute equals the export type. Example:
                                        // ExportReportTypeKey "T2" with no such node and three
                                        // root-level ReportTypeKey nodes puts the report under the
                                        // third.
                                        XmlNodeList reportTypeKeyNodeList = typeDoc.DocumentElement.SelectNodes("//ReportTypeKey[@value='" + entity.ExportReportTypeKey + "']");
                                        XmlNode reportTypeKeyNode = null;
                                        //如果有和导出类型相同的类型结点的话，将该报表放入相应的结点中
                                        if (reportTypeKeyNodeList != null && reportTypeKeyNodeList.Count > 0)
                                        {
                                            reportTypeKeyNode = reportTypeKeyNodeList[0];
                                        }
                                        //如果没有匹配类型则直接放到最后一个报表结点中
                                        else
                                        {
                                            reportTypeKeyNode = typeNodeList[typeNodeList.Count - 1];
                                        }

                                        // A ReportKey child with the same text is not added twice,
                                        // so a key already related to this type leaves typeDoc
                                        // unchanged.
                                        bool isSameRecord = false;
                                        foreach (XmlNode reportNode in reportTypeKeyNode.ChildNodes)
                                        {
                                            if (reportNode.InnerText == entity.ReportKey)
                                            {
                                                isSameRecord = true;
                                            }
                                        }
                                        if (isSameRecord == false)
                                        {
                                            XmlElement newReportKeyNode = typeDoc.CreateElement("ReportKey");
                                            newReportKeyNode.InnerText = entity.ReportKey;
                                            reportTypeKeyNode.AppendChild(newReportKeyNode);
                                        }
                                    }
                                }
                                #endregion
                            }
                        }

                        #region 处理文件名保存
                        // Saved only after the loop, so the catalogue and the relations are
                        // written together.
                        keyDoc.Save(keyPath);
                        File.SetAttributes(typePath, FileAttributes.Normal);
                        typeDoc.Save(typePath);

                        #endregion 
                    } 
                    
                    // Any duplicate shows ImportFail with the duplicate count, even when other
                    // entities were imported. Example: 5 entities of which 2 already exist import
                    // 3 and report 2.
                    if (recordSame > 0)
                    { 
                        UiMessageBox.ShowDialog(string.Format( MultiLanguageHelper.GetMultiLanguage("ReportArea.ImportFail", this),recordSame),(UiMessageBox.OKAndCanelEvenTreatment)null);
                    }
                    else
                    {
                        UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ReportArea.ImportSuccess", this), (UiMessageBox.OKAndCanelEvenTreatment)null);
                    }
                }

                // Reloaded after every confirmed file that got this far, including one whose list
                // was empty.
                InformationCardHelper.GetReportTypes();
                InformationCardHelper.GetReportModel();
                
            }
        
        }


        /// <summary>
        /// Appends one child element holding the given text to parentElement; each field of a new
        /// Button goes through it.
        /// </summary>
        private void CreateXmlElement(string xmlElementName, XmlDocument xDocument, string value, XmlElement parentElement)
        {
            XmlElement node = xDocument.CreateElement(xmlElementName);

            node.InnerText = value;
            parentElement.AppendChild(node);
        }

        /// <summary>
        /// 仅允许反序列化报表导出实体列表
        /// </summary>
        private sealed class ReportExportBinder : SerializationBinder
        {
            /// <summary>
            /// Resolves only three type names and ignores assemblyName: the entity, an array of it
            /// and a List of it. Any other name throws, which stops Deserialize. The array type is
            /// needed because a serialized List stores its items in an array field.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                string entityName = typeof(ReportExportEntity).FullName;

                if (typeName == entityName)
                {
                    return typeof(ReportExportEntity);
                }
                if (typeName == typeof(ReportExportEntity[]).FullName)
                {
                    return typeof(ReportExportEntity[]);
                }
                // Matches the List name by prefix up to the comma that ends the element's type
                // name, so the assembly part that follows may vary while a longer name such as
                // ReportExportEntity2 does not match.
                if (typeName != null && typeName.StartsWith("System.Collections.Generic.List`1[[" + entityName + ","))
                {
                    return typeof(List<ReportExportEntity>);
                }
                throw new SerializationException("Type not allowed: " + typeName);
            }
        }
      #endregion

        /// <summary>
        /// InitReportType and InitAllReport only queue work, and GetReportTypes runs synchronously
        /// in between, so the queued InitReportType reads the refreshed type list.
        /// </summary>
        void InformationCardHelper_ReportModelChanged()
        {
            InitReportType();
            InformationCardHelper.GetReportTypes();
            InitAllReport();
        }

        #region 初始化最近报表
        /// <summary>
        /// Restores the recent strip from the stored keys in stored order; keys with no card in the
        /// catalogue are dropped.
        /// </summary>
        private void InitRecentReport()
        {
            List<string> keys = InformationCardHelper.GetRecentReports();
            foreach (string key in keys)
            {
                InformationCard info = GetInformationCardByKey(key);
                if (info != null)
                {
                    m_RecentReportInfoList.Add(info);
                }
            }
        }

        /// <summary>
        /// Returns a new card copied from the first catalogue card with this key, or null when none
        /// matches. A copy is needed because a WPF element can have only one parent and the
        /// catalogue card sits in a type panel; the copy gets its own click and delete handlers.
        /// </summary>
        private InformationCard GetInformationCardByKey(string reportKey)
        {
            InformationCard card = null;
            foreach (InformationCard info in InformationCardHelper.m_AllReportInfoList)
            {
                if (info.ReportKey == reportKey)
                {
                    card = new InformationCard();
                    RenderOptions.SetBitmapScalingMode(card, BitmapScalingMode.LowQuality);
                    card.ReportKey = info.ReportKey;
                    card.ReportName = info.ReportName;
                    card.Description = info.Description;
                    card.ImageURL = info.ImageURL;
                    card.LibraryName = info.LibraryName;
                    card.Title = info.Title;
                    card.ParentLibraryName = info.ParentLibraryName;
                    card.TemplatePath = info.TemplatePath;
                    card.IsCheckSQLLimit = info.IsCheckSQLLimit;
                    card.IsCheckVersion = info.IsCheckVersion;
                    card.Margin = new Thickness(5, 5, 5, 5);
                    card.MouseClickEvent += new RoutedEventHandler(info_MouseClickEvent);
                    card.DeleteReportTemplate += new Action<InformationCard>(card_DeleteReportTemplate);
                    break;
                }
            }
            return card;
        }

        void card_DeleteReportTemplate(InformationCard info)
        {
            // Deletion happens only after OK in the asynchronous confirmation; the relation is
            // removed before the template, and the catalogue is then reloaded.
            UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ReportManage.Menu.IsDeleteReport"), MultiLanguageHelper.GetMultiLanguage("Common.AppTitle"), UiMessageButtons.OKCancel, result =>
            {
                if (result == DialogResult.OK)
                { 
                    InformationCardHelper.DeleteReportRelation(info.ReportKey);
                    InformationCardHelper.DeleteReportTemplate(info.ReportKey, info.TemplatePath);
                    InformationCardHelper.GetReportTypes();
                    InformationCardHelper.GetReportModel();
                }
            });
        }
        #endregion

        #region 初始化报表类型列表
        /// <summary>
        /// Places every catalogue card into the WrapPanel of the first expander whose type lists
        /// its key; cards whose key no type lists appear in none of these panels. It is queued
        /// after InitReportType, so m_Expanders is already rebuilt when it runs.
        /// </summary>
        private void InitAllReport()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                List<WrapPanel> panels = new List<WrapPanel>();
                foreach (InformationCard info in InformationCardHelper.m_AllReportInfoList)
                {
                    info.MouseClickEvent += new RoutedEventHandler(info_MouseClickEvent);
                    Expander expander = GetReportType(info.ReportKey);
                    if (expander != null)
                    {
                        WrapPanel panel = expander.Content as WrapPanel;
                        // Each panel is cleared only the first time this pass reaches it, so cards
                        // added earlier in the same pass are kept.
                        if (!panels.Contains(panel))
                        {
                            panel.Children.Clear();
                            panels.Add(panel);
                        }
                        panel.Children.Add(info);
                    }
                }
            }), null);
        }

        private Expander GetReportType(string reportKey)
        {
            foreach (Expander exp in m_Expanders)
            {
                // Tag is the ReportType set by InitReportType, and the first expander that lists
                // the key wins.
                ReportType reportType = exp.Tag as ReportType;
                foreach (string key in reportType.ReportKeys)
                {
                    if (key == reportKey)
                    {
                        return exp;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the type tree and one expander per type. The tree root is tagged "0" (all
        /// reports), its first child "1" (recent reports) and each other child its TypeKey;
        /// tvReportType_SelectedItemChanged switches on these tags. Selecting the root makes the
        /// list show all reports at first.
        /// </summary>
        private void InitReportType()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                AllReportArea.Children.Clear();
                m_Expanders.Clear();
                tvReportType.Items.Clear();
                TreeViewItem iconItem = new TreeViewItem();
                iconItem.Tag = "0";
                ReportTreeViewItem geneImage = new ReportTreeViewItem();
                geneImage.Header = MultiLanguageHelper.GetMultiLanguage("ReportArea.WorkStation", this);
                // Each icon is set only when its image file exists; otherwise ReportImage is left
                // unset.
                if (File.Exists(UiServices.Path.ImagePath + "\\Report\\WorkStation.ico"))
                {
                    geneImage.ReportImage = new BitmapImage(new Uri(UiServices.Path.ImagePath + "\\Report\\WorkStation.ico"));
                }
                iconItem.Header = geneImage;


                TreeViewItem commonItem = new TreeViewItem();
                commonItem.Tag = "1";
                ReportTreeViewItem customerImage = new ReportTreeViewItem();
                customerImage.Header = MultiLanguageHelper.GetMultiLanguage("ReportArea.RecentReport", this);
                if (File.Exists(UiServices.Path.ImagePath + "\\Report\\Theme.png"))
                {
                    customerImage.ReportImage = new BitmapImage(new Uri(UiServices.Path.ImagePath + "\\Report\\Theme.png"));
                }
                commonItem.Header = customerImage;

                iconItem.Items.Add(commonItem);
                foreach (ReportType type in InformationCardHelper.m_ReportTypeList)
                {
                    Expander expander = new Expander();
                    AllReportArea.Children.Add(expander);
                    expander.Tag = type;
                    WrapPanel panel = new WrapPanel();
                    expander.Content = panel;
                    expander.Margin = new Thickness(5, 10, 5, 5);
                    expander.IsExpanded = true;
                    expander.Header = type.TypeName;
                    m_Expanders.Add(expander);
                    TreeViewItem item = new TreeViewItem();
                    item.Tag = type.TypeKey;
                    ReportTreeViewItem image = new ReportTreeViewItem();
                    image.Header = type.TypeName;
                    if (File.Exists(UiServices.Path.ImagePath + "\\Report\\Theme.png"))
                    {
                        image.ReportImage = new BitmapImage(new Uri(UiServices.Path.ImagePath + "\\Report\\Theme.png"));
                    }
                    item.Header = image;
                    iconItem.Items.Add(item);
                }
                iconItem.IsExpanded = true;
                iconItem.IsSelected = true;
                tvReportType.Items.Add(iconItem);
            }), null);
        }
        #endregion

        #region 刷新最近报表
        /// <summary>
        /// Shows as many recent cards as fit, newest first, then saves the full list, not only the
        /// shown cards. Each card takes its height plus 10, 10 more is reserved and one slot is
        /// held back. For example, ActualHeight 400 and card height 80 give 390 / 90 = 4, minus 1,
        /// so 3 cards are shown.
        /// </summary>
        private void RefreshRecentReport()
        {
            RecentReportArea.Items.Clear();
            if (m_RecentReportInfoList.Count > 0)
            {
                // The first card's height stands for every card's height.
                int size = (int)m_RecentReportInfoList[0].Height;
                int count = (int)(RecentReportArea.ActualHeight - 10) / (size + 10) - 1;
                // Newest entries are at the end, so walking backwards shows them first; null
                // entries are skipped.
                for (int i = m_RecentReportInfoList.Count - 1; i >= 0; i--)//逆序
                {
                    if (RecentReportArea.Items.Count < count && m_RecentReportInfoList[i] != null)
                    {
                        RecentReportArea.Items.Add(m_RecentReportInfoList[i]);
                    }
                }
            }
            InformationCardHelper.SaveRecentReport(m_RecentReportInfoList);
        }
        #endregion

        /// <summary>
        /// The number of cards that fit depends on ActualHeight, so the strip is recomputed on
        /// every resize.
        /// </summary>
        void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RefreshRecentReport();
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Opens the clicked report, then moves it to the end of the recent list. Example: [A, B,
        /// C] with A clicked becomes [B, C, A], shown as A, C, B. A null result from
        /// GetInformationCardByKey is appended as is and skipped when shown.
        /// </summary>
        void info_MouseClickEvent(object sender, RoutedEventArgs e)
        {
            InformationCard info = sender as InformationCard;
            OpenReportDialog(info);
            foreach (InformationCard item in m_RecentReportInfoList)
            {
                if (item != null && item.ReportKey == info.ReportKey)
                {
                    m_RecentReportInfoList.Remove(item);
                    break;
                }
            }
            m_RecentReportInfoList.Add(GetInformationCardByKey(info.ReportKey));
            RefreshRecentReport();
        }

        /// <summary>
        /// Fills the report list for the selected tree item. Tag "0" lists fresh copies of every
        /// type's reports in type order, so a key listed by two types appears twice. Tag "1" lists
        /// up to four stored recent keys, newest first. Any other tag lists the catalogue cards of
        /// the type with that TypeKey, in catalogue order. Exceptions are swallowed and leave the
        /// list as it was.
        /// </summary>
        private void tvReportType_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                if (tvReportType.SelectedItem != null)
                {
                    TreeViewItem selectedTreeItem = tvReportType.SelectedItem as TreeViewItem;
                    if (selectedTreeItem != null && selectedTreeItem.Tag != null)
                    {
                        List<InformationCard> showResult = new List<InformationCard>();
                        string itemTag = selectedTreeItem.Tag.ToString();

                        switch (itemTag)
                        {
                            case "0":
                                foreach (ReportType type in InformationCardHelper.m_ReportTypeList)
                                {
                                    foreach (string key in type.ReportKeys)
                                    {
                                        InformationCard card = GetInformationCardByKey(key);
                                        if (card != null)
                                        {
                                            showResult.Add(card);
                                        }
                                    }
                                }
                                break;
                            case "1":
                                List<string> keys = InformationCardHelper.GetRecentReports();
                                // Example: stored keys [A, B, C, D, E] give E, D, C, B; keys
                                // without a card don't count toward the four.
                                for (int i = keys.Count - 1; i >= 0; i--)
                                {
                                    InformationCard card = GetInformationCardByKey(keys[i]);
                                    if (card != null)
                                    {
                                        showResult.Add(card);
                                    }
                                    if (showResult.Count == 4)
                                    {
                                        break;
                                    }
                                }
                                break;
                            default:
                                ReportType targetReportType = null;
                                foreach (ReportType type in InformationCardHelper.m_ReportTypeList)
                                {
                                    if (type.TypeKey == itemTag)
                                    {
                                        targetReportType = type;
                                        break;
                                    }
                                }
                                if (targetReportType != null)
                                {
                                    foreach (InformationCard info in InformationCardHelper.m_AllReportInfoList)
                                    {
                                        if (targetReportType.ReportKeys.Contains(info.ReportKey))
                                        {
                                            // These are the catalogue cards themselves, not
                                            // copies, unlike the other two cases.
                                            showResult.Add(info);
                                        }
                                    }
                                }
                                break;
                        }

                        dgvReportList.ItemsSource = showResult;
                    }
                }
            }
            catch
            {}
        }

        /// <summary>
        /// Double-clicking a row opens the report and updates the recent list the same way
        /// info_MouseClickEvent does; exceptions are swallowed.
        /// </summary>
        private void dgvReportList_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DataGridRow row = dgvReportList.RowFromMousePos();
                if (row != null && row.Item != null)
                {
                    InformationCard info = row.Item as InformationCard;
                    if (info != null)
                    {
                        OpenReportDialog(info);
                        foreach (InformationCard item in m_RecentReportInfoList)
                        {
                            if (item.ReportKey == info.ReportKey)
                            {
                                m_RecentReportInfoList.Remove(item);
                                break;
                            }
                        }
                        m_RecentReportInfoList.Add(GetInformationCardByKey(info.ReportKey));
                        RefreshRecentReport();
                    } 
                }
            }
            catch
            {}
        }

    }
}
