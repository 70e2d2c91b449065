/*
 * Keeps one tree node's links (parent, first and last child, previous and next sibling) and the
 * values built from them. Link setters are internal, so only code in this assembly rewires the
 * tree. FullPath and NameObjectPath walk ParentNode upward and put each name at the front of the
 * string. StatusIndex and NameObjectCategory report changes to the owning tree through
 * OnNodeStateChanged, while StatusText and RootNodeText raise PropertyChanged for DisplayText. The
 * search and traversal helpers follow FirstChildNode and then the NextNode chain, recursing into
 * children. Remove tears down a subtree bottom-up through the tree's RemoveNode.
 */
using System;
using System.Collections.Generic;
using System.Text;
using WelneTro.UiObject;
using WelneTro.Common;
using System.ComponentModel;

namespace WelneTro.Tree
{
    public partial class UiTreeDataNode : IComparable<UiTreeDataNode>, INotifyPropertyChanged
    {
        #region Tree 관련 프로퍼티


        /// <summary>
        /// 이 DataNode가 속한 Data Tree
        /// </summary>
        public UiTreeData Tree
        {
            // Null while the node is detached; IsAlive, FullPath, NameObjectPath and the state
            // setters all check it before use.
            get;
            internal set;
        }

        /// <summary>
        /// 이 DataNode의 부모 DataNode, 단 자신이 root DataNode인 경우는 null
        /// </summary>
        public UiTreeDataNode ParentNode
        {
            get;
            internal set;
        }

        /// <summary>
        /// 이 DataNode에 항목이 존재하는 경우 제일 처음 항목 DataNode
        /// </summary>
        public UiTreeDataNode FirstChildNode
        {
            get;
            internal set;
        }
        /// <summary>
        /// 이 DataNode에 항목이 존재하는 경우 제일 마지막 항목 DataNode
        /// </summary>
        public UiTreeDataNode LastChildNode
        {
            get;
            internal set;
        }

        /// <summary>
        /// 이 DataNode와 같은 레벨에서 일정한 순서를 갖는 경우의 다음 순서 노드. 다음 Node가 없는 경우 null
        /// </summary>
        public UiTreeDataNode NextNode
        {
            get;
            internal set;
        }

        /// <summary>
        /// 이 DataNode와 같은 레벨에서 일정한 순서를 갖는 경우의 이전 순서 노드. 이전 Node에 없는 경우 null
        /// </summary>
        public UiTreeDataNode PrevNode
        {
            get;
            internal set;
        }

