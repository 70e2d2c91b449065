using System;

namespace WelneTro.Tree
{
    /// <summary>
    /// 树的数据节点发生改变的事件参数
    /// </summary>
    public class DataNodeEventArgs : EventArgs
    {
        /// <summary>
        /// 相关的树的数据节点。
        /// </summary>
        public UiTreeDataNode DataNode
        {
            // Set only by the constructor, so handlers cannot replace the node.
            get;
            private set;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="dataNode">相关的树的数据节点</param>
        public DataNodeEventArgs(UiTreeDataNode dataNode)
        {
            DataNode = dataNode;
        }
    }
    /// <summary>
    /// 增加树的数据节点时，引起发生的事件参数
    /// </summary>
    public class AddDataNodeEventArgs : DataNodeEventArgs
    {

        /// <summary>
        /// 相关的树的根数据节点。
        /// </summary>
        public UiTreeDataNode ParentNode
        {
            // This setter is public, unlike the other event arguments here, so the parent node can
            // be filled in after construction.
            get;
            set;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="dataNode">相关的树的数据节点</param>
        public AddDataNodeEventArgs(UiTreeDataNode dataNode)
            : base(dataNode)
        {
        }
    }

    /// <summary>
    /// 子树的数据节点发生改变时发生的事件参数
    /// </summary>
    public class ParentDataNodeEventArgs : DataNodeEventArgs
    {
        /// <summary>
        /// 相关的树的根数据节点。
        /// </summary>
        public UiTreeDataNode ParentNode
        {
            get;
            private set;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public ParentDataNodeEventArgs(UiTreeDataNode dataNode, UiTreeDataNode parentNode)
            : base(dataNode)
        {
            // Fixed at construction, like DataNode.
            ParentNode = parentNode;
        }
    }

    /// <summary>
    /// 树的数据节点被清除时，引起发生的事件参数
    /// </summary>
    public class DataNodeRemoveEventArgs : EventArgs
    {
        /// <summary>
        /// 相关的树的根数据节点。
        /// </summary>
        public UiTreeDataNode ParentDataNode
        {
            get;
            private set;
        }

        /// <summary>
        /// 相关的树的数据节点。
        /// </summary>
        public UiTreeDataNode DataNode
        {
            get;
            private set;
        }

        /// <summary>
        /// 是否是树的源头           
        /// </summary>
        public bool IsSource
        {
            get;
            private set;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="parentDataNode">相关的父树的数据节点</param>
        /// <param name="dataNode">相关的树的数据节点</param>
        /// <param name="isSource">是否是树的源头</param>
        public DataNodeRemoveEventArgs(UiTreeDataNode parentDataNode, UiTreeDataNode dataNode, bool isSource)
        {
            // All three values are fixed at construction and cannot be changed by handlers.
            ParentDataNode = parentDataNode;
            DataNode = dataNode;
            IsSource = isSource;
        }
    }

    /// <summary>
    /// 数据服务器节点发生改变时，发生的事件参数
    /// </summary>
    public class ServerNodeEventArgs : EventArgs
    {
        /// <summary>
        /// 相关的楼群节点
        /// </summary>
        public UiTreeServerDataNode ServerDataNode
        {
            get;
            private set;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="serverDataNode">服务器节点的数据节点</param>
        public ServerNodeEventArgs(UiTreeServerDataNode serverDataNode)
        {
            // Set only by the constructor.
            ServerDataNode = serverDataNode;
        }
    }

}
