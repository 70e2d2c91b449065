/*
 * Event argument types for the tree views: a check-state change carrying the data node and its
 * three-state value, a focus change carrying the old and new view nodes, and an event about a
 * single view node. Every value is fixed at construction because the setters are private.
 */
using System;

namespace WelneTro.Tree
{
    /// <summary>
    /// 树节点的勾选状态改变
    /// </summary>
    public class DataNodeCheckedChangedEventArgs : EventArgs
    {
        public DataNodeCheckedChangedEventArgs(UiTreeDataNode dataNode, bool? isChecked)
        {
            DataNode = dataNode;
            IsChecked = isChecked;
        }

        public UiTreeDataNode DataNode { get; private set; }

        /// <summary>
        /// Returns the same value as DataNode under a second name; both read the one backing
        /// property.
        /// </summary>
        public UiTreeDataNode TreeDataNode
        {
            get { return DataNode; }
        }

        public bool? IsChecked { get; private set; }
    }

    /// <summary>
    /// 焦点节点改变
    /// </summary>
    public class FocusedNodeChangedEventArgs : EventArgs
    {
        public FocusedNodeChangedEventArgs(UiTreeNode oldFocusedNode, UiTreeNode newFocusedNode)
        {
            OldFocusedNode = oldFocusedNode;
            NewFocusedNode = newFocusedNode;
        }

        public UiTreeNode OldFocusedNode { get; private set; }

        public UiTreeNode NewFocusedNode { get; private set; }
    }

    /// <summary>
    /// 视图节点事件
    /// </summary>
    public class ViewNodeEventArgs : EventArgs
    {
        public ViewNodeEventArgs(UiTreeNode viewNode)
        {
            ViewNode = viewNode;
        }

        public UiTreeNode ViewNode { get; private set; }
    }
}
