/*
 * Combines a UiTreeView with a search box and a sort toggle. Each key-up in the search box starts
 * a 200 ms timer, and only the most recently started timer does any work when it ticks. A tick
 * ignores arrow keys, toggles the drop-down on Return, and otherwise collects tree nodes whose
 * display text matches. The results are grouped by server and used as the box's items. Picking a
 * result activates its node in the tree, and closing the drop-down clears the search. The sort
 * button switches TreeDataView.SortType between ClassAndFullName and None.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using WelneTro.TreeView.Tree;

namespace WelneTro.Tree
{
    public partial class UiTreeWithSearch : UserControl
    {
        #region Fields (2)

        /// <summary>
        /// Set when a search result is picked and cleared when the drop-down closes; while it is
        /// set, a Return tick does not toggle the drop-down.
        /// </summary>
        private bool m_isSelectItemEnterKey = false;

        /// <summary>
        /// Holds the most recently started timer; earlier timers compare themselves against it and
        /// drop their work once a newer one exists.
        /// </summary>
        private DispatcherTimer m_seacherTimer = null;

        #endregion Fields

        public UiTreeWithSearch()
        {
            this.InitializeComponent();
            System.Windows.Media.RenderOptions.SetBitmapScalingMode(this, System.Windows.Media.BitmapScalingMode.LowQuality);
            this.Loaded += new System.Windows.RoutedEventHandler(UiTreeWithSearch_Loaded);
        }

        void UiTreeWithSearch_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Unsubscribes so the sort button is wired only once, even if the control is loaded
            // again.
            Loaded -= UiTreeWithSearch_Loaded;

            // IsChecked is set before the handlers are attached, so applying the initial state
            // does not write SortType back.
            this.btnTreeSort.IsChecked = TreeDataView.SortType != TreeNodeSortType.None;
            this.btnTreeSort.Checked += new System.Windows.RoutedEventHandler(btnTreeSort_Checked);
            this.btnTreeSort.Unchecked += new System.Windows.RoutedEventHandler(btnTreeSort_Unchecked);
        }
        #region Properties (1)

        public UiTreeView TreeView
        {
            get { return this.treeDataView1; }
        }

        #endregion Properties

        #region Methods (8)

        // Private Methods (8) 

        private void AddContextMenu()
        {

        }

        private void SearchArea_KeyUp(object sender, KeyEventArgs e)
        {
            this.StartSearchTreeNode(e);
        }

        private void StartSearchTreeNode(KeyEventArgs e)
        {
            // Each key-up creates its own timer. For example, keys at 0, 100 and 150 ms start
            // three timers, and when the first ticks at 200 ms the third is already current, so
            // only the third searches, at 350 ms.
            var timer = new DispatcherTimer();

            timer.Interval = TimeSpan.FromMilliseconds(200);
            timer.Tick += delegate(object senderX, EventArgs eX)
            {
                // Stopping first makes each timer fire at most once.
                timer.Stop();
                if (timer == m_seacherTimer)
                {

                    if (e.Key == Key.Left || e.Key == Key.Up || e.Key == Key.Right || e.Key == Key.Down)
                    {
                        return;
                    }

                    if (e.Key != Key.Return)
                    {
                        IEnumerable<UiTreeDataNode> searchResult = null;

                        searchResult = treeDataView1.FindTreeDataNode(uiTreeDataNode => 
                        {
                            bool isMatch = false;
                            // The timer is re-checked on every evaluation, so once newer typing
                            // starts another timer this predicate matches nothing. Root nodes and
                            // nodes without ObjectInfo never match.
                            if (timer == m_seacherTimer && !String.IsNullOrEmpty(SearchArea.Text))
                            {
                                if (uiTreeDataNode != null
                                    && !(uiTreeDataNode is UiTreeRootDataNode)
                                    && uiTreeDataNode.ObjectInfo != null)
                                {
                                    isMatch = uiTreeDataNode.ObjectInfo.DisplayText.IndexOf(SearchArea.Text, StringComparison.OrdinalIgnoreCase) != -1
                                    || ChineseSpellService.Find(uiTreeDataNode.ObjectInfo.DisplayText, SearchArea.Text);
                                }
                            }
                            return isMatch;
                        });
                        if (timer == m_seacherTimer)
                        {
                            if (searchResult != null)
                            {
                                // Groups hits under the display text of each node's ServerNode.
                                var view = System.Windows.Data.CollectionViewSource.GetDefaultView(searchResult);
                                view.GroupDescriptions.Clear();
                                view.GroupDescriptions.Add(new System.Windows.Data.PropertyGroupDescription("ServerNode.DisplayText"));
                            }
                            SearchArea.ItemsSource = searchResult;
                        }
                    }
                    else if (!m_isSelectItemEnterKey)
                    {
                        // Return with no pending selection opens or closes the drop-down.
                        SearchArea.IsDropDownOpen = !SearchArea.IsDropDownOpen;
                    }
                }

            };

            // Recorded before Start so the tick can recognise itself as the latest timer.
            m_seacherTimer = timer;
            timer.Start();
        }

        /// <summary>
        /// Recursively gathers matching data nodes using the same rules as the live search,
        /// returning null for a null source or empty condition. Matches at each level come first,
        /// followed by each child subtree's matches in order.
        /// </summary>
        private IEnumerable<UiTreeDataNode> GetSearchResult(IEnumerable<UiTreeListNode> source, string condition )
        {
            IEnumerable<UiTreeDataNode> result = null;
            if (source != null && !String.IsNullOrEmpty(condition))
            {
                result = source.Where(m => {
                    bool isMatch = false;

                    // Items that are not UiTreeNode fail the Where, so the cast in Select never
                    // sees them.
                    UiTreeNode viewNode = m as UiTreeNode;
                    if (viewNode != null
                        && viewNode.DataNode != null
                        && !(viewNode.DataNode is UiTreeRootDataNode)
                        && viewNode.DataNode.ObjectInfo != null)
                    {
                        isMatch = viewNode.DataNode.ObjectInfo.DisplayText.IndexOf(condition, StringComparison.OrdinalIgnoreCase) != -1
                        || ChineseSpellService.Find(viewNode.DataNode.ObjectInfo.DisplayText, condition);
                    }
                    return isMatch;
                }).Select(m => (m as UiTreeNode).DataNode);

                foreach (var item in source)
                {
                    if (item.Nodes.Count > 0)
                    {
                        result = result.Concat(this.GetSearchResult(item.Nodes, condition));
                    }
                }
            }
            return result;
        }

        private void SearchArea_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SearchArea.SelectedItem != null)
            {
                UiTreeDataNode dataNode = SearchArea.SelectedItem as UiTreeDataNode;
                if (dataNode != null)
                {
                    // The view node is looked up after BringTreeNodeIntoView, and it is marked
                    // active only if one is found.
                    this.treeDataView1.BringTreeNodeIntoView( dataNode );
                    var viewNode = this.treeDataView1.GetViewNodeByDataNode( dataNode );
                    if ( viewNode != null )
                    {
                        viewNode.IsActive = true;
                    }
                }
            }
            // Set even when nothing is selected, so Return leaves the drop-down alone until it
            // closes.
            m_isSelectItemEnterKey = true;
        }

        private void SearchArea_DropDownClosed(object sender, EventArgs e)
        {
            // Resets the search state so the next typing starts fresh and Return toggles the
            // drop-down again.
            this.SearchArea.ItemsSource = null;
            this.SearchArea.Text = "";
            m_isSelectItemEnterKey = false;
        }

        void btnTreeSort_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            TreeDataView.SortType = TreeNodeSortType.ClassAndFullName;
        }

        void btnTreeSort_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            TreeDataView.SortType = TreeNodeSortType.None;
        }

        #endregion Methods
    }
}
