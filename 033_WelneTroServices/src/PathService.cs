/*
 * Resolves the client's folder layout from the directory of the running program. Once a
 * workstation id is known, it also loads the per-workstation config folder, help folder and
 * display info from Config\WorkStationConfig.xml. The first instance constructed is remembered
 * statically, so assigning the static WorkStationId later reloads that instance's workstation
 * data. An id set before any instance exists is only stored, and the constructor applies it. Most
 * fixed paths are built by appending a name straight onto AppPath.
 */
namespace WelneTro.Services
{
    using System;
    using System.IO;
    using WelneTro.Utility.MultiLanguage;
    using System.Xml.Linq;
    using System.Reflection;

    /// <summary>
    /// 目录路径
    /// </summary>
    public class PathService
    {
        /// <summary>
        /// 客户端程序根目录
        /// </summary>
        private readonly string m_strAppPath = "pack://siteoforigin:,,,../";

        private static string s_strWorkStationId = string.Empty;
        private string m_strWorkStationConfigPath = "";
        private string m_strPhotoPath = "";
        private string m_strHelpPath = "";
        WorkStationInfo m_wsInfo = new WorkStationInfo();

        /// <summary>
        /// Only the first instance is kept here. Instances made afterwards read the id once in
        /// their constructor but are not updated by later WorkStationId changes.
        /// </summary>
        private static PathService s_singleInstance = null;

        public PathService()
        {
            if (s_singleInstance == null)
            {
                s_singleInstance = this;
            }

            try
            {
                //先获取EntryAssembly
                Assembly assembly = Assembly.GetEntryAssembly();
                if (assembly == null) //再获取当前执行程序集
                {
                    assembly = Assembly.GetExecutingAssembly();
                }
                if (assembly != null)
                {
                    // The trailing backslash lets properties append names directly; for example,
                    // C:\App\ plus Config gives C:\App\Config.
                    m_strAppPath = Path.GetDirectoryName(assembly.Location) + "\\";
                }
                // This is the multi-language library's class of the same name, given the same
                // root; the new object is not kept.
                new WelneTro.Utility.MultiLanguage.PathService(m_strAppPath);
                m_strPhotoPath = Path.Combine(m_strAppPath, "Photos");

                // With no id yet, the workstation config path, help path and info stay empty.
                if (s_strWorkStationId == string.Empty)
                {
                    return;
                }

                InitWorkStationConfig(s_strWorkStationId);
            }
            catch (System.Exception e)
            {
                // Errors such as a missing WorkStationConfig.xml are only logged, so the instance
                // keeps whatever paths were set before the failure.
                TestHelper.OutputErrorMsg(e.Message, true);
            }
        }

        /// <summary>
        /// Wpf客户端的根目录
        /// </summary>
        public string AppPath
        {
            get { return m_strAppPath; }
        }

        /// <summary>
        /// 工位的key路径
        /// </summary>
        public string WorkStationConfigPath
        { 
            get { return m_strWorkStationConfigPath; }
        }

        /// <summary>
        /// 配置文件路径
        /// </summary>
        public string ConfigPath
        {
            get { return m_strAppPath + "Config"; }
        }

        /// <summary>
        /// Cache的路径
        /// </summary>
        public string CachePath
        {
            get { return m_strAppPath + "Cache"; }
        }

        /// <summary>
        /// 树节点图标路径
        /// </summary>
        public string TreeIconPath
        {
            get { return m_strAppPath + @"Images\TreeIcons"; }
        }

        /// <summary>
        /// 图片
        /// </summary>
        public string ImagePath
        {
            get { return m_strAppPath + "Images"; }
        }

        /// <summary>
        /// 右键菜单图片路径
        /// </summary>
        public string ContextMenuIconPath
        {
            get { return Path.Combine(ImagePath, "ContextMenu"); }
        }

        /// <summary>
        /// 主菜单图标路径
        /// </summary>
        public string MainMenuIconPath
        {
            get { return Path.Combine(ImagePath, "MainMenu"); }
        }

        /// <summary>
        /// 人员相片
        /// </summary>
        public string PersonnelPhotoPath
        {
            get { return m_strPhotoPath; }
            set { m_strPhotoPath = value; }
        }

