/*
 * Shows a reader index as text: DisplayText returns the index's ToString result, so an index of 3
 * displays as "3".
 */
namespace WelneTro.Common
{
    using WelneTro.UiObject;

    public class ItemReaderDisplayer : ItemDisplayer
    {
        int m_readerIndex;

        internal ItemReaderDisplayer(int readerIndex)
        {
            m_readerIndex = readerIndex;
        }

        public override string DisplayText
        {
            get
            {
                return m_readerIndex.ToString();
            }
        }
    }
}
