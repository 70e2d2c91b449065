/*
 * Builds right-click context menus for map objects from XML configuration and from a handler type
 * loaded out of a DLL at run time. The first constructor call reads TabAssembly.xml into static
 * tables. Each entry there names a namespace and a folder, and that folder's MapClassID.xml maps
 * class IDs to a handler type name, a DLL and a menu-item file. GetClassMenu looks up the clicked
 * object's namespace and class ID, loads the DLL and creates the handler. It hands the handler the
 * connection, server number and object data given to the constructor, then adds one menu item per
 * configured entry, and clicking an item calls the named handler method by reflection. A
 * constructor must therefore run before GetClassMenu, and all instances share the static tables.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using SyvoRo.MapControl;
using WelneTro.UiMessage;
using System.Reflection;
using WelneTro.UiObject;
using System.Windows;
using System.Xml;
using System.IO;
using WelneTro.Services;
using WelneTro.Tree;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// Items are not added to this menu by the code here; GetClassMenu builds and returns a
    /// separate ContextMenu instead.
    /// </summary>
    public class BaseMapMenu : ContextMenu
    {
        /// <summary>
        /// <类型,<ClassID,<类型名称,<类型,<Dispaly,Method>>>>>
        /// </summary>
        static Dictionary<string,Dictionary<UiClassID,KeyValuePair<string, List<KeyValuePair<Type, KeyValuePair<string, string>>>>>> m_dicClassIdAndOther = null;
        /// <summary>
        /// Maps each handler type name (MapMenuType) to the DLL name it is loaded from. When
        /// several class IDs list the same type, the DLL name read first is kept and later ones are
        /// ignored.
        /// </summary>
        static Dictionary<string, string> m_dicTypeDll = new Dictionary<string,string>();
        /// <summary>
        /// Connection and server number handed to each handler object that GetClassMenu creates.
        /// </summary>
        protected UiServerTcpCommunication TcpComm;
        protected UiServerNO ServerNo = UiServerNO.Empty;
        static private BaseMapMenu s_BaseMenu = null;
        public BaseMapMenu(UiServerTcpCommunication tcpComm, UiServerNO serverNo)
        {
            if (s_BaseMenu != null)
            {
                s_BaseMenu.TcpComm = tcpComm;
                s_BaseMenu.ServerNo = serverNo;

            }
            else
            {
                TcpComm = tcpComm;
                ServerNo = serverNo;
                // The tables are static, so this block runs only for the first load. If
                // TabAssembly.xml cannot be opened or parsed, the dictionary stays empty but
                // non-null, no later instance retries, and GetClassMenu then returns empty menus.
                if (m_dicClassIdAndOther == null)
                {
                    m_dicClassIdAndOther = new Dictionary<string, Dictionary<UiClassID, KeyValuePair<string, List<KeyValuePair<Type, KeyValuePair<string, string>>>>>>();
                    string apppath = UiServices.Path.AppPath;
                    try
                    {
                        FileStream fs = File.OpenRead(apppath + "\\Config\\MapCustomizeMenu\\TabAssembly.xml");
                        if (fs != null)
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.XmlResolver = null;
                            doc.Load(fs);
                            ReadAssembly(doc);
                        }
                    }
                    catch (Exception ex)
                    {
                    	
                    }
                }
            }
        }
        /// <summary>
        /// Runs the two-argument constructor first, so the static configuration is loaded before
        /// the object data is stored for later handlers.
        /// </summary>
        public BaseMapMenu(UiServerTcpCommunication tcpComm, UiServerNO serverNo,object[] objs)
            : this(tcpComm, serverNo)
        {
            if (s_BaseMenu != null)
            {
                s_BaseMenu.m_DataObject = objs;

            }
            else
            {
                m_DataObject = objs;
            }
        }
        /// <summary>
        /// The handler instance gets the clicked object's class ID and ID as ObjectDatas.
        /// </summary>
        public BaseMapMenu(UiServerTcpCommunication tcpComm, UiServerNO serverNo, int classId, int id)
            : this(tcpComm, serverNo, new object[] { (UiClassID)classId, id })
        {
        }
        /// <summary>
        /// Object data passed to each handler as ObjectDatas. The class-ID/ID constructor stores a
        /// two-element array, e.g. class 5 and id 12 become { (UiClassID)5, 12 }.
        /// </summary>
        private object[] m_DataObject;
        /// <summary>
        /// Reads each key child of the root. Assembly is the namespace that GetClassMenu later
        /// matches against the clicked object's type, and FilePath names a folder under
        /// Config\MapCustomizeMenu holding that namespace's MapClassID.xml. An exception on any
        /// entry, such as a missing attribute, a repeated Assembly value or an unreadable folder
        /// file, ends the loop, and entries added before it stay in the table.
        /// </summary>
        public  void ReadAssembly(XmlDocument document)
        {
            try
            {
                var rootElement = document.DocumentElement;
                if (rootElement != null)
                {
                    var nodeList = rootElement.SelectNodes("key");
                    foreach (XmlNode redioElement in nodeList)
                    {

                        string key = redioElement.Attributes["Assembly"].Value;
                        string path = redioElement.Attributes["FilePath"].Value;

                        string apppath = UiServices.Path.AppPath;
                        m_dicClassIdAndOther.Add(key, ReadMasterXml(apppath + "\\Config\\MapCustomizeMenu\\" + path));
                    }
                }
            }
            catch (Exception ex)
            {
                
            }

        }
        /// <summary>
        /// Reads filepath\MapClassID.xml into a table from class ID to the handler type name and
        /// its parsed menu entries; exceptions pass to the caller. For example, with FilePath "X",
        /// an entry with ClassID="7" and MenuXml="m.xml" reads its menu from
        /// Config\MapCustomizeMenu\X\SubCLassContentMenu\m.xml, provided 7 is a defined UiClassID.
        /// </summary>
        public Dictionary<UiClassID, KeyValuePair<string,List<KeyValuePair<Type, KeyValuePair<string, string>>>>> ReadMasterXml(string filepath)
        {

                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.Load(filepath + "\\MapClassID.xml");

            
                 Dictionary<UiClassID, KeyValuePair<string,List<KeyValuePair<Type, KeyValuePair<string, string>>>>> dicClassIDMethod =
                     new Dictionary<UiClassID, KeyValuePair<string,List<KeyValuePair<Type, KeyValuePair<string, string>>>>>();
                var rootElement = document.DocumentElement;
                var nodeList = rootElement.SelectNodes("key");
                foreach (XmlNode redioElement in nodeList)
                {

                    // A non-numeric ClassID or a ClassID repeated in the same file throws and ends
                    // the whole file. A numeric value that is not a defined UiClassID is simply
                    // skipped.
                    int ClassId = int.Parse(redioElement.Attributes["ClassID"].Value.ToString());
                    if (Enum.IsDefined(typeof(UiClassID), ClassId))
                    {
                        string _MapMenuType = redioElement.Attributes["MapMenuType"].Value.ToString();
                        string _MenuXml = redioElement.Attributes["MenuXml"].Value.ToString();
                        string _DllName = redioElement.Attributes["DllName"].Value.ToString();
                        if (!m_dicTypeDll.ContainsKey(_MapMenuType))
                        {
                            m_dicTypeDll.Add(_MapMenuType, _DllName);
                        }
                        KeyValuePair<string, List<KeyValuePair<Type, KeyValuePair<string, string>>>> keyvalue =
                            new KeyValuePair<string, List<KeyValuePair<Type, KeyValuePair<string, string>>>>(
                                _MapMenuType, getMenuMethod(filepath + "\\SubCLassContentMenu\\" + _MenuXml));
                        dicClassIDMethod.Add((UiClassID)ClassId, keyvalue);
                    }
                }
                return dicClassIDMethod;
        }
        /// <summary>
        /// Turns the direct children of the menu file's root into an ordered list that GetClassMenu
        /// replays. A SubMenuItem becomes a MenuItem entry with its Text, later looked up through
        /// MultiLanguageHelper, and its Method name. A Separator becomes a Separator entry with an
        /// empty pair, and other element names are ignored. If reading fails, the entries collected
        /// so far are returned, so a missing file gives an empty list.
        /// </summary>
        private List<KeyValuePair<Type, KeyValuePair<string, string>>> getMenuMethod(string fileName)
        {
            List<KeyValuePair<Type, KeyValuePair<string, string>>> menuMethod =
                  new List<KeyValuePair<Type, KeyValuePair<string, string>>>();
            try
            {
                FileStream fs = File.OpenRead(fileName);
                if (fs != null)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(fs);
                    if (doc == null)
                    {
                        return null;
                    }
                    var rootElement = doc.DocumentElement;
                    if (rootElement != null)
                    {
                        var nodeList = rootElement.ChildNodes;
                        foreach (XmlNode redioElement in nodeList)
                        {
                            if (redioElement.Name == "SubMenuItem")
                            {
                                string diplayText = redioElement.Attributes["Text"].Value.ToString();
                                string diplayMethod = redioElement.Attributes["Method"].Value.ToString();
                                KeyValuePair<string, string> keyvalue = new KeyValuePair<string, string>(diplayText, diplayMethod);
                                menuMethod.Add(new KeyValuePair<Type, KeyValuePair<string, string>>(typeof(MenuItem), keyvalue));
                            }
                            else if (redioElement.Name == "Separator")
                            {
                                menuMethod.Add(new KeyValuePair<Type, KeyValuePair<string, string>>(typeof(System.Windows.Controls.Separator), new KeyValuePair<string, string>()));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return menuMethod;
        }
        /// <summary>
        /// Returns null when the tables are not loaded, the DLL file is absent, the type is not
        /// found in it, or the type does not derive from BaseMapMenuShowObject. Returns an empty
        /// menu when the namespace or class ID is not configured. A new handler instance is created
        /// on every call, so handler state does not carry over between menus.
        /// </summary>
        public ContextMenu GetClassMenu(UiClassID classID, Type objectType)
        {
            ContextMenu menu = new ContextMenu();
            if (m_dicClassIdAndOther == null)
            {
                return null;
            }
            // The clicked object's namespace selects the TabAssembly entry, and the class ID
            // selects the row from that entry's MapClassID.xml.
            if (m_dicClassIdAndOther.ContainsKey(objectType.Namespace ) && m_dicClassIdAndOther[objectType.Namespace.ToString()].ContainsKey(classID))
            {
                var dictionary = m_dicClassIdAndOther[objectType.Namespace.ToString()][classID];

                //The dll may not exist in some cases, so check it first.
                var sIsExist = File.Exists(WelneTro.Services.UiServices.Path.AppPath + m_dicTypeDll[dictionary.Key] + ".dll");
                if (sIsExist == false)
                {
                    return null;
                }

                // The path is AppPath, the configured DllName and ".dll" joined with no separator
                // added, the same path the existence check used.
                Assembly assembly = Assembly.LoadFile(WelneTro.Services.UiServices.Path.AppPath + m_dicTypeDll[dictionary.Key] + ".dll");
                if (assembly == null)
                {
                    return null;
                }
                // The MapMenuType string is used as the full type name inside that assembly.
                Type pType = assembly.GetType(dictionary.Key);
                if (pType == null)
                {
                    return null;
                }
                // Activator.CreateInstance needs a public parameterless constructor on the handler
                // type.
                Object obj = Activator.CreateInstance(pType);
                if (obj is BaseMapMenuShowObject)
                {
                    (obj as BaseMapMenuShowObject).Communication = TcpComm;
                    (obj as BaseMapMenuShowObject).ObjectDatas = m_DataObject;
                    (obj as BaseMapMenuShowObject).ServerNO = ServerNo;
                }
                else
                {
                    return null;
                }
                // Items are added in file order, and each MenuItem keeps its method name in Tag
                // for the click handler.
                for (int i = 0; i < dictionary.Value.Count; i++)
                {
                    var item = dictionary.Value[i];
                    if (item.Key == typeof(MenuItem))
                    {
                        var menuItem = new MenuItem();
                        menuItem.Header = MultiLanguageHelper.GetMultiLanguage(item.Value.Key);
                        menuItem.Tag = item.Value.Value;
                        menuItem.Click += (sender, e) =>
                        {
                            try
                            {
                                // Click is a routed event, so e.Source is the clicked item; the
                                // check limits invocation to items added directly to this menu.
                                if (menu.Items.Contains(e.Source))
                                {
                                    // GetMethod finds a public method by name, and Invoke with
                                    // null arguments requires it to take no parameters. An unknown
                                    // name leaves mInfo null, and the resulting exception is
                                    // caught below along with any exception thrown by the method.
                                    MethodInfo mInfo = obj.GetType().GetMethod((sender as MenuItem).Tag.ToString());
                                    mInfo.Invoke(obj, null);
                                }
                            }
                            catch (Exception ex)
                            {
                            }
                        };
                        menu.Items.Add(menuItem);
                    }
                    else if (item.Key == typeof(Separator))
                    {
                        menu.Items.Add(new Separator());
                    }
                }
                // Called after all items are added, so the handler sees the complete menu.
                if (obj is BaseMapMenuShowObject)
                {
                    (obj as BaseMapMenuShowObject).OnShowMenu(menu);
                }
            }
            return menu;
        }
    }
}
