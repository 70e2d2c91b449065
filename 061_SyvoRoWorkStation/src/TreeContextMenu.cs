/*
 * Parses the menu file once in the constructor into one ShowObjectType instance and its item list
 * per class, then listens for right-button release on the tab window. Each release over a tree
 * node walks up the node's class chain to the nearest configured class. It then builds a fresh
 * ContextMenu from that class's items, hands the shared instance the tree, tab window and menu,
 * and opens the menu.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;

using VCom.Windows;
using WelneTro.Services;
using WelneTro.Tree;
using WelneTro.UiObject;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.WorkStation
{
    /// <summary>
    /// 标签窗口对象树的右键菜单. 菜单文件按节点类列出标签插件中处理该类节点的ShowObjectType类(BaseShowObjectType的派生类,
    /// 与标签窗口同一命名空间)和它的菜单项; 右击节点时按节点的类(没有时按最近的父类)取ShowObjectType, 交给它对象树, 标签窗口和菜单,
    /// 显示菜单, 菜单项调用它的同名方法.
    /// 菜单文件: &lt;ContextMenu&gt;&lt;ShowObjectType ClassID="UiClassID的名字" Type="类名"&gt;&lt;MenuItem Name="可选, 默认为Method" Header="语言键" Method="方法名"/&gt;...
    /// </summary>
    public class TreeContextMenu
    {
        private class ShowObjectTypeInfo
        {
            public BaseShowObjectType ShowObjectType;
            public List<XElement> MenuItems;
        }

        private readonly BaseTreeViewTabWindow m_tabWindow;
        private readonly Dictionary<UiClassID, ShowObjectTypeInfo> m_showObjectTypes = new Dictionary<UiClassID, ShowObjectTypeInfo>();

        public TreeContextMenu(Assembly assembly, BaseTreeViewTabWindow tabWindow, string contextMenuFile)
        {
            m_tabWindow = tabWindow;
            XDocument document = XDocument.Load(Path.Combine(UiServices.Path.AppPath, contextMenuFile));
            foreach (XElement element in document.Root.Elements("ShowObjectType"))
            {
                // Type names are resolved in the tab window's namespace and must exist. An unknown
                // type name or ClassID throws out of the constructor, and MainWindow.LoadTab
                // catches and logs it.
                Type type = assembly.GetType(tabWindow.GetType().Namespace + "." + (string)element.Attribute("Type"), true);
                UiClassID classId = (UiClassID)Enum.Parse(typeof(UiClassID), (string)element.Attribute("ClassID"));
                // A repeated ClassID replaces the earlier entry.
                m_showObjectTypes[classId] = new ShowObjectTypeInfo()
                {
                    ShowObjectType = (BaseShowObjectType)Activator.CreateInstance(type),
                    MenuItems = element.Elements("MenuItem").ToList()
                };
            }
            // The preview event tunnels, so this runs before the tree's own handlers.
            tabWindow.PreviewMouseRightButtonUp += TabWindow_PreviewMouseRightButtonUp;
        }

        private void TabWindow_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // 不在对象树的节点上时没有节点
            UiTreeView treeView = m_tabWindow.TreeView;
            UiTreeNode node = treeView != null ? treeView.GetTreeNodeFromPosition(e.GetPosition(treeView)) : null;
            if (node == null || node.DataNode == null || node.DataNode.ObjectInfo == null)
            {
                return;
            }

            ShowObjectTypeInfo info = null;
            // If class C has no entry but its parent B has one, B's info is used. Reaching UnKnow
            // ends the walk, and because a failed TryGetValue leaves info null, no menu opens.
            for (UiClassID classId = node.DataNode.ObjectInfo.ObjectClassId; classId != UiClassID.UnKnow && !m_showObjectTypes.TryGetValue(classId, out info); classId = UiNameObject.GetParentClassID(classId))
            {
            }
            if (info == null)
            {
                return;
            }

            treeView.FocusedNode = node;
            BaseShowObjectType showObjectType = info.ShowObjectType;
            ContextMenu menu = new ContextMenu();
            foreach (XElement item in info.MenuItems)
            {
                string methodName = (string)item.Attribute("Method");
                MenuItem menuItem = new MenuItem()
                {
                    Name = (string)item.Attribute("Name") ?? methodName,
                    Header = MultiLanguageHelper.GetMultiLanguage((string)item.Attribute("Header"))
                };
                // The method is looked up at click time, as a public parameterless instance method
                // with the item's Method name.
                menuItem.Click += (s, a) => showObjectType.GetType().GetMethod(methodName, Type.EmptyTypes).Invoke(showObjectType, null);
                menu.Items.Add(menuItem);
            }
            // One instance serves every node of its class, so its TreeView, TabForm and Menus are
            // overwritten before each menu is shown.
            showObjectType.TreeView = treeView;
            showObjectType.TabForm = m_tabWindow;
            showObjectType.Menus = menu;
            showObjectType.ShowMenu();
            menu.PlacementTarget = treeView;
            menu.IsOpen = true;
            // Marked handled so the right-button release is not processed further.
            e.Handled = true;
        }
    }
}
