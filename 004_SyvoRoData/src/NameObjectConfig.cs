/*
 * Loads include and exclude lists of object class IDs from an XML file in the workstation config
 * folder, or writes a default file when none exists. The constructor runs Init once, and nothing
 * here reloads the file later. Init resets both lists and seeds the exclude list with a
 * time-week-template entry. It then reads the NameObject children of the root's IncludeList and
 * ExcludeList. Each entry needs an integer ClassID that is a named UiClassID member, and may carry
 * an IsApplyToSubClass integer where nonzero means true. Any exception is swallowed, so callers
 * always get non-null lists, possibly only partly filled.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using WelneTro.MessageCommonStruct;
using WelneTro.UiObject;
using WelneTro.Services;

namespace SyvoRo.Data
{
    internal class NameObjectConfig
    {
        /// <summary>
        /// Empty when the file, the IncludeList section or any valid entry is missing.
        /// </summary>
        internal List<GetSpecialSubObjectsType> IncludeClassIDList { get; private set; }

        /// <summary>
        /// Always begins with the default time-week-template entry added in Init, followed by
        /// entries read from ExcludeList.
        /// </summary>
        internal List<GetSpecialSubObjectsType> ExcludeClassIDList { get; private set; }

        /// <summary>
        /// Three states: null when no include entry had an integer ClassID, false when at least one
        /// did. This class never sets it to true.
        /// </summary>
        internal bool? ShouldLoadCardHolderGroup { get; private set; }

        internal NameObjectConfig(string configFileName)
        {
            Init(configFileName);
        }

        private void Init(string configFileName)
        {
            // Created before the try block so that a failure while reading still leaves non-null
            // lists.
            IncludeClassIDList = new List<GetSpecialSubObjectsType>();
            
            ExcludeClassIDList = new List<GetSpecialSubObjectsType>();
            // Default exclusion applied whether or not a config file exists, with IsDerivedClass
            // set to true.
            GetSpecialSubObjectsType exculdeScheduleType
                = new GetSpecialSubObjectsType()
                    {
                        ClassID = UiClassID.UI_CLASS_ID_TIMEWEEKTEMPLATE,
                        IsDerivedClass = true
                    };
            ExcludeClassIDList.Add(exculdeScheduleType);

            // Stays null for a missing file, a missing IncludeList or an include list with no
            // integer ClassID.
            ShouldLoadCardHolderGroup = null;
            
            try
            {
                string configPath = UiServices.Path.WorkStationConfigPath;
                // Path.Combine returns configFileName alone if it is a rooted path, ignoring the
                // config folder.
                string configFileFullPath = Path.Combine(configPath, configFileName);
                if (File.Exists(configFileFullPath))
                {
                    // Opened read-only with FileShare.Read so other readers can open the file at
                    // the same time.
                    using (FileStream fs = new FileStream(configFileFullPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        XDocument doc = XDocument.Load(fs);
                        
                        XElement xConfig = doc.Root;
                        if (null != xConfig)
                        {
                            XElement xIncludeList = xConfig.Element("IncludeList");
                            if(null != xIncludeList)
                            {
                                GetSpecialSubObjectsType includeType;
                                int classIdTemp;
                                bool isApplytoSubClassStatus;
                                IEnumerable<XElement> xSubIncludeList;
                                // Deferred LINQ query: Count() and the foreach below each run it
                                // again. The where clause drops entries with no ClassID element or
                                // non-integer text such as "abc".
                                xSubIncludeList = from xNameObject in xIncludeList.Elements("NameObject")
                                                  where null != xNameObject.Element("ClassID") &&
                                                  int.TryParse(xNameObject.Element("ClassID").Value, out classIdTemp)
                                                  select xNameObject;
                                if (null != xSubIncludeList && xSubIncludeList.Count() > 0)
                                {
                                    // Set as soon as any entry has an integer ClassID, even one
                                    // that is not a named UiClassID member and is skipped below.
                                    ShouldLoadCardHolderGroup = false;
                                    foreach (XElement xSubInclude in xSubIncludeList)
                                    {
                                        // Parsed again because the query only filters; for
                                        // elements that passed the where clause this always
                                        // succeeds.
                                        if (int.TryParse(xSubInclude.Element("ClassID").Value, out classIdTemp))
                                        {
                                            UiClassID classId = (UiClassID) classIdTemp;
                                            // Integers with no matching named UiClassID member are
                                            // skipped without any error.
                                            if (true == System.Enum.IsDefined(typeof (UiClassID), classId))
                                            {
                                                includeType = new GetSpecialSubObjectsType();
                                                isApplytoSubClassStatus = false;
                                                // classIdTemp is reused for the flag after classId
                                                // has been taken. For example, 2 gives true, 0 gives
                                                // false, and a missing or non-integer element leaves
                                                // false.
                                                if (null != xSubInclude.Element("IsApplyToSubClass") &&
                                                    int.TryParse(xSubInclude.Element("IsApplyToSubClass").Value,
                                                                 out classIdTemp))
                                                {
                                                    isApplytoSubClassStatus = (0 != classIdTemp);
                                                }
                                                includeType.ClassID = classId;
                                                includeType.IsDerivedClass = isApplytoSubClassStatus;
                                                IncludeClassIDList.Add(includeType);
                                            }
                                        }
                                    }
                                }
                            }

                            // Handled separately from IncludeList, so exclusions load even when
                            // the include section is absent. Entries are appended after the
                            // default exclusion.
                            XElement xExcludeList = xConfig.Element("ExcludeList");
                            if (null != xExcludeList)
                            {
                                GetSpecialSubObjectsType excludeType;
                                int classIdTemp;
                                bool isApplytoSubClassStatus;
                                IEnumerable<XElement> xSubExcludeList;
                                xSubExcludeList = from xNameObject in xExcludeList.Elements("NameObject")
                                                    where null != xNameObject.Element("ClassID") &&
                                                    int.TryParse(xNameObject.Element("ClassID").Value, out classIdTemp)
                                                    select xNameObject;
                                // Unlike the include branch, there is no count check and
                                // ShouldLoadCardHolderGroup is left untouched.
                                if (null != xSubExcludeList)
                                {
                                    foreach (XElement xSubExclude in xSubExcludeList)
                                    {
                                        if (int.TryParse(xSubExclude.Element("ClassID").Value, out classIdTemp))
                                        {
                                            UiClassID classId = (UiClassID)classIdTemp;
                                            if (true == System.Enum.IsDefined(typeof(UiClassID), classId))
                                            {
                                                excludeType = new GetSpecialSubObjectsType();
                                                isApplytoSubClassStatus = false;
                                                if (null != xSubExclude.Element("IsApplyToSubClass") &&
                                                    int.TryParse(xSubExclude.Element("IsApplyToSubClass").Value,
                                                                    out classIdTemp))
                                                {
                                                    // Same reading as for includes: any nonzero integer
                                                    // means true.
                                                    isApplytoSubClassStatus = (0 != classIdTemp);
                                                }
                                                excludeType.ClassID = classId;
                                                excludeType.IsDerivedClass = isApplytoSubClassStatus;
                                                ExcludeClassIDList.Add(excludeType);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // CreateNew throws if the file was created after the Exists check; the catch
                    // below discards that and the defaults stay in effect.
                    using (FileStream fs = new FileStream(configFileFullPath, FileMode.CreateNew, FileAccess.ReadWrite))
                    {
                        // Written as an XML comment at the top of the generated file, in Chinese,
                        // explaining the two sections to anyone who edits it.
                        string commentStr = "此配置文件包含工作站加载对象的配置信息\r\n" +
                                            "  服务器对象不受此配置文件控制\r\n" +
                                            "  IncludeList节为加载对象配置信息\r\n" +
                                            "  ExcludeList节为排除对象配置信息\r\n" +
                                            "  排除优先级高于加载优先级\r\n" +
                                            "  特殊情况说明:\r\n" +
                                            "  1.不存在此文件工作站会自动创建一个默认的配置文件\r\n" +
                                            "  2.不存在IncludeList节则加载所有对象\r\n" +
                                            "  3.不存在ExcludeList节则不排除任何对象";
                        XComment comment = new XComment(commentStr);
                        XDocument doc = new XDocument();
                        doc.Add(comment);
                        // The generated file has an empty IncludeList and ExcludeList under a
                        // Config root. Reading it back adds nothing beyond the default exclusion
                        // and leaves ShouldLoadCardHolderGroup null.
                        XElement xConfig = new XElement("Config");
                        doc.Add(xConfig);
                        XElement xIncludeList = new XElement("IncludeList");
                        XElement xExcludeList = new XElement("ExcludeList");
                        xConfig.Add(xIncludeList);
                        xConfig.Add(xExcludeList);
                        // The new file is not read in this call, so the lists keep their defaults.
                        doc.Save(fs);
                    }
                }
            }
            catch(System.Exception)
            { 
                
            }   
        }
    }
}
