/*
 * Indexes tree data nodes in a four-level nested dictionary keyed by top-level server node ID,
 * server number, class ID and object ID, so a node can be found without walking the tree. AddNode
 * and RemoveNode add to and prune the index, and ModifyNode moves a node by taking it out of the
 * slot named by its old keys and adding it again under its current ones. Each leaf slot holds
 * either one node or, once a second node arrives with the same four keys, a List of them, and
 * every lookup branches on that shape. Lookups that omit the server number scan each server bucket
 * under the top-level ID, and the subclass variants test each class bucket with
 * UiNameObject.IsDerivedFrom.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelneTro.Common;
using WelneTro.UiObject;
namespace WelneTro.Tree
{
    /// <summary>
    /// 按多层的关系，建立数据节点，查询数据节点的Hash容器。
    /// </summary>
    internal class MultiLevelNodeHashContainer : NodeHashContainer
    {
        /// <summary>
        /// a index of node
        /// nodeHashTable -> TopLevelServerNodeID -> ServerNO -> nClassID -> ID -> object(a single UiTreeDataNode, or a List of UiTreeDataNode when several nodes share the ID)
        /// </summary>
        private Dictionary<int, Dictionary<UiServerNO, Dictionary<int, Dictionary<int, object>>>> m_dicMain =
            new Dictionary<int, Dictionary<UiServerNO, Dictionary<int, Dictionary<int, object>>>>();

        /// <summary>
        /// The index starts empty, and the tree is handed only to the base constructor.
        /// </summary>
        protected internal MultiLevelNodeHashContainer(UiTreeData tree)
            : base(tree)
        {
            
        }

        /// <summary>
        /// 增加指定的树节点数据
        /// </summary>
        /// <param name="node">要增加的树节点数据</param>
        protected override void AddNode(UiTreeDataNode node)
        {
            // The top-level ID is read from the node itself, while AddDataNode reads the other
            // three keys from ObjectInfo, so a node without ObjectInfo cannot be indexed.
            if (node != null && node.ObjectInfo != null)
            {
                AddDataNode(node.TopLevelServerNodeID, node);
            }
        }

        /// <summary>
        /// 增加一个数据节点，
        /// 加入到Hash容器中
        /// </summary>
        private void AddDataNode(int topLevelServerId, UiTreeDataNode treeDataNode)
        {
            // topLevelServerId is a parameter rather than read from the node because ModifyNode
            // supplies its own value when re-adding.
            if (treeDataNode == null || treeDataNode.ObjectInfo == null)
            {
                return;
            }

            // Only objects flagged as name-object displayers are indexed; any other node is
            // skipped silently, so none of the lookups below will ever return it.
            if (!treeDataNode.ObjectInfo.IsNameObjectDisplayer)
            {
                return;
            }

            // The flag is taken to mean ObjectInfo is an ItemNameObjectDisplayer, and ServerNO,
            // ObjectClassId and Id are read from this cast result.
            ItemNameObjectDisplayer item = treeDataNode.ObjectInfo as ItemNameObjectDisplayer;

            Dictionary<UiServerNO, Dictionary<int, Dictionary<int, object>>> dicServerNo;
            Dictionary<int, Dictionary<int, object>> dicClassId;
            Dictionary<int, object> dicId;
            object obj;
            var serverNO = item.ServerNO;
            var classId = item.ObjectClassId;
            var id = item.Id;
            // Each branch creates every level below the first absent key and stores the bare node,
            // so a fresh path never starts as a list. Example: adding a node with keys (1, S, 5,
            // 7) to an empty index builds all four levels and stores the node itself at id 7.
            if (!m_dicMain.TryGetValue(topLevelServerId, out dicServerNo))
            {
                dicServerNo = new Dictionary<UiServerNO, Dictionary<int, Dictionary<int, object>>>();
                m_dicMain.Add(topLevelServerId, dicServerNo);

                dicClassId = new Dictionary<int, Dictionary<int, object>>();
                dicServerNo.Add(serverNO, dicClassId);

                dicId = new Dictionary<int, object>();
                dicClassId.Add((int)item.ObjectClassId, dicId);

                dicId.Add(item.Id, treeDataNode);
            }
            else
            {
                if (!dicServerNo.TryGetValue(serverNO, out dicClassId))
                {
                    dicClassId = new Dictionary<int, Dictionary<int, object>>();
                    dicServerNo.Add(serverNO, dicClassId);

                    dicId = new Dictionary<int, object>();
                    dicClassId.Add((int)item.ObjectClassId, dicId);

                    dicId.Add(item.Id, treeDataNode);
                }
                else
                {
                    if (!dicClassId.TryGetValue((int)item.ObjectClassId, out dicId))
                    {
                        dicId = new Dictionary<int, object>();
                        dicClassId.Add((int)item.ObjectClassId, dicId);

                        dicId.Add(item.Id, treeDataNode);
                    }
                    else
                    {
                        // Only when all four keys already exist does a slot become shared.
                        if (!dicId.TryGetValue(item.Id, out obj))
                        {
                            dicId.Add(item.Id, treeDataNode);
                        }
                        else
                        {
                            // On a second arrival at the same keys, the bare node is replaced by a
                            // two-element list with the earlier node first, so GetNode, which
                            // returns index 0, keeps returning the node indexed first. Example:
                            // nodes A then B at (1, S, 5, 7) leave {A, B}, and a third node C is
                            // appended to give {A, B, C}.
                            if (obj is UiTreeDataNode)
                            {
                                dicId[item.Id] = new List<UiTreeDataNode> { (UiTreeDataNode)obj, treeDataNode };
                            }
                            else
                            {
                                // Lists are only ever created with two entries and grow from
                                // there; adding the same instance twice stores it twice.
                                List<UiTreeDataNode> lstNode = (List<UiTreeDataNode>)obj;
                                lstNode.Add(treeDataNode);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 移除一个数据节点
        /// </summary>
        protected override void RemoveNode(UiTreeDataNode node)
        {
            // A node with no ObjectInfo has no keys to look up, so nothing is removed.
            if (node == null || node.ObjectInfo == null)
            {
                return;
            }
            Dictionary<UiServerNO, Dictionary<int, Dictionary<int, object>>> dicServerNo = null;
            Dictionary<int, Dictionary<int, object>> dicClassId = null;
            Dictionary<int, object> dicId = null;
            object obj = null;
            int topLevelServerId = node.TopLevelServerNodeID;
            var item = node.ObjectInfo;
            var serverNO = item.ServerNO;
            var classId = item.ObjectClassId;
            var id = item.Id;

            // Keys are read from the node's current ObjectInfo, so they must still match the
            // values it was added under. If any level is missing, obj stays null and the call does
            // nothing.
            if (m_dicMain.TryGetValue(topLevelServerId, out dicServerNo)
                && dicServerNo.TryGetValue(serverNO, out dicClassId)
                && dicClassId.TryGetValue((int)item.ObjectClassId, out dicId))
            {
                dicId.TryGetValue(item.Id, out obj);
            }

            if (obj == null)
            {
                return;
            }

            // A bare slot, or a list of one, removes the whole id entry without comparing
            // instances. The short-circuit keeps the cast to List from running on a bare node.
            if (obj is UiTreeDataNode || ((List<UiTreeDataNode>)obj).Count <= 1)
            {
                dicId.Remove(item.Id);
                // Empty dictionaries are pruned upward level by level, so an outer key stays
                // present only while at least one node is stored beneath it. Example: removing the
                // last node at (1, S, 5, 7) when S holds no other class drops S, and drops 1 as
                // well if S was its only server.
                if (dicId.Count == 0)
                {
                    dicClassId.Remove((int)item.ObjectClassId);
                    if (dicClassId.Count == 0)
                    {
                        dicServerNo.Remove(serverNO);
                        if (dicServerNo.Count == 0)
                        {
                            m_dicMain.Remove(topLevelServerId);
                        }
                    }
                }
            }
            else
            {
                // With two or more entries, only the entry that is this exact instance is removed.
                // The slot stays a list even when one node is left, and if the instance is absent
                // nothing changes. Scanning backwards with a break removes just the last
                // occurrence.
                List<UiTreeDataNode> lstNode = (List<UiTreeDataNode>)obj;
                for (int i = lstNode.Count - 1; i >= 0; i--)
                {
                    if (object.ReferenceEquals(node, lstNode[i]))
                    {
                        lstNode.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 得到并返回指定的数据节点
        /// </summary>
        /// <param name="topLevelServerID">服务器树的ID</param>
        /// <param name="serverNO">数据服务器号</param>
        /// <param name="nClassID">该treenode的ClassId</param>
        /// <param name="nID">Node所属对象的ID</param>
        /// <returns>找到的数据节点，如果没找到，则返回null</returns>
        public override UiTreeDataNode GetNode(int topLevelServerID, UiServerNO serverNO, int nClassID, int nID)
        {
            Dictionary<UiServerNO, Dictionary<int, Dictionary<int, object>>> dicServerNo;

            Dictionary<int, Dictionary<int, object>> dicClassId;

            Dictionary<int, object> dicId;
            object obj;
            // All four keys must match, and a miss at any level yields null. Lists in the index
            // hold at least one node, because RemoveNode shrinks only lists of two or more and
            // ModifyNode drops emptied ones. Index 0 therefore exists and is the earliest-added
            // node still stored at these keys.
            if (m_dicMain.TryGetValue(topLevelServerID, out dicServerNo)
                && dicServerNo.TryGetValue(serverNO, out dicClassId)
                && dicClassId.TryGetValue(nClassID, out dicId)
                && dicId.TryGetValue(nID, out obj))
            {
                if (obj is UiTreeDataNode)
                {
                    return (UiTreeDataNode)obj;
                }
                else
                {
                    List<UiTreeDataNode> lstNode = (List<UiTreeDataNode>)obj;
                    return lstNode[0];
                }
            }
            return null;
        }

        /// <summary>
        /// 得到并返回指定的数据节点
        /// </summary>
        /// <param name="topLevelServerID">服务器树的ID</param>
        /// <param name="nClassID">该treenode的ClassId</param>
        /// <param name="nID">Node所属对象的ID</param>
        /// <returns>找到的数据节点，如果没找到，则返回null</returns>
        public override UiTreeDataNode GetNode(int topLevelServerID, int nClassID, int nID)
        {
            Dictionary<UiServerNO, Dictionary<int, Dictionary<int, object>>> dicServerNo;
            Dictionary<int, Dictionary<int, object>> dicClassId;
            Dictionary<int, object> dicId;
            object obj;
            // Without a server number, each server bucket under this top-level ID is tried in
            // dictionary enumeration order and the first hit wins. When several servers hold the
            // same class and id, only one of their nodes is returned.
            if (m_dicMain.TryGetValue(topLevelServerID, out dicServerNo))
            {
                foreach (var item in dicServerNo)
                {
                    dicClassId = item.Value;

                    if (dicClassId.TryGetValue(nClassID, out dicId) && dicId.TryGetValue(nID, out obj))
                    {
                        if (obj is UiTreeDataNode)
                        {
                            return (UiTreeDataNode)obj;
                        }
                        else
                        {
                            List<UiTreeDataNode> lstNode = (List<UiTreeDataNode>)obj;
                            return lstNode[0];
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 得到并返回指定的数据节点
        /// </summary>
        /// <param name="topLevelServerID">服务器树的ID</param>
        /// <param name="serverNO">数据服务器号</param>
        /// <param name="nClassID">该treenode的ClassId</param>
        /// <param name="nID">Node所属对象的ID</param>
        /// <returns>数据节点的集合</returns>
        public override UiTreeDataNode[] GetNodes(int topLevelServerID, UiServerNO serverNO, int nClassID, int nID)
        {
            Dictionary<UiServerNO, Dictionary<int, Dictionary<int, object>>> dicServerNo;
            Dictionary<int, Dictionary<int, object>> dicClassId;
            Dictionary<int, object> dicId;
            object obj;
            // This is the same four-key lookup as GetNode, but every node sharing the slot is
            // returned, and a miss gives an empty array rather than null.
            if (m_dicMain.TryGetValue(topLevelServerID, out dicServerNo)
                && dicServerNo.TryGetValue(serverNO, out dicClassId)
                && dicClassId.TryGetValue(nClassID, out dicId)
                && dicId.TryGetValue(nID, out obj))
            {
                if (obj is UiTreeDataNode)
                {
                    return new UiTreeDataNode[] { (UiTreeDataNode)obj };
                }
                else
                {
                    List<UiTreeDataNode> lstNode = (List<UiTreeDataNode>)obj;
                    return lstNode.ToArray();
                }
            }
            return new UiTreeDataNode[0];
        }

        /// <summary>
        /// 得到并返回指定的数据节点
        /// </summary>
        /// <param name="topLevelServerID">服务器树的ID</param>
        /// <param name="nClassID">该treenode的ClassId</param>
        /// <param name="nID">Node所属对象的ID</param>
        /// <returns>数据节点的集合</returns>
        public override UiTreeDataNode[] GetNodes(int topLevelServerID, int nClassID, int nID)
        {
            Dictionary<UiServerNO, Dictionary<int, Dictionary<int, object>>> dicServerNo;
            Dictionary<int, Dictionary<int, object>> dicClassId;
            Dictionary<int, object> dicId;
            object obj;
            // Matches from every server bucket are concatenated, so the same class and id under
            // two servers yields nodes from both.
            List<UiTreeDataNode> lstTreeNodes = new List<UiTreeDataNode>();
            if (m_dicMain.TryGetValue(topLevelServerID, out dicServerNo))
            {
                foreach (var item in dicServerNo)
                {
                    dicClassId = item.Value;

                    if (dicClassId.TryGetValue(nClassID, out dicId) && dicId.TryGetValue(nID, out obj))
                    {
                        if (obj is UiTreeDataNode)
                        {
                            lstTreeNodes.Add((UiTreeDataNode)obj);
                        }
                        else
                        {
                            lstTreeNodes.AddRange((List<UiTreeDataNode>)obj);
                        }
                    }
                }
            }
            return lstTreeNodes.ToArray();
        }

        /// <summary>
        /// 得到并返回指定的数据节点
        /// </summary>
        /// <param name="topLevelServerID">服务器树的ID</param>
        /// <param name="serverNO">数据服务器号</param>
        /// <param name="nClassID">该treenode的ClassId或者父类型的ClassId</param>
        /// <param name="isIncludeSubClass">是否是包含子类</param>
        /// <returns>数据节点的集合</returns>
        public override UiTreeDataNode[] GetNodes(int topLevelServerID, UiServerNO serverNO, int nClassID, bool isIncludeSubClass)
        {
            Dictionary<UiServerNO, Dictionary<int, Dictionary<int, object>>> dicServerNo;
            Dictionary<int, Dictionary<int, object>> dicClassId;
            Dictionary<int, object> dicId;
            // Subclass mode keeps every class bucket for which IsDerivedFrom(bucket class,
            // nClassID) returns true and flattens all of its id slots. Exact mode returns only the
            // nClassID bucket. Both modes return an empty array when the top-level ID or server
            // number is absent.
            if (isIncludeSubClass)
            {
                if (m_dicMain.TryGetValue(topLevelServerID, out dicServerNo)
                    && dicServerNo.TryGetValue(serverNO, out dicClassId))
                {
                    List<UiTreeDataNode> lstTreeNodes = new List<UiTreeDataNode>();
                    foreach (var item in dicClassId)
                    {
                        // Class keys are stored as int and cast back to UiClassID for the
                        // comparison.
                        if (UiNameObject.IsDerivedFrom((UiClassID)item.Key, (UiClassID)nClassID))
                        {
                            dicId = item.Value;
                            foreach (var item2 in dicId)
                            {
                                if (item2.Value is UiTreeDataNode)
                                {
                                    lstTreeNodes.Add((UiTreeDataNode)item2.Value);
                                }
                                else
                                {
                                    lstTreeNodes.AddRange((List<UiTreeDataNode>)item2.Value);
                                }
                            }
                        }
                    }
                    return lstTreeNodes.ToArray();
                }
            }
            else
            {
                if (m_dicMain.TryGetValue(topLevelServerID, out dicServerNo)
                    && dicServerNo.TryGetValue(serverNO, out dicClassId)
                    && dicClassId.TryGetValue(nClassID, out dicId))
                {
                    List<UiTreeDataNode> lstTreeNodes = new List<UiTreeDataNode>();
                    foreach (var item in dicId)
                    {
                        if (item.Value is UiTreeDataNode)
                        {
                            lstTreeNodes.Add((UiTreeDataNode)item.Value);
                        }
                        else
                        {
                            lstTreeNodes.AddRange((List<UiTreeDataNode>)item.Value);
                        }
                    }
                    return lstTreeNodes.ToArray();
                }
            }
            return new UiTreeDataNode[0];
        }

        /// <summary>
        /// 得到并返回指定的数据节点
        /// </summary>
        /// <param name="topLevelServerID">服务器树的ID</param>
        /// <param name="nClassID">该treenode的ClassId或者父类型的ClassId</param>
        /// <param name="isIncludeSubClass">是否是包含子类</param>
        /// <returns>数据节点的集合</returns>
        public override UiTreeDataNode[] GetNodes(int topLevelServerID, int nClassID, bool isIncludeSubClass)
        {
            Dictionary<UiServerNO, Dictionary<int, Dictionary<int, object>>> dicServerNo;
            Dictionary<int, Dictionary<int, object>> dicClassId;
            Dictionary<int, object> dicId;
            List<UiTreeDataNode> lstTreeNodes = new List<UiTreeDataNode>();
            // This combines the two previous lookups: each server bucket under the top-level ID is
            // searched, either with the subclass test or for the exact class. All hits go into one
            // array, which is empty if nothing matched.
            if (isIncludeSubClass)
            {
                if (m_dicMain.TryGetValue(topLevelServerID, out dicServerNo))
                {
                    foreach (var item in dicServerNo)
                    {
                        dicClassId = item.Value;
                        foreach (var item2 in dicClassId)
                        {
                            if (UiNameObject.IsDerivedFrom((UiClassID)item2.Key, (UiClassID)nClassID))
                            {
                                dicId = item2.Value;
                                foreach (var item3 in dicId)
                                {
                                    if (item3.Value is UiTreeDataNode)
                                    {
                                        lstTreeNodes.Add((UiTreeDataNode)item3.Value);
                                    }
                                    else
                                    {
                                        lstTreeNodes.AddRange((List<UiTreeDataNode>)item3.Value);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (m_dicMain.TryGetValue(topLevelServerID, out dicServerNo))
                {
                    foreach (var item in dicServerNo)
                    {
                        dicClassId = item.Value;
                        if (dicClassId.TryGetValue(nClassID, out dicId))
                        {
                            foreach (var item2 in dicId)
                            {
                                if (item2.Value is UiTreeDataNode)
                                {
                                    lstTreeNodes.Add((UiTreeDataNode)item2.Value);
                                }
                                else
                                {
                                    lstTreeNodes.AddRange((List<UiTreeDataNode>)item2.Value);
                                }
                            }
                        }
                    }
                }
            }
            return lstTreeNodes.ToArray();
        }

        /// <summary>
        /// 得到所有的组服务器节点
        /// </summary>
        /// <returns></returns>
        public override UiTreeDataNode[] GetServerNodes(int topLevelServerID)
        {
            return null;
        }

        /// <summary>
        /// 修改指定的树节点
        /// </summary>
        /// <param name="topLevelServerId">数据服务器Id</param>
        /// <param name="serverNO">数据服务器号（服务器Id）</param>
        /// <param name="classId">节点对象的类型</param>
        /// <param name="id">节点对象的Id</param>
        /// <param name="node">节点对象</param>
        public override void ModifyNode(int topLevelServerId, UiServerNO serverNO, int classId, int id, UiTreeDataNode node)
        {
            Dictionary<UiServerNO, Dictionary<int, Dictionary<int, object>>> dicServerNo;
            Dictionary<int, Dictionary<int, object>> dicClassId;
            Dictionary<int, object> dicId;
            // The node is moved only if its displayer flag is set and the slot named by the
            // parameters already exists; otherwise the call does nothing and the node is not
            // added. The parameters give the old keys, while AddDataNode re-reads server number,
            // class and id from node.ObjectInfo and keeps topLevelServerId. Example: if the node's
            // Id changed from 7 to 9, ModifyNode(1, S, 5, 7, node) clears it from slot 7 and adds
            // it under 9.
            if (node.ObjectInfo != null && node.ObjectInfo.IsNameObjectDisplayer
                && m_dicMain.TryGetValue(topLevelServerId, out dicServerNo)
                && dicServerNo.TryGetValue(serverNO, out dicClassId)
                && dicClassId.TryGetValue(classId, out dicId)
                && dicId.ContainsKey(id))
            {
                // Only this node is taken out of a shared slot; other nodes sharing the key stay.
                // A bare slot or an emptied list removes the whole id slot before the node is added.
                List<UiTreeDataNode> lstNode = dicId[id] as List<UiTreeDataNode>;
                if (lstNode != null)
                {
                    // RemoveAll drops every reference to this node in the list, including repeated
                    // ones.
                    lstNode.RemoveAll(n => object.ReferenceEquals(n, node));
                }
                if (lstNode == null || lstNode.Count == 0)
                {
                    dicId.Remove(id);
                    if (dicId.Count == 0)
                    {
                        dicClassId.Remove(classId);
                        if (dicClassId.Count == 0)
                        {
                            dicServerNo.Remove(serverNO);
                            if (dicServerNo.Count == 0)
                            {
                                m_dicMain.Remove(topLevelServerId);
                            }
                        }
                    }
                }

                // Pruning happens before the add, so AddDataNode rebuilds any level it needs. A
                // node whose keys did not change lands back in the same slot, at the end of any
                // list still there.
                AddDataNode(topLevelServerId, node);
            }
        }
    }
}
