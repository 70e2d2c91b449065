/*
 * Models one node of a tree that is shown as a flat list: it holds arbitrary data, a child
 * collection and view-state flags that raise PropertyChanged. Adding or removing children through
 * Nodes links them to or unlinks them from this node and its view, and recomputes IsExpandable.
 * Setting IsExpanded or IsActive to true while the view has no row container for the node walks up
 * the ancestors and expands each collapsed one from the top down.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using System;
using System.Collections.Specialized;

namespace WelneTro.TreeView.Tree
{
    public class UiTreeListNode : INotifyPropertyChanged
    {
        public object Data { get; set; }

        /// <summary>
        /// Null until the node is attached; children copy it when they are added to Nodes.
        /// </summary>
        UiTreeListView m_treeListView = null;
        public UiTreeListView TreeListView
        {
            get { return m_treeListView; }
            internal set
            {
                m_treeListView = value;
            }
        }

        public UiTreeListNode ParentListNode { get; internal set; }
        /// <summary>
        /// Returns the owning view's dispatcher, or null while the node has no view.
        /// </summary>
        public Dispatcher Dispatcher
        {
            get
            {
                Dispatcher dispatch = null;
                if (TreeListView != null)
                    dispatch = TreeListView.Dispatcher;

                return dispatch;
            }
        }
        public int Level { get; internal set; }
        public ObservableList<UiTreeListNode> Nodes { get; private set; }
        public bool HasChildren { get { return Nodes.Count > 0; } }
        public UiTreeListItem Control { get; protected internal set; }
        public string NodeName { get; set; }

        public UiTreeListNode()
        {
            // Passes this node to the child collection as owner; the handler below keeps each
            // child's ParentListNode and TreeListView in step with its membership.
            Nodes = new ObservableList<UiTreeListNode>(this);
            Nodes.CollectionChanged += new NotifyCollectionChangedEventHandler(Nodes_CollectionChanged);
        }

        public UiTreeListNode(object data) : this ()
        {            
            Data = data;
        }

        /// <summary>
        /// Only Add and Remove are handled; Reset, Replace and Move fall to the default case and
        /// leave the links and IsExpandable unchanged.
        /// </summary>
        void Nodes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            System.Collections.IList newItemsIList = e.NewItems;
            System.Collections.IList oldItemsIList = e.OldItems;

            IEnumerable<UiTreeListNode> newItems = null;
            IEnumerable<UiTreeListNode> oldItems = null;

            if (newItemsIList != null)
                newItems = newItemsIList.Cast<UiTreeListNode>();

            if (oldItemsIList != null)
                oldItems = oldItemsIList.Cast<UiTreeListNode>();
                        
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (newItems != null)
                    {                        
                        // Each added node takes this node's current TreeListView, so children
                        // added before this node has a view get null; their own descendants are
                        // not touched here.
                        int newitemscount = newItems.Count();
                        for (int i = 0; i < newitemscount; i++)
                        {
                            UiTreeListNode node = newItems.ElementAt(i);
                            node.TreeListView = this.TreeListView;
                            node.ParentListNode = this;
                        }
                        // Recomputed after the loop, e.g. adding the first child takes Count from
                        // 0 to 1 and IsExpandable from false to true, raising one notification.
                        IsExpandable = HasChildren;
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    if (oldItems != null)
                    {
                        int olditemscount = oldItems.Count();
                        for (int i = 0; i < olditemscount; i++)
                        {
                            UiTreeListNode node = oldItems.ElementAt(i);
                            node.TreeListView = null;
                            node.ParentListNode = null;
                        }
                        // Removing the last child drops Count to 0 and clears IsExpandable.
                        IsExpandable = HasChildren;
                    }
                    break;

                default:
                    break;
            }
        }

        bool m_isExpanded = false;
        public bool IsExpanded
        {
            get { return m_isExpanded; }
            set
            {
                // An equal value returns early, so repeated sets raise no notification.
                if (m_isExpanded != value)
                {
                    m_isExpanded = value;
                    if ( m_isExpanded && TreeListView != null)
                    {
                        // A null container means the view has no row for this node right now, so
                        // ExpandParentUntilExpanded opens the collapsed ancestors.
                        UiTreeListItem item = TreeListView.ItemContainerGenerator.ContainerFromItem(this) as UiTreeListItem;
                        if (item == null)
                        {
                            ExpandParentUntilExpanded();
                        }
                    }
                    OnPropertyChanged("IsExpanded");                    
                }
            }
        }

        bool m_isExpandable = false;
        public bool IsExpandable
        {
            get { return m_isExpandable; }
            set
            {
                if (m_isExpandable != value)
                {
                    m_isExpandable = value;
                    OnPropertyChanged("IsExpandable");
                }
            }
        }

        bool m_isSelected = false;
        public bool IsSelected
        {
            get { return m_isSelected; }
            set
            {
                if (m_isSelected != value)
                {
                    m_isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        bool m_isActive = false;
        public bool IsActive
        {
            get { return m_isActive; }
            set
            {
                if (m_isActive != value)
                {
                    m_isActive = value;
                    // Activation follows the same rule as expansion: with no row container,
                    // collapsed ancestors are opened.
                    if (m_isActive == true && TreeListView != null)
                    {
                        UiTreeListItem item = TreeListView.ItemContainerGenerator.ContainerFromItem(this) as UiTreeListItem;
                        if (item == null)
                        {
                            ExpandParentUntilExpanded();
                        }
                    }
                    OnPropertyChanged("IsActive");
                }
            }
        }

        /// <summary>
        /// Does the same ancestor expansion as IsActive but skips the equality check and raises no
        /// PropertyChanged, so bindings are not told of the change.
        /// </summary>
        public void SetIsActive(bool resault)
        {
            m_isActive = resault;
            if (m_isActive == true && TreeListView != null)
            {
                UiTreeListItem item = TreeListView.ItemContainerGenerator.ContainerFromItem(this) as UiTreeListItem;
                if (item == null)
                {
                    ExpandParentUntilExpanded();
                }
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Recurses before it expands, so ancestors open from the root downward. Example: C under B
        /// under A, all collapsed: C calls B, B calls A; A has no parent and, if it has a row,
        /// expands itself; then B is expanded. Without a view nothing happens.
        /// </summary>
        void ExpandParentUntilExpanded()
        {
            if (TreeListView != null)
            {
                if (ParentListNode != null)
                {
                    if (!ParentListNode.IsExpanded)
                    {
                        ParentListNode.ExpandParentUntilExpanded();
                        ParentListNode.IsExpanded = true;
                    }           
                }
                else
                {
                    // A root is expanded only if the view already has a row for it.
                    UiTreeListItem item = TreeListView.ItemContainerGenerator.ContainerFromItem(this) as UiTreeListItem;
                    if (item != null)
                    {
                        if (!IsExpanded)
                        {
                            IsExpanded = true;
                        }
                    }
                }
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a handler removed between the check and the call
            // cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
