/*
 * Static entry point for the path registration, the shared language service and text lookups, all
 * of which go through the single provider instance. Path stays null until a PathService is
 * constructed, and until then the provider reads from the MultiLanguage folder under the base
 * directory.
 */
namespace WelneTro.Utility.MultiLanguage
{
    using System;

    /// <summary>
    /// 多语言服务入口: 路径、当前语言、文本
    /// </summary>
    public static class Services
    {
        private static readonly LanguageService s_language = new LanguageService();

        /// <summary>
        /// 语言文件所在的程序目录, 由 PathService 的构造登记
        /// </summary>
        public static PathService Path { get; set; }

        /// <summary>
        /// 当前语言
        /// </summary>
        public static LanguageService Language
        {
            get { return s_language; }
        }

        /// <summary>
        /// 枚举值的文本, 键为 "枚举类型名.值名", 字典中没有时返回值名
        /// </summary>
        public static string GetText(this Enum value)
        {
            return Text.GetText(value);
        }

        /// <summary>
        /// 按键取文本
        /// </summary>
        public static class Text
        {
            public static string GetText(string key, object context = null)
            {
                return MultiLanguageProvider.Instance.GetText(key, context);
            }

            public static string GetText(Enum value)
            {
                if (value == null)
                {
                    return string.Empty;
                }
                string name = value.ToString();
                // Uses FindText rather than GetText, so a missing entry falls back to the bare
                // value name: Mode.Auto with no entry gives Auto, not Mode.Auto.
                string text = MultiLanguageProvider.Instance.FindText(value.GetType().Name + "." + name, null);
                return text ?? name;
            }
        }
    }
}
