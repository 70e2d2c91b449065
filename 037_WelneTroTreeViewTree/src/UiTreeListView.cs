/*
 * Shows a tree of UiTreeListNode objects as the flat rows of a ListView. Only nodes whose
 * ancestors are all expanded get a row, and rows are laid out depth-first, so each node's visible
 * descendants follow it directly. The view listens to PropertyChanged on every shown node and to
 * CollectionChanged on each Nodes list, and it inserts or removes blocks of rows as nodes expand,
 * collapse, are added, are removed or are reset. A dictionary caches each shown node's row index;
 * every insert or remove reads positions from it and then rewrites the indexes of later rows, so
 * it must stay in step with Items. The active node is synchronised both ways between the
 * ActiveNode property and each node's IsActive, with two flags stopping each path from re-entering
 * the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Windows.Threading;
using WelneTro.TreeView.Tree;

namespace WelneTro.TreeView.Tree
{
    public class UiTreeListView : ListView
    {

        /// <summary>
        /// The property-changed callback is static, so the view is recovered from sender. It brings
        /// the old and new nodes' IsActive flags in line with the new value, then selects the new
        /// node and raises ActiveNodeChanged.
        /// </summary>
        public static readonly DependencyProperty ActiveNodeProperty =
            DependencyProperty.Register("ActiveNode", typeof(UiTreeListNode), typeof(UiTreeListView),
            new PropertyMetadata(null, new PropertyChangedCallback((sender, e) =>
            {
                UiTreeListView v = sender as UiTreeListView;
                if (v == null)
                    return;

                // SetActiveNode clears this flag while it assigns ActiveNode, so that path updates
                // IsActive and raises its own event without this callback repeating the work.
                if (!v.m_shouldDoActiveNodeChangedEvent)
                    return;

                // The IsActive assignments below reach SetActiveNode through
                // treeListNode_PropertyChanged; clearing this flag makes SetActiveNode ignore
                // them.
                v.m_shouldDoIsActiveChangedEvent = false;
                UiTreeListNode newActiveTreeListNode = e.NewValue as UiTreeListNode;
                UiTreeListNode originalActiveTreeListNode = e.OldValue as UiTreeListNode;

                bool hasChanged = false;
                if (newActiveTreeListNode != null && !newActiveTreeListNode.IsActive)
                {
                    hasChanged = true;
                    newActiveTreeListNode.IsActive = true;
                }
                if (originalActiveTreeListNode != null && originalActiveTreeListNode.IsActive)
                {
                    hasChanged = true;
                    originalActiveTreeListNode.IsActive = false;
                }

                // The event is raised only when at least one IsActive flag had to be corrected.
                // For example, if the new node is already IsActive and the old node is already
                // inactive, nothing is selected or raised here.
                if (hasChanged)
                {
                    // The selection follows the active node and becomes empty when ActiveNode is
                    // set to null.
                    v.SelectedItem = newActiveTreeListNode;
                    ActiveNodeChangedEventArgs ee = new ActiveNodeChangedEventArgs();
                    ee.NewActiveTreeNode = newActiveTreeListNode;
                    ee.OriginalActiveTreeNode = originalActiveTreeListNode;
                    v.OnActiveNodeChanged(ee);
                }

                v.m_shouldDoIsActiveChangedEvent = true;
            })));

        /// <summary>
        /// Top-level nodes. Their children are reached through each node's own Nodes list.
        /// </summary>
        public ObservableList<UiTreeListNode> Nodes { get; private set; }
        public UiTreeListNode ActiveNode
        {
            get { return (UiTreeListNode)GetValue(ActiveNodeProperty); }
            set { SetValue(ActiveNodeProperty, value); }
        }


        /// <summary>
        /// Maps each node that currently has a row to its index in Items. A node that is absent
        /// here has no row, and several methods use that absence to skip a node.
        /// </summary>
        private Dictionary<UiTreeListNode, int> m_dicTreeListNodeIndex;
        /// <summary>
        /// Nodes whose expansion is applied in bulk on each timer tick.
        /// </summary>
        private HashSet<UiTreeListNode> m_expandedChangedTreelistNodeSet;
        private DispatcherTimer m_expandedChangedTreelistNodeTimer;
        /// <summary>
        /// Read by the ActiveNode callback. It is false only while SetActiveNode is running.
        /// </summary>
        private bool m_shouldDoActiveNodeChangedEvent;
        /// <summary>
        /// Read by SetActiveNode. It is false only while the ActiveNode callback is setting
        /// IsActive flags.
        /// </summary>
        private bool m_shouldDoIsActiveChangedEvent;


        public UiTreeListView()
        {
            m_dicTreeListNodeIndex = new Dictionary<UiTreeListNode, int>();
            m_expandedChangedTreelistNodeSet = new HashSet<UiTreeListNode>();
            m_expandedChangedTreelistNodeTimer = new DispatcherTimer();
            // The timer starts at once and ticks every 50 ms until ReleaseResource stops it.
            m_expandedChangedTreelistNodeTimer.Interval = new TimeSpan(0, 0, 0, 0, 50);
            m_expandedChangedTreelistNodeTimer.Tick += m_expandedChangedTreelistNodeTimer_Tick;
            m_expandedChangedTreelistNodeTimer.Start();


            m_shouldDoActiveNodeChangedEvent = true;
            m_shouldDoIsActiveChangedEvent = true;
            // The view is passed in as the list's owner. InsertTreeListNodeByBatch treats any list
            // whose Owner is not a UiTreeListNode as the top level.
            Nodes = new ObservableList<UiTreeListNode>(this);
            // The root list shares its handlers with every child list; Nodes_CollectionChanged
            // tells them apart by sender.
            Nodes.PropertyChanged += Nodes_PropertyChanged;
            Nodes.CollectionChanged += Nodes_CollectionChanged;
        }

        private void UiTreeListView_ActiveNodeChanged(object sender, ActiveNodeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Acts only on nodes attached to this view. Nodes that are null, hidden or owned by
        /// another view are ignored.
        /// </summary>
        public void BringNodeIntoView(UiTreeListNode treeListNode)
        {
            if (treeListNode != null && treeListNode.TreeListView == this)
            {
                // ContainerFromItem is null when no container has been generated for the row, and
                // then the view simply scrolls to the item.
                UiTreeListItem item = this.ItemContainerGenerator.ContainerFromItem(treeListNode) as UiTreeListItem;
                if (item == null)
                {
                    this.ScrollIntoView(treeListNode);
                }
                else
                {
                    Rect ScrollViewerBounds = System.Windows.Media.VisualTreeHelper.GetContentBounds(this);
                    Rect itemBounds = System.Windows.Media.VisualTreeHelper.GetContentBounds(item);

                    // When the item is already inside the view's content bounds, no scroll is
                    // done.
                    if (!ScrollViewerBounds.Contains(itemBounds))
                    {
                        this.ScrollIntoView(treeListNode);
                    }
                }
            }
        }
        /// <summary>
        /// Expands every collapsed ancestor of the node so that the node gets a row. A root-level
        /// node is expanded itself, but only when it already has a container.
        /// </summary>
        private void ExpandParentUntilExpanded(UiTreeListNode treeListNode)
        {
            if (treeListNode.ParentListNode != null)
            {
                if (!treeListNode.ParentListNode.IsExpanded)
                {
                    // The recursion runs first, so the outermost collapsed ancestor is expanded
                    // first. For A > B > C with A and B collapsed, A expands (B gets a row), then
                    // B expands (C gets a row). Each step relies on the previous one having placed
                    // the parent in the index map.
                    ExpandParentUntilExpanded(treeListNode.ParentListNode);
                    treeListNode.ParentListNode.IsExpanded = true;
                }
            }
            else
            {
                UiTreeListItem item = this.ItemContainerGenerator.ContainerFromItem(treeListNode) as UiTreeListItem;
                if (item != null)
                {
                    if (!treeListNode.IsExpanded)
                    {
                        treeListNode.IsExpanded = true;
                    }
                }
            }
        }

        static UiTreeListView()
        {
            //This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UiTreeListView), new FrameworkPropertyMetadata(typeof(UiTreeListView)));
        }

        /// <summary>
        /// Every row generated for a node is a UiTreeListItem.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new UiTreeListItem();
        }

        /// <summary>
        /// A UiTreeListItem placed directly in Items is used as its own row; nodes always receive a
        /// new container.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return (item is UiTreeListItem);
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            UiTreeListItem treeItem = element as UiTreeListItem;
            UiTreeListNode treeNode = item as UiTreeListNode;
            if (treeItem != null && item != null)
            {
                // Links the container and the node both ways, so each can reach the other.
                treeItem.Node = treeNode;

                treeNode.Control = treeItem;

                if (ActiveNode != null)
                {
                    // When a container is prepared for the active node, the active node is
                    // re-selected, so the selection matches ActiveNode after rows are regenerated.
                    if (treeNode == ActiveNode)
                    {
                        this.SelectedItem = ActiveNode;

                    }
                }
                base.PrepareContainerForItemOverride(treeItem, treeNode);
            }
        }

        protected override void OnPreviewMouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            // Runs before the base handling, and promotes the ListView's current selection to the
            // active node.
            ProcessMouseUp();
            base.OnPreviewMouseUp(e);
        }

        private void ProcessMouseUp()
        {
            // A selection that is not a UiTreeListNode, or an empty selection, leaves ActiveNode
            // unchanged.
            UiTreeListNode selectedNode = this.SelectedItem as UiTreeListNode;
            if (selectedNode != null)
            {
                if (ActiveNode != selectedNode)
                {

                    // Saved before the assignment, because the callback run by the assignment
                    // changes ActiveNode's old value.
                    UiTreeListNode originalActiveNode = ActiveNode;
                    // The ActiveNode callback raises the event itself when it brings IsActive in step.
                    bool raisedByCallback = m_shouldDoActiveNodeChangedEvent && (!selectedNode.IsActive || (originalActiveNode != null && originalActiveNode.IsActive));
                    ActiveNode = selectedNode;
                    ActiveNodeChangedEventArgs ee = new ActiveNodeChangedEventArgs();
                    ee.NewActiveTreeNode = selectedNode;
                    ee.OriginalActiveTreeNode = originalActiveNode;

                    // Raised here only when the callback stayed silent. For example, if the
                    // selected node was already IsActive and the old node already inactive, the
                    // callback corrects nothing, so this method reports the change.
                    if (!raisedByCallback)
                    {
                        OnActiveNodeChanged(ee);
                    }
                }

            }

        }
        /// <summary>
        /// Stops the 50 ms timer and detaches its handler. A second call does nothing because the
        /// field is then null.
        /// </summary>
        protected void ReleaseResource()
        {
            if (m_expandedChangedTreelistNodeTimer != null)
            {
                m_expandedChangedTreelistNodeTimer.Stop();
                m_expandedChangedTreelistNodeTimer.Tick -= m_expandedChangedTreelistNodeTimer_Tick;
                m_expandedChangedTreelistNodeTimer = null;
            }
        }

        /// <summary>
        /// Walks up the parent chain from descendant. It is true when node is descendant itself or
        /// any ancestor of it, which covers a removed subtree that contains the active node.
        /// </summary>
        private static bool IsNodeOrAncestorOf(UiTreeListNode node, UiTreeListNode descendant)
        {
            for (UiTreeListNode n = descendant; n != null; n = n.ParentListNode)
            {
                if (n == node)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Counts all descendants whatever their expansion state. A node with 2 children, each with
        /// 3 children, gives 2 + 6 = 8.
        /// </summary>
        private int GetDescendantsCount(UiTreeListNode treeListNode)
        {
            int count = 0;
            if (treeListNode != null)
            {
                count += treeListNode.Nodes.Count;
                foreach (UiTreeListNode node in treeListNode.Nodes)
                {
                    count += GetDescendantsCount(node);
                }
            }
            return count;
        }
        /// <summary>
        /// Counts the rows that a node's visible subtree occupies, and is 0 for a collapsed node.
        /// For expanded A with child B (expanded, 2 children) and child C (collapsed, 5 children),
        /// the result is 2 + 2 + 0 = 4.
        /// </summary>
        private int GetExpandedDescendantsCount(UiTreeListNode treeListNode)
        {
            int count = 0;
            if (treeListNode != null && treeListNode.IsExpanded)
            {
                count += treeListNode.Nodes.Count;
                foreach (UiTreeListNode node in treeListNode.Nodes)
                {
                    count += GetExpandedDescendantsCount(node);
                }
            }
            return count;
        }

        /// <summary>
        /// Gives one node, and its visible descendants, rows at the place that matches its position
        /// in nodes. It then rewrites the map indexes of every row after it.
        /// </summary>
        private void InsertTreeListNode(int indexInNodes, ObservableList<UiTreeListNode> nodes, UiTreeListNode treeListNode)
        {

            if (nodes != null)
            {
                if (treeListNode != null)
                {
                    // A node under a collapsed parent gets no row; it appears when the parent
                    // expands.
                    if (treeListNode.ParentListNode == null || treeListNode.ParentListNode.IsExpanded)
                    {
                        // A node that already has a row is left alone, so a repeated call does not
                        // duplicate it.
                        if (!m_dicTreeListNodeIndex.ContainsKey(treeListNode))
                        {
                            // indexInNodes must be the node's current position in its sibling
                            // list; the previous sibling is read from it.
                            if (indexInNodes >= 0 && indexInNodes < nodes.Count)
                            {
                                int indexInItems = 0;

                                treeListNode.TreeListView = this;
                                UiTreeListNode parentTreeListNode = treeListNode.ParentListNode;
                                if (parentTreeListNode == null)
                                {
                                    // Level is 0 at the top and one more than the parent below it;
                                    // the Reset handler relies on it to find a parent's subtree.
                                    treeListNode.Level = 0;
                                }
                                else
                                {
                                    treeListNode.Level = parentTreeListNode.Level + 1;
                                }

                                if (indexInNodes == 0)
                                {
                                    if (parentTreeListNode == null)
                                    {
                                        // The first top-level node goes to row 0.
                                        indexInItems = indexInNodes;
                                    }
                                    else
                                    {
                                        // The first child goes directly under its parent. If the
                                        // parent has no map entry, TryGetValue leaves 0, so the
                                        // child lands at row 1.
                                        m_dicTreeListNodeIndex.TryGetValue(parentTreeListNode, out indexInItems);
                                        indexInItems++;
                                    }
                                }
                                else
                                {
                                    // A later sibling goes after the previous sibling's whole
                                    // visible subtree. If the previous sibling is at row 3 with 2
                                    // visible descendants, the new row is 3 + 1 + 2 = 6.
                                    UiTreeListNode previousTreeListNode = nodes[indexInNodes - 1];
                                    m_dicTreeListNodeIndex.TryGetValue(previousTreeListNode, out indexInItems);
                                    indexInItems++;
                                    indexInItems += GetExpandedDescendantsCount(previousTreeListNode);
                                }
                                this.Items.Insert(indexInItems, treeListNode);
                                // Detaching before attaching leaves exactly one subscription per
                                // handler, even for a node that was shown before.
                                treeListNode.Nodes.CollectionChanged -= (Nodes_CollectionChanged);
                                treeListNode.Nodes.PropertyChanged -= (Nodes_PropertyChanged);
                                treeListNode.PropertyChanged -= (treeListNode_PropertyChanged);
                                treeListNode.Nodes.CollectionChanged += (Nodes_CollectionChanged);
                                treeListNode.Nodes.PropertyChanged += (Nodes_PropertyChanged);
                                treeListNode.PropertyChanged += (treeListNode_PropertyChanged);
                                if (!m_dicTreeListNodeIndex.ContainsKey(treeListNode))
                                {
                                    m_dicTreeListNodeIndex.Add(treeListNode, indexInItems);
                                }
                                else
                                {
                                    m_dicTreeListNodeIndex[treeListNode] = indexInItems;
                                }

                                // Adds rows for the node's children when it is expanded, right
                                // after its own row.
                                InsertTreeListNodeAndChildren(treeListNode);

                                int count = this.Items.Count;
                                // Every row after the new one may have moved down, so its cached
                                // index is rewritten from its real position.
                                for (int i = indexInItems + 1; i < count; i++)
                                {
                                    UiTreeListNode node = this.Items[i] as UiTreeListNode;
                                    if (m_dicTreeListNodeIndex.ContainsKey(node))
                                    {
                                        m_dicTreeListNodeIndex[node] = i;
                                    }
                                }
                            }
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Inserts rows for all children of an expanded node that already has a row, recursing into
        /// expanded children, so the rows come out depth-first.
        /// </summary>
        private void InsertTreeListNodeAndChildren(UiTreeListNode treeListNode)
        {
            int indexInItems;

            if (treeListNode != null)
            {
                if (treeListNode.IsExpanded)
                {
                    if (m_dicTreeListNodeIndex.TryGetValue(treeListNode, out indexInItems))
                    {
                        ObservableList<UiTreeListNode> children = treeListNode.Nodes;
                        if (children != null)
                        {
                            if (children.Count > 0)
                            {
                                UiTreeListNode previous;
                                UiTreeListNode currentChild;
                                int childIndexInItems;

                                for (int i = 0; i < children.Count; i++)
                                {
                                    // This starting value is overwritten in both branches below.
                                    childIndexInItems = indexInItems + i + 1;
                                    currentChild = children[i];

                                    currentChild.TreeListView = this;
                                    currentChild.Level = treeListNode.Level + 1;
                                    if (i == 0)
                                    {
                                        childIndexInItems = indexInItems + 1;
                                    }
                                    else
                                    {
                                        previous = children[i - 1];
                                        // The previous sibling and its subtree were inserted in an
                                        // earlier pass of this loop, so its map index and visible
                                        // count are already current. With the previous child at
                                        // row 7 and 2 visible descendants, the next child goes to
                                        // row 10.
                                        m_dicTreeListNodeIndex.TryGetValue(previous, out childIndexInItems);
                                        childIndexInItems++;
                                        childIndexInItems += GetExpandedDescendantsCount(previous);
                                    }
                                    this.Items.Insert(childIndexInItems, currentChild);
                                    currentChild.Nodes.CollectionChanged -= (Nodes_CollectionChanged);
                                    currentChild.Nodes.PropertyChanged -= (Nodes_PropertyChanged);
                                    currentChild.PropertyChanged -= (treeListNode_PropertyChanged);
                                    currentChild.Nodes.CollectionChanged += (Nodes_CollectionChanged);
                                    currentChild.Nodes.PropertyChanged += (Nodes_PropertyChanged);
                                    currentChild.PropertyChanged += (treeListNode_PropertyChanged);
                                    if (!m_dicTreeListNodeIndex.ContainsKey(currentChild))
                                    {
                                        m_dicTreeListNodeIndex.Add(currentChild, childIndexInItems);
                                    }
                                    else
                                    {
                                        m_dicTreeListNodeIndex[currentChild] = childIndexInItems;
                                    }

                                    if (currentChild.IsExpanded)
                                    {
                                        InsertTreeListNodeAndChildren(currentChild);
                                    }

                                }
                            }

                        }
                    }

                }
            }
        }
        /// <summary>
        /// Inserts rows for a run of newly added siblings, starting at startIndexInNodes, and then
        /// reindexes once after the last inserted block rather than after each node.
        /// </summary>
        private void InsertTreeListNodeByBatch(int startIndexInNodes, ObservableList<UiTreeListNode> nodes, IEnumerable<UiTreeListNode> treeListNodeList)
        {
            UiTreeListNode parentTreeListNode = null;
            if (nodes != null)
            {
                // The list's owner is the parent node; any other owner means the top level.
                parentTreeListNode = nodes.Owner as UiTreeListNode;
            }

            if (nodes != null)
            {

                if (parentTreeListNode == null || parentTreeListNode.IsExpanded)
                {
                    if (treeListNodeList != null)
                    {
                        if (treeListNodeList.Count() > 0)
                        {
                            // startIndexInNodes is checked against the list as it is after the
                            // addition, as in a CollectionChanged Add.
                            if (startIndexInNodes >= 0 && startIndexInNodes < nodes.Count)
                            {
                                // Stays int.MinValue unless the last node of the batch is
                                // inserted.
                                int maxIndex = int.MinValue;

                                int count = treeListNodeList.Count();
                                for (int i = 0; i < count; i++)
                                {
                                    int indexInItems = 0;
                                    UiTreeListNode currentNode = treeListNodeList.ElementAt(i);
                                    // Nodes that already have a row are skipped.
                                    if (!m_dicTreeListNodeIndex.ContainsKey(currentNode))
                                    {
                                        currentNode.TreeListView = this;
                                        UiTreeListNode parentNode = currentNode.ParentListNode;
                                        if (parentNode == null)
                                        {
                                            currentNode.Level = 0;
                                        }
                                        else
                                        {
                                            currentNode.Level = parentNode.Level + 1;
                                        }

                                        // Only the first node of a batch that starts the list is
                                        // placed at row 0 or under its parent; every other node
                                        // follows its preceding sibling.
                                        if (startIndexInNodes == 0 && i == 0)
                                        {
                                            if (parentNode == null)
                                            {
                                                indexInItems = startIndexInNodes;
                                            }
                                            else
                                            {
                                                m_dicTreeListNodeIndex.TryGetValue(parentNode, out indexInItems);
                                                indexInItems++;
                                            }
                                        }
                                        else
                                        {
                                            // The preceding sibling is either an earlier batch
                                            // member or an existing row before the insertion
                                            // point. Both have correct indexes, since the stale
                                            // indexes after the insertion point are not read until
                                            // the final pass.
                                            UiTreeListNode precedingNode = nodes[startIndexInNodes + i - 1];
                                            m_dicTreeListNodeIndex.TryGetValue(precedingNode, out indexInItems);
                                            indexInItems++;
                                            indexInItems += GetExpandedDescendantsCount(precedingNode);
                                        }

                                        this.Items.Insert(indexInItems, currentNode);
                                        currentNode.Nodes.CollectionChanged -= (Nodes_CollectionChanged);
                                        currentNode.Nodes.PropertyChanged -= (Nodes_PropertyChanged);
                                        currentNode.PropertyChanged -= (treeListNode_PropertyChanged);
                                        currentNode.Nodes.CollectionChanged += (Nodes_CollectionChanged);
                                        currentNode.Nodes.PropertyChanged += (Nodes_PropertyChanged);
                                        currentNode.PropertyChanged += (treeListNode_PropertyChanged);
                                        if (!m_dicTreeListNodeIndex.ContainsKey(currentNode))
                                        {
                                            m_dicTreeListNodeIndex.Add(currentNode, indexInItems);
                                        }
                                        else
                                        {
                                            m_dicTreeListNodeIndex[currentNode] = indexInItems;
                                        }

                                        InsertTreeListNodeAndChildren(currentNode);

                                        if (i == count - 1)
                                        {
                                            // The last row of the batch's final subtree. If the
                                            // last node is at row 10 with 3 visible descendants,
                                            // maxIndex is 13 and reindexing starts at row 14.
                                            maxIndex = indexInItems + GetExpandedDescendantsCount(currentNode);
                                        }
                                    }

                                }

                                // When the last node was skipped, maxIndex is unset and no
                                // reindexing is done.
                                if (maxIndex != int.MinValue)
                                {

                                    count = this.Items.Count;
                                    for (int i = maxIndex + 1; i < count; i++)
                                    {
                                        if (i >= 0)
                                        {
                                            UiTreeListNode node = this.Items[i] as UiTreeListNode;
                                            if (m_dicTreeListNodeIndex.ContainsKey(node))
                                            {
                                                m_dicTreeListNodeIndex[node] = i;
                                            }
                                        }
                                    }
                                }


                            }

                        }

                    }
                }
            }
        }

        /// <summary>
        /// Handles a node whose IsActive flag changed and reports the change with extData.
        /// treeListNode is dereferenced, so it must not be null.
        /// </summary>
        public void SetActiveNode(UiTreeListNode treeListNode, List<object> extData)
        {

            if (m_shouldDoIsActiveChangedEvent)
            {

                // Stops the ActiveNode callback from acting on the assignments below, since this
                // method raises the event itself.
                m_shouldDoActiveNodeChangedEvent = false;

                if (treeListNode.IsActive)
                {
                    if (ActiveNode != treeListNode)
                    {
                        UiTreeListNode newActiveTreeListNode = treeListNode;
                        UiTreeListNode originalActiveTreeListNode = ActiveNode;
                        ActiveNode = newActiveTreeListNode;
                        if (originalActiveTreeListNode != null)
                        {
                            // Clearing the old node's flag re-enters this method for that node,
                            // but ActiveNode already points at the new node, so no second event is
                            // raised.
                            originalActiveTreeListNode.IsActive = false;
                        }
                        ActiveNodeChangedEventArgs ee = new ActiveNodeChangedEventArgs();
                        ee.NewActiveTreeNode = newActiveTreeListNode;
                        ee.OriginalActiveTreeNode = originalActiveTreeListNode;
                        ee.ExtData = extData;
                        OnActiveNodeChanged(ee);
                    }
                }
                else
                {
                    // A node that turns inactive clears ActiveNode only when it is the active one.
                    // Otherwise nothing changes.
                    if (ActiveNode == treeListNode)
                    {
                        UiTreeListNode newActiveTreeListNode = null;
                        UiTreeListNode originalActiveTreeListNode = ActiveNode;
                        ActiveNode = newActiveTreeListNode;

                        ActiveNodeChangedEventArgs ee = new ActiveNodeChangedEventArgs();
                        ee.NewActiveTreeNode = newActiveTreeListNode;
                        ee.OriginalActiveTreeNode = originalActiveTreeListNode;
                        ee.ExtData = extData;
                        OnActiveNodeChanged(ee);
                    }
                }

                // Keeps the selection on the active node, or empty when there is none.
                this.SelectedItem = ActiveNode;
                m_shouldDoActiveNodeChangedEvent = true;
            }


        }
        private void treeListNode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UiTreeListNode node = sender as UiTreeListNode;
            if (node != null)
            {
                switch (e.PropertyName)
                {
                    case "IsExpanded":
                        {
                            // The rows are updated before NodeExpansionChanged is raised, so
                            // handlers see the new layout.
                            DoExpansionAction(node);
                            NodeExpansionChangedEventArgs ee = new NodeExpansionChangedEventArgs();
                            ee.Node = node;
                            OnNodeExpansionChanged(ee);
                        }
                        break;
                    case "IsActive":
                        {
                            // Changes that come from a node's own IsActive flag carry no extra
                            // data.
                            SetActiveNode(node, null);
                        }
                        break;
                    default:
                        break;
                }

            }

        }

        /// <summary>
        /// Empties the pending set by walking its indexes downwards and removing each node after
        /// applying it. A HashSet has no defined order, so the processing order is not defined
        /// either.
        /// </summary>
        private void m_expandedChangedTreelistNodeTimer_Tick(object sender, EventArgs e)
        {
            if (m_expandedChangedTreelistNodeSet != null)
            {
                UiTreeListNode node;
                for (int i = m_expandedChangedTreelistNodeSet.Count - 1; i >= 0; i--)
                {
                    node = m_expandedChangedTreelistNodeSet.ElementAt(i);
                    DoExpansionAction(node);
                    m_expandedChangedTreelistNodeSet.Remove(node);
                }
            }


        }

        /// <summary>
        /// Makes a node's rows match its IsExpanded flag: on expand it inserts all children
        /// starting at index 0 of its own list; on collapse it removes the children and their
        /// descendants. An expanded node with no children adds nothing, because index 0 fails the
        /// range check.
        /// </summary>
        private void DoExpansionAction(UiTreeListNode treeListNode)
        {
            if (treeListNode != null)
            {
                if (treeListNode.IsExpanded)
                {
                    //Using batch method to insert nodes at once
                    InsertTreeListNodeByBatch(0, treeListNode.Nodes, treeListNode.Nodes);
                }
                else
                {
                    //Using batch method to remove nodes at once
                    RemoveTreeListNodeByBatch(treeListNode.Nodes);
                }
            }
        }

        /// <summary>
        /// Removes one node and its visible subtree, then reindexes from the node's old row,
        /// because every later row shifts up.
        /// </summary>
        private void RemoveTreeListNode(UiTreeListNode treeListNode)
        {
            int indexInItems = 0;
            if (treeListNode != null)
            {
                if (m_dicTreeListNodeIndex.TryGetValue(treeListNode, out indexInItems))
                {
                    RemoveTreeListNodeAndChildren(treeListNode);

                    int count = this.Items.Count;
                    for (int i = indexInItems; i < count; i++)
                    {
                        UiTreeListNode node = this.Items[i] as UiTreeListNode;
                        if (m_dicTreeListNodeIndex.ContainsKey(node))
                        {
                            m_dicTreeListNodeIndex[node] = i;
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Children are handled first, from the last one back, so a whole subtree goes before its
        /// root. Only nodes in the map are touched, so hidden descendants are passed over.
        /// </summary>
        private void RemoveTreeListNodeAndChildren(UiTreeListNode treeListNode)
        {
            if (treeListNode != null)
            {
                UiTreeListNode node;
                for (int i = treeListNode.Nodes.Count - 1; i >= 0; i--)
                {
                    node = treeListNode.Nodes[i];
                    RemoveTreeListNodeAndChildren(node);
                }
                if (m_dicTreeListNodeIndex.ContainsKey(treeListNode))
                {
                    this.Items.Remove(treeListNode);
                    m_dicTreeListNodeIndex.Remove(treeListNode);
                    // The node is detached: it loses its view and this view stops listening to it
                    // and to its child list.
                    treeListNode.TreeListView = null;
                    treeListNode.Nodes.CollectionChanged -= (Nodes_CollectionChanged);
                    treeListNode.Nodes.PropertyChanged -= (Nodes_PropertyChanged);
                    treeListNode.PropertyChanged -= (treeListNode_PropertyChanged);
                }
            }
        }

        /// <summary>
        /// Removes each node that has a row, together with its subtree, then reindexes once from
        /// the lowest removed row.
        /// </summary>
        private void RemoveTreeListNodeByBatch(IEnumerable<UiTreeListNode> nodes)
        {
            if (nodes != null)
            {
                if (nodes.Count() > 0)
                {
                    // When none of the nodes had a row, this stays int.MaxValue and the reindex
                    // loop does not run.
                    int minIndex = int.MaxValue;
                    int indexInItems;
                    int count = nodes.Count();

                    for (int i = 0; i < count; i++)
                    {
                        UiTreeListNode node = nodes.ElementAt(i);
                        if (m_dicTreeListNodeIndex.TryGetValue(node, out indexInItems))
                        {
                            minIndex = Math.Min(minIndex, indexInItems);
                            RemoveTreeListNodeAndChildren(node);
                        }
                    }

                    count = this.Items.Count;
                    for (int i = minIndex; i < count; i++)
                    {
                        UiTreeListNode node = this.Items[i] as UiTreeListNode;
                        if (m_dicTreeListNodeIndex.ContainsKey(node))
                        {
                            m_dicTreeListNodeIndex[node] = i;
                        }
                    }


                }

            }
        }

        /// <summary>
        /// Rebuilds all rows. Top-level nodes are removed from the end and then reinserted in
        /// order, so each reinsertion finds its previous sibling already back in place.
        /// </summary>
        public void Refresh()
        {
            for (int i = Nodes.Count - 1; i >= 0; i--)
            {
                RemoveTreeListNode(Nodes[i]);
            }
            int count = Nodes.Count;
            for (int i = 0; i < count; i++)
            {
                InsertTreeListNode(i, Nodes, Nodes[i]);
            }
        }
        /// <summary>
        /// Rebuilds one node's rows at the same position, picking up changes in its subtree or
        /// expansion. The node must not be null, must currently have a row and must be found in its
        /// sibling list.
        /// </summary>
        public void Refresh(UiTreeListNode uiTreeListNode)
        {
            ObservableList<UiTreeListNode> nodes = null;
            if (uiTreeListNode.ParentListNode == null)
            {
                nodes = Nodes;
            }
            else
            {
                nodes = uiTreeListNode.ParentListNode.Nodes;
            }
            if (nodes != null)
            {
                int indexInNodes = nodes.IndexOf(uiTreeListNode);
                if (m_dicTreeListNodeIndex.ContainsKey(uiTreeListNode))
                {
                    if (indexInNodes >= 0)
                    {
                        RemoveTreeListNode(uiTreeListNode);
                        InsertTreeListNode(indexInNodes, nodes, uiTreeListNode);
                    }

                }


            }
        }
        /// <summary>
        /// Serves the root list and every shown node's child list. Add and Remove use the batch
        /// methods; Reset clears rows; other actions are ignored.
        /// </summary>
        private void Nodes_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            IList nodesAdded = e.NewItems;
            IList nodesRemoved = e.OldItems;
            IEnumerable<UiTreeListNode> nodesAdded2 = null;
            IEnumerable<UiTreeListNode> nodesRemoved2 = null;
            if (nodesAdded != null)
            {
                nodesAdded2 = nodesAdded.Cast<UiTreeListNode>();
            }
            if (nodesRemoved != null)
            {
                nodesRemoved2 = nodesRemoved.Cast<UiTreeListNode>();
            }
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    if (nodesAdded2 != null)
                    {
                        // The sender list supplies the parent through its owner and the preceding
                        // siblings for placement.
                        InsertTreeListNodeByBatch(e.NewStartingIndex, sender as ObservableList<UiTreeListNode>, nodesAdded2);
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    if (nodesRemoved2 != null)
                    {
                        RemoveTreeListNodeByBatch(nodesRemoved2);

                        // An active node that was removed, or lies under a removed node, is cleared. The ActiveNode callback then resets
                        // its IsActive and, if that flag was still set, raises ActiveNodeChanged.
                        if (this.ActiveNode != null)
                        {
                            foreach (UiTreeListNode node in nodesRemoved2)
                            {
                                // The check runs up from the active node, so removing any of its
                                // ancestors also clears it.
                                if (IsNodeOrAncestorOf(node, this.ActiveNode))
                                {
                                    this.ActiveNode = null;
                                    break;
                                }
                            }
                        }
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    {
                        ObservableList<UiTreeListNode> nodes = sender as ObservableList<UiTreeListNode>;
                        if (nodes != null)
                        {
                            if (nodes == Nodes)
                            {
                                // Resetting the root list drops every row and the whole index map.
                                this.Items.Clear();
                                m_dicTreeListNodeIndex.Clear();
                            }
                            else
                            {
                                // Resetting a child list removes the parent's descendant rows only
                                // when the parent is expanded and has a row.
                                if (nodes.Owner is UiTreeListNode)
                                {
                                    UiTreeListNode parentNode = nodes.Owner as UiTreeListNode;
                                    if (parentNode.IsExpanded)
                                    {
                                        int indexInItems;
                                        if (m_dicTreeListNodeIndex.TryGetValue(parentNode, out indexInItems))
                                        {
                                            // The parent's row position is read from the index
                                            // map, so this branch acts whenever the parent has a
                                            // row.
                                            // i-- and i++ cancel out. i stays put, and each
                                            // RemoveAt pulls the next row into position i.
                                            for (int i = indexInItems + 1; i < this.Items.Count; i--, i++)
                                            {
                                                UiTreeListNode node = this.Items[i] as UiTreeListNode;
                                                // Descendant rows are the contiguous run after the
                                                // parent with a greater Level. With a Level 1 parent
                                                // at row 4, rows 5 to 7 at Levels 2 and 3 are
                                                // removed, and the loop stops at the next Level 1
                                                // row, which is now row 5.
                                                if (node.Level > parentNode.Level)
                                                {
                                                    this.Items.RemoveAt(i);
                                                    m_dicTreeListNodeIndex.Remove(node);
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }



                                            int count = this.Items.Count;
                                            // Rows after the parent have moved up, so their cached
                                            // indexes are rewritten.
                                            for (int i = indexInItems + 1; i < count; i++)
                                            {
                                                parentNode = this.Items[i] as UiTreeListNode;
                                                if (parentNode != null)
                                                {
                                                    if (m_dicTreeListNodeIndex.ContainsKey(parentNode))
                                                    {
                                                        m_dicTreeListNodeIndex[parentNode] = i;
                                                    }
                                                }
                                            }

                                        }
                                    }

                                }
                            }
                        }


                    }

                    break;
                default:
                    break;
            }
        }
        private void Nodes_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }

        #region -OnActiveNodeChanged-
        public event EventHandler<ActiveNodeChangedEventArgs> ActiveNodeChanged;
        /// <summary>
        /// Calls subscribers synchronously on the calling thread, and does nothing when there are
        /// none.
        /// </summary>
        protected void OnActiveNodeChanged(ActiveNodeChangedEventArgs e)
        {
            if (ActiveNodeChanged != null)
            {
                ActiveNodeChanged(this, e);
            }
        }
        #endregion

        #region -OnNodeExpansionChanged-

        /// <summary>
        /// Raised from treeListNode_PropertyChanged after the node's child rows have been inserted
        /// or removed.
        /// </summary>
        public event EventHandler<NodeExpansionChangedEventArgs> NodeExpansionChanged;
        protected void OnNodeExpansionChanged(NodeExpansionChangedEventArgs e)
        {
            if (NodeExpansionChanged != null)
            {
                NodeExpansionChanged(this, e);
            }
        }
        #endregion

    }
    /// <summary>
    /// Node can be set only inside this assembly or by subclasses; subscribers read it.
    /// </summary>
    public class NodeEventArgs : System.EventArgs
    {
        public UiTreeListNode Node { get; protected internal set; }
    }

    public class NodeExpansionChangedEventArgs : NodeEventArgs
    {

    }

    public class CancellableEventArgs : System.EventArgs
    {
        /// <summary>Gets or sets a value that indicates that an operation or event should be canceled.</summary>
        public bool Cancel { get; set; }
    }
    /// <summary>
    /// Sent with ActiveNodeChanged. ExtData holds the caller's data from SetActiveNode and is null
    /// for the events raised by a mouse-up or by the ActiveNode callback.
    /// </summary>
    public class ActiveNodeChangedEventArgs : CancellableEventArgs
    {
        /// <summary>
        /// Null when the active node is cleared, such as when it or an ancestor is removed.
        /// </summary>
        public UiTreeListNode NewActiveTreeNode { get; protected internal set; }
        public UiTreeListNode OriginalActiveTreeNode { get; protected internal set; }
        public List<object> ExtData { get; set; }
    }

}
