namespace WelneTro.Utility.MultiLanguage
{
    /// <summary>
    /// 程序目录; 构造时登记为 Services.Path, 语言文件在其下的 MultiLanguage 目录
    /// </summary>
    public class PathService
    {
        private readonly string m_strAppPath;

        public PathService(string appPath)
        {
            m_strAppPath = appPath;
            Services.Path = this;
            MultiLanguageProvider.Instance.Reset();
        }

        /// <summary>
        /// 程序根目录
        /// </summary>
        public string AppPath
        {
            get { return m_strAppPath; }
        }

        /// <summary>
        /// 语言文件目录
        /// </summary>
        public string LanguagePath
        {
            get { return System.IO.Path.Combine(m_strAppPath, "MultiLanguage"); }
        }
    }
}
