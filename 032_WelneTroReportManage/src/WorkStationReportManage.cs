/*
 * Lazily creates one shared instance that, on first use, builds the list of other workstations
 * whose reports can be shown. It reads Config\WorkStationConfig.xml beside the entry assembly and
 * keeps entries whose configFolder has Type "1". It skips the running workstation's own config
 * folder and, when SetupWorkStationConfig.xml lists installed executables, keeps only installed
 * ones. Each kept WorkStationReports loads its own report model before being added, and the list
 * is filled once and exposed by reference.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.Reflection;

namespace WelneTro.ReportManage
{
    /// <summary>
    /// 单例报表管理类
    /// </summary>
    public class WorkStationReportManage
    {
        private static WorkStationReportManage s_instance;


        private List<WorkStationReports> m_workStationReportList = new List<WorkStationReports>();

        private WorkStationReportManage()
        {
            InitReportList();
        }
      
        /// <summary>
        /// Has no locking. The instance is created on the first call, and InitReportList runs then,
        /// so that first call pays for reading every workstation's configuration.
        /// </summary>
        public static WorkStationReportManage GetInstance()
        {
            if(s_instance == null)
            {
                s_instance = new WorkStationReportManage();
            }

            return s_instance;
        }
    
        /// <summary>
        /// Returns the live list, so changes made by callers affect the shared instance.
        /// </summary>
        public List<WorkStationReports> WorkStationReportList
        {
            get
            {
                return m_workStationReportList;
            }
        }
    
        private void InitReportList()
        {
            // Any exception ends the scan and is swallowed; workstations added before it stay in
            // the list.
            try
            {
                List<string> inStallWorkStationNames = InitInStallWorkStation();
                Assembly assembly;
                string strAppPath = string.Empty;
                string sPath = string.Empty;

                // GetEntryAssembly can return null when the process was not started from a managed
                // executable, so the executing assembly's folder is used instead.
                assembly = Assembly.GetEntryAssembly();

                if (assembly == null)
                {
                    assembly = Assembly.GetExecutingAssembly();
                }

                if (assembly != null)
                {
                    // strAppPath keeps a trailing backslash so that strAppPath + "Config" names
                    // the Config folder, e.g. ...\App\ becomes ...\App\Config.
                    strAppPath = Path.GetDirectoryName(assembly.Location) + @"\";
                }


                XDocument xDoc = XDocument.Load(Path.Combine(strAppPath + @"Config", "WorkStationConfig.xml"));

                // Each child of the root is one workstation entry; entries without a configFolder
                // element, or with a Type other than "1", are skipped.
                foreach (var xMenu in xDoc.Root.Elements())
                {
                    var menu = xMenu;
                    if (menu == null)
                    {
                        continue;
                    }
                  
                    var configFolder = menu.Element("configFolder");
                    if (configFolder == null)
                    {
                        continue;
                    }
                     
                    WorkStationReports workStationReport = new WorkStationReports();
                    var typeAttribute = configFolder.Attribute("Type");
                    //工作站处理
                    if (typeAttribute == null || !typeAttribute.Value.Equals("1"))
                    {
                        continue;
                    }
                  
                    var folderAttribute = configFolder.Attribute("folder");
                    if (folderAttribute != null)
                    {
                        sPath = folderAttribute.Value;
                    }

                    var titleAttribute = configFolder.Attribute("Title");
                    if (titleAttribute != null)
                    {
                        workStationReport.WorkStationName = Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage(titleAttribute.Value);
                    }

                    string exeName = string.Empty;
                    var exeAttribute = configFolder.Attribute("ExeName");
                    if (exeAttribute != null)
                    {
                        exeName = exeAttribute.Value;
                    }

                    // For a folder named Ward this gives Config\Ward under the application path.
                    // The string comparison below is exact, so only an identical path excludes the
                    // running workstation.
                    workStationReport.WorkStationConfigPath = Path.Combine(strAppPath + @"Config", sPath);

                    if (workStationReport.WorkStationConfigPath == Services.UiServices.Path.WorkStationConfigPath)
                    {
                        continue;
                    }

                    // An empty installed list turns this filter off, so every Type "1" entry is
                    // kept when SetupWorkStationConfig.xml is missing or has no WorkStation
                    // elements.
                    if (inStallWorkStationNames.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(exeName))
                        {
                            if (!inStallWorkStationNames.Contains(exeName))
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // With no ExeName the executable is assumed to be
                            // WelneTro.<folder>.exe.
                            var defaultexeName = "WelneTro." + sPath + ".exe";
                            if (!inStallWorkStationNames.Contains(defaultexeName))
                            {
                                continue;
                            }
                        }
                    }

                    // The model is loaded before the entry is added, so an exception from it
                    // leaves this entry out and stops the scan.
                    workStationReport.GetReportModel();
                    m_workStationReportList.Add(workStationReport);
                }
            }
            catch (Exception)
            {
            }
        }

        private List<string> InitInStallWorkStation()
        {
            //加载已安装工作站配置信息
            List<string> inStallWorkStationNames = new List<string>();

            // Each WorkStation element's text is taken as an executable name and compared exactly
            // with ExeName or the default name.
            string filePath = Services.UiServices.Path.AppPath + "\\" + "SetupWorkStationConfig.xml";

            if (File.Exists(filePath))
            {
                var doc = new System.Xml.XmlDocument();
                doc.XmlResolver = null;
                doc.Load(filePath);
                var element = doc.DocumentElement;
                var workStations = element.GetElementsByTagName("WorkStation");
                foreach (System.Xml.XmlNode node in workStations)
                {
                    inStallWorkStationNames.Add(node.InnerText);
                }
            }
            return inStallWorkStationNames;
        }
    }
}
