namespace WelneTro.Utility.MultiLanguage
{
    public static class MultiLanguageHelper
    {
        /// <summary>
        /// 取当前语言的文本; 字典中没有该键时返回键本身
        /// </summary>
        /// <param name="key">键, 如 "DeviceContentView.Control"</param>
        /// <param name="context">调用者 (对象或类型)</param>
        public static string GetMultiLanguage(this string key, object context = null)
        {
            return MultiLanguageProvider.Instance.GetText(key, context);
        }
    }
}
