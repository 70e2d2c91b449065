/*
 * Extension helpers for tree nodes. One finds a communicator of a requested type by climbing from
 * a data node's server node through each higher-level server. The other tests class-id inheritance
 * by delegating to UiNameObject.
 */
namespace WelneTro.Tree
{
    public static class UiTreeNodeHelper
    {
        /// <summary>
        /// 节点所属服务器的通讯 (从最近的服务器节点向上找第一个 T 类型的通讯)
        /// </summary>
        public static T GetMainCommunicator<T>(this UiTreeDataNode dataNode) where T : class
        {
            // A null data node, or one with no server node, gives null without any search.
            UiTreeServerDataNode serverNode = dataNode != null ? dataNode.ServerNode : null;
            while (serverNode != null)
            {
                T communication = serverNode.GetCommunication<T>();
                if (communication != null)
                {
                    return communication;
                }
                // For example, a node under a sub-server that has no T communication falls through
                // to the parent server's; the loop ends once HigherLevelServerNode is null.
                serverNode = serverNode.HigherLevelServerNode;
            }
            return null;
        }

        public static T GetMainCommunicator<T>(this TreeDataViewNode viewNode) where T : class
        {
            return viewNode != null ? GetMainCommunicator<T>(viewNode.DataNode) : null;
        }
    }
}

namespace WelneTro.Tree
{
    using WelneTro.UiObject;

    internal static class UiClassIDHelper
    {
        /// <summary>
        /// classId 是否为 parent 或其子类型
        /// </summary>
        public static bool IsDerivedFrom(this UiClassID classId, UiClassID parent)
        {
            return UiNameObject.IsDerivedFrom(classId, parent);
        }
    }
}
