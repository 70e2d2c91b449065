/*
 * Shows a fixed string given at construction; DisplayText returns the argument as passed, so a
 * null argument replaces the empty default with null.
 */
namespace WelneTro.Common
{
    using WelneTro.UiObject;

    public class ItemStringDisplayer : ItemDisplayer
    {
        private string m_displayText = "";        
        
        internal ItemStringDisplayer(string displayText)
        {
            m_displayText = displayText;
        }

        public override string DisplayText
        {
            get
            {
                return m_displayText;
            }
        }
    }
}
