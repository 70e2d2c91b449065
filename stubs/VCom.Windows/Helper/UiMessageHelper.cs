// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// VCom.Util.UiMessageHelper, the text of a message box in the current language.
using WelneTro.Utility.MultiLanguage;

namespace VCom.Util
{
    public static class UiMessageHelper
    {
        /// <summary>The key's text in the current language; the key itself when no dictionary holds it.</summary>
        public static string GetMultiLangMessage(string key)
        {
            return MultiLanguageHelper.GetMultiLanguage(key);
        }
    }
}