        /// <summary>
        /// 자신과 같은 객체를 표시하는 노드 중에 다음 순서의 노드.
        /// </summary>
        public UiTreeDataNode NextMe
        {
            get
            {
                UiTreeDataNode result = null;

                // Only name-object displayers get a result; any other ObjectInfo yields null.
                if (ObjectInfo.IsNameObjectDisplayer)
                {
                    UiNameObject obj = (ObjectInfo as ItemNameObjectDisplayer).NameObject;

                    // The tree returns every node under the same top-level server that shows the
                    // same class id and object id, and this node's position in that array picks
                    // its successor.
                    UiTreeDataNode[] nodes = Tree.GetNodes(this.TopLevelServerNodeID, obj.ObjectClassId, obj.Id);
                    int index = Array.IndexOf(nodes, this);
                    // Example: nodes [A, this, C] give index 1 and return C; when this node is
                    // last in the array the result is null.
                    if (index == nodes.Length - 1)
                    {
                        result = null;
                    }
                    else
                    {
                        result = nodes[index + 1];
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Node에 표시되는 실제 객체 정보
        /// </summary>
        public ItemDisplayer ObjectInfo
        {
            get;
            internal set;
        }

        /// <summary>
        /// 가상 노드인지 여부
        /// </summary>
        public bool IsVirtual
        {
            get;
            protected set;
        }

        /// <summary>
        /// Backing field for StatusIndex; the setter only notifies the tree when the value really
        /// changes.
        /// </summary>
        private UiNameObjectStatusIndex m_statusIndex;
        public UiNameObjectStatusIndex StatusIndex
        {
            get { return m_statusIndex; }
            set
            {
                if (value != m_statusIndex)
                {
                    m_statusIndex = value;
                    // A detached node has no tree to notify, so the value is stored silently.
                    if (Tree != null)
                        Tree.OnNodeStateChanged(new DataNodeEventArgs(this));
                }
            }
        }

        private Category m_nameObjectCategory;
        public Category NameObjectCategory
        {
            get { return m_nameObjectCategory; }
            set
            {
                // Same rule as StatusIndex: no notification for an unchanged value or a missing
                // tree.
                if (m_nameObjectCategory != value)
                {
                    m_nameObjectCategory = value;
                    if (Tree != null)
                        Tree.OnNodeStateChanged(new DataNodeEventArgs(this));
                }
            }
        }

        /// <summary>
        /// 정렬 시 기준이 되는 값
        /// 일반 Node 기준
        /// 1 : UiServer
        /// 4 : UiGroupBnGroup,UiGroupMainCtrl
        /// 5 : UiGroupSubCtrl
        /// 6 : UiGroupSubCpCtrl
        /// 10 : UiPanel, UiFieldOfView, UiVirtualPanel, UiWaferMap
        /// 
        /// DataNode 기준 : 노드값
        /// </summary>
        public virtual Int32 OrderWeighing
        {
            get
            {
                // Every node of this base type weighs 0; subclasses override this to supply the
                // weights listed above.
                return 0;
            }
        }

        /// <summary>
        /// 이 DataNode가 속한 Data Tree가 null이 아닌 경우 해당 Data Tree 내부에서 표시되는 상대경로
        /// 그렇지 않으면 고유 설명 문자열 반환
        /// </summary>
        public String FullPath
        {
            get
            {
                System.Text.StringBuilder stringBuilder;
                UiTreeDataNode currentNode;

                // A detached node has no separator or ancestors to use, so only its own name is
                // returned.
                if (Tree == null)
                {
                    return ObjectInfo.FullName;
                }

                stringBuilder = new StringBuilder();
                currentNode = this;

                // The do-while runs at least once, so this node's own name is always written
                // before any parent. Example with separator "/" and chain R > S > P: the builder
                // grows to "/P", then "/S/P", then "/R/S/P".
                do
                {
                    stringBuilder.Insert(0, currentNode.ObjectInfo.FullName)
                                 .Insert(0, Tree.PathSeparator);
                    currentNode = currentNode.ParentNode;

                    // A parent derived from UiGroupMainCtrl is left out and the walk jumps to its
                    // parent. Only that one level is skipped, so a second such ancestor directly
                    // above it is still written on the next pass.
                    if (currentNode != null &&
                        UiNameObject.IsDerivedFrom(currentNode.ObjectInfo.ObjectClassId, UiClassID.UiGroupMainCtrl))
                    {
                        currentNode = currentNode.ParentNode;
                    }
                } while (currentNode != null);

                // Drops the separator that the loop placed in front of the top name, turning
                // "/R/S/P" into "R/S/P".
                stringBuilder.Remove(0, Tree.PathSeparator.Length);

                return stringBuilder.ToString();
            }
        }

        public Object Tag { get; set; }

        /// <summary>
        /// Built like FullPath but stops before a UiTreeRootDataNode, so the root's name is left
        /// out. Example: R(root) &gt; S &gt; P gives "S/P". When this node is itself the root, its
        /// own name is still written, because the root check runs only after a step upward.
        /// </summary>
        public String NameObjectPath
        {
            get
            {
                System.Text.StringBuilder stringBuilder;
                UiTreeDataNode currentNode;

                if (Tree == null)
                {
                    return ObjectInfo.FullName;
                }

                stringBuilder = new StringBuilder();
                currentNode = this;

                while (true)
                {
                    if (currentNode == null)
                    {
                        break;
                    }

                    stringBuilder.Insert(0, currentNode.ObjectInfo.FullName);
                    stringBuilder.Insert(0, Tree.PathSeparator);
                    currentNode = currentNode.ParentNode;

                    if (currentNode != null &&
                        UiNameObject.IsDerivedFrom(currentNode.ObjectInfo.ObjectClassId, UiClassID.UiGroupMainCtrl))
                    {
                        currentNode = currentNode.ParentNode;
                    }

                    // Tested after the UiGroupMainCtrl skip, so a root reached by that jump also
                    // ends the walk.
                    if (currentNode is UiTreeRootDataNode)
                    {
                        break;
                    }
                }

                stringBuilder.Remove(0, Tree.PathSeparator.Length);

                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Stays -1 until tree code assigns a level through the internal setter.
        /// </summary>
        int m_level = -1;
        /// <summary>
        /// 이 DataNode가 몇 단계 레벨을 갖는 TreeView 내부의 항목을 표시하는 지 나타내는 일련번호
        /// 아무런 item DataNode가 root DataNode에 설정되지 않은 경우 0, DataNode를 추가할 때마다 하나씩 증가
        /// </summary>
        public Int32 Level
        {
            get { return m_level; }
            internal set { m_level = value; }
        }

        /// <summary>
        /// 이 DataNode가 속한 Data 노드가 속한 서버 Data Node 중 Root가 되는 서버노드의 DataNodeID 반환
        /// </summary>
        public virtual int TopLevelServerNodeID
        {
            get
            {
                // Delegates to the server node's own override; a node without a server node
                // reports -1.
                UiTreeServerDataNode serverNode = this.ServerNode;

                if (serverNode == null)
                {
                    return -1;
                }

                return serverNode.TopLevelServerNodeID;
            }
        }

        /// <summary>
        /// 이 DataNode가 표시하려는 실제 객체의 서버번호
        /// </summary>
        public virtual UiServerNO ServerNO
        {
            get
            {
                UiServerNO result;

                // Without ObjectInfo a default-constructed UiServerNO is returned, and the setter
                // below ignores the value.
                result = new UiServerNO();

                if (ObjectInfo != null)
                {
                    result = ObjectInfo.ServerNO;
                }

                return result;
            }
            set
            {
                if (ObjectInfo != null)
                {
                    ObjectInfo.ServerNO = value;
                }
            }
        }

        UiTreeServerDataNode m_serverNode = null;
        /// <summary>
        /// 자신이 속한 UiServerNode를 반환
        /// </summary>
        public virtual UiTreeServerDataNode ServerNode
        {
            get { return m_serverNode; }
            set { m_serverNode = value; }
        }

        /// <summary>
        /// 조상 트리에서 가장 가까운 Top Level UiServerNode를 반환
        /// </summary>
        public virtual UiTreeServerDataNode TopLevelServerNode
        {
            get
            {
                UiTreeServerDataNode serverNode = null;

                serverNode = this.ServerNode;
                // Climbs HigherLevelServerNode until a node flagged as top level is reached; null
                // when the chain ends first.
                while (serverNode != null && serverNode.IsTopLevelServerNode == false)
                {
                    serverNode = serverNode.HigherLevelServerNode;
                }

                return serverNode;
            }
        }

        public UiServerNO TopLevelServerNO
        {
            get
            {
                // Falls back to UiServerNO.Empty when no top-level server node is found.
                if (TopLevelServerNode != null)
                {
                    return TopLevelServerNode.ServerNO;
                }

                return UiServerNO.Empty;
            }
        }

        #endregion

        #region Public 필드 또는 프로퍼티

        #region DisplayText

        String m_statusText = "";

        public virtual String DisplayText
        {
            get
            {
                // Order of precedence: a non-empty RootNodeText replaces everything; otherwise the
                // object's text is used, followed by the status in parentheses. Example: "Panel1"
                // with StatusText "Offline" gives "Panel1(Offline)".
                if (ObjectInfo == null)
                {
                    return "";
                }
                String displayObjTxt = "";
                displayObjTxt = ObjectInfo.DisplayText;

                if (String.IsNullOrEmpty(this.RootNodeText))
                {
                    if (String.IsNullOrEmpty(this.StatusText))
                    {
                        return displayObjTxt;
                    }
                    else
                    {
                        return String.Format("{0}({1})", displayObjTxt, StatusText);
                    }
                }
                else
                {
                    return RootNodeText;
                }
            }
        }
        #endregion

        /// <summary>
        /// 노드 뒤에 붙는 상태 텍스트
        /// </summary>
        public string StatusText
        {
            get { return m_statusText; }
            set
            {
                // DisplayText is derived from this value, so listeners are told to re-read
                // DisplayText; nothing is raised when the value is unchanged.
                if (m_statusText != value)
                {
                    m_statusText = value;
                    OnPropertyChanged("DisplayText");
                }
            }
        }

        String m_rootNodeText;
        /// <summary>
        /// 설정된 경우 표시 텍스트 대신 노드에 표시되는 텍스트
        /// </summary>
        public string RootNodeText
        {
            get { return m_rootNodeText; }
            set
            {
                // A non-empty RootNodeText overrides DisplayText, so its change is published under
                // that name.
                if (m_rootNodeText != value)
                {
                    m_rootNodeText = value;
                    OnPropertyChanged("DisplayText");
                }
            }
        }

        #region ToString 메서드
        /// <summary>
        /// DispayText 문자열 반환
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return DisplayText;
        }
        #endregion
        #endregion

        #region Public 메서드

        /// <summary>
        /// Removes every descendant first, each with false, and then this node itself with true.
        /// </summary>
        public void Remove()
        {
            RemoveAllChildNode(this.LastChildNode);
            if (Tree != null)
                Tree.RemoveNode(this, true);
        }

        /// <summary>
        /// Deletes a node together with every node below it, working from the bottom up. It is
        /// first called with the last child. It clears that child's own subtree, then walks the
        /// child's earlier siblings backward and clears each of them, and removes the last child
        /// only at the very end. The earlier siblings are not their parent's last child, so they
        /// never start a sibling walk of their own. As a result each sibling is removed exactly
        /// once.
        /// </summary>
        void RemoveAllChildNode(UiTreeDataNode treeDataNode)
        {
            // Reached when the node being cleared has no children.
            if (treeDataNode == null)
            {
                return;
            }

            UiTreeDataNode lastChildNode = treeDataNode.LastChildNode;
            if (lastChildNode != null)
            {
                RemoveAllChildNode(lastChildNode);
            }

            // Needs a non-null ParentNode, which holds here because the method only receives child
            // nodes.
            lastChildNode = treeDataNode.ParentNode.LastChildNode;
            if (lastChildNode == treeDataNode)
            {
                UiTreeDataNode prevNode = treeDataNode.PrevNode;
                while (prevNode != null)
                {
                    // The previous link is read before the sibling is removed, so the walk never
                    // relies on links of a node already taken out of the tree.
                    UiTreeDataNode nextPrevNode = prevNode.PrevNode;
                    RemoveAllChildNode(prevNode);
                    prevNode = nextPrevNode;
                }
            }

            // Uses this node's Tree for every descendant, because the recursion starts from its
            // own children.
            Tree.RemoveNode(treeDataNode, false);
        }

        public bool IsContains(UiTreeDataNode subNode)
        {
            // A node at the same or a deeper level cannot lie below this one. A null subNode
            // throws here, because its Level is read.
            if (this.Level >= subNode.Level)
            {
                return false;
            }

            // Climbs subNode up to this node's level; the result is true only when that ancestor
            // is this very instance. Example: this at level 2 and subNode at level 5 climb 3
            // parents.
            UiTreeDataNode parent = subNode.GetLevelParentNode(this.Level);

            return parent == this;
        }

        public UiTreeDataNode GetLevelParentNode(int level)
        {
            // Number of parent steps. A zero or negative count returns null, so no node is its own
            // level parent. Example: Level 4 with level 1 takes 3 steps.
            int loop = Level - level;
            if (loop <= 0)
            {
                return null;
            }
            UiTreeDataNode parent = this;

            for (int i = 0; i < loop; i++)
            {
                parent = parent.ParentNode;
            }

            return parent;
        }
        #endregion

        #region 이 DataNode 이하의 DateNode에 대한 반복자 제공 메서드
        /// <summary>
        /// 하위 Node 전체에 대한 action 동작 (자식 노드의 하위 노드를 먼저 수행)
        /// </summary>
        /// <param name="action"></param>
        public void ForEach(Action<UiTreeDataNode> action)
        {
            UiTreeDataNode currentDataNode;

            // Post-order walk: each child's descendants get the action before the child itself,
            // siblings run first to last, and this node is never passed to the action.
            currentDataNode = this.FirstChildNode;

            while (currentDataNode != null)
            {
                if (currentDataNode.FirstChildNode != null)
                {
                    currentDataNode.ForEach(action);
                    action(currentDataNode);
                }
                else
                {
                    action(currentDataNode);
                }

                currentDataNode = currentDataNode.NextNode;
            }
        }

        /// <summary>
        /// action 메서드가 true를 반환하는 동안 child, child's child... 동일 노드에 대해 nextNode 방향으로의 action 반복 수행
        /// 자식 노드가 없으면 false 반환
        /// </summary>
        /// <param name="action"></param>
        public bool ForEachWhileTrue(Func<UiTreeDataNode, bool> action)
        {
            // Pre-order walk that stops everything at the first false. With no children it returns
            // false, but the FirstChildNode check below keeps leaf children from turning that into
            // a failure.
            UiTreeDataNode currentDataNode = this.FirstChildNode;

            if (currentDataNode == null)
            {
                return false;
            }

            while (currentDataNode != null)
            {
                if (action(currentDataNode) == false)
                {
                    return false;
                }

                if (currentDataNode.FirstChildNode != null && currentDataNode.ForEachWhileTrue(action) == false)
                {
                    return false;
                }

                currentDataNode = currentDataNode.NextNode;
            }

            return true;
        }

        public bool Find(Func<UiTreeDataNode, bool> func)
        {
            // Pre-order search that returns true at the first node matching func; false when
            // nothing matches or there are no children.
            UiTreeDataNode currentDataNode;
            currentDataNode = this.FirstChildNode;

            while (currentDataNode != null)
            {
                if (func(currentDataNode))
                {
                    return true;
                }

                if (currentDataNode.FirstChildNode != null && currentDataNode.Find(func))
                {
                    return true;
                }

                currentDataNode = currentDataNode.NextNode;
            }

            return false;
        }


        public UiTreeDataNode Find(Func<UiTreeDataNode, UiTreeDataNode> func)
        {
            // func returns the found node or null, and the first non-null result in pre-order is
            // returned at once.
            UiTreeDataNode currentDataNode;
            currentDataNode = this.FirstChildNode;


            while (currentDataNode != null)
            {
                UiTreeDataNode ret = func(currentDataNode);
                if (ret != null)
                {
                    return ret;
                }

                if (currentDataNode.FirstChildNode != null)
                {
                    UiTreeDataNode subRet = currentDataNode.Find(func);
                    if (subRet != null)
                    {
                        return subRet;
                    }
                }

                currentDataNode = currentDataNode.NextNode;
            }

            return null;
        }


        /// <summary>
        /// 자식 노드에 대한 action 동작
        /// </summary>
        /// <param name="action"></param>
        public void ForEachChildren(Action<UiTreeDataNode> action)
        {
            UiTreeDataNode currentDataNode;

            // Visits only the direct children, never their descendants.
            currentDataNode = this.FirstChildNode;

            while (currentDataNode != null)
            {
                action(currentDataNode);

                currentDataNode = currentDataNode.NextNode;
            }
        }

        /// <summary>
        /// 자식 노드 중에 조건자 func를 만족하는 노드 검색
        /// </summary>
        /// <param name="func">자식 노드에 대한 조건자</param>
        /// <returns>검색 성공 여부</returns>
        public bool FindChildren(Func<UiTreeDataNode, bool> func)
        {
            UiTreeDataNode currentDataNode;
            currentDataNode = this.FirstChildNode;

            while (currentDataNode != null)
            {
                if (func(currentDataNode))
                {
                    return true;
                }

                currentDataNode = currentDataNode.NextNode;
            }

            return false;
        }

        /// <summary>
        /// 자식 노드 중에 조건자 func를 만족하는 노드 검색
        /// </summary>
        /// <param name="func">자식 노드에 대한 조건자</param>
        /// <returns>검색된 UiTreeDataNode</returns>
        public UiTreeDataNode FindChildren(Func<UiTreeDataNode, UiTreeDataNode> func)
        {
            UiTreeDataNode currentDataNode;
            currentDataNode = this.FirstChildNode;

            while (currentDataNode != null)
            {
                UiTreeDataNode ret = func(currentDataNode);
                if (ret != null)
                {
                    return ret;
                }

                currentDataNode = currentDataNode.NextNode;
            }

            return null;
        }
        #endregion

        #region IComparable<UiTreeDataNode> 멤버

        /// <summary>
        /// 일반적으로 TreeView에 표시되는 DataNode를 정렬하는 것은 바람직하지 않다.
        /// TreeViewEx에서 이 메서드를 호출하는 경우는 TreeView에서 DataNode를 표시하도록 설정하는 활동이 진행되는 도중에만
        /// 일어난다. 특정 노드 클래스나 UiServerNode에만 호출하는 것이 좋다.
        /// Data가 이 DataNode 클래스의 범주에서 있는 경우
        /// Level 프로퍼티 값에 대한 정수 비교를 수행하여 순서를 설정한다.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public Int32 CompareTo(UiTreeDataNode other)
        {
            // A null argument makes this node sort first; otherwise nodes are ordered by Level
            // only. Example: levels 3 and 1 give 2, and equal levels give 0.
            if (other == null)
            {
                return -1;
            }
            return this.Level - other.Level;
        }

        #endregion

        #region Convenience 속성

        public bool IsAlive
        {
            // Set to true once a tree has adopted the node, and false again once Tree is cleared.
            get { return this.Tree != null; }
        }

        public bool HasChildren
        {
            get { return this.FirstChildNode != null; }
        }

        public bool IsParentOf(UiTreeDataNode testDataNode)
        {
            bool result = false;

            if (testDataNode != null)
            {
                result = (testDataNode.ParentNode == this);
            }

            return result;
        }

        public bool IsChildOf(UiTreeDataNode testDataNode)
        {
            bool result = false;

            if (testDataNode != null)
            {
                result = testDataNode.IsParentOf(this);
            }

            return result;
        }

        public bool IsAncestorOf(UiTreeDataNode testDataNode)
        {
            bool result = false;

            // Climbs from testDataNode while it is deeper than this node. Example: this at level 1
            // and test at level 3 climb to level 2 and then level 1, and are true if that node is
            // this one. A node is never its own ancestor, because equal levels skip the loop.
            while (testDataNode != null && testDataNode.Level > this.Level)
            {
                testDataNode = testDataNode.ParentNode;
                if (testDataNode == this)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        public bool IsDescendantOf(UiTreeDataNode testDataNode)
        {
            bool result = false;

            if (testDataNode != null)
            {
                result = testDataNode.IsAncestorOf(this);
            }

            return result;
        }

        public bool IsSiblingOf(UiTreeDataNode testDataNode)
        {
            bool result = false;

            if (testDataNode != null)
            {
                // Both nodes need the same non-null parent, so a root node is never a sibling. A
                // node with a parent counts as its own sibling.
                result = testDataNode.ParentNode != null &&
                         this.ParentNode != null &&
                         testDataNode.ParentNode == this.ParentNode;
            }

            return result;
        }

        public bool LogicallyEquals(UiTreeDataNode testDataNode)
        {
            bool result = false;
            if (testDataNode != null)
            {
                // Besides the same instance, two nodes are equal when they share the same
                // ServerNode reference and their ObjectInfo has the same class id and the same Id.
                result = this.AbsolutelyEquals(testDataNode);
                if (result == false &&
                    (testDataNode.ServerNode == this.ServerNode) &&
                    testDataNode.ObjectInfo != null && this.ObjectInfo != null)
                {
                    result = (testDataNode.ObjectInfo.ObjectClassId == this.ObjectInfo.ObjectClassId) &&
                             (testDataNode.ObjectInfo.Id == this.ObjectInfo.Id);
                }
            }

            return result;
        }
        /// <summary>
        /// 비교 DateNode와 정확히 일치하는 객체인지 확인
        /// </summary>
        /// <param name="testDataNode"></param>
        /// <returns></returns>
        public bool AbsolutelyEquals(UiTreeDataNode testDataNode)
        {
            return this == testDataNode;
        }

        /// <summary>
        /// ServerNO가 동일한 DataTreeNode인지 확인
        /// </summary>
        /// <param name="testDataNode"></param>
        /// <returns></returns>
        public bool IsUnderIdenticalServer(UiTreeDataNode testDataNode)
        {
            bool result = false;
            if (testDataNode != null)
            {
                WelneTro.UiObject.UiServerNO serverNO = testDataNode.ServerNO;
                // Both server numbers must be non-null and non-empty, so two empty numbers never
                // match.
                if (serverNO != null && !serverNO.IsEmpty
                    && ServerNO != null && !ServerNO.IsEmpty)
                {
                    result = (testDataNode.ServerNO == this.ServerNO);
                }
            }
            return result;
        }

        #endregion

        #region INotifyPropertyChanged 멤버
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(String propertyName)
        {
            // Raises the event only when a handler is attached; it is public so that other code
            // can raise it for any name.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
