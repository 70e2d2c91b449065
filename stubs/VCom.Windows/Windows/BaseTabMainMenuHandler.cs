// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// BaseTabMainMenuHandler, the base of a tab plug-in's main-menu handler: it reads the plug-in's
// menu file and calls the handler's public methods by the names the file gives.
//
// Menu file: <MainMenu> holding <MenuItem Header="..." Method="..."> elements, nested for
// sub-menus; a MenuItem's <Param Key="..." Value="..."/> children are handed to a method that
// takes a Dictionary<string, string>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;

namespace VCom.Windows
{
    /// <summary>One entry of a main-menu file.</summary>
    public class MainMenuItemInfo
    {
        public string Header { get; set; }
        /// <summary>The handler method it calls; empty for a sub-menu.</summary>
        public string MethodName { get; set; }
        public Dictionary<string, string> Parameters { get; private set; }
        public List<MainMenuItemInfo> Items { get; private set; }

        public MainMenuItemInfo()
        {
            Parameters = new Dictionary<string, string>();
            Items = new List<MainMenuItemInfo>();
        }
    }

    public abstract class BaseTabMainMenuHandler
    {
        /// <param name="mainMenuFileName">The menu file; a relative name is taken from the program's folder.</param>
        protected BaseTabMainMenuHandler(string mainMenuFileName)
        {
            MainMenuFileName = mainMenuFileName;
            MenuItems = new List<MainMenuItemInfo>();
            if (string.IsNullOrEmpty(mainMenuFileName))
            {
                return;
            }
            // The configs name the file with Windows separators; it ships under the same folders.
            string name = mainMenuFileName.Replace('\\', Path.DirectorySeparatorChar);
            string file = Path.IsPathRooted(name) ? name : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
            if (File.Exists(file))
            {
                XDocument doc = XDocument.Load(file);
                foreach (XElement node in doc.Root.Elements("MenuItem"))
                {
                    MenuItems.Add(ReadItem(node));
                }
            }
        }

        public string MainMenuFileName { get; private set; }

        /// <summary>The menu as the file gives it.</summary>
        public List<MainMenuItemInfo> MenuItems { get; private set; }

        static MainMenuItemInfo ReadItem(XElement node)
        {
            MainMenuItemInfo item = new MainMenuItemInfo();
            item.Header = (string)node.Attribute("Header") ?? "";
            item.MethodName = (string)node.Attribute("Method") ?? "";
            foreach (XElement param in node.Elements("Param"))
            {
                item.Parameters[(string)param.Attribute("Key") ?? ""] = (string)param.Attribute("Value") ?? "";
            }
            foreach (XElement child in node.Elements("MenuItem"))
            {
                item.Items.Add(ReadItem(child));
            }
            return item;
        }

        /// <summary>Calls the item's method.</summary>
        public object Execute(MainMenuItemInfo item)
        {
            return Execute(item.MethodName, item.Parameters);
        }

        /// <summary>
        /// Calls the handler's public method of that name: with the parameters when it takes a
        /// Dictionary&lt;string, string&gt;, else without arguments. Throws MissingMethodException
        /// when the handler has no such method.
        /// </summary>
        public object Execute(string methodName, Dictionary<string, string> parameters)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance, null, new[] { typeof(Dictionary<string, string>) }, null);
            if (method != null)
            {
                return method.Invoke(this, new object[] { parameters ?? new Dictionary<string, string>() });
            }
            method = GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
            if (method == null)
            {
                throw new MissingMethodException(GetType().FullName, methodName);
            }
            return method.Invoke(this, null);
        }
    }
}
