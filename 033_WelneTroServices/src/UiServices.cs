/*
 * Creates the shared path, tree-icon and offline-setting services once, in the static constructor,
 * and exposes them through read-only properties. PathService is built first because both later
 * steps take their file locations from its ConfigPath and TreeIconPath. The two later steps are
 * guarded separately, so either can fail, be logged and leave its property null without stopping
 * the other.
 */
namespace WelneTro.Services
{
    using System.IO;

    public static class UiServices
    {
        private static PathService s_path;
        private static TreeIconsConfigService s_treeIcons;
        private static OfflineControllorService s_offlineControllor;
        public static PathService Path
        {
            get => s_path; private set => s_path = value;
        }
        public static TreeIconsConfigService TreeIcons
        {
            get => s_treeIcons; private set => s_treeIcons = value;
        }
        public static OfflineControllorService OfflineControllor
        {
            get => s_offlineControllor; private set => s_offlineControllor = value;
        }
        static UiServices()
        {
            Path = new PathService();
            try
            {
                LoadTreeIcons();
            }
            catch
            {
                TestHelper.OutputErrorMsg("加载树配置文件失败 TreeConfig.xml", true);
            }

            try
            {
                string strOfflineOperatorConfigPath = System.IO.Path.Combine(Path.ConfigPath, "OfflineControllorConfig.xml");
                // OfflineControllorService already ignores a missing or unreadable file itself, so
                // that case still produces a service with default settings here.
                OfflineControllor = new OfflineControllorService(strOfflineOperatorConfigPath);
            }
            catch
            {
                TestHelper.OutputErrorMsg("加载离线配置文件失败 OfflineControllorConfig.xml", true);
            }
        }

        // The tree icons are WPF objects; loaded apart so that the type initializer also runs
        // where WPF is not there (the path alone is used), and the failure lands in its catch.
        private static void LoadTreeIcons()
        {
            string strConfigPath = System.IO.Path.Combine(Path.ConfigPath, "TreeConfig.xml");
            string strIconsPath = Path.TreeIconPath;
            TreeIcons = new TreeIconsConfigService(strConfigPath, strIconsPath);
            string strOtherConfigPath = System.IO.Path.Combine(Path.ConfigPath, "TreeOtherConfig.xml");
            // The second file is loaded into the same service after it has been constructed from
            // TreeConfig.xml.
            TreeIcons.LoadTreeOtherConfig(strOtherConfigPath);
        }
    }
}
