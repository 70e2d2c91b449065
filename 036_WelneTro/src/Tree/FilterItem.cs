using WelneTro.UiObject;

namespace WelneTro.Tree
{
    /// <summary>
    /// 树的过滤条件: 类型 (IsControlSubs 时包括其子类型), IsSingleNodeFilter 时只匹配 Id 这一个对象
    /// </summary>
    public class FilterItem
    {
        public FilterItem()
        {
            Enable = true;
        }

        public FilterItem(int classId)
            : this()
        {
            ClassaID = classId;
        }

        public FilterItem(UiClassID classId)
            : this((int)classId)
        {
        }

        /// <summary>
        /// 类型 ID
        /// </summary>
        public int ClassaID { get; set; }

        /// <summary>
        /// 对象 ID, 仅 IsSingleNodeFilter 时使用
        /// </summary>
        public int Id { get; set; }

        public bool Enable { get; set; }

        /// <summary>
        /// 是否也作用于子类型
        /// </summary>
        public bool IsControlSubs { get; set; }

        /// <summary>
        /// 是否只匹配 Id 这一个对象
        /// </summary>
        public bool IsSingleNodeFilter { get; set; }

        /// <summary>
        /// 对象是否符合本条件
        /// </summary>
        public bool IsMatch(UiClassID classId, int id)
        {
            bool isMatch = (int)classId == ClassaID
                || (IsControlSubs && UiNameObject.IsDerivedFrom(classId, (UiClassID)ClassaID));
            if (isMatch && IsSingleNodeFilter)
            {
                isMatch = id == Id;
            }
            return isMatch;
        }
    }
}
