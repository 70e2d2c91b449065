/*
 * A tree view node built on a data holder. It adds typed navigation over its Nodes collection
 * (first and last child, and siblings found by index in the parent), depth-first traversal and
 * search, and checks of whether its control lies in the visible area. ForEach and Find visit
 * children in pre-order: a node, then its whole subtree, then its next sibling.
 */
using System;
using WelneTro.TreeView.Tree;

namespace WelneTro.Tree
{
    using System;
    using System.Windows;
    using System.Windows.Media;

    public class UiTreeNode : CheckboxTreeViewNode
	{
        public UiTreeView TreeView
		{
			get
			{
				return (UiTreeView)base.TreeListView;
			}
		}

		public UiTreeNode Parent
		{
			get
			{
				return (UiTreeNode)base.ParentListNode;
			}
		}

		public UiTreeNode FirstChildNode
		{
			get
			{
				UiTreeNode rNode = null;
				int nCount = Nodes.Count;
				if ( nCount > 0 )
				{
					rNode = Nodes[0] as UiTreeNode;
				}
				return rNode;
			}
		}

		public UiTreeNode LastChildNode
		{
			get
			{
				UiTreeNode rNode = null;
				int nCount = Nodes.Count;
				if ( nCount > 0 )
				{
					rNode = Nodes[nCount - 1] as UiTreeNode;
				}
				return rNode;
			}
		}

		public UiTreeNode NextSiblingNode
		{
			get
			{
				int nIndex = 0;
				UiTreeNode rNode = null;

				// A node without a parent has no siblings. The last child gets null because the
				// index must leave room for one more.
				if ( Parent != null )
				{
					nIndex = Parent.Nodes.IndexOf( this );
					if ( nIndex >= 0 && nIndex < Parent.Nodes.Count - 1 )
					{
						rNode = Parent.Nodes[nIndex + 1] as UiTreeNode;
					}
				}

				return rNode;
			}
		}

		public UiTreeNode PreviousSiblingNode
		{
			get
			{
				int nIndex = 0;
				UiTreeNode rNode = null;
				if ( Parent != null )
				{
					nIndex = Parent.Nodes.IndexOf( this );
					if ( nIndex > 0 && nIndex < Parent.Nodes.Count )
					{
						rNode = Parent.Nodes[nIndex - 1] as UiTreeNode;
					}
				}
				return rNode;
			}
		}

		/// <summary>
		/// Wraps the data node in a holder with no tree view, so that holder reports no check
		/// changes.
		/// </summary>
		public UiTreeNode( UiTreeDataNode dataNode )
			: this( new UiTreeDataHolder(dataNode,null) )
		{
		}

		internal UiTreeNode( UiTreeDataHolder dataHolder )
			: base( dataHolder )
		{
		}

		/// <summary>
		/// Visits every descendant in pre-order, but not this node itself.
		/// </summary>
		public void ForEach( Action<UiTreeNode> action )
		{
			UiTreeNode tmp = FirstChildNode;
			while ( tmp != null )
			{
				action( tmp );

				if ( tmp.FirstChildNode != null )
				{
					tmp.ForEach( action );
				}

				tmp = tmp.NextSiblingNode;
			}
		}

		/// <summary>
		/// Returns the first pre-order descendant matching func, or null. This node itself is not
		/// tested.
		/// </summary>
		public UiTreeNode Find( Func<UiTreeNode, bool> func )
		{
			UiTreeNode tmp = FirstChildNode;
			while ( tmp != null )
			{
				bool isSame = func( tmp );
				if ( isSame )
				{
					return tmp;
				}

				if ( tmp.FirstChildNode != null )
				{
					UiTreeNode result = tmp.Find( func );
					if ( result != null )
					{
						return result;
					}
				}


				tmp = tmp.NextSiblingNode;
			}
			return null;
		}

		/// <summary>
		/// 查找startNode后面的节点，startNode自己不参与查找
		/// </summary>
		/// <param name="startNode"></param>
		/// <param name="func"></param>
		/// <returns></returns>
		public UiTreeNode Find( UiTreeNode startNode, Func<UiTreeNode, bool> func )
		{
			// With no startNode, matching begins at once, so this behaves like Find(func).
			bool isOverStartNode = startNode == null;
			return FindEx( startNode, func, ref isOverStartNode );
		}

		/// <summary>
		/// isOverStartNode is shared by ref across the whole recursion. Nodes before startNode in
		/// pre-order are skipped, startNode itself is passed over, and the first match after it is
		/// returned. Example: children A (with child A1) and B, with startNode A1: A is skipped, A1
		/// sets the flag, then B is tested.
		/// </summary>
		private UiTreeNode FindEx( UiTreeNode startNode, Func<UiTreeNode, bool> func, ref bool isOverStartNode )
		{
			UiTreeNode tmp = FirstChildNode;
			while ( tmp != null )
			{
				bool isSame = false;
				if ( isOverStartNode )
				{
					isSame = func( tmp );
				}
				else if ( tmp == startNode )
				{
					isOverStartNode = true;
				}

				if ( isSame )
				{
					return tmp;
				}

				if ( tmp.FirstChildNode != null )
				{
					UiTreeNode result = tmp.FindEx( startNode, func, ref isOverStartNode );
					if ( result != null )
					{
						return result;
					}
				}
				tmp = tmp.NextSiblingNode;
			}
			return null;
		}

		/// <summary>
		/// 第一个节点是否显示在视区
		/// </summary>
		public bool IsFirstNodeInView
		{
			get
			{
				bool isFirstNodeInView = false; //不在视窗显示

				if ( Control != null && TreeView != null )
				{
					// Compares the control's offset within its visual parent with its own height.
					// For a control 20 high, an offset of 15 counts as in view and 25 does not.
					Vector offsetVect = VisualTreeHelper.GetOffset( this.Control );
					Size nodeActualSize = this.Control.RenderSize;
					isFirstNodeInView = ( offsetVect.Y < nodeActualSize.Height ); //无滚动条（Y为-Height） || 在视窗显示
				}

				return isFirstNodeInView;
			}
		}

		/// <summary>
		/// 最后一个节点是否显示在视区
		/// </summary>
		public bool IsLastNodeInView
		{
			get
			{
				bool isLastNodeInView = false; //不在视窗显示

				if ( Control != null && TreeView != null )
				{
					UiTreeView uiTreeview = TreeView;

					Vector offsetVect = VisualTreeHelper.GetOffset( this.Control );
					Size nodeActualSize = this.Control.RenderSize;

					// The node counts as in view when its bottom edge (offset plus height) reaches
					// within 10 units of the tree view's rendered height. Example: in a view 300
					// high, a node 20 high at offset 275 gives 295 ≥ 290, which is true.
					isLastNodeInView = ( offsetVect.Y + nodeActualSize.Height >= uiTreeview.RenderSize.Height - 10 ); //无滚动条（Y为-Height） || 在视窗显示

				}

				return isLastNodeInView;
			}
		}
    }
}
