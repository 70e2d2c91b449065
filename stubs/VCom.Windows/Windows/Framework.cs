// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// FrameworkWindowHolder, which holds the workstation's host window (IFrameworkWindow: its server
// manager and tab windows; the workstation's main window implements it and puts itself here), and
// BaseTreeViewTabWindow, the base of a tab plug-in's window over the object tree.
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using SyvoRo.Data;
using WelneTro.Tree;

namespace VCom.Windows
{
    /// <summary>The workstation's host window.</summary>
    public interface IFrameworkWindow
    {
        /// <summary>The server connections and the object tree.</summary>
        ServerManager ServerManager { get; }

        /// <summary>The window of the tab at that index; null when there is none.</summary>
        object GetTabWindow(int index);
    }

    public static class FrameworkWindowHolder
    {
        /// <summary>Set by the workstation's main window when it is made.</summary>
        public static IFrameworkWindow FrameworkWindow { get; set; }
    }

    /// <summary>A tab's window over the object tree: its tree, tab image and folder; it loads its tree once shown.</summary>
    public class BaseTreeViewTabWindow : BaseTabWindow
    {
        bool m_IsTreeLoaded;

        public BaseTreeViewTabWindow()
        {
            Loaded += (s, e) =>
            {
                if (!m_IsTreeLoaded)
                {
                    m_IsTreeLoaded = true;
                    LoadTreeData();
                }
            };
        }

        public virtual UiTreeView TreeView
        {
            get { return null; }
        }

        /// <summary>The image of the tab.</summary>
        public virtual BitmapImage ItemImage { get; set; }

        /// <summary>The name of the tab's folder (its config and cache).</summary>
        public virtual string FolderKey { get; set; }

        /// <summary>Fills the tree; called once, when the window is first shown.</summary>
        public virtual void LoadTreeData()
        {
        }
    }
}
