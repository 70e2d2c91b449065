/*
 * Presents a UiNameObject in a display list by copying its id, class ID, server number, name,
 * modify time and attributes when constructed. Only when the caller asks does it also keep the
 * object, and then later FullName changes are written back to it as well.
 */
namespace WelneTro.Common
{
    using WelneTro.UiObject;

    /// <summary>
    /// 在显示框的标识类。
    /// </summary>
    public class ItemNameObjectDisplayer:ItemDisplayer
    {
        private UiNameObject m_nameObject = null;
        /// <summary>
        /// 返回关联的对象。
        /// </summary>
        public UiNameObject NameObject 
        {
            get { return m_nameObject; }
        }

        /// <summary>
        /// 用于定义一个临时变量。
        /// </summary>
        /// <param name="classid"></param>
        /// <param name="objectID"></param>
        public ItemNameObjectDisplayer(UiClassID classid, int objectID)            
        {
            // Builds a bare instance from class ID and id alone; NameObject stays null, so
            // FullName changes stay local.
            Id = objectID;
            ObjectClassId = classid;
        }

        /// <summary>
        /// With toSetNameObject false the object is only copied from, not kept, and NameObject
        /// stays null; with a null nameObject every copied property keeps its default.
        /// </summary>
        internal ItemNameObjectDisplayer(UiNameObject nameObject, bool toSetNameObject = false)
        {
            if (toSetNameObject)
            {
                m_nameObject = nameObject;
            }
            
            if (nameObject != null)
            {
                Id = nameObject.Id;
                ObjectClassId = nameObject.ObjectClassId;
                ServerNO = nameObject.ServerNO;
                FullName = nameObject.FullName;
                ModifiedTime = nameObject.ModifyTime;
                NameObjectAttributeAttribute = new ItemDisplayerAttribute(nameObject.NameObjectAttribute);
            }
        }

        public override string FullName
        {
            get
            {
                return base.FullName;
            }
            set
            {
                // Writing to the kept object before the base property keeps both names equal;
                // without a kept object only the displayed name changes.
                if (m_nameObject != null)
                {
                    m_nameObject.FullName = value;
                }
                
                base.FullName = value;
            }
        }

        public override bool IsNameObjectDisplayer
        {
            get
            {
                return true;
            }
        }
    }
}
