/*
 * A tree view over UiTreeData that loads either the whole data tree or a leaf-filtered version of
 * it; the two loaders differ only in the flag they pass to LoadTree. It republishes the base
 * ActiveNodeChanged as FocusedNodeChanged. It finds the node under a point by walking up from the
 * hit-tested element, and it scrolls one line through the first ScrollViewer in its visual tree.
 * Check states are set either on a single node or with propagation down to descendants and up
 * through ancestors.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WelneTro.TreeView.Tree;

namespace WelneTro.Tree
{
    /// <summary>
    /// 对象树: 焦点节点, 按位置取节点, 滚动, 勾选的连锁
    /// </summary>
    public class UiTreeView : TreeDataView
    {
        public UiTreeView()
        {
            // Both the original and the new active node are cast to UiTreeNode, so a node of any
            // other type arrives in the event as null.
            ActiveNodeChanged += (sender, e) => OnFocusedNodeChanged(new FocusedNodeChangedEventArgs(e.OriginalActiveTreeNode as UiTreeNode, e.NewActiveTreeNode as UiTreeNode));
        }

        /// <summary>
        /// 显示整个数据树 (或 rootNode 以下), 按 FilterItems 过滤
        /// </summary>
        public void LoadData(UiTreeData treeData, UiTreeDataNode rootNode = null)
        {
            LoadTree(treeData, rootNode, false);
        }

        /// <summary>
        /// 只显示通向 LeafNodeFiterItems 类型节点的分支
        /// </summary>
        public void LoadDataByLeafNodeFilter(UiTreeData treeData, UiTreeDataNode rootNode = null)
        {
            LoadTree(treeData, rootNode, true);
        }

        /// <summary>
        /// 视图的根节点 (RootDataNode 的视图节点), 未加载时为 null
        /// </summary>
        public UiTreeNode RootNode
        {
            // The first top-level node is taken as the root.
            get { return Nodes.Count > 0 ? Nodes[0] as UiTreeNode : null; }
        }

        public UiTreeNode FocusedNode
        {
            get { return ActiveNode as UiTreeNode; }
            set { ActiveNode = value; }
        }

        public event EventHandler<FocusedNodeChangedEventArgs> FocusedNodeChanged;
        protected virtual void OnFocusedNodeChanged(FocusedNodeChangedEventArgs e)
        {
            if (FocusedNodeChanged != null)
            {
                FocusedNodeChanged(this, e);
            }
        }

        /// <summary>
        /// 位置 (相对本控件) 处的节点, 没有时为 null
        /// </summary>
        public UiTreeNode GetTreeNodeFromPosition(Point position)
        {
            // The hit may be a non-Visual content element. Such elements are climbed through the
            // logical tree and visuals through the visual tree, until a UiTreeListItem or the top
            // of the tree is reached.
            DependencyObject element = InputHitTest(position) as DependencyObject;
            while (element != null && !(element is UiTreeListItem))
            {
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            UiTreeListItem item = element as UiTreeListItem;
            // No hit, or a hit outside any item, gives null.
            return item != null ? item.Node as UiTreeNode : null;
        }

        public void ScollUp()
        {
            // The visual tree is searched again on every call. Nothing happens until the template
            // has created a ScrollViewer.
            ScrollViewer scrollViewer = FindScrollViewer(this);
            if (scrollViewer != null)
            {
                scrollViewer.LineUp();
            }
        }

        public void ScrollDown()
        {
            ScrollViewer scrollViewer = FindScrollViewer(this);
            if (scrollViewer != null)
            {
                scrollViewer.LineDown();
            }
        }

        private static ScrollViewer FindScrollViewer(DependencyObject element)
        {
            // The search is depth-first: each child is tested, then its whole subtree, before the
            // next sibling. The first ScrollViewer met in that order is returned.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                ScrollViewer scrollViewer = child as ScrollViewer ?? FindScrollViewer(child);
                if (scrollViewer != null)
                {
                    return scrollViewer;
                }
            }
            return null;
        }

        /// <summary>
        /// 勾选或取消一个已显示的节点
        /// </summary>
        public void CheckNode(UiTreeDataNode dataNode, bool? isChecked)
        {
            UiTreeDataHolder holder;
            // Only a node for which TryGetDataHolder finds a holder in this view is changed; any
            // other node is ignored without error.
            if (TryGetDataHolder(dataNode, out holder))
            {
                holder.IsChecked = isChecked;
            }
        }

        /// <summary>
        /// 勾选或取消该节点及其所有已显示的子孙, 并更新祖先 (子项不一致时为不确定)
        /// </summary>
        public void CheckNodeInChainEffect(UiTreeDataNode dataNode, bool? isChecked)
        {
            UiTreeNode viewNode = GetViewNodeByDataNode(dataNode);
            // A data node that has no view node here is ignored.
            if (viewNode == null)
            {
                return;
            }
            viewNode.IsChecked = isChecked;
            // A null (indeterminate) value is set only on this node. A true or false value is also
            // pushed down through ForEach.
            if (isChecked != null)
            {
                viewNode.ForEach(m => m.IsChecked = isChecked);
            }
            // Ancestors are walked bottom-up, so each parent is computed after the child below it
            // has changed. For example, children true, true give the parent true; true, false give
            // null; and if any child is null, the parent is null unless all its children are null.
            for (UiTreeNode parent = viewNode.ParentListNode as UiTreeNode; parent != null; parent = parent.ParentListNode as UiTreeNode)
            {
                bool? state = null;
                bool isFirst = true;
                // The first child sets the candidate state. Any later child that differs,
                // including null against a value, makes the state null and stops the scan.
                foreach (UiTreeListNode child in parent.Nodes)
                {
                    bool? childState = ((UiTreeNode)child).IsChecked;
                    if (isFirst)
                    {
                        state = childState;
                        isFirst = false;
                    }
                    else if (state != childState)
                    {
                        state = null;
                        break;
                    }
                }
                parent.IsChecked = state;
            }
        }
    }

    /// <summary>
    /// 带勾选框的对象树
    /// </summary>
    public class CheckboxTreeView : UiTreeView
    {
        public CheckboxTreeView()
        {
            // This is the only difference from UiTreeView.
            IsShowCheckBox = true;
        }
    }
}
