using System.Windows;
using System.Windows.Controls;

namespace SyvoRo.Setup
{
    /// <summary>
    /// SetupFinishedControl.xaml 的交互逻辑：安装完成，可选择立即配置数据库
    /// </summary>
    public partial class SetupFinishedControl : UserControl
    {
        public SetupFinishedControl()
        {
            InitializeComponent();
            txtFinished.Text = WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("SetupFinishedControl.Finished");
            cbSettingDatabase.Content = WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("SetupFinishedControl.SettingDatabase");
        }

        /// <summary>
        /// 完成时是否启动数据库生成工具；非服务器安装时由安装窗口关闭
        /// </summary>
        public bool IsSettingDatabase
        {
            get { return (bool)GetValue(IsSettingDatabaseProperty); }
            set { SetValue(IsSettingDatabaseProperty, value); }
        }

        public static readonly DependencyProperty IsSettingDatabaseProperty =
            DependencyProperty.Register("IsSettingDatabase", typeof(bool), typeof(SetupFinishedControl), new UIPropertyMetadata(true));
    }
}
