/*
 * Loads, caches and edits the report catalogue kept in XML files. AllReport.xml and
 * CustomReport.xml hold report buttons, ReportTypes.xml holds report types, ReportRelation.xml
 * maps each type value to its report keys, and RecentReport.xml holds recently used keys.
 * GetReportTypes and GetReportModel rebuild the static collections m_ReportTypeList and
 * m_AllReportInfoList, and a button is loaded only when its key appears in ReportRelation.xml. The
 * add, update and delete methods rewrite the files and patch the cached collections in place.
 * Deleting through a card's handler instead rewrites the files and then reloads both collections,
 * after which GetReportModel raises ReportModelChanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using SyvoRo.Windows.Controls;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using WelneTro.Services;
using WelneTro.Utility.MultiLanguage;
using VCom.Windows;
using WelneTro.Utility;

namespace WelneTro.ReportManage
{
    /// <summary>
    /// 信息卡工具类
    /// </summary>
    public class InformationCardHelper
    {
        /// <summary>
        ///报表数据已加载(Report/CustomReport/ReportRelation)
        /// </summary>
        public static event Action ReportModelChanged;


        /// <summary>
        ///是否重新加载RecentAndListReport
        /// </summary>
        public static bool ReloadRecentAndListReport { get; set; }

        //全部集合
        internal static ObservableCollection<InformationCard> m_AllReportInfoList;
        //报表类型集合
        internal static ObservableCollection<ReportType> m_ReportTypeList;

        //recent报表xml存放文件夹全路径
        public static string FILEPATH = string.Format(@"{0}\{1}\Report\", UiServices.Path.CachePath, UiServices.Path.WorkStationName);
        //recent报表xml名字
        private static string fileName = string.Format(@"{0}RecentReport.xml", FILEPATH);
        //自定义报表xml名字
        public static string CUSTOMER_FILENAME = string.Format(@"{0}CustomReport.xml", FILEPATH);

        /// <summary>
        /// 从XML里获得信息卡实体内容
        /// </summary>
        public static void GetReportModel()
        {
            // Builds into a fresh collection and assigns it only at the end, so readers of
            // m_AllReportInfoList never see a half-filled list from this call. AllReport.xml is
            // read before CustomReport.xml, so built-in cards come first.
            ObservableCollection<InformationCard> InfoList = new ObservableCollection<InformationCard>();
            // An exception in either load, such as a button missing a required child, is swallowed
            // and skips the rest of the loading. Whatever was added so far is still published, and
            // the change event still fires.
            try
            {
                //默认的模板文件
                string filePath = UiServices.Path.WorkStationConfigPath + "\\" + ReportManage.FolderName + "\\" + "AllReport.xml";
                LoadReportDetailInfo(filePath, InfoList);
                //客户自定义报表模板文件
                filePath = InformationCardHelper.CUSTOMER_FILENAME;
                LoadReportDetailInfo(filePath, InfoList);
            }
            catch { }

            DoFilterReport(InfoList);

            // ReportModelChanged is raised only after this assignment, so its handlers read the
            // new list.
            m_AllReportInfoList = InfoList;

            //通知数据改变
            if (ReportModelChanged != null)
                ReportModelChanged();
        }


        private static void DoFilterReport(ObservableCollection<InformationCard> allReportInfoList)
        {
        }


        /// <summary>
        /// 加载报表
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="infoList"></param>
        private static void LoadReportDetailInfo(string filePath, ObservableCollection<InformationCard> infoList)
        {
            // A missing file adds nothing and is not an error, which is how an absent
            // CustomReport.xml is handled.
            if (!File.Exists(filePath))
            {
                return;
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            // With XmlResolver set to null, no external DTDs or entities are fetched while
            // loading.
            doc.Load(filePath);

            //得到BUTTON信息
            XmlNodeList nodelist = doc.GetElementsByTagName("Button");
            // GetElementsByTagName matches Button elements at any depth. ReportKey, ReportName,
            // LibraryName, ImageURL, Title and Description are required: when one is absent the
            // indexer returns null, and reading InnerText then throws, which ends the load of this
            // file.
            foreach (XmlNode node in nodelist)
            {
                XmlElement ee = (XmlElement)node;
                string reportKey = ee.GetElementsByTagName("ReportKey")[0].InnerText;

                //检查报表是否已登记在报表关系表中
                if (!CheckReportVisibility(reportKey))
                {
                    // Keys not registered under any type in ReportRelation.xml are dropped.
                    // CheckReportVisibility parses the relation file again for every button.
                    continue;
                }

                // These values pass through MultiLanguageHelper.GetMultiLanguage before display,
                // while ImageURL, ParentLibraryName and TemplatePath are kept as read, the last
                // two trimmed.
                string reportName = MultiLanguageHelper.GetMultiLanguage(ee.GetElementsByTagName("ReportName")[0].InnerText);
                string libraryName = MultiLanguageHelper.GetMultiLanguage(ee.GetElementsByTagName("LibraryName")[0].InnerText);
                string imageURL = ee.GetElementsByTagName("ImageURL")[0].InnerText;
                string title = MultiLanguageHelper.GetMultiLanguage(ee.GetElementsByTagName("Title")[0].InnerText);
                // Description is trimmed, translated and then prefixed with two spaces, e.g. "
                // Sales " is trimmed to "Sales", and the result is two spaces followed by its
                // translation.
                string description = "  "
                                     + MultiLanguageHelper.GetMultiLanguage(ee.GetElementsByTagName("Description")[0]
                                                                                .InnerText.Trim());
                // ParentLibraryName and TemplatePath are optional and default to empty; an empty
                // ParentLibraryName is what keeps a card out of the custom export dialog.
                string parentLibraryName = "";
                string templatePath = "";

                XmlNodeList tempNodeList = ee.GetElementsByTagName("ParentLibraryName");
                if (tempNodeList != null && tempNodeList.Count > 0)
                {
                    parentLibraryName = tempNodeList[0].InnerText.Trim();
                }
                tempNodeList = ee.GetElementsByTagName("TemplatePath");
                if (tempNodeList != null && tempNodeList.Count > 0)
                {
                    templatePath = tempNodeList[0].InnerText.Trim();
                }

                // IsCheckVersion and IsCheckSQLLimit are false when the element is absent or its
                // text is not a boolean, e.g. "yes" gives false while "True" gives true.
                bool isCheckVersion = false;
                if (ee.GetElementsByTagName("IsCheckVersion").Count <= 0)
                    isCheckVersion = false;
                else if (!bool.TryParse(ee.GetElementsByTagName("IsCheckVersion")[0].InnerText, out isCheckVersion))
                    isCheckVersion = false;

                bool IsCheckSQLLimit = false;
                if (ee.GetElementsByTagName("IsCheckSQLLimit").Count <= 0)
                    IsCheckSQLLimit = false;
                else if (!bool.TryParse(ee.GetElementsByTagName("IsCheckSQLLimit")[0].InnerText, out IsCheckSQLLimit))
                    IsCheckSQLLimit = false;

                //实例化信息卡
                InformationCard info = new InformationCard();
                info.ReportKey = reportKey;
                info.ReportName = reportName;
                info.LibraryName = libraryName;
                // An empty ImageURL falls back to defaultHead.png. In both cases the file name is
                // joined under the Report folder of the image path, and the custom export later
                // strips this prefix again.
                info.ImageURL =UiServices.Path.ImagePath + "\\Report\\" + (string.IsNullOrEmpty(imageURL) ? "defaultHead.png" : imageURL);
                info.Description = description;
                info.Title = title;
                info.ParentLibraryName = parentLibraryName;
                info.TemplatePath = templatePath;
                info.IsCheckVersion = isCheckVersion;
                info.IsCheckSQLLimit = IsCheckSQLLimit;
                info.Margin = new System.Windows.Thickness(5, 5, 5, 5);
                // Each loaded card gets the delete handler, which is what lets a card remove its
                // own report from the files.
                info.DeleteReportTemplate += new Action<InformationCard>(info_DeleteReportTemplate);
                infoList.Add(info);
            }
        }

        /// <summary>
        /// Acts only after the user confirms with OK. The relation entry is removed first, then the
        /// button and template file. Types are reloaded before cards so that, when GetReportModel
        /// raises ReportModelChanged, m_ReportTypeList already reflects the removed key.
        /// </summary>
        private static void info_DeleteReportTemplate(InformationCard card)
        {
            VCom.Windows.UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ReportManage.Menu.IsDeleteReport"), MultiLanguageHelper.GetMultiLanguage("Common.AppTitle"), UiMessageButtons.OKCancel, result =>
            {
                if (result == VCom.Windows.DialogResult.OK)
                {

                    DeleteReportRelation(card.ReportKey);
                    DeleteReportTemplate(card.ReportKey, card.TemplatePath);

                    GetReportTypes();
                    GetReportModel();
                }
            });
        }

        //得到最近报表
        /// <summary>
        /// 获得最近使用的报表
        /// </summary>
        /// <returns></returns>
        public static List<string> GetRecentReports()
        {
            // Returns keys in file order with duplicates kept; a missing or unreadable
            // RecentReport.xml yields an empty list rather than an exception.
            List<string> RecentReportKeyList = new List<string>();

            if (!File.Exists(fileName))
                return RecentReportKeyList;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(fileName);

                // Every ReportKey element at any depth is taken, whatever its parent.
                XmlNodeList nodelist = doc.GetElementsByTagName("ReportKey");
                foreach (XmlNode node in nodelist)
                {
                    RecentReportKeyList.Add(node.InnerText);
                }
            }
            catch
            {

            }

            return RecentReportKeyList;
        }

        /// <summary>
        /// 获得报表类型集合
        /// </summary>
        public static void GetReportTypes()
        {
            // Has no try block: a missing or malformed ReportTypes.xml, or a missing
            // ReportRelation.xml read through GetReportRelation, throws to the caller and leaves
            // m_ReportTypeList unchanged.
            string filePath = UiServices.Path.WorkStationConfigPath + "\\" + ReportManage.FolderName + "\\" + "ReportTypes.xml";

            ObservableCollection<ReportType> reportTypeList = new ObservableCollection<ReportType>();

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            doc.Load(filePath);

            //等到ReportType信息
            XmlNodeList nodelist = doc.GetElementsByTagName("ReportType");
            foreach (XmlNode node in nodelist)
            {
                XmlElement xmlEl = (XmlElement)node;

                // TypeKey, TypeName and Description are required children; a missing one makes the
                // indexer return null, and the following InnerText throws.
                string typeKey = xmlEl.GetElementsByTagName("TypeKey")[0].InnerText;
                string typeName = MultiLanguageHelper.GetMultiLanguage(xmlEl.GetElementsByTagName("TypeName")[0].InnerText);
                string description = MultiLanguageHelper.GetMultiLanguage(xmlEl.GetElementsByTagName("Description")[0].InnerText);

                // IsInherent stays true only when the element is absent. When the element is
                // present, TryParse overwrites the value, so both "False" and unparseable text
                // such as "1" give false.
                bool isInherent = true;
                var isInherentNodes = xmlEl.GetElementsByTagName("IsInherent");
                if (isInherentNodes != null && isInherentNodes.Count > 0)
                {
                    bool.TryParse(isInherentNodes[0].InnerText, out isInherent);
                }

                var reportType = new ReportType();
                reportType.TypeKey = typeKey;
                reportType.TypeName = typeName;
                reportType.Description = description;
                // Each type reads ReportRelation.xml again to collect its report keys.
                reportType.ReportKeys = GetReportRelation(typeKey);
                reportType.IsInherent = isInherent;

                reportTypeList.Add(reportType);
            }

            m_ReportTypeList = reportTypeList;
        }


        /// <summary>
        /// 更新recent报表
        /// </summary>
        /// <param name="recentReportInfos"></param>
        public static void SaveRecentReport(ObservableCollection<InformationCard> recentReportInfos)
        {
            // Null entries are skipped; the order and any duplicates in recentReportInfos are
            // written as given.
            ObservableCollection<string> RecentReportKeyList = new System.Collections.ObjectModel.ObservableCollection<string>();

            foreach (InformationCard card in recentReportInfos)
            {
                if (card != null)
                {
                    RecentReportKeyList.Add(card.ReportKey);
                }
            }

            // FILEPATH lies under the cache folder and may not exist yet, so it is created before
            // the first save.
            if (!Directory.Exists(FILEPATH))
            {
                Directory.CreateDirectory(FILEPATH);
            }

            XmlDocument doc = new XmlDocument();
            // The document is rebuilt from scratch each time, so any key not in recentReportInfos
            // is dropped from the file.
            doc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" ?>" + "<RecentReports></RecentReports>");

            foreach (string key in RecentReportKeyList)
            {
                XmlElement button = doc.CreateElement("ReportKey");
                button.InnerText = key;

                doc.DocumentElement.AppendChild(button);
            }

            // Clearing attributes such as read-only first lets Save overwrite a file that was
            // marked read-only.
            if (File.Exists(fileName))
                File.SetAttributes(fileName, FileAttributes.Normal);

            doc.Save(fileName);
        }

        /// <summary>
        /// 自定义报表，添加报表项目
        /// </summary>
        /// <param name="path"></param>
        /// <param name="reportItem"></param>
        /// <param name="typeValue"></param>
        /// <returns></returns>
        public static bool AddReportItem(string path, InformationCard reportItem, String typeValue)
        {
            // Returns false when the file is missing, its root is not ReportButtons, or anything
            // throws; returns true only after the XML is saved and both in-memory updates have
            // run.
            try
            {
                if (File.Exists(path))
                {
                    var doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);
                    // SelectSingleNode on the document itself matches only a root element named
                    // ReportButtons.
                    XmlNode reportButtons = doc.SelectSingleNode("ReportButtons");
                    if (reportButtons != null)
                    {
                        //构造节点内容
                        XmlNode button = doc.CreateElement("Button");

                        XmlNode reportName = doc.CreateElement("ReportKey");
                        reportName.InnerText = reportItem.ReportKey;
                        button.AppendChild(reportName);

                        reportName = doc.CreateElement("ReportName");
                        reportName.InnerText = reportItem.ReportName;
                        button.AppendChild(reportName);

                        XmlNode imageUrl = doc.CreateElement("ImageURL");
                        // The image is stored as a bare file name, and only when that file exists;
                        // otherwise the element stays empty, and loading substitutes
                        // defaultHead.png.
                        if (File.Exists(reportItem.ImageURL))
                        {
                            string fileName = Path.GetFileName(reportItem.ImageURL);
                            imageUrl.InnerText = fileName;
                        }
                        button.AppendChild(imageUrl);

                        XmlNode title = doc.CreateElement("Title");
                        // Title, Description and LibraryName are read with ToString, so a null
                        // value throws, and the method returns false before anything is saved.
                        title.InnerText = reportItem.Title.ToString();
                        button.AppendChild(title);

                        XmlNode description = doc.CreateElement("Description");
                        description.InnerText = reportItem.Description.ToString();
                        button.AppendChild(description);

                        //库名或项目文件名（非项目报表需要，项目报表就忽略）
                        XmlNode libraryName = doc.CreateElement("LibraryName");
                        libraryName.InnerText = reportItem.LibraryName.ToString();
                        button.AppendChild(libraryName);

                        XmlNode parentLibraryName = doc.CreateElement("ParentLibraryName");
                        parentLibraryName.InnerText = reportItem.ParentLibraryName;
                        button.AppendChild(parentLibraryName);

                        //模板文件路径
                        XmlNode templatePath = doc.CreateElement("TemplatePath");
                        templatePath.InnerText = reportItem.LibraryName.ToString();
                        button.AppendChild(templatePath);

                        //添加到结尾
                        reportButtons.AppendChild(button);

                        // The file is saved before the cached list and the relation file are
                        // touched, so a failure while saving leaves the cache unchanged.
                        File.SetAttributes(path, FileAttributes.Normal);
                        doc.Save(path);
                        //更新自定义报表全集中的数据
                        m_AllReportInfoList.Add(reportItem);
                        //更新报表关系表数据
                        AddReportRelation(reportItem.ReportKey, typeValue);

                        return true;
                    }
                    return false;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 自定义报表，删除报表项目
        /// </summary>
        /// <param name="typeKey">报表键值</param>
        /// <param name="templateFilePath">模板文件路径</param>
        public static void DeleteReportTemplate(string typeKey, string templateFilePath)
        {
            // The add writes a report to AllReport.xml, or to CustomReport.xml when that fails, so
            // the report is removed from both.
            foreach (var filePath in new[] { UiServices.Path.WorkStationConfigPath + "\\" + ReportManage.FolderName + "\\AllReport.xml", InformationCardHelper.CUSTOMER_FILENAME })
            {
                if (File.Exists(filePath))
                {
                    var doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(filePath);

                    // ToXPathLiteral quotes the key, so a key containing quote characters still
                    // forms a valid predicate.
                    XmlNode btnNode = doc.SelectSingleNode("/ReportButtons/Button[ReportKey=" + ToXPathLiteral(typeKey) + "]");

                    if (btnNode != null)
                    {
                        // Within each file, only the first Button whose ReportKey child equals the
                        // key is removed, and a file is saved only when something was removed.
                        btnNode.ParentNode.RemoveChild(btnNode);
                        doc.Save(filePath);
                    }
                }
            }

            // The template file is deleted whether or not any button was found; a path that does
            // not exist is skipped.
            if (File.Exists(templateFilePath))
            {
                File.Delete(templateFilePath);
            }

        }

        /// <summary>
        /// 在报表关系表里添加键值
        /// </summary>
        /// <param name="typeValue">族类键值</param>
        /// <param name="typeKey">报表键值</param>
        public static void AddReportRelation(string typeKey, string typeValue)
        {
            // The typeKey parameter is the report key, and typeValue is the value attribute of a
            // ReportTypeKey group. A missing ReportRelation.xml does nothing, and XML errors are
            // not caught here.
            var filePath = UiServices.Path.WorkStationConfigPath + "\\" + ReportManage.FolderName + "\\" + "ReportRelation.xml";
            if (File.Exists(filePath))
            {
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(filePath);

                // If the report key already sits under any group, nothing is added, though the
                // file is still saved below.
                XmlNode keyRelationNode = doc.SelectSingleNode("/ReportRelation/ReportTypeKey[ReportKey=" + ToXPathLiteral(typeKey) + "]/ReportKey");

                bool success = false;
                if (keyRelationNode == null)
                {
                    //在所有类型节点中查找值为typeValue的节点
                    XmlNodeList nodelist = doc.GetElementsByTagName("ReportTypeKey");
                    // The key is appended to every group whose value matches, not only the first.
                    // Each ReportTypeKey element must carry a value attribute, or reading it
                    // throws.
                    foreach (XmlNode node in nodelist)
                    {
                        XmlElement xmlEl = (XmlElement)node;
                        if (xmlEl.Attributes["value"].Value == typeValue)
                        {
                            //建立节点
                            XmlNode keyRelation = doc.CreateElement("ReportKey");
                            keyRelation.InnerText = typeKey;
                            node.AppendChild(keyRelation);
                            success = true;
                        }
                    }

                    //如果还没添加成功，说明不存在类型的ID，进行创建
                    if (!success)
                    {
                        //上一级节点
                        XmlNode parentNode = doc.SelectSingleNode("ReportRelation");
                        // When no group matched, a new ReportTypeKey with the value attribute is
                        // appended under the root ReportRelation element; if the root has another
                        // name, nothing is added.
                        if (parentNode != null)
                        {
                            //建立节点
                            XmlNode typeRelation = doc.CreateElement("ReportTypeKey");
                            ((XmlElement)typeRelation).SetAttribute("value", typeValue);
                            parentNode.AppendChild(typeRelation);

                            //建立子节点
                            XmlNode keyRelation = doc.CreateElement("ReportKey");
                            keyRelation.InnerText = typeKey;
                            typeRelation.AppendChild(keyRelation);
                        }
                    }
                }
                File.SetAttributes(filePath, FileAttributes.Normal);
                doc.Save(filePath);
            }
        }

        /// <summary>
        /// 在报表关系表里删除键值
        /// </summary>
        /// <param name="typeKey">报表键值</param>
        public static void DeleteReportRelation(string typeKey)
        {
            var filePath = UiServices.Path.WorkStationConfigPath + "\\" + ReportManage.FolderName + "\\" + "ReportRelation.xml";
            if (File.Exists(filePath))
            {
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(filePath);

                // The XPath returns every ReportKey child of each group containing the key, not
                // only the matching ones, hence the text check below. For example, a group holding
                // k1 and k2 queried for k2 yields both nodes, and only k2 is removed.
                XmlNodeList keyRelationNodes = doc.SelectNodes("/ReportRelation/ReportTypeKey[ReportKey=" + ToXPathLiteral(typeKey) + "]/ReportKey");

                if (keyRelationNodes != null && keyRelationNodes.Count > 0)
                {
                    foreach (XmlNode node in keyRelationNodes)
                    {
                        if (node.InnerText == typeKey)
                        {
                            //删除节点
                            node.ParentNode.RemoveChild(node);

                            File.SetAttributes(filePath, FileAttributes.Normal);
                            //保存数据
                            doc.Save(filePath);
                            // Only the first match is removed and saved; if the key is listed
                            // under two groups, the second entry stays.
                            break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 添加报表类型
        /// </summary>
        /// <param name="reportType"></param>
        /// <returns></returns>
        public static bool AddReportType(ReportType reportType)
        {
            try
            {
                string filePath = UiServices.Path.WorkStationConfigPath + "\\" + ReportManage.FolderName + "\\" + "ReportTypes.xml";
                if (System.IO.File.Exists(filePath))
                {

                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;

                    doc.Load(filePath);

                    // Only a root named ReportTypes is accepted; otherwise false is returned and
                    // nothing is written.
                    XmlNode typesNode = doc.SelectSingleNode("ReportTypes");

                    //构造节点数据
                    if (typesNode != null)
                    {
                        //建立节点
                        XmlNode typeRelation = doc.CreateElement("ReportType");

                        //建立子节点
                        XmlNode typeKeyNode = doc.CreateElement("TypeKey");
                        typeKeyNode.InnerText = reportType.TypeKey;
                        typeRelation.AppendChild(typeKeyNode);

                        XmlNode typeNameNode = doc.CreateElement("TypeName");
                        typeNameNode.InnerText = reportType.TypeName;
                        typeRelation.AppendChild(typeNameNode);

                        XmlNode descriptionNode = doc.CreateElement("Description");
                        descriptionNode.InnerText = reportType.Description;
                        typeRelation.AppendChild(descriptionNode);

                        XmlNode isInherentNode = doc.CreateElement("IsInherent");
                        // IsInherent is written with bool.ToString, giving "True" or "False",
                        // which GetReportTypes parses back.
                        isInherentNode.InnerText = reportType.IsInherent.ToString();
                        typeRelation.AppendChild(isInherentNode);

                        //添加到结尾
                        typesNode.AppendChild(typeRelation);

                        File.SetAttributes(filePath, FileAttributes.Normal);
                        doc.Save(filePath);

                        //更新报表类型集合中的数据
                        m_ReportTypeList.Add(reportType);
                        // The caller's ReportType object is appended to m_ReportTypeList after
                        // saving, so its ReportKeys are whatever the caller set rather than values
                        // read from ReportRelation.xml.
                        return true;

                    }
                    return false;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 编辑族类型
        /// </summary>
        /// <param name="reportType"></param>
        /// <param name="reportTypeName"></param>
        /// <param name="reportTypeDesc"></param>
        /// <returns></returns>
        public static bool UpdateReportType(ReportType reportType, string reportTypeName, string reportTypeDesc)
        {
            try
            {
                string filePath = UiServices.Path.WorkStationConfigPath + "\\" + ReportManage.FolderName + "\\" + "ReportTypes.xml";
                if (System.IO.File.Exists(filePath))
                {
                    var doc = new XmlDocument();
                    doc.XmlResolver = null;

                    doc.Load(filePath);



                    // The type is found by TypeKey anywhere in the document; when there is no
                    // match, false is returned and the file is not saved.
                    XmlNode reportTypeNode = doc.SelectSingleNode("//ReportType[TypeKey=" + ToXPathLiteral(reportType.TypeKey) + "]");

                    //构造节点数据
                    if (reportTypeNode != null)
                    {
                        //跟新节点
                        foreach (XmlNode node in reportTypeNode.ChildNodes)
                        {
                            // Only existing TypeName and Description children are rewritten; a
                            // type lacking one of them does not get it added.
                            if (node.Name == "TypeName")
                                node.InnerText = reportTypeName;
                            else if (node.Name == "Description")
                                node.InnerText = reportTypeDesc;
                        }

                        doc.Save(filePath);
                        // The passed object is updated only after a successful save, so on failure
                        // it keeps its old name and description.
                        reportType.TypeName = reportTypeName;
                        reportType.Description = reportTypeDesc;
                        return true;
                    }

                    return false;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 删除报表类型集合中的指定数据
        /// </summary>
        /// <param name="reportTypeList"></param>
        /// <returns></returns>
        public static bool DeleteReportType(Dictionary<string, ReportType> reportTypeList)
        {
            try
            {
                string filePath = UiServices.Path.WorkStationConfigPath + "\\" + ReportManage.FolderName + "\\" + "ReportTypes.xml";
                if (System.IO.File.Exists(filePath))
                {
                    var doc = new XmlDocument();
                    doc.XmlResolver = null;

                    doc.Load(filePath);

                    // TypeKey text is trimmed before lookup, so " A1 " in the file matches the
                    // dictionary key "A1".
                    XmlNodeList keys = doc.SelectNodes("ReportTypes/ReportType/TypeKey");

                    //构造节点数据
                    if (keys != null && keys.Count > 0)
                    {
                        //跟新节点
                        foreach (XmlNode key in keys)
                        {
                            if (reportTypeList.ContainsKey(key.InnerText.Trim()))
                            {
                                // Removes the whole ReportType element, which is the TypeKey's
                                // parent.
                                key.ParentNode.ParentNode.RemoveChild(key.ParentNode);
                            }
                        }

                        // The file is saved whenever at least one TypeKey exists, even if none
                        // matched.
                        doc.Save(filePath);

                        foreach (var key in reportTypeList.Keys)
                        {
                            // The cache is pruned using Contains on the dictionary's ReportType
                            // values, not by comparing TypeKey strings.
                            if (m_ReportTypeList.Contains(reportTypeList[key]))
                            {
                                m_ReportTypeList.Remove(reportTypeList[key]);
                            }
                        }
                    }

                    // Returns true whenever the file exists and loads, even when nothing matched;
                    // entries in ReportRelation.xml are left as they are.
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        //得到报表类型所包含的报表信息
        private static List<string> GetReportRelation(string typeKey)
        {
            // Unlike CheckReportVisibility, this has no try block, so a missing relation file
            // throws to GetReportTypes. Keys are taken untrimmed from every group whose value
            // equals typeKey.
            string filePath = UiServices.Path.WorkStationConfigPath + "\\" + ReportManage.FolderName + "\\" + "ReportRelation.xml";
            List<string> reports = new List<string>();

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(filePath);

            XmlNodeList nodelist = doc.GetElementsByTagName("ReportTypeKey");
            foreach (XmlNode node in nodelist)
            {
                XmlElement xmlEl = (XmlElement)node;

                if (xmlEl.Attributes["value"].Value == typeKey)
                {
                    // Keys from several matching groups are appended one after another, duplicates
                    // included.
                    foreach (XmlNode keyNode in xmlEl.GetElementsByTagName("ReportKey"))
                    {
                        reports.Add(keyNode.InnerText);
                    }
                }
            }

            return reports;
        }

        //检查报表是否已登记
        private static bool CheckReportVisibility(string reportKey)
        {
            try
            {
                //报表所对应的族类信息已经登记
                string filePath = UiServices.Path.WorkStationConfigPath + "\\" + ReportManage.FolderName + "\\" + "ReportRelation.xml";

                // Only ReportKey elements directly under the root's ReportTypeKey children count.
                // Any failure, such as a missing ReportRelation.xml, returns false, which hides
                // every button during loading.
                var element = XElement.Load(filePath);
                if (element != null)
                {
                    foreach (var type in element.Elements("ReportTypeKey"))
                    {
                        foreach (var reportInfo in type.Elements("ReportKey"))
                        {
                            // Stored values are trimmed and blank ones ignored, so " R01 " matches
                            // reportKey "R01"; reportKey itself is not trimmed.
                            if (!string.IsNullOrEmpty(reportInfo.Value.Trim()) && reportInfo.Value.Trim() == reportKey)
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 生成XPath字符串字面量（处理引号）
        /// </summary>
        private static string ToXPathLiteral(string value)
        {
            // A null value becomes the empty literal ''. Quote choice by example: abc gives 'abc',
            // a'b gives "a'b", and a'b"c, which holds both kinds of quote, gives
            // concat('a',"'",'b"c').
            if (value == null)
                return "''";
            if (!value.Contains("'"))
                return "'" + value + "'";
            if (!value.Contains("\""))
                return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }
    }
}
