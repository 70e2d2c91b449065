/*
 * Represents a server in the tree; server nodes can nest, and a node is top-level when nothing
 * above it resolves to a server node. TopLevelServerNodeID and TopLevelServerNode walk up through
 * HigherLevelServerNode recursively until a top-level node answers. A virtual node below the top
 * borrows the top node's UiServer instead of its own. Setting UiServer on a top-level node that
 * belongs to a tree copies the server's id and ServerNO into ObjectInfo and reports the change
 * through Tree.ModifyNode. The node also carries an untyped communication object, which can be
 * read back raw or cast to a given type.
 */
using WelneTro.UiObject;

namespace WelneTro.Tree
{
    public class UiTreeServerDataNode : UiTreeDataNode
    {
        #region Fields (3)

        /// <summary>
        /// Read back either raw through Communication or cast through GetCommunication&lt;T&gt;,
        /// which yields null when the stored object is not a T.
        /// </summary>
        private object m_communcation;

        /// <summary>
        /// 顶级服务器节点ID
        /// </summary>
        private int m_topLevelServerNodeID;

        private UiServer m_uiServer = null;

        #endregion Fields

        /// <summary>
        /// topServerNodeID is returned by TopLevelServerNodeID only while this node has no server
        /// node above it. Assigning through the UiServer property runs its setter, which only
        /// stores the value if Tree is still null at this point.
        /// </summary>
        public UiTreeServerDataNode(int topServerNodeID, UiServer uiServer, bool isVirtual = false)
            : base(uiServer)
        {
            m_topLevelServerNodeID = topServerNodeID;
            UiServer = uiServer;
            IsVirtual = isVirtual;
        }

        /// <summary>
        /// Passes -1 as the top-level server node ID.
        /// </summary>
        public UiTreeServerDataNode(UiServer uiServer, bool isVirtual = false)
            :this(-1, uiServer, isVirtual)
        {

        }

        /// <summary>
        /// Uses the default class id; m_uiServer stays null here, so ServerNO returns
        /// UiServerNO.Empty until UiServer is assigned.
        /// </summary>
        public UiTreeServerDataNode(string fullName, int id, bool isVirtual = false)
            : base(default(UiClassID), fullName, id)
        {
            IsVirtual = isVirtual;
        }

        #region Properties (10)

        public override int TopLevelServerNodeID
        {
            get
            {
                if (IsTopLevelServerNode)
                {
                    return m_topLevelServerNodeID;
                }
                // Recurses up one server level per call. For example, a server under a server
                // under the root returns the outer server's stored ID.
                return this.HigherLevelServerNode.TopLevelServerNodeID;
            }
        }

        public bool IsTopLevelServerNode
        {
            get
            {
                // When the parent is itself a server node, its ServerNode override returns that
                // parent, so a server directly under another server is never top-level.
                return this.HigherLevelServerNode == null;
            }
        }

        /// <summary>
        /// 顶级ServerNode
        /// </summary>
        public override UiTreeServerDataNode TopLevelServerNode
        {
            get
            {
                if (this.IsTopLevelServerNode)
                {
                    return this;
                }
                return this.HigherLevelServerNode.TopLevelServerNode;
            }
        }

        /// <summary>
        /// 上层节点
        /// </summary>
        public UiTreeServerDataNode HigherLevelServerNode
        {
            get
            {
                if (this.ParentNode != null)
                {
                    return this.ParentNode.ServerNode;
                }
                return null;
            }
        }

        public override UiTreeServerDataNode ServerNode
        {
            get
            {
                return this;
            }
        }

        public override int OrderWeighing
        {
            get
            {
                return 1;
            }
        }

        public override UiServerNO ServerNO
        {
            get
            {
                if (m_uiServer == null)
                {
                    return UiServerNO.Empty;
                }
                return m_uiServer.ServerNO;
            }
        }

        public UiServer UiServer
        {
            get
            {
                // A virtual node below the top level reports the top-level node's server. A
                // virtual top-level node, or any non-virtual node, returns its own field.
                if (this.IsVirtual && this.TopLevelServerNode != null && this.TopLevelServerNode != this)
                {
                    return this.TopLevelServerNode.UiServer;
                }
                return m_uiServer;
            }
            set
            {
                m_uiServer = value;
                // Only a top-level node inside a tree re-keys itself. The old ServerNO and id are
                // captured before ObjectInfo is overwritten, so ModifyNode receives both the
                // previous values and the updated node.
                if (this.Tree != null && this.IsTopLevelServerNode)
                {
                    var oldServerNO = ObjectInfo.ServerNO;
                    var oldID = ObjectInfo.Id;
                    if (m_uiServer != null)
                    {
                        ObjectInfo.SetID(m_uiServer.Id);
                        ObjectInfo.ServerNO = m_uiServer.ServerNO;
                    }
                    else
                    {
                        // Clearing the server sets the id to -1 and ServerNO to Empty.
                        ObjectInfo.SetID(-1);
                        ObjectInfo.ServerNO = UiServerNO.Empty;
                    }
                    this.Tree.ModifyNode(this.TopLevelServerNodeID, oldServerNO, (int)ObjectInfo.ObjectClassId, oldID, this);
                }
            }
        }

        public bool IsDataLoadedCompleted
        {
            get;
            set;
        }

        public string Address { get; set; }
        #endregion Properties

        #region Method (1)

        public object Communication
        {
            get { return m_communcation; }
            set { m_communcation = value; }
        }

        internal T GetCommunication<T>() where T : class
        {
            return m_communcation as T;
        }

        #endregion

        public override string ToString()
        {
            return Address;
        }

    }
}
