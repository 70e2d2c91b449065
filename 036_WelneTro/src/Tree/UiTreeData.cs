/*
 * Keeps an in-memory tree of data nodes under one workstation root and gives lookups, linking,
 * unlinking and change events for it. New children are linked into parent and sibling pointers by
 * AddNodeChildLast and detached by RemoveNode. Both keep two per-server indexes of device and area
 * nodes in step with the links. Lookups by server, class and id go to a shared NodeHashContainer
 * built with this tree. The load events track a loading flag and reset the immediate-download
 * list. Changes to NodeScale are debounced through a dispatcher timer before NodeScaleChanged is
 * raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UiAccess;
using WelneTro.UiObject;
using System.Windows.Threading;

namespace WelneTro.Tree
{
    public class UiTreeData : DependencyObject
    {

        /// <summary>
        /// Level-0 ancestor of every attached node; RemoveNode only acts on nodes whose level-0
        /// ancestor is this instance.
        /// </summary>
        public UiTreeRootDataNode RootNode { get; private set; }
        /// <summary>
        /// Hash index used by every GetNode/GetNodes overload, GetServerNode and ModifyNode;
        /// created bound to this tree in the constructor.
        /// </summary>
        NodeHashContainer m_nodeHashContainer;
        /// <summary>
        /// 路径分隔符
        /// </summary>
        public string PathSeparator { get; set; }

        /// <summary>
        /// Top-level server node id, then device object id, then every tree node showing that
        /// device, since one object can appear at several places. Filled by AddNodeChildLast and
        /// pruned by RemoveNode.
        /// </summary>
        Dictionary<int, Dictionary<int, List<UiTreeDataNode>>> m_deviceDataNodes;

        /// <summary>
        /// Same layout as the device index, but for objects derived from UiArea; read by
        /// GetAreaNode.
        /// </summary>
        Dictionary<int, Dictionary<int, List<UiTreeDataNode>>> m_AreaDataNodes;
        public event EventHandler<AddDataNodeEventArgs> NodeAdded;
        /// <summary>
        /// Calls each subscriber separately from the invocation list, so a handler that throws is
        /// logged with its method info and the remaining handlers still run.
        /// </summary>
        protected virtual void OnNodeAdded(AddDataNodeEventArgs e)
        {
            if (NodeAdded != null)
            {
                EventHandler<AddDataNodeEventArgs> eh;
                foreach (var d in NodeAdded.GetInvocationList())
                {
                    eh = (EventHandler<AddDataNodeEventArgs>)d;
                    try
                    {
                        eh(this, e);
                    }
                    catch (Exception)
                    {
                        TestHelper.OutputErrorMsg(string.Format("触发节点添加事件出错: 方法信息{0} ", eh.Method), true);
                    }
                }

            }

        }

        public event EventHandler<DataNodeRemoveEventArgs> NodeRemoved;
        /// <summary>
        /// Unlike OnNodeAdded, this invokes the multicast delegate directly, so an exception from
        /// one handler stops later handlers and reaches RemoveNode's caller.
        /// </summary>
        protected virtual void OnNodeRemoved(DataNodeRemoveEventArgs e)
        {
            if (NodeRemoved != null)
            {
                NodeRemoved(this, e);
            }
        }

        public event EventHandler<DataNodeEventArgs> NodeChanged;
        public virtual void OnNodeChanged(DataNodeEventArgs e)
        {
            if (NodeChanged != null)
            {
                NodeChanged(this, e);
            }
        }
        public event EventHandler<DataNodeEventArgs> NodeStateChanged;
        public virtual void OnNodeStateChanged(DataNodeEventArgs e)
        {
            if (NodeStateChanged != null)
            {
                NodeStateChanged(this, e);
            }
        }

        public event EventHandler<EventArgs> BeginBatchEdit;
        public virtual void OnBeginBatchEdit()
        {
            if (BeginBatchEdit != null)
            {
                BeginBatchEdit(this, EventArgs.Empty);
            }
        }

        public event EventHandler<EventArgs> EndBatchEdit;
        public virtual void OnEndBatchEdit()
        {
            if (EndBatchEdit != null)
            {
                EndBatchEdit(this, EventArgs.Empty);
            }
        }

        public event EventHandler<ServerNodeEventArgs> BeginLoadData;
        public virtual void OnBeginLoadData(ServerNodeEventArgs e)
        {
            if (BeginLoadData != null)
            {
                BeginLoadData(this, e);
            }
        }

        public event EventHandler<ServerNodeEventArgs> EndLoadData;
        public virtual void OnEndLoadData(ServerNodeEventArgs e)
        {
            if (EndLoadData != null)
            {
                EndLoadData(this, e);
            }
        }
        
        /// <summary>
        /// Nodes queued for immediate download during a load; emptied at each BeginLoadData and
        /// guarded by a lock in AppendImmediateDownLoadNode.
        /// </summary>
        public List<UiTreeDataNode> ImmediateDownLoadNodeList { get; private set; }

        public UiTreeData(string workStationName)
        {
            this.RootNode = new UiTreeRootDataNode(workStationName) { Tree = this };

            this.PathSeparator = "/";

            this.m_nodeHashContainer = NodeHashContainer.CreateInstance(this);
            this.m_deviceDataNodes = new Dictionary<int, Dictionary<int, List<UiTreeDataNode>>>();
            this.m_AreaDataNodes = new Dictionary<int, Dictionary<int, List<UiTreeDataNode>>>();

            this.ImmediateDownLoadNodeList = new List<UiTreeDataNode>();

            // These handlers are subscribed before any outside code can subscribe, so they run
            // first when either load event is raised; outside handlers of BeginLoadData therefore
            // see an empty list and IsLoadingData true.
            this.BeginLoadData += this.UiTreeData_BeginLoadData;
            this.EndLoadData += this.UiTreeData_EndLoadData;
        }

        void UiTreeData_EndLoadData(object sender, ServerNodeEventArgs e)
        {
            this.IsLoadingData = false;
        }

        void UiTreeData_BeginLoadData(object sender, ServerNodeEventArgs e)
        {
            this.ImmediateDownLoadNodeList.Clear();
            this.IsLoadingData = true;
        }

        /// <summary>
        /// True between BeginLoadData and EndLoadData; set only by the two handlers wired in the
        /// constructor.
        /// </summary>
        public bool IsLoadingData { get; private set; }

    
        /// <summary>
        /// Last whole-number scale seen by the NodeScale callback; starting at -1 means the first
        /// change always counts, e.g. setting 16.4 gives 16, which differs from -1.
        /// </summary>
        int m_nodeScale = -1;
        /// <summary>
        /// Fires once, 100 ms after the last qualifying scale change; stops the timer, raises
        /// NodeScaleChanged and drops the timer reference so the next change builds a fresh one.
        /// </summary>
        private void m_dispatcherTimer_Tick(object sender, EventArgs e)
        {
            m_dispatcherTimer.Stop();
            this.OnNodeScaleChanged(new EventArgs());
            m_dispatcherTimer = null;
        }


        public event EventHandler<EventArgs> NodeScaleChanged;
        private void OnNodeScaleChanged(EventArgs e)
        {
            if (NodeScaleChanged != null)
            {
                NodeScaleChanged(this, e);
            }
        }
        /// <summary>
        /// Pending debounce timer, or null when no scale change is waiting.
        /// </summary>
        DispatcherTimer m_dispatcherTimer = null;

        /// <summary>
        /// 加载过程中添加立即下载节点
        /// </summary>
        /// <param name="treeDataNode"></param>
        public void AppendImmediateDownLoadNode(UiTreeDataNode treeDataNode)
        {
            // A null node is ignored; the lock and the Contains check make repeated calls with the
            // same node add it only once.
            if (treeDataNode != null && this.ImmediateDownLoadNodeList != null)
            {
                lock (this.ImmediateDownLoadNodeList)
                {
                    if (!this.ImmediateDownLoadNodeList.Contains(treeDataNode))
                    {
                        this.ImmediateDownLoadNodeList.Add(treeDataNode);
                    }
                }
            }
        }

        /// <summary>
        /// Links newNode as the last child of parentNode, indexes it when it is a device or area
        /// displayer, then raises NodeAdded; every failure is logged and swallowed rather than
        /// thrown.
        /// </summary>
        public void AddNodeChildLast(UiTreeDataNode parentNode, UiTreeDataNode newNode)
        {
            try
            {
                // A dead or missing parent, a missing node, the parent itself, or a node logically
                // equal to the parent leaves the tree unchanged.
                if (parentNode == null || parentNode.IsAlive == false)
                {
                    return;
                }
                if (newNode == null)
                {
                    return;
                }
                if (parentNode == newNode)
                {
                    return;
                }
                if (parentNode.LogicallyEquals(newNode))
                {
                    return;
                }
                // Duplicate guard: if the parent already has a child for the same server, class id
                // and object id, the call returns without linking anything.
                if (newNode.ObjectInfo != null && parentNode.ServerNode != null)
                {
                    // The lookup goes through the parent's own Tree, keyed by the parent's
                    // top-level server id.
                    var oldses = parentNode.Tree.GetNodes(parentNode.TopLevelServerNodeID, newNode.ObjectInfo.ObjectClassId, newNode.ObjectInfo.Id);
                    if (oldses != null)
                    {
                        foreach (var no in oldses)
                        {
                            if (no.ParentNode == parentNode)
                            {
                                return;
                            }
                        }
                    }
                }

                // Appends to the sibling chain, e.g. with children A and B, the new node C gets
                // PrevNode B, B.NextNode becomes C and LastChildNode becomes C; FirstChildNode is
                // only set when the parent had no children.
                newNode.ParentNode = parentNode;

                newNode.PrevNode = parentNode.LastChildNode;
                if (parentNode.LastChildNode != null)
                {
                    parentNode.LastChildNode.NextNode = newNode;
                }
                parentNode.LastChildNode = newNode;
                if (parentNode.FirstChildNode == null)
                {
                    parentNode.FirstChildNode = newNode;
                }
                // Depth is always one more than the parent's, so a child of the root (level 0)
                // gets level 1.
                newNode.Level = parentNode.Level + 1;
                newNode.Tree = this;
              
                {
                    {
                        // Only name-object displayers are indexed; the device check runs first, so
                        // a class derived from both Device and UiArea lands only in the device
                        // index.
                        if (newNode.ObjectInfo != null && newNode.ObjectInfo.IsNameObjectDisplayer)
                        {

                            if (newNode.ObjectInfo == null)
                            {
                                return;
                            }
                            if (newNode.ObjectInfo != null && UiNameObject.IsDerivedFrom(newNode.ObjectInfo.ObjectClassId, UiClassID.Device))
                            {
                                Dictionary<int, List<UiTreeDataNode>> devicedic = null;
                                List<UiTreeDataNode> devicelist = null;
                                // Creates the per-server dictionary and per-object list on first
                                // use, then appends; the same node object is not checked for
                                // duplicates here.
                                if (m_deviceDataNodes.TryGetValue(newNode.TopLevelServerNodeID, out devicedic) == false)
                                {
                                    devicedic = new Dictionary<int, List<UiTreeDataNode>>();
                                    m_deviceDataNodes.Add(newNode.TopLevelServerNodeID, devicedic);
                                }
                                if (devicedic.TryGetValue(newNode.ObjectInfo.Id, out devicelist) == false)
                                {
                                    devicelist = new List<UiTreeDataNode>();
                                    devicedic.Add(newNode.ObjectInfo.Id, devicelist);
                                }
                                if(devicelist !=null)
                                devicelist.Add(newNode);
                            }
                            else if (newNode.ObjectInfo != null && UiNameObject.IsDerivedFrom(newNode.ObjectInfo.ObjectClassId, UiClassID.UiArea))
                            {
                                List<UiTreeDataNode> list = null; ;
                                Dictionary<int, List<UiTreeDataNode>> dic;
                                if (this.m_AreaDataNodes.TryGetValue(newNode.TopLevelServerNodeID, out dic) == false)
                                {
                                    dic = new Dictionary<int, List<UiTreeDataNode>>();
                                    this.m_AreaDataNodes.Add(newNode.TopLevelServerNodeID, dic);
                                }
                                if (dic.TryGetValue(newNode.ObjectInfo.Id, out list) == false)
                                {
                                    list = new List<UiTreeDataNode>();
                                    dic.Add(newNode.ObjectInfo.Id, list);
                                }
                                if (list != null)
                                    list.Add(newNode);
                            }
                        }

                        try
                        {
                            // NodeAdded is raised after linking and indexing, so handlers can
                            // already walk the new node's parent and siblings and find it through
                            // GetDeviceNode or GetAreaNode.
                            OnNodeAdded(new AddDataNodeEventArgs(newNode) { ParentNode = parentNode });
                        }
                        catch (Exception ex)
                        {
                            TestHelper.OutputErrorMsg(string.Format("触发节点添加事件出错:原因{0} ", ex.Message), true);
                        }


                    }
                }

            }
            catch (Exception ex)
            {

                TestHelper.OutputErrorMsg(string.Format("添加树节点出错:原因{0} ", ex.Message), true);
            }


        }


        /// <summary>
        /// 内部节点移除
        /// 外部调用请用 UiTreeDataNode.Remove()
        /// </summary>
        /// <param name="isSource">是否删除源节点</param>
        internal void RemoveNode(UiTreeDataNode node, bool isSource = true)
        {
            if (node == null)
            {
                return;
            }

            // Only nodes still attached to this tree, whose level-0 ancestor is this RootNode, are
            // handled; anything else is silently ignored.
            if (node.Tree != null && node.GetLevelParentNode(0) == this.RootNode)
            {
                // Kept so the removal event can report the parent after the node's own link is
                // cleared.
                var oldParentNode = node.ParentNode;
                // Moves the parent's first and last child pointers past the node, e.g. removing
                // the only child sets both to null.
                if (node.ParentNode.FirstChildNode == node)
                {
                    node.ParentNode.FirstChildNode = node.NextNode;
                }
                if (node.ParentNode.LastChildNode == node)
                {
                    node.ParentNode.LastChildNode = node.PrevNode;
                }

                // Joins the neighbours to each other, e.g. removing B from A-B-C leaves A.NextNode
                // C and C.PrevNode A.
                if (node.PrevNode != null)
                {
                    node.PrevNode.NextNode = node.NextNode;
                }

                if (node.NextNode != null)
                {
                    node.NextNode.PrevNode = node.PrevNode;
                }
                // Both indexes are searched whatever the node's class; a node present in neither
                // is left as is. Emptied lists stay in the dictionaries.
                int serverId = node.TopLevelServerNodeID;
                Dictionary<int, List<UiTreeDataNode>> dic = null;
                List<UiTreeDataNode> list =null;
                if (this.m_deviceDataNodes != null && this.m_deviceDataNodes.TryGetValue(serverId, out dic))
                {
                    if (node.ObjectInfo != null && dic.TryGetValue(node.ObjectInfo.Id, out list))
                    {
                        if (list.Contains(node))
                        {
                            list.Remove(node);
                        }
                    }
                }
                Dictionary<int, List<UiTreeDataNode>> dic2 = null;
                List<UiTreeDataNode> list2 = null;
                if (this.m_AreaDataNodes != null && this.m_AreaDataNodes.TryGetValue(serverId, out dic2))
                {
                    if (node.ObjectInfo != null && dic2.TryGetValue(node.ObjectInfo.Id, out list2))
                    {
                        if (list2.Contains(node))
                        {
                            list2.Remove(node);
                        }
                    }
                }
                // Raised before the links are cleared, so handlers still see the node's Tree and
                // sibling pointers as they were.
                OnNodeRemoved(new DataNodeRemoveEventArgs(oldParentNode, node, isSource));

                //清除数据
                node.ParentNode = null;
                node.PrevNode = null;
                node.NextNode = null;
                node.Tree = null;
            }
        }
        
      
        public UiTreeServerDataNode GetServerNodeByCommunication(object communication)
        {
            // Matches by reference equality on Communication; the lambda casts every child it is
            // given to UiTreeServerDataNode.
            var node = this.RootNode.FindChildren(m => ((UiTreeServerDataNode)m).Communication == communication ? m : null);
            return (UiTreeServerDataNode)node;
        }

        /// <summary>
        /// A null or empty code returns null without searching; otherwise the lambda returns the
        /// first server node whose UiServer.StringMachineCode equals the text exactly and null for
        /// all others.
        /// </summary>
        public UiTreeServerDataNode GetServerNodeByMachineCode(string machineCode)
        {
            UiTreeServerDataNode rt = null;
            if (!string.IsNullOrEmpty(machineCode))
            {
                rt = this.RootNode.FindChildren(m =>
                {
                    var node = m as UiTreeServerDataNode;
                    if (node != null)
                    {
                        if (node.UiServer != null)
                        {
                            if (node.UiServer.StringMachineCode == machineCode)
                            {
                                return node;
                            }
                        }
                    }
                    return null;
                })as UiTreeServerDataNode;
            }
            return rt;
        }

        /// <summary>
        /// A server node matches only when its code has the same length and equal bytes in every
        /// position; two empty arrays match, and a node with no UiServer or no code never matches.
        /// </summary>
        public UiTreeServerDataNode GetServerNodeByMachineCode(byte[] machineCode)
        {
            UiTreeServerDataNode rt = null;
            if (machineCode != null)
            {
                rt = this.RootNode.FindChildren(m =>
                {
                    var node = m as UiTreeServerDataNode;
                    if (node != null)
                    {
                        if (node.UiServer != null)
                        {
                            var code = node.UiServer.MachineCode;
                            if (code != null && code.Length == machineCode.Length)
                            {
                                for (int i = 0; i < code.Length; i++)
                                {
                                    if (code[i] != machineCode[i])
                                    {
                                        return null;
                                    }
                                }
                            }
                            else
                            {
                                return null;
                            }
                        }
                        else
                        {
                            return null;
                        }
                        return node;
                    }
                    return null;
                }) as UiTreeServerDataNode;
            }
            return rt;
        }
        /// <summary> 通过服务器id 和 ClassID 和 ID 获取节点
        /// </summary>
        public UiTreeDataNode GetNode(int topLevelServerId, UiServerNO serverNO, UiClassID nClassID, int nID)
        {
            return this.m_nodeHashContainer.GetNode(topLevelServerId, serverNO, (int)nClassID, nID);
        }
        /// <summary> 通过服务器id 和 ClassID 和 ID 获取节点
        /// </summary>
        public UiTreeDataNode GetNode(int topLevelServerId,UiClassID nClassID, int nID)
        {
            return this.m_nodeHashContainer.GetNode(topLevelServerId, (int)nClassID, nID);
        }
        /// <summary> 通过服务器id 和 ClassID 和 ID 获取节点
        /// </summary>
        public UiTreeDataNode GetNode(int topLevelServerId, UiClassID nClassID, int nID, Func<UiTreeDataNode, bool> callback)
        {
            var rt = this.m_nodeHashContainer.GetNodes(topLevelServerId, (int)nClassID, nID);
            foreach (var node in rt)
            {
                if (callback(node))
                {
                    return node;
                }
            }
            return null;
        }
       
        /// <summary>
        /// 获取节点列表
        /// </summary>
        public UiTreeDataNode[] GetNodes(int topLevelServerId, UiServerNO serverNO, UiClassID nClassID, int nID)
        {
            return this.m_nodeHashContainer.GetNodes(topLevelServerId, serverNO, (int)nClassID, nID);
        }

       /// <summary>
       /// 获取节点列表
       /// </summary>
        public UiTreeDataNode[] GetNodes(int topLevelServerId, UiClassID nClassID, int nID)
        {
            return this.m_nodeHashContainer.GetNodes(topLevelServerId, (int)nClassID, nID);
        }

        public UiTreeDataNode[] GetNodes(int topLevelServerId, UiServerNO serverNO, UiClassID nClassID, bool isIncludeSubClass = false)
        {
            return this.m_nodeHashContainer.GetNodes(topLevelServerId, serverNO, (int)nClassID, isIncludeSubClass);
        }
        public UiTreeDataNode[] GetNodes(int topLevelServerId, UiClassID nClassID, bool isIncludeSubClass = false)
        {
           return this.m_nodeHashContainer.GetNodes(topLevelServerId, (int)nClassID, isIncludeSubClass);
        }

        /// <summary>
        /// Flattens every device list of one server into a new array; an unknown server yields an
        /// empty array, not null.
        /// </summary>
        public UiTreeDataNode[] GetDeviceNodes(int topLevelServerId)
        {
            Dictionary<int, List<UiTreeDataNode>> devicedic = null;
            List<UiTreeDataNode> nodes = new List<UiTreeDataNode>();
            if (m_deviceDataNodes.TryGetValue(topLevelServerId, out devicedic))
            {              
                foreach (var item in devicedic)
                {
                    nodes.AddRange(item.Value);
                }               
            }
            return nodes.ToArray();

        }

        /// <summary>
        /// deviceId is used as the object id key in the area index; returns the first registered
        /// node, or null when the server or id is unknown or its list has been emptied by removals.
        /// </summary>
        public UiTreeDataNode GetAreaNode(int topLevelServerId, int deviceId)
        {
            Dictionary<int, List<UiTreeDataNode>> devicedic = null;
            List<UiTreeDataNode> nodes = null;
            if (m_AreaDataNodes.TryGetValue(topLevelServerId, out devicedic))
            {
                if (devicedic.TryGetValue(deviceId, out nodes))
                {
                    if (nodes != null && nodes.Count > 0)
                    {
                        return nodes[0];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Asks the hash index for class id 0 on that server, then returns the first node whose
        /// server id and ServerNO value both match, cast with as, so a match that is not a
        /// UiTreeServerDataNode gives null.
        /// </summary>
        public UiTreeServerDataNode GetServerNode(int topLevelServerId, UiServerNO serverNO)
        {
            var nodes = this.m_nodeHashContainer.GetNodes(topLevelServerId, 0, false);
            foreach (var node in nodes)
            {
                if (node.TopLevelServerNodeID == topLevelServerId)
                {
                    if (node.ServerNO.Value == serverNO.Value)
                    {
                        return node as UiTreeServerDataNode;
                    }
                }
            }
            return null;
        }

      
      

        /// <summary>
        /// Passes straight to the hash index; this method does not touch the device or area indexes
        /// or the child links.
        /// </summary>
        public void ModifyNode(int topLevelServerId, UiServerNO serverNO, int classId, int id, UiTreeDataNode node)
        {
            this.m_nodeHashContainer.ModifyNode(topLevelServerId, serverNO, classId, id, node);
        }
        /// <summary>
        /// 根据设备id 查找设备节点
        /// </summary>
        public UiTreeDataNode GetDeviceNode(int topLevelServerId, int deviceId)
        {
            Dictionary<int, List<UiTreeDataNode>> devicedic = null;
            List<UiTreeDataNode> nodes = null;
            if (m_deviceDataNodes.TryGetValue(topLevelServerId, out devicedic))
            {
                if (devicedic.TryGetValue(deviceId, out nodes))
                {
                    if (nodes != null && nodes.Count > 0)
                    {
                        return nodes[0];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 根据设备id 查找设备节点
        /// </summary>
        public UiTreeDataNode[] GetDeviceNodes(int topLevelServerId, int deviceId)
        {
            Dictionary<int, List<UiTreeDataNode>> devicedic = null;
            List<UiTreeDataNode> nodes = null;
            if (m_deviceDataNodes.TryGetValue(topLevelServerId, out devicedic))
            {
                if (devicedic.TryGetValue(deviceId, out nodes) && nodes != null)
                {
                    return nodes.ToArray();
                }
            }
            return null;
        }
        #region NodeScale DependencyProperty

        /// <summary>
        /// Default 16.0. The callback compares the truncated value with m_nodeScale, so 16.2 to
        /// 16.9 count as no change; a real change restarts a 100 ms timer, so a burst of changes
        /// raises NodeScaleChanged once after the last one.
        /// </summary>
        public static readonly DependencyProperty NodeScaleProperty =
           DependencyProperty.Register("NodeScale", typeof(double), typeof(UiTreeData),
           new UIPropertyMetadata(16.0, new PropertyChangedCallback((sender, e) =>
           {
               UiTreeData tree = sender as UiTreeData;
               if (tree != null)
               {
                   int scale = (int)tree.NodeScale;
                   if (scale != tree.m_nodeScale)
                   {
                       if (tree.m_dispatcherTimer != null)
                       {
                           tree.m_dispatcherTimer.Stop();
                       }
                       // The old timer is stopped and replaced, so only the newest timer can tick;
                       // the timer runs on the dispatcher of the thread that sets NodeScale.
                       tree.m_dispatcherTimer = new DispatcherTimer();
                       tree.m_dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                       tree.m_dispatcherTimer.Tick += new EventHandler(tree.m_dispatcherTimer_Tick);
                       tree.m_dispatcherTimer.Start();
                       tree.m_nodeScale = scale;
                   }
               }
           })));

        /// <summary>
        /// CLR wrapper over NodeScaleProperty; setting it runs the change callback above whenever
        /// the stored value changes.
        /// </summary>
        public double NodeScale
        {
            get { return (double)base.GetValue(NodeScaleProperty); }
            set { base.SetValue(NodeScaleProperty, value); }
        }

        #endregion

    }
}
