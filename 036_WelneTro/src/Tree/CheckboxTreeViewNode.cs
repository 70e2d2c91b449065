/*
 * Node type for the checkbox tree. Its one method hands a check-state change for this node's data
 * node to the owning tree view's CheckNodeInChainEffect.
 */
using WelneTro.UiObject;
using WelneTro.Utility;
using System.Windows;
using WelneTro.WindowsAPI;

namespace WelneTro.Tree
{
	/// <summary>
	/// 多选框树控件的节点
	/// </summary>
	public class CheckboxTreeViewNode : TreeDataViewNode
	{
		internal CheckboxTreeViewNode( UiTreeDataHolder data )
			: base( data )
		{
		}

		/// <summary>
		/// 自动选择所有属于以此节点为上级的Node
		/// </summary>
		/// <param name="isChecked"></param>
		public void CheckNodeInChainEffect( bool? isChecked )
		{
			// The cast succeeds only when this node is a UiTreeNode. Otherwise, or when there is
			// no data node or tree view, the call does nothing.
			UiTreeNode node = this as UiTreeNode;
			if ( node != null && node.DataNode != null )
			{
				UiTreeView treeView = node.TreeView;
				if ( treeView != null )
				{
					treeView.CheckNodeInChainEffect( node.DataNode, isChecked );
				}
			}
		}

	}
}
