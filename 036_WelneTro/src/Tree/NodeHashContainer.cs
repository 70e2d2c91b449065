/*
 * An abstract index of a tree's data nodes, queried by top-level server id, server number, class
 * id and object id. It is kept in step with the tree through the NodeAdded and NodeRemoved events.
 * Subclasses supply the storage through AddNode and RemoveNode. The base class calls these for the
 * affected node and for each node its ForEach visits. CreateInstance is the factory and returns a
 * MultiLevelNodeHashContainer.
 */
using System;
using WelneTro.UiObject;

namespace WelneTro.Tree
{
    /// <summary>
    /// 节点HASH容器
    /// </summary>
    internal abstract class NodeHashContainer
    {
        /// <summary>
        /// The tree whose events feed this index; it is set once in the constructor.
        /// </summary>
        protected UiTreeData _tree;

        /// <summary>
        /// 新增节点
        /// </summary>
        /// <param name="node"></param>
        protected abstract void AddNode( UiTreeDataNode node );

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="node"></param>
        public abstract void ModifyNode( int topLevelServerId, UiServerNO serverNO, int classId, int id, UiTreeDataNode node );

        /// <summary>
        /// 删除节点
        /// </summary>
        /// <param name="node"></param>
        protected abstract void RemoveNode( UiTreeDataNode node );

        /// <summary>
        /// 获取节点
        /// </summary>
        /// <returns></returns>
        public abstract UiTreeDataNode GetNode( int topLevelServerID, UiServerNO serverNO, int nClassID, int nID );

        /// <summary>
        /// 获取节点
        /// </summary>
        /// <returns></returns>
        public abstract UiTreeDataNode GetNode( int topLevelServerID, int nClassID, int nID );

        /// <summary>
        /// 获取节点
        /// </summary>
        /// <returns></returns>
        public abstract UiTreeDataNode[] GetNodes( int topLevelServerID, UiServerNO serverNO, int nClassID, int nID );

        /// <summary>
        /// 获取节点
        /// </summary>
        /// <returns></returns>
        public abstract UiTreeDataNode[] GetNodes( int topLevelServerID, int nClassID, int nID );

        public abstract UiTreeDataNode[] GetNodes( int topLevelServerID, UiServerNO serverNO, int nClassID, bool isIncludeSubClass );

        public abstract UiTreeDataNode[] GetNodes( int topLevelServerID, int nClassID, bool isIncludeSubClass );

        public abstract UiTreeDataNode[] GetServerNodes( int topLevelServerID );

        protected NodeHashContainer( UiTreeData tree )
        {
            _tree = tree;
            // Subscribes in the constructor, so only nodes added or removed after construction
            // pass through these handlers.
            _tree.NodeAdded += new EventHandler<AddDataNodeEventArgs>( _tree_NodeAdded );
            _tree.NodeRemoved += new EventHandler<DataNodeRemoveEventArgs>( _tree_NodeRemoved );
        }

        private void _tree_NodeAdded( object sender, AddDataNodeEventArgs e )
        {
            // The added node is indexed before the nodes reached by its ForEach.
            AddNode( e.DataNode );
            e.DataNode.ForEach( m =>
            {
                AddNode( m );
            } );
        }

        private void _tree_NodeRemoved( object sender, DataNodeRemoveEventArgs e )
        {
            // Removal runs in the other order: the nodes reached by ForEach go first, then the
            // node itself.
            e.DataNode.ForEach( m =>
            {
                RemoveNode( m );
            } );
            RemoveNode( e.DataNode );
        }

        public static NodeHashContainer CreateInstance( UiTreeData tree )
        {
            return new MultiLevelNodeHashContainer( tree );
        }
    }
}
