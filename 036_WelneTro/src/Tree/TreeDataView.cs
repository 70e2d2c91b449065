/*
 * Shows a subtree of UiTreeData as view nodes. LoadTree builds them recursively through
 * CreateBranch, which applies either the type filter or the leaf filter, and records every view
 * node in m_viewNodes under its data node. It also subscribes to the data tree's add, remove and
 * change events; those handlers re-run themselves on the UI thread and keep the view and the map
 * in step. The sort order is one static setting shared by all instances. Changing it raises a
 * static event that each loaded view handles by reordering its nodes in place while keeping the
 * active node.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using WelneTro.TreeView.Tree;
using WelneTro.TypeConverterLib;
using WelneTro.UiObject;

namespace WelneTro.Tree
{
    /// <summary>
    /// 显示 UiTreeData 的树视图: 按过滤条件为数据节点建视图节点, 跟随数据树的增删改, 按 SortType 排序
    /// </summary>
    public class TreeDataView : UiTreeListView
    {
        /// <summary>
        /// Read directly by Compare, Sort and InsertSorted, so all views sort the same way.
        /// </summary>
        private static TreeNodeSortType s_sortType = TreeNodeSortType.Default;
        /// <summary>
        /// Static, so a subscribed view stays referenced until Unloaded removes its handler.
        /// </summary>
        private static event EventHandler s_sortTypeChanged;

        /// <summary>
        /// Every created view node is registered here, including path ancestors added later. A data
        /// node that is not a key is not shown. RemoveViewNode drops whole subtrees.
        /// </summary>
        private readonly Dictionary<UiTreeDataNode, UiTreeNode> m_viewNodes = new Dictionary<UiTreeDataNode, UiTreeNode>();
        /// <summary>
        /// Set only by LoadTree. When true, CreateBranch ignores FilterItems and uses
        /// LeafNodeFiterItems.
        /// </summary>
        private bool m_isLeafNodeFilter;

        public TreeDataView()
        {
            FilterItems = new List<FilterItem>();
            LeafNodeFiterItems = new List<FilterItem>();
            ItemTemplate = CreateItemTemplate();
            // Removing before adding keeps exactly one subscription even if Loaded fires twice
            // without Unloaded between.
            Loaded += (sender, e) => { s_sortTypeChanged -= TreeDataView_SortTypeChanged; s_sortTypeChanged += TreeDataView_SortTypeChanged; };
            Unloaded += (sender, e) => s_sortTypeChanged -= TreeDataView_SortTypeChanged;
        }

        /// <summary>
        /// 所有树视图的排序方式
        /// </summary>
        public static TreeNodeSortType SortType
        {
            get { return s_sortType; }
            // Raises the event only when the value really changes. The sender is null because the
            // setting belongs to no single view.
            set
            {
                if (s_sortType != value)
                {
                    s_sortType = value;
                    if (s_sortTypeChanged != null)
                    {
                        s_sortTypeChanged(null, EventArgs.Empty);
                    }
                }
            }
        }

        public UiTreeData TreeData { get; private set; }

        /// <summary>
        /// 视图显示的数据子树的根
        /// </summary>
        public UiTreeDataNode RootDataNode { get; private set; }

        /// <summary>
        /// LoadData 时只显示这些类型的节点及通向它们的路径 (根和服务器节点总是显示); 为空时显示全部
        /// </summary>
        public List<FilterItem> FilterItems { get; private set; }

        /// <summary>
        /// LoadDataByLeafNodeFilter 时这些类型的节点作为叶子显示, 只显示通向它们的分支
        /// </summary>
        public List<FilterItem> LeafNodeFiterItems { get; private set; }

        /// <summary>
        /// 为 null 时不限; 否则没有显示的子节点的节点 (根和服务器节点除外) 只有它返回 true 时才显示
        /// </summary>
        public Func<UiTreeDataNode, bool> LeafNodeAllowedCallback { get; set; }

        /// <summary>
        /// 是否显示勾选框
        /// </summary>
        public bool IsShowCheckBox { get; set; }

        /// <summary>
        /// 显示勾选框的类型; 为 null 时所有节点都显示
        /// </summary>
        public FilterItem[] CheckBoxVisibilityFilter { get; set; }

        public event EventHandler<DataNodeCheckedChangedEventArgs> NodeCheckedChanged;
        /// <summary>
        /// Public so other code can report a checkbox change through this view's event.
        /// </summary>
        public virtual void OnNodeCheckedChanged(DataNodeCheckedChangedEventArgs e)
        {
            if (NodeCheckedChanged != null)
            {
                NodeCheckedChanged(this, e);
            }
        }

        public event EventHandler<ViewNodeEventArgs> NodeAdded;
        /// <summary>
        /// Raised only for additions that follow the data tree, not for nodes built by LoadTree.
        /// </summary>
        protected virtual void OnNodeAdded(ViewNodeEventArgs e)
        {
            if (NodeAdded != null)
            {
                NodeAdded(this, e);
            }
        }

        /// <summary>
        /// Detaches from the previous tree first so its events no longer reach this view, then
        /// clears both the displayed nodes and the map. A null rootNode means the data tree's own
        /// root. With no data or no root the view stays empty and unsubscribed.
        /// </summary>
        protected void LoadTree(UiTreeData treeData, UiTreeDataNode rootNode, bool isLeafNodeFilter)
        {
            if (TreeData != null)
            {
                TreeData.NodeAdded -= TreeData_NodeAdded;
                TreeData.NodeRemoved -= TreeData_NodeRemoved;
                TreeData.NodeChanged -= TreeData_NodeChanged;
            }
            Nodes.Clear();
            m_viewNodes.Clear();

            TreeData = treeData;
            RootDataNode = rootNode ?? (treeData != null ? treeData.RootNode : null);
            m_isLeafNodeFilter = isLeafNodeFilter;
            if (TreeData == null || RootDataNode == null)
            {
                return;
            }
            TreeData.NodeAdded += TreeData_NodeAdded;
            TreeData.NodeRemoved += TreeData_NodeRemoved;
            TreeData.NodeChanged += TreeData_NodeChanged;

            // With isRoot true CreateBranch never prunes, so the root always gets a view node and
            // is shown expanded.
            UiTreeNode root = CreateBranch(RootDataNode, true);
            if (root != null)
            {
                Nodes.Add(root);
                root.IsExpanded = true;
            }
        }

        /// <summary>
        /// Returns false when the data node is null, not shown, or its view node has no holder.
        /// </summary>
        public bool TryGetDataHolder(UiTreeDataNode dataNode, out UiTreeDataHolder holder)
        {
            UiTreeNode viewNode;
            holder = null;
            if (dataNode != null && m_viewNodes.TryGetValue(dataNode, out viewNode))
            {
                holder = viewNode.DataHolder;
            }
            return holder != null;
        }

        /// <summary>
        /// 数据节点的视图节点, 未显示时为 null
        /// </summary>
        public UiTreeNode GetViewNodeByDataNode(UiTreeDataNode dataNode)
        {
            UiTreeNode viewNode = null;
            if (dataNode != null)
            {
                m_viewNodes.TryGetValue(dataNode, out viewNode);
            }
            return viewNode;
        }

        /// <summary>
        /// 视图中代表该数据节点的节点: isUpward 时为本身或最近的已显示祖先, 否则为本身 (未显示时为 null)
        /// </summary>
        public UiTreeDataNode GetProperDataNodeInView(UiTreeDataNode dataNode, bool isUpward)
        {
            // Going upward, it climbs until it finds a shown ancestor or runs out. Otherwise the
            // first miss sets the node to null, so a hidden node gives null.
            while (dataNode != null && !m_viewNodes.ContainsKey(dataNode))
            {
                dataNode = isUpward ? dataNode.ParentNode : null;
            }
            return dataNode;
        }

        /// <summary>
        /// 展开到该节点 (未显示时到最近的已显示祖先) 并滚动到可见
        /// </summary>
        public void BringTreeNodeIntoView(UiTreeDataNode dataNode)
        {
            // A hidden node is replaced by its nearest shown ancestor. If none is shown, nothing
            // happens.
            UiTreeNode viewNode = GetViewNodeByDataNode(GetProperDataNodeInView(dataNode, true));
            if (viewNode == null)
            {
                return;
            }
            // Expands every ancestor up to the top-level node so the target can be realized.
            for (UiTreeListNode parent = viewNode.ParentListNode; parent != null; parent = parent.ParentListNode)
            {
                parent.IsExpanded = true;
            }
            // 展开在计时器中分批进行, 之后再滚动
            Dispatcher.BeginInvoke(new Action(() => BringNodeIntoView(viewNode)), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// 展开到该视图节点的数据节点并滚动到可见
        /// </summary>
        public void BringTreeNodeIntoView(UiTreeNode viewNode)
        {
            // A null view node becomes a null data node, which makes the other overload return at
            // once.
            BringTreeNodeIntoView(viewNode == null ? null : viewNode.DataNode);
        }

        /// <summary>
        /// 已显示的数据节点中符合条件的, 按树的顺序
        /// </summary>
        public IEnumerable<UiTreeDataNode> FindTreeDataNode(Func<UiTreeDataNode, bool> predicate)
        {
            // Walks only view nodes, depth first in display order, so hidden data nodes are never
            // tested.
            List<UiTreeDataNode> result = new List<UiTreeDataNode>();
            foreach (UiTreeListNode node in Nodes)
            {
                FindTreeDataNode(node as UiTreeNode, predicate, result);
            }
            return result;
        }

        /// <summary>
        /// Entries that are not UiTreeNode arrive as null and are skipped with their subtrees.
        /// </summary>
        private void FindTreeDataNode(UiTreeNode viewNode, Func<UiTreeDataNode, bool> predicate, List<UiTreeDataNode> result)
        {
            if (viewNode == null)
            {
                return;
            }
            if (predicate(viewNode.DataNode))
            {
                result.Add(viewNode.DataNode);
            }
            foreach (UiTreeListNode child in viewNode.Nodes)
            {
                FindTreeDataNode(child as UiTreeNode, predicate, result);
            }
        }

        #region 建立视图节点

        /// <summary>
        /// Builds the view subtree for one data node, or returns null when it should be hidden.
        /// Children are built first because hiding depends on whether any descendant is shown. A
        /// node is dropped only when it has no shown children, so no registered child is left
        /// unattached. For example, with one type filter, a non-matching folder whose descendants
        /// also do not match returns null, while the same folder above one matching node is kept as
        /// its path.
        /// </summary>
        private UiTreeNode CreateBranch(UiTreeDataNode dataNode, bool isRoot)
        {
            // Structural nodes (the root, root and server data nodes, and objects of
            // server-derived classes) are never pruned by the filters or the callback.
            bool isStructural = isRoot || dataNode is UiTreeRootDataNode || dataNode is UiTreeServerDataNode
                || (dataNode.ObjectInfo != null && UiNameObject.IsDerivedFrom(dataNode.ObjectInfo.ObjectClassId, UiClassID.Server));
            bool isLeaf = false;
            // 不符合过滤条件的节点只作为通向符合条件的子孙节点的路径显示
            bool isPathOnly = !m_isLeafNodeFilter && !isStructural && FilterItems.Count > 0 && !IsMatch(FilterItems, dataNode);
            // A matching node in leaf mode becomes a leaf, and its children are not visited.
            if (m_isLeafNodeFilter)
            {
                isLeaf = !isStructural && IsMatch(LeafNodeFiterItems, dataNode);
            }

            List<UiTreeNode> children = new List<UiTreeNode>();
            if (!isLeaf)
            {
                for (UiTreeDataNode child = dataNode.FirstChildNode; child != null; child = child.NextNode)
                {
                    UiTreeNode childViewNode = CreateBranch(child, false);
                    if (childViewNode != null)
                    {
                        children.Add(childViewNode);
                    }
                }
            }
            // In leaf mode every non-leaf, non-root node without shown children is dropped. With
            // an empty LeafNodeFiterItems that leaves only the root. In filter mode only path-only
            // nodes are dropped this way, so matching nodes stay even when childless.
            if ((m_isLeafNodeFilter || isPathOnly) && !isLeaf && !isRoot && children.Count == 0)
            {
                return null;
            }
            // The callback also judges matched childless nodes and leaves. It is never asked about
            // nodes that have shown children.
            if (!isStructural && children.Count == 0 && LeafNodeAllowedCallback != null && !LeafNodeAllowedCallback(dataNode))
            {
                return null;
            }

            UiTreeNode viewNode = new UiTreeNode(new UiTreeDataHolder(dataNode, this));
            // Registers the node before its sorted children are attached. The children registered
            // themselves when they were built.
            m_viewNodes[dataNode] = viewNode;
            foreach (UiTreeNode child in Sort(children))
            {
                viewNode.Nodes.Add(child);
            }
            return viewNode;
        }

        /// <summary>
        /// A node without ObjectInfo never matches. Any single enabled filter is enough, and an
        /// empty list matches nothing.
        /// </summary>
        private static bool IsMatch(IEnumerable<FilterItem> filterItems, UiTreeDataNode dataNode)
        {
            if (dataNode.ObjectInfo == null)
            {
                return false;
            }
            foreach (FilterItem filter in filterItems)
            {
                if (filter.Enable && filter.IsMatch(dataNode.ObjectInfo.ObjectClassId, dataNode.ObjectInfo.Id))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only clears map entries for the whole subtree. The caller still has to detach the top
        /// view node from its parent.
        /// </summary>
        private void RemoveViewNode(UiTreeNode viewNode)
        {
            m_viewNodes.Remove(viewNode.DataNode);
            foreach (UiTreeListNode child in viewNode.Nodes)
            {
                RemoveViewNode((UiTreeNode)child);
            }
        }

        /// <summary>
        /// Class and ClassAndFullName compare class ids first, but only when both nodes have
        /// ObjectInfo. FullName, or a class tie under ClassAndFullName, compares DisplayText with
        /// the current culture. Any other sort type returns 0 and keeps the existing order.
        /// </summary>
        private static int Compare(UiTreeNode x, UiTreeNode y)
        {
            UiTreeDataNode a = x.DataNode;
            UiTreeDataNode b = y.DataNode;
            int result = 0;
            if (a.ObjectInfo != null && b.ObjectInfo != null && (s_sortType == TreeNodeSortType.Class || s_sortType == TreeNodeSortType.ClassAndFullName))
            {
                result = ((int)a.ObjectInfo.ObjectClassId).CompareTo((int)b.ObjectInfo.ObjectClassId);
            }
            if (result == 0 && (s_sortType == TreeNodeSortType.FullName || s_sortType == TreeNodeSortType.ClassAndFullName))
            {
                result = string.Compare(a.DisplayText, b.DisplayText, StringComparison.CurrentCulture);
            }
            return result;
        }

        /// <summary>
        /// 按 SortType 稳定排序, 相等时保持数据树中的次序
        /// </summary>
        private static List<UiTreeNode> Sort(List<UiTreeNode> nodes)
        {
            // Returns the same list, which is still in data-tree order.
            if (s_sortType == TreeNodeSortType.None)
            {
                return nodes;
            }
            // OrderBy is a stable sort, so nodes that compare equal keep their data-tree order.
            return new List<UiTreeNode>(System.Linq.Enumerable.OrderBy(nodes, m => m, Comparer<UiTreeNode>.Create(Compare)));
        }

        /// <summary>
        /// Inserts before the first sibling that sorts after the new node, so it lands after its
        /// equals. For example, with siblings A, C, C a new C goes to index 3. With None it is
        /// appended.
        /// </summary>
        private static void InsertSorted(ObservableList<UiTreeListNode> nodes, UiTreeNode viewNode)
        {
            int index = nodes.Count;
            if (s_sortType != TreeNodeSortType.None)
            {
                for (int i = 0; i < nodes.Count; i++)
                {
                    if (Compare(viewNode, (UiTreeNode)nodes[i]) < 0)
                    {
                        index = i;
                        break;
                    }
                }
            }
            nodes.Insert(index, viewNode);
        }

        /// <summary>
        /// Reorders depth first, children before their parent's list, and moves only nodes that are
        /// out of place.
        /// </summary>
        private void Resort(UiTreeListNode parent)
        {
            List<UiTreeNode> children = new List<UiTreeNode>();
            foreach (UiTreeListNode child in parent.Nodes)
            {
                children.Add((UiTreeNode)child);
            }
            for (int i = 0; i < children.Count; i++)
            {
                Resort(children[i]);
            }
            if (children.Count < 2)
            {
                return;
            }
            List<UiTreeNode> sorted = Sort(children);
            if (s_sortType == TreeNodeSortType.None)
            {
                // 不排序时回到数据树中的次序
                Dictionary<UiTreeDataNode, int> dataOrder = new Dictionary<UiTreeDataNode, int>();
                // Rebuilds the data-tree positions of the parent's children. Nodes not found there
                // go last with int.MaxValue.
                UiTreeDataNode parentData = ((UiTreeNode)parent).DataNode;
                for (UiTreeDataNode child = parentData.FirstChildNode; child != null; child = child.NextNode)
                {
                    dataOrder[child] = dataOrder.Count;
                }
                sorted = new List<UiTreeNode>(System.Linq.Enumerable.OrderBy(children, m => dataOrder.TryGetValue(m.DataNode, out int index) ? index : int.MaxValue));
            }
            // sorted is a permutation of the current children, so moving each wrong node to index
            // i leaves positions 0..i already final.
            for (int i = 0; i < sorted.Count; i++)
            {
                if (parent.Nodes[i] != sorted[i])
                {
                    parent.Nodes.Remove(sorted[i]);
                    parent.Nodes.Insert(i, sorted[i]);
                }
            }
        }

        private void TreeDataView_SortTypeChanged(object sender, EventArgs e)
        {
            // 移动节点会清掉焦点, 排完后恢复
            UiTreeListNode activeNode = ActiveNode;
            // Runs once per top-level node and covers the whole tree through recursion.
            foreach (UiTreeListNode root in Nodes)
            {
                Resort(root);
            }
            if (activeNode != null && ActiveNode != activeNode)
            {
                ActiveNode = activeNode;
            }
        }

        #endregion

        #region 跟随数据树

        /// <summary>
        /// Returns true after queueing the action on the UI thread. The caller must return at once,
        /// and the queued call re-enters on the UI thread, where CheckAccess is true.
        /// </summary>
        private bool InvokeOnUiThread(Action action)
        {
            if (Dispatcher.CheckAccess())
            {
                return false;
            }
            Dispatcher.BeginInvoke(action);
            return true;
        }

        private void TreeData_NodeAdded(object sender, AddDataNodeEventArgs e)
        {
            if (InvokeOnUiThread(() => TreeData_NodeAdded(sender, e)))
            {
                return;
            }
            UiTreeDataNode dataNode = e.DataNode;
            UiTreeDataNode parentNode = e.ParentNode ?? dataNode.ParentNode;
            // Ignores a node that is null, already shown, has no parent, or is outside the shown
            // subtree. The first check prevents duplicate view nodes when an add event repeats.
            if (dataNode == null || m_viewNodes.ContainsKey(dataNode) || parentNode == null || !RootDataNode.IsAncestorOf(dataNode))
            {
                return;
            }
            // The same filter rules as LoadTree decide whether the new subtree is shown. A null
            // result means it stays hidden.
            UiTreeNode viewNode = CreateBranch(dataNode, false);
            if (viewNode == null)
            {
                return;
            }
            // 补上尚未显示的祖先, 作为通向它的路径
            UiTreeNode parentViewNode;
            // Wraps the new branch in plain view nodes for each hidden ancestor until it reaches a
            // shown one. Those ancestors skip the filters and the callback. If the top of the data
            // tree is reached first, nothing is attached and no event is raised.
            while (!m_viewNodes.TryGetValue(parentNode, out parentViewNode))
            {
                UiTreeNode branch = new UiTreeNode(new UiTreeDataHolder(parentNode, this));
                m_viewNodes[parentNode] = branch;
                branch.Nodes.Add(viewNode);
                viewNode = branch;
                parentNode = parentNode.ParentNode;
                if (parentNode == null)
                {
                    return;
                }
            }
            // Only the topmost new node is placed among existing siblings, and the event reports
            // that node, which may be one of the added ancestors.
            InsertSorted(parentViewNode.Nodes, viewNode);
            OnNodeAdded(new ViewNodeEventArgs(viewNode));
        }

        private void TreeData_NodeRemoved(object sender, DataNodeRemoveEventArgs e)
        {
            if (InvokeOnUiThread(() => TreeData_NodeRemoved(sender, e)))
            {
                return;
            }
            UiTreeNode viewNode = GetViewNodeByDataNode(e.DataNode);
            if (viewNode == null)
            {
                return;
            }
            // Clears the map for the subtree first, then detaches the node from its parent or from
            // the top-level list.
            RemoveViewNode(viewNode);
            if (viewNode.ParentListNode != null)
            {
                viewNode.ParentListNode.Nodes.Remove(viewNode);
            }
            else
            {
                Nodes.Remove(viewNode);
            }
        }

        private void TreeData_NodeChanged(object sender, DataNodeEventArgs e)
        {
            if (InvokeOnUiThread(() => TreeData_NodeChanged(sender, e)))
            {
                return;
            }
            UiTreeNode viewNode = GetViewNodeByDataNode(e.DataNode);
            // A change can alter the class or text, so under sorting the node is moved back into
            // place. Top-level nodes and the None order are left as they are.
            if (viewNode != null && viewNode.ParentListNode != null && s_sortType != TreeNodeSortType.None)
            {
                UiTreeListNode activeNode = ActiveNode;
                ObservableList<UiTreeListNode> siblings = viewNode.ParentListNode.Nodes;
                siblings.Remove(viewNode);
                InsertSorted(siblings, viewNode);
                if (activeNode != null && ActiveNode != activeNode)
                {
                    ActiveNode = activeNode;
                }
            }
        }

        #endregion

        /// <summary>
        /// 行: 图标, 勾选框 (ExtendStackPanel 的第二个子项), 显示文本
        /// </summary>
        private static DataTemplate CreateItemTemplate()
        {
            // Each row binds its icon, checkbox and text through the item's data. The checkbox is
            // shown according to the nearest enclosing TreeDataView's IsShowCheckBox and
            // CheckBoxVisibilityFilter together with the node's class id.
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(ExtendStackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);

            FrameworkElementFactory icon = new FrameworkElementFactory(typeof(Image));
            icon.SetBinding(Image.SourceProperty, new Binding("Data.Data.ObjectInfo.Icon"));
            // Caps tall icons at 32 so rows keep a bounded height.
            icon.SetValue(FrameworkElement.MaxHeightProperty, 32.0);
            icon.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 2, 0));
            panel.AppendChild(icon);

            FrameworkElementFactory checkBox = new FrameworkElementFactory(typeof(CheckBox));
            // Two-way binding, so clicking the box writes IsChecked back to the item's data.
            checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("Data.IsChecked") { Mode = BindingMode.TwoWay });
            checkBox.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            MultiBinding visibility = new MultiBinding { Converter = new TreeViewCheckBoxVisibilityConverterM() };
            visibility.Bindings.Add(new Binding("IsShowCheckBox") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(TreeDataView), 1) });
            visibility.Bindings.Add(new Binding("CheckBoxVisibilityFilter") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(TreeDataView), 1) });
            visibility.Bindings.Add(new Binding("Data.Data.ObjectInfo.ObjectClassId"));
            checkBox.SetBinding(UIElement.VisibilityProperty, visibility);
            panel.AppendChild(checkBox);

            FrameworkElementFactory text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding("Data.Data.DisplayText"));
            text.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            panel.AppendChild(text);

            return new DataTemplate { VisualTree = panel };
        }
    }
}
