/*
 * A stack panel that watches the checkbox at its second child. When that box is checked or
 * unchecked, the panel finds the enclosing tree list item and pushes that node's check state down
 * to every descendant in view and up through its ancestors. Propagation walks data nodes through
 * the tree view and writes IsChecked on each node's data holder. AutoChecked gates the handlers
 * and is cleared while a propagation runs, then restored, so check changes raised during it are
 * ignored by this panel.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using WelneTro.UiObject;

namespace WelneTro.Tree
{
	/// <summary>
	/// Description for ExtendStackPanel.
	/// </summary>
	public class ExtendStackPanel : StackPanel
	{
		/// <summary>
		/// Defaults to true, so propagation is on unless the property is set otherwise.
		/// </summary>
		public static readonly DependencyProperty AutoCheckedProperty = DependencyProperty.Register( "AutoChecked", typeof( bool ), typeof( ExtendStackPanel ), new PropertyMetadata( true ) );
		private bool m_autoCheckForBreakChain = false;
		/// <summary>
		/// Taken from the first tree node found and reused by every later propagation from this
		/// panel.
		/// </summary>
		private UiTreeView m_uiTreeView;

		public bool AutoChecked
		{
            get { return (bool)GetValue(AutoCheckedProperty); }
            set { SetValue(AutoCheckedProperty, value); }
		}

		public ExtendStackPanel()
			: base()
		{
			this.Loaded += new RoutedEventHandler( ExtendStackPanel_Loaded );
		}

		private void ExtendStackPanel_Loaded( object sender, RoutedEventArgs e )
		{
			// Unsubscribes at once, so the checkbox handlers are attached only on the first load.
			// The checkbox is expected at child index 1; with fewer children or another control
			// there, nothing is hooked.
			this.Loaded -= ExtendStackPanel_Loaded;
			DependencyObject source = e.Source as DependencyObject;
			ExtendStackPanel panel = source as ExtendStackPanel;
			if ( panel != null && panel.Children.Count > 1 )
			{
				CheckBox chkBox = panel.Children[1] as CheckBox;
				if ( chkBox != null )
				{
					chkBox.Checked += new RoutedEventHandler( checkBox_Checked );
					chkBox.Unchecked += new RoutedEventHandler( checkBox_Unchecked );
				}
			}
		}

		private void checkBox_Unchecked( object sender, RoutedEventArgs e )
		{
			UpdateTreeCheckState( e.Source as DependencyObject );
		}

		private void checkBox_Checked( object sender, RoutedEventArgs e )
		{
			UpdateTreeCheckState( e.Source as DependencyObject );
		}

		private void UpdateTreeCheckState( DependencyObject c )
		{
			if ( AutoChecked && c != null )
			{
				// Saves and then clears AutoChecked so that check changes caused by this
				// propagation do not re-enter it. The saved value is restored at the end.
				m_autoCheckForBreakChain = AutoChecked;
				AutoChecked = false;

				WelneTro.TreeView.Tree.UiTreeListItem uiTreeItem = null;
				UiTreeNode treeNode = null;

				// Walks up the visual tree from the checkbox to the nearest UiTreeListItem and
				// stops at the first one, whether or not it carries a UiTreeNode.
				while ( ( c = VisualTreeHelper.GetParent( c ) ) != null )
				{
					if ( c is WelneTro.TreeView.Tree.UiTreeListItem )
					{
						uiTreeItem = c as WelneTro.TreeView.Tree.UiTreeListItem;
						treeNode = uiTreeItem.Node as UiTreeNode;
						if ( m_uiTreeView == null && treeNode != null )
						{
							m_uiTreeView = treeNode.TreeView;
						}
						if ( treeNode != null )
						{
							// Propagates the node's current state, which already reflects the
							// click that raised the event.
							UpdateTreeCheckState( treeNode, treeNode.IsChecked );
						}
						break;
					}
				}
				AutoChecked = m_autoCheckForBreakChain;
			}
		}

		private void UpdateTreeCheckState( UiTreeNode treeNode, bool? isChecked )
		{
			// Descendants are updated first, then ancestors, both starting from the clicked node's
			// data node with the same state.
			UpdateTreeChildrenNodeCheckState( treeNode.DataNode, m_uiTreeView, isChecked );
			UpdateTreeParentNodeCheckState( treeNode.DataNode, m_uiTreeView, isChecked );
		}




		/// <summary>
		/// Recomputes the parent from its children. If any child holder in view, other than
		/// treeNode, differs from isChecked, the parent becomes null (mixed); otherwise it takes
		/// isChecked. Either way the result recurses to the next ancestor. Example: checking one of
		/// three children while the other two are unchecked sets the parent to null, and the
		/// grandparent then compares its other children against null.
		/// </summary>
		private void UpdateTreeParentNodeCheckState( UiTreeDataNode treeNode, UiTreeView treeView, bool? isChecked )
		{
			if ( treeNode != null && treeView != null )
			{

				UiTreeDataNode parentNode = treeView.GetProperDataNodeInView( treeNode.ParentNode, true );
				UiTreeDataNode queryNode = null;
				UiTreeDataNode currNode = null;
				UiTreeDataHolder parentHolder;
				UiTreeDataHolder currHolder;
				if ( parentNode != null && treeView.TryGetDataHolder(parentNode, out parentHolder) )
				{
					queryNode = parentNode.FirstChildNode;
					while ( queryNode != null )
					{

						// A child derived from UiProjectFile is compared through its mapped view
						// node and every following NextNode. Any other class is compared through
						// the mapped node only.
						currNode = treeView.GetProperDataNodeInView( queryNode, false );
						while ( currNode != null )
						{
							if ( treeView.TryGetDataHolder(currNode,out currHolder) && currNode != treeNode )
							{
								if ( currHolder.IsChecked != isChecked || currHolder.IsChecked.HasValue != isChecked.HasValue )
								{
									// One mismatch settles it: the parent becomes mixed, and
									// propagation continues upward from there.
									parentHolder.IsChecked = null;
									UpdateTreeParentNodeCheckState( parentNode, treeView, parentHolder.IsChecked );
									return;
								}
							}

							if ( queryNode.ObjectInfo.ObjectClassId.IsDerivedFrom( UiClassID.UiProjectFile ) )
							{
								currNode = currNode.NextNode;
							}
							else
							{
								currNode = null;
							}
						}
						queryNode = queryNode.NextNode;
					}
					parentHolder.IsChecked = isChecked;
					UpdateTreeParentNodeCheckState( parentNode, treeView, parentHolder.IsChecked );
				}
			}
		}

		/// <summary>
		/// Pushes a definite state to every descendant that has a holder in view. A null state is
		/// never pushed down, so a mixed node leaves its children unchanged. The starting node
		/// itself must have a holder for anything to happen.
		/// </summary>
		private void UpdateTreeChildrenNodeCheckState( UiTreeDataNode treeNode, UiTreeView treeView, bool? isChecked )
		{
			if ( treeNode != null && treeView != null && isChecked != null )
			{
				if ( treeNode != null )
				{
					UiTreeDataHolder holder;
					if ( treeView.TryGetDataHolder(treeNode, out holder) )
					{
						UiTreeDataNode childNode = treeNode.FirstChildNode;
						UiTreeDataNode queryNode = null;
						while ( childNode != null )
						{
							queryNode = treeView.GetProperDataNodeInView( childNode, false );
							while ( queryNode != null )
							{
								if ( treeView.TryGetDataHolder(queryNode, out holder) )
								{
									// Each descendant gets the state and then recurses into its
									// own children with the same value.
									holder.IsChecked = isChecked;
									UpdateTreeChildrenNodeCheckState( queryNode, treeView, holder.IsChecked );
								}

								// Uses the same UiProjectFile rule as the parent walk: for those
								// classes the following NextNode entries are updated too.
								if ( childNode.ObjectInfo.ObjectClassId.IsDerivedFrom( UiClassID.UiProjectFile ) )
								{
									queryNode = queryNode.NextNode;
								}
								else
								{
									queryNode = null;
								}

							}
							childNode = childNode.NextNode;
						}
					}
				}
			}
		}
	}
}
