// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// NameObjectSelector, a wizard page showing the workstation's object tree with check boxes to choose
// objects, and NameObjectSelectDialog, a popup dialog around one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WelneTro.MessageCommonStruct;
using WelneTro.Tree;

namespace VCom.Windows.Controls
{
    public class NameObjectSelector : UserControl, IWizardContent
    {
        readonly CheckboxTreeView m_TreeView = new CheckboxTreeView();
        bool m_IsLoaded;

        public NameObjectSelector()
        {
            MultiSelect = true;
            Content = m_TreeView;
            Loaded += (s, e) => LoadTree();
        }

        /// <summary>The tree the objects are chosen in (a CheckboxTreeView).</summary>
        public UiTreeView MainTreeView
        {
            get { return m_TreeView; }
        }

        /// <summary>The classes the tree shows.</summary>
        public FilterItem[] FilterForLoadData { get; set; }

        /// <summary>The node the tree starts at; null: the whole tree.</summary>
        public UiTreeDataNode RootNode { get; set; }

        /// <summary>Whether several objects may be chosen; else choosing one clears the others.</summary>
        public bool MultiSelect { get; set; }

        public bool IsAutoExpandable { get; set; }

        /// <summary>Objects checked when the tree is shown, by top-level server node id.</summary>
        public Dictionary<int, IEnumerable<UiObjectIdentity>> PreselectedNameObject { get; set; }

        /// <summary>Whether checking a node also checks its children and updates its parents.</summary>
        public bool AutoCheck
        {
            get { return m_AutoCheck; }
            set { m_AutoCheck = value; }
        }

        bool m_AutoCheck = true;

        /// <summary>Sets the objects checked when the tree is shown (see PreselectedNameObject).</summary>
        public void SetPreselectNameObject(Dictionary<int, IEnumerable<UiObjectIdentity>> preselected)
        {
            PreselectedNameObject = preselected;
        }

        /// <summary>Which checked nodes count as chosen; null: all of them.</summary>
        public Func<UiTreeDataNode, bool> ValidateData { get; set; }

        /// <summary>The chosen nodes: checked and accepted by ValidateData.</summary>
        public IEnumerable<UiTreeDataNode> SelectionTreeDataNode
        {
            get
            {
                return m_TreeView.FindTreeDataNode(node =>
                {
                    UiTreeDataHolder holder;
                    return m_TreeView.TryGetDataHolder(node, out holder) && holder.IsChecked == true && (ValidateData == null || ValidateData(node));
                });
            }
        }

        public string WizardContentTitle { get; set; }
        public string WizardContentDescription { get; set; }

        public bool EnterPage(object initiator)
        {
            LoadTree();
            return true;
        }

        public bool ExitPage(object dataAccepter)
        {
            return SelectionTreeDataNode.Any();
        }

        void LoadTree()
        {
            if (m_IsLoaded || FrameworkWindowHolder.FrameworkWindow == null || FrameworkWindowHolder.FrameworkWindow.ServerManager == null)
            {
                return;
            }
            m_IsLoaded = true;
            if (FilterForLoadData != null)
            {
                m_TreeView.FilterItems.AddRange(FilterForLoadData);
            }
            m_TreeView.LoadData(FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData, RootNode);
            if (PreselectedNameObject != null)
            {
                foreach (KeyValuePair<int, IEnumerable<UiObjectIdentity>> server in PreselectedNameObject)
                {
                    foreach (UiObjectIdentity identity in server.Value)
                    {
                        UiObjectIdentity id = identity;
                        foreach (UiTreeDataNode node in m_TreeView.FindTreeDataNode(n => n.TopLevelServerNodeID == server.Key && n.ObjectInfo.Id == id.Id && n.ObjectInfo.ObjectClassId == id.ClassId))
                        {
                            if (AutoCheck)
                            {
                                m_TreeView.CheckNodeInChainEffect(node, true);
                            }
                            else
                            {
                                m_TreeView.CheckNode(node, true);
                            }
                            m_TreeView.BringTreeNodeIntoView(node);
                        }
                    }
                }
            }
        }
    }
}

namespace VCom.Windows.Dialog
{
    public class NameObjectSelectDialog : BasePopupDialog
    {
        public NameObjectSelectDialog()
        {
            Width = 400;
            Height = 560;
            Selector = new VCom.Windows.Controls.NameObjectSelector();
            DockPanel panel = new DockPanel { Margin = new Thickness(8) };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
            Button ok = new Button { Content = "OK", MinWidth = 72, IsDefault = true };
            Button cancel = new Button { Content = "Cancel", MinWidth = 72, Margin = new Thickness(8, 0, 0, 0), IsCancel = true };
            ok.Click += (s, e) =>
            {
                List<UiTreeDataNode> chosen = Selector.SelectionTreeDataNode.ToList();
                if (chosen.Count == 0 || (!Selector.MultiSelect && chosen.Count > 1))
                {
                    UiMessageBox.ShowDialog(Selector.MultiSelect ? "Choose at least one object." : "Choose one object.");
                    return;
                }
                DialogResult = DialogResult.OK;
            };
            cancel.Click += (s, e) => DialogResult = DialogResult.Cancel;
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(Selector);
            Content = panel;
        }

        public VCom.Windows.Controls.NameObjectSelector Selector { get; private set; }
    }
}