        /// <summary>
        /// 工位名称
        /// </summary>
        public string WorkStationName
        {
            // Strips the config root from the workstation folder; for example,
            // C:\App\Config\Station1 gives Station1.
            get { return WorkStationConfigPath.Replace(ConfigPath + "\\", ""); }
        }

        /// <summary>
        /// 设置工位或资源ID
        /// </summary>
        public static string WorkStationId
        {
            get { return PathService.s_strWorkStationId; }
            set
            {
                // Assigning the current value again does nothing. Unlike in the constructor, an
                // exception from loading the XML is not caught here and reaches the caller after
                // the new id is already stored.
                if (PathService.s_strWorkStationId != value)
                {
                    PathService.s_strWorkStationId = value;

                    if (s_singleInstance != null)
                    {
                        s_singleInstance.InitWorkStationConfig(PathService.s_strWorkStationId);
                    }
                }
            }
        }

        /// <summary>
        /// 工位帮助文档路径
        /// </summary>
        public string HelpPath
        {
            get { return m_strHelpPath; }
            set { m_strHelpPath = value; }
        }

        /// <summary>
        /// 媒体发布系统路径
        /// </summary>
        public string MediaPublishSystemPath
        {
            get { return m_strAppPath + "MediaPublishSystem"; }
        }

        /// <summary>
        /// 工位信息
        /// </summary>
        public WorkStationInfo WorkStationInfo
        {
            get { return m_wsInfo; }
        }

        /// <summary>
        /// 初始化工位设置相关信息
        /// 本函数用于工位key/资源id有改动时重新手动配置路径时调用
        /// </summary>
        /// <param name="workStaionId">工位key为资源ID</param>
        private void InitWorkStationConfig(string workStaionId)
        {
            // A blank or whitespace id, or an id with no element in the XML, changes nothing and
            // keeps the previous paths and info.
            if (!string.IsNullOrWhiteSpace(workStaionId))
            { 
                XDocument doc = XDocument.Load(Path.Combine(ConfigPath, "WorkStationConfig.xml"));
                // The element name is the id itself, read from the static field, which both
                // callers have just set to the argument. An id that is not a valid XML name makes
                // this lookup throw.
                XElement element = doc.Root.Element(PathService.s_strWorkStationId);
                if (element != null)
                {
                    XElement elementConfigFolder = element.Element("configFolder");
                    string strConfigFolder = "";                    
                    if (elementConfigFolder != null)
                    {
                        XAttribute attribute = elementConfigFolder.Attribute("folder");
                        if (attribute != null)
                        {
                            strConfigFolder = attribute.Value;
                        }

                        //得到工位显示信息
                        attribute = elementConfigFolder.Attribute("Title");
                        if (attribute != null)
                        {
                            m_wsInfo.m_strName = MultiLanguageHelper.GetMultiLanguage(attribute.Value);
                        }

                        attribute = elementConfigFolder.Attribute("Description");
                        if (attribute != null)
                        {
                            m_wsInfo.m_strDescription = attribute.Value;
                        }
                    }

                    
                    // A missing configFolder element or folder attribute leaves the folder empty,
                    // so the config path becomes ConfigPath itself.
                    m_strWorkStationConfigPath = Path.Combine(ConfigPath, strConfigFolder);

                    m_strHelpPath = m_strAppPath + "Help\\";
                    string  helpPath;
                    if (LanguageService.SelectLanguageItem != null)
                    {
                        helpPath = m_strHelpPath + LanguageService.SelectLanguageItem.Name;
                    }
                    else
                    {
                        helpPath = m_strHelpPath + Services.Language.CurrentLanguage;
                    }
                    // Example with folder Station1 and language en: if C:\App\Help\en exists, the
                    // help path is C:\App\Help\en\Station1; otherwise it is C:\App\Help\Station1.
                    if (Directory.Exists(helpPath))
                    {
                        m_strHelpPath = helpPath + "\\" + strConfigFolder;
                    }
                    else
                    {
                        m_strHelpPath += strConfigFolder;
                    }
                }
            }
        }        
    }

    //工位信息
    public class WorkStationInfo
    {
        /// <summary>
        /// These fields are filled in place by InitWorkStationConfig, so callers holding this
        /// object see reloaded values. A field whose attribute is missing on reload keeps its
        /// earlier value.
        /// </summary>
        public string m_strName = string.Empty;
        public string m_strDescription = string.Empty;
    }
}
