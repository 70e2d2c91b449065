/*
 * Wraps a UiTreeDataHolder as a list node for the tree view and exposes the holder, its data node
 * and its check state through properties that tolerate a missing holder. When Data is not a
 * holder, the node has no data node, reads as unchecked and ignores check writes.
 */
using WelneTro.TreeView.Tree;

namespace WelneTro.Tree
{
    /// <summary>
    /// 显示一个树数据节点的视图节点, Data 为其 UiTreeDataHolder
    /// </summary>
    public class TreeDataViewNode : UiTreeListNode
    {
        internal TreeDataViewNode(UiTreeDataHolder data)
            : base(data)
        {
        }

        public UiTreeDataHolder DataHolder
        {
            get { return Data as UiTreeDataHolder; }
        }

        public UiTreeDataNode DataNode
        {
            get { return DataHolder != null ? DataHolder.Data : null; }
        }

        public bool? IsChecked
        {
            // With no holder this returns false rather than null, so the node shows as unchecked
            // and not as indeterminate.
            get { return DataHolder != null ? DataHolder.IsChecked : false; }
            set
            {
                if (DataHolder != null)
                {
                    DataHolder.IsChecked = value;
                }
            }
        }

        public override string ToString()
        {
            return DataNode != null ? DataNode.DisplayText : base.ToString();
        }
    }
}
