/*
 * Resolves language keys to text for the whole process through one shared instance. A registered
 * context provider is asked first, then a dictionary built from the language files of the current
 * language. The dictionary is built lazily inside FindText under a lock. It is rebuilt whenever
 * the current language differs from the one it was built for, or after Reset cleared it, and each
 * rebuild is also pushed into WPF application resources. Initialize installs the context provider
 * and forces the first load.
 */
namespace WelneTro.Utility.MultiLanguage
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// 语言文件的文本: 读取语言目录下所有 "名称_语言.xaml" 资源字典中的 x:Key 字符串,
    /// 语言改变或路径改变后重新读取
    /// </summary>
    public partial class MultiLanguageProvider
    {
        /// <summary>
        /// XAML namespace of the x:Key attribute that marks each string entry in a language file.
        /// </summary>
        private static readonly XNamespace s_xamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly MultiLanguageProvider s_instance = new MultiLanguageProvider();

        private readonly object m_lock = new object();
        private IContextProvider m_contextProvider;
        private Dictionary<string, string> m_texts;
        /// <summary>
        /// Language the cached dictionary was built for; it is compared with the current language
        /// on every lookup, so a language switch reloads without calling Reset.
        /// </summary>
        private string m_loadedLanguage;

        private MultiLanguageProvider()
        {
        }

        public static MultiLanguageProvider Instance
        {
            get { return s_instance; }
        }

        public void Initialize(IContextProvider contextProvider)
        {
            m_contextProvider = contextProvider;
            Reset();
            // An empty key skips the context provider and only forces the load and resource push
            // for the current language; the returned value is discarded.
            FindText(string.Empty, null);
        }

        /// <summary>
        /// 取文本, 没有时返回键本身
        /// </summary>
        public string GetText(string key, object context)
        {
            if (string.IsNullOrEmpty(key))
            {
                return key;
            }
            return FindText(key, context) ?? key;
        }

        /// <summary>
        /// 取文本, 没有时为 null
        /// </summary>
        public string FindText(string key, object context)
        {
            // Read once into a local, so one lookup uses a single provider even if Initialize
            // replaces it meanwhile; a non-null answer from it overrides the language files.
            IContextProvider contextProvider = m_contextProvider;
            if (contextProvider != null && key.Length > 0)
            {
                string text = contextProvider.FindText(key, context);
                if (text != null)
                {
                    return text;
                }
            }

            string language = Services.Language.CurrentLanguage;
            Dictionary<string, string> texts;
            bool loaded = false;
            lock (m_lock)
            {
                if (m_texts == null || m_loadedLanguage != language)
                {
                    m_texts = Load(language);
                    m_loadedLanguage = language;
                    loaded = true;
                }
                texts = m_texts;
            }
            // The push runs outside the lock, and only in the call that rebuilt the dictionary.
            if (loaded)
            {
                ApplyToApplication(texts);
            }

            string value;
            return texts.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// 下次取文本时重新读取语言文件
        /// </summary>
        public void Reset()
        {
            lock (m_lock)
            {
                m_texts = null;
            }
        }

        private static Dictionary<string, string> Load(string language)
        {
            Dictionary<string, string> texts = new Dictionary<string, string>();
            string folder = Services.Path != null
                ? Services.Path.LanguagePath
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MultiLanguage");
            // A missing folder gives an empty dictionary, so every lookup finds null and GetText
            // falls back to the key.
            if (!Directory.Exists(folder))
            {
                return texts;
            }

            // Files are read in ordinal path order, and a later file overwrites an earlier one's
            // key: for language L, if A_L.xaml and B_L.xaml both define Save, the text from
            // B_L.xaml wins.
            foreach (string file in Directory.GetFiles(folder, "*_" + language + ".xaml", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                XDocument doc = XDocument.Load(file);
                foreach (XElement element in doc.Root.Elements())
                {
                    XAttribute key = element.Attribute(s_xamlNamespace + "Key");
                    if (key != null)
                    {
                        texts[key.Value] = element.Value;
                    }
                }
            }
            return texts;
        }

        /// <summary>
        /// 在 WPF 程序中, 把文本放入程序资源, 供 DynamicResource 使用
        /// </summary>
        private static void ApplyToApplication(Dictionary<string, string> texts)
        {
            if (AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == "PresentationFramework"))
            {
                ApplicationResources.Apply(texts);
            }
        }
    }
}
