/*
 * At startup, sets up multi-language support and its path service, loads a style, then creates and
 * shows the main window.
 */
using System;
using System.Windows;
using WelneTro.Utility.MultiLanguage;

namespace WelneTro.GenerateDatabase {
    /// <summary>
    /// App.xaml 的互動邏輯
    /// </summary>
    public partial class App : Application {
        private void Application_Startup(object sender, StartupEventArgs e) {
            MultiLanguageProvider.Instance.Initialize(new DummyContextProvider());
            // The path service is given the application's base directory rather than the current
            // working directory.
            WelneTro.Utility.MultiLanguage.Services.Path = new PathService(AppDomain.CurrentDomain.BaseDirectory);
            VCom.Windows.StyleManager.LoadStyle("");

            var mainWindow = new MainWindow();
            mainWindow.Show(null);
        }
    }
}
