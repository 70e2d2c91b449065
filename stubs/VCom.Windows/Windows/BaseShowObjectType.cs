// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// BaseShowObjectType, the base of a tab plug-in's tree context-menu handler for one node class.
// The host sets the tree, the tab window and the node's context menu, calls ShowMenu when the
// menu opens and the handler's public methods by the menu items' names.
using System.Windows.Controls;
using WelneTro.Tree;

namespace VCom.Windows
{
    public class BaseShowObjectType
    {
        /// <summary>The tree the menu's node is in.</summary>
        public UiTreeView TreeView { get; set; }

        /// <summary>The tab window that holds the tree.</summary>
        public BaseTreeViewTabWindow TabForm { get; set; }

        /// <summary>The node's context menu.</summary>
        public ContextMenu Menus { get; set; }

        public object GetMenus()
        {
            return Menus;
        }

        /// <summary>Called by the host when the node's menu opens.</summary>
        public void ShowMenu()
        {
            OnShowMenu();
        }

        /// <summary>Lets a handler enable or hide its items before the menu shows.</summary>
        protected virtual void OnShowMenu()
        {
        }
    }
}
