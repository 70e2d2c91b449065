/*
 * Reads an XAttribute's Value but returns null instead of throwing when the attribute is absent,
 * as in element.Attribute("x").GetValueText().
 */
using WelneTro.UiObject;
using WelneTro.Common;

namespace WelneTro.Common
{
    using WelneTro.UiObject;

    public static class LinqXmlExtension
    {
        public static string GetValueText(this System.Xml.Linq.XAttribute name)
        {
            if (name == null)
            {
                return null;
            }

            return name.Value;
        }
    }
}
