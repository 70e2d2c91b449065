/*
 * Computes a TreeViewItem's nesting level by climbing its logical parents to the nearest
 * TreeViewItem ancestor and adding one to that ancestor's depth. An item with no such ancestor has
 * depth 0.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelneTro.ReportManage
{
    internal static class TreeViewItemExtensions
    {
        public static int GetDepth(this TreeViewItem item)
        {
            FrameworkElement current = item;
            while (current.Parent != null)
            {
                TreeViewItem treeViewItem = current.Parent as TreeViewItem;

                if (treeViewItem != null)
                {
                    return treeViewItem.GetDepth() + 1;
                }

                current = current.Parent as FrameworkElement;
            }

            return 0;
        }
    }
}
