/*
 * Sets up the application at startup. It initializes the multi-language provider, points the path
 * service at the application's base directory, loads a style, and then creates and shows the main
 * window.
 */
using System;
using System.Windows;

namespace WelneTro.GenerateConf
{
    using System.Windows.Threading;

    using VCom.Windows;

    using WelneTro.Utility.MultiLanguage;
    using System.IO;


    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {

            MultiLanguageProvider.Instance.Initialize(new DummyContextProvider());
            // This runs before MainWindow is constructed, so the path is already set when that
            // constructor runs.
            Services.Path = new PathService(AppDomain.CurrentDomain.BaseDirectory);
            StyleManager.LoadStyle("");
            var window = new MainWindow();
            window.Show();

        }
    }
}
