namespace WelneTro.Utility.MultiLanguage
{
    /// <summary>
    /// 按调用者查找文本, 先于语言文件
    /// </summary>
    public interface IContextProvider
    {
        /// <returns>文本, 没有时为 null</returns>
        string FindText(string key, object context);
    }

    /// <summary>
    /// 不按调用者查找, 文本全部来自语言文件
    /// </summary>
    public class DummyContextProvider : IContextProvider
    {
        public string FindText(string key, object context)
        {
            return null;
        }
    }
}
