namespace WelneTro.Utility.MultiLanguage
{
    /// <summary>
    /// 语言选择: 选中的语言项优先, 没有选中时为默认语言
    /// </summary>
    public class LanguageService
    {
        /// <summary>
        /// 没有选择语言时使用的语言
        /// </summary>
        public const string DefaultLanguage = "zh-CN";

        /// <summary>
        /// 用户选择的语言, 设置后文本按新语言查找
        /// </summary>
        public static LanguageItem SelectLanguageItem { get; set; }

        /// <summary>
        /// 当前语言名, 即语言文件名 "_" 后的部分 (zh-CN, en-EN)
        /// </summary>
        public string CurrentLanguage
        {
            get { return SelectLanguageItem != null ? SelectLanguageItem.Name : DefaultLanguage; }
        }
    }

    /// <summary>
    /// 一种语言
    /// </summary>
    public class LanguageItem
    {
        public LanguageItem(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
