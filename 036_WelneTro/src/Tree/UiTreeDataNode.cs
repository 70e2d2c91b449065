/*
 * Builds a node by creating or taking its ObjectInfo displayer and recording the server node that
 * the node belongs to. Every constructor chains to the first one, which only stores ServerNode.
 * The overloads that take no server node pass null. Links, Level and Tree keep their defaults
 * until tree code sets them.
 */
using System;
using WelneTro.UiObject;
using System.Windows;
using WelneTro.Common;
using System.ComponentModel;
using System.Windows.Threading;


namespace WelneTro.Tree
{
    /// <summary>
    /// TreeView에 표시되는 하나의 데이터를 나타내는 클래스
    /// </summary>
    public partial class UiTreeDataNode : IComparable<UiTreeDataNode>, INotifyPropertyChanged
    {
        #region 생성자
        public UiTreeDataNode(UiTreeServerDataNode serverDataNode)
        {
            this.ServerNode = serverDataNode;
        }

        public UiTreeDataNode(UiClassID objectClassId, UiTreeServerDataNode serverDataNode)
            : this(serverDataNode)
        {
            // Zero or negative class ids create no object, so ObjectInfo stays null. DisplayText
            // then returns an empty string and ServerNO returns a default value.
            if (objectClassId > 0)
            {
                this.ObjectInfo =
                    ItemDisplayerBuilder.CreateItemDisplayer(
                    UiNameObject.CreateObject(objectClassId), false);
            }
        }

        public UiTreeDataNode(UiNameObject nameObject, UiTreeServerDataNode serverDataNode)
            : this(serverDataNode)
        {
            // The displayer is created with false as its second argument, the same as the class-id
            // overload above.
            this.ObjectInfo = ItemDisplayerBuilder.CreateItemDisplayer(nameObject, false);
        }

        public UiTreeDataNode(String displayText, UiTreeServerDataNode serverDataNode)
            : this(serverDataNode)
        {
            this.ObjectInfo = ItemDisplayerBuilder.CreateItemDisplayer(displayText);
        }

        public UiTreeDataNode(UiClassID uiClassId, String uiClassName, UiTreeServerDataNode serverDataNode)
            : this(serverDataNode)
        {
            this.ObjectInfo = ItemDisplayerBuilder.CreateItemDisplayer(uiClassId, uiClassName);
        }

        public UiTreeDataNode(UiClassID uiClassId, String uiClassName, Int32 id, UiTreeServerDataNode serverDataNode)
            : this(serverDataNode)
        {
            this.ObjectInfo = ItemDisplayerBuilder.CreateItemDisplayer(uiClassId, uiClassName, id);
        }

        /// <summary>
        /// 根节点 (显示文本)
        /// </summary>
        public UiTreeDataNode(String displayText)
            : this(displayText, (UiTreeServerDataNode)null)
        {
        }

        /// <summary>
        /// 服务器节点 (服务器对象), 它本身即是自己的 ServerNode
        /// </summary>
        public UiTreeDataNode(UiNameObject nameObject)
            : this(nameObject, (UiTreeServerDataNode)null)
        {
        }

        /// <summary>
        /// 服务器节点 (类型, 名称, ID)
        /// </summary>
        public UiTreeDataNode(UiClassID uiClassId, String uiClassName, Int32 id)
            : this(uiClassId, uiClassName, id, null)
        {
        }

        /// <summary>
        /// Uses a caller-supplied displayer as it is, without building a new one.
        /// </summary>
        public UiTreeDataNode(ItemDisplayer itemDisplayer, UiTreeServerDataNode serverDataNode)
            : this(serverDataNode)
        {
            this.ObjectInfo = itemDisplayer;
        }
        #endregion

        #region 소멸자
        ~UiTreeDataNode()
        {
        }
        #endregion
    }
}
