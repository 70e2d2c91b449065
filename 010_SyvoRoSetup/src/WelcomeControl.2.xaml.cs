using System.Windows.Controls;

namespace SyvoRo.Setup
{
    /// <summary>
    /// WelcomeControl.xaml 的交互逻辑
    /// </summary>
    public partial class WelcomeControl : UserControl
    {
        public WelcomeControl()
        {
            InitializeComponent();
            txtAgreement.Text = WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("WelcomeControl.Agreement");
        }
    }
}
