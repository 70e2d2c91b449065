using System;

using WelneTro.Tree;
using WelneTro.Common;

namespace WelneTro.Services
{
    /// <summary>
    /// Provides data for a tree data node icon changed event.
    /// </summary>
    public class TreeDataNodeIconChangedEventArgs : EventArgs
    {
        #region private fields
        private UiTreeDataNode _dataNode;
        private Category _category;
        private UiNameObjectStatusIndex _nameObjectStatusIndex;
        #endregion
        
        #region public properties
        /// <summary>
        /// Gets the data node.
        /// </summary>
        public UiTreeDataNode DataNode
        {
            get { return _dataNode; }
            // The setter is private and only the constructor calls it, so all handlers of one
            // event see the same node reference.
            private set { _dataNode = value; }
        }
        
        /// <summary>
        /// Gets the category, such as a device model, etc.
        /// </summary>
        public Category Category
        {
            get { return _category; }
            private set { _category = value; }
        }
        
        /// <summary>
        /// Gets the name object status index that specifies which image to display.
        /// </summary>
        public UiNameObjectStatusIndex NameObjectStatusIndex
        {
            get { return _nameObjectStatusIndex; }
            // The index is fixed at construction, so a handler cannot change which image the other
            // handlers see.
            private set { _nameObjectStatusIndex = value; }
        }
        #endregion

        #region constructor
        /// <summary>
        /// Initializes a new instance of WelneTro.Services.TreeDataNodeIconChangedEventArgs class.
        /// </summary>
        /// <param name="treeDataNode">The data node.</param>
        /// <param name="category">The category, such as a device model, etc.</param>
        /// <param name="nameObjectStatusIndex">The name object status index.</param>
        public TreeDataNodeIconChangedEventArgs(UiTreeDataNode treeDataNode, Category category, UiNameObjectStatusIndex nameObjectStatusIndex)
        {
            // No argument is checked, so a null node or category reaches every handler as given,
            // and handlers must allow for it.
            DataNode = treeDataNode;
            Category = category;
            NameObjectStatusIndex = nameObjectStatusIndex;
		}
        #endregion
    }
}
