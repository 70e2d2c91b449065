namespace SyvoRo.MapControl
{
    /// <summary>
    /// 正式版判断：地图编辑只在正式版中可用。决定正式版的授权信息不在本程序中，
    /// 没有它时按试用版处理。
    /// </summary>
    public static class OfficialVersionHelper
    {
        public static bool IsOfficialVersion()
        {
            return false;
        }
    }
}
