/*
 * Builds the main window from the station's Tab elements in document order. Each one loads a
 * plugin assembly from the application folder and creates its tab window and menu handler by type
 * name. It then adds one tab and one top-level menu with the same translated title, and optionally
 * attaches a tree context menu. A tab that fails to load is logged and skipped, so the others
 * still appear.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

using SyvoRo.Data;
using VCom.Windows;
using WelneTro;
using WelneTro.Services;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.WorkStation
{
    /// <summary>
    /// 工作站主窗口(FrameworkWindowHolder.FrameworkWindow): 按工位配置的每个Tab节点加载标签页插件(程序集, 标签窗口, 主菜单处理器和它的主菜单文件),
    /// 把标签窗口放入标签页, 按主菜单文件建立菜单, 菜单项调用主菜单处理器中同名的方法; 有右键菜单文件的, 对象树的右键菜单由TreeContextMenu显示.
    /// </summary>
    public class MainWindow : Window, IFrameworkWindow
    {
        private readonly Menu m_mainMenu = new Menu();
        private readonly BaseMainTabControl m_tabControl = new BaseMainTabControl();

        public MainWindow(ServerManager serverManager, XElement workStationConfig)
        {
            ServerManager = serverManager;
            // Registered before any tab loads, so it is already set while plugin types are being
            // created.
            FrameworkWindowHolder.FrameworkWindow = this;
            Title = UiServices.Path.WorkStationInfo.m_strName;
            Width = 1024;
            Height = 768;

            DockPanel panel = new DockPanel();
            // The menu docks on top; the tab control, added last, fills the rest of the window.
            DockPanel.SetDock(m_mainMenu, Dock.Top);
            panel.Children.Add(m_mainMenu);
            panel.Children.Add(m_tabControl);
            Content = panel;

            foreach (XElement tab in workStationConfig.Elements("Tab"))
            {
                LoadTab(tab);
            }
        }

        /// <summary>
        /// 服务器组的通讯和对象树
        /// </summary>
        public ServerManager ServerManager { get; private set; }

        /// <summary>
        /// 第index个标签页的标签窗口, 没有时为null
        /// </summary>
        public object GetTabWindow(int index)
        {
            // An out-of-range index gives null: with three tabs, index 3 or -1 returns null.
            return index >= 0 && index < m_tabControl.Items.Count ? ((TabItem)m_tabControl.Items[index]).Content : null;
        }

        private void LoadTab(XElement tab)
        {
            try
            {
                Assembly assembly = Assembly.LoadFrom(Path.Combine(UiServices.Path.AppPath, (string)tab.Attribute("Assembly")));
                // Translated once here; a missing Title attribute gives a null header, because
                // null keys pass through unchanged.
                string header = MultiLanguageHelper.GetMultiLanguage((string)tab.Attribute("Title"));
                // GetType is asked to throw, so an unknown type name ends in the catch. If a step
                // after the tab is added fails, the tab stays but gets no menu.
                object tabWindow = Activator.CreateInstance(assembly.GetType((string)tab.Attribute("TabWindow"), true));
                m_tabControl.Items.Add(new TabItem() { Header = header, Content = tabWindow });
                if (tab.Attribute("ContextMenuFile") != null)
                {
                    // The instance is not stored; its handler on the tab window's right-click
                    // event keeps it alive. A tab window that is not a BaseTreeViewTabWindow makes
                    // the cast throw.
                    new TreeContextMenu(assembly, (BaseTreeViewTabWindow)tabWindow, (string)tab.Attribute("ContextMenuFile"));
                }

                // The handler is constructed with the MainMenuFile value as its only argument.
                BaseTabMainMenuHandler handler = (BaseTabMainMenuHandler)Activator.CreateInstance(assembly.GetType((string)tab.Attribute("MainMenuHandler"), true), (string)tab.Attribute("MainMenuFile"));
                MenuItem menuItem = new MenuItem() { Header = header };
                foreach (MainMenuItemInfo item in handler.MenuItems)
                {
                    menuItem.Items.Add(CreateMenuItem(handler, item));
                }
                m_mainMenu.Items.Add(menuItem);
            }
            catch (Exception ex)
            {
                TestHelper.OutputErrorMsg(string.Format("加载标签页 {0} 失败: {1}", tab.Attribute("Assembly"), ex), true);
            }
        }

        private static MenuItem CreateMenuItem(BaseTabMainMenuHandler handler, MainMenuItemInfo item)
        {
            MenuItem menuItem = new MenuItem() { Header = MultiLanguageHelper.GetMultiLanguage(item.Header) };
            foreach (MainMenuItemInfo subItem in item.Items)
            {
                menuItem.Items.Add(CreateMenuItem(handler, subItem));
            }
            // Items without a method name only group their sub-items and do nothing on click; each
            // click passes that item's own info to the handler.
            if (!string.IsNullOrEmpty(item.MethodName))
            {
                menuItem.Click += (sender, e) => handler.Execute(item);
            }
            return menuItem;
        }
    }
}
