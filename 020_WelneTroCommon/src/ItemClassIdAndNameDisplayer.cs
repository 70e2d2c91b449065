/*
 * Stands for a UI class by its ID, a display name and an optional numeric id, with no UiNameObject
 * behind it; ObjectClassId returns the ID given to the constructor.
 */
namespace WelneTro.Common
{
    using WelneTro.UiObject;

    public class ItemClassIdAndNameDisplayer : ItemDisplayer
    {
        private UiClassID m_UiClassId;

        public ItemClassIdAndNameDisplayer(UiClassID uiClassId, string uiClassName, int id = 0)
        {
            m_UiClassId = uiClassId;
            FullName = uiClassName;
            Id = id;
        }

        public override UiClassID ObjectClassId 
        {
            get
            {
                return m_UiClassId;
            }
        }
    }
}
