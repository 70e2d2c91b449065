/*
 * List view row container that holds the tree node it shows.
 */
using System.Windows.Controls;

namespace WelneTro.TreeView.Tree
{
    public class UiTreeListItem : ListViewItem
    {
        public UiTreeListNode Node { get; internal set; }
    }
}
