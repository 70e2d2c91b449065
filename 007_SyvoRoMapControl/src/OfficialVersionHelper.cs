using System.Reflection;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// 正式版判断：地图编辑只在正式版中可用。试用版由构建时给程序加上预发布版本标签
    /// （如 1.0.0-trial）区分，运行时不能改变。
    /// </summary>
    public static class OfficialVersionHelper
    {
        public static bool IsOfficialVersion()
        {
            Assembly assembly = Assembly.GetEntryAssembly() ?? typeof(OfficialVersionHelper).Assembly;
            AssemblyInformationalVersionAttribute version = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
            if (version == null || string.IsNullOrEmpty(version.InformationalVersion))
            {
                return true;
            }
            string text = version.InformationalVersion;
            int metadata = text.IndexOf('+');
            if (metadata >= 0)
            {
                text = text.Substring(0, metadata);
            }
            return text.IndexOf('-') < 0;
        }
    }
}
