/*
 * Starts the setup program by initializing localized text and a resource folder path, then looking
 * in the machine's uninstall registry for an existing SyvoRo entry. If an entry is found, the user
 * chooses between running its uninstaller and exiting, or opening the main window on the installed
 * folder. If no entry is found, the window opens with an empty path. A user outside the
 * Administrators group is first asked whether to continue. The application is registered with the
 * dump helper last, on every path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Windows;
using Microsoft.Win32;
using WelneTro.DumpHelper;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.Setup
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        public App()
        {
        }

        /// <summary>
        /// Stays null unless RunApplication opens the main window.
        /// </summary>
        private MainWindow m_win = null;

        #region Private Method

        private void Application_Startup(object sender, StartupEventArgs e)
        {

            MultiLanguageProvider.Instance.Initialize(new DummyContextProvider());
            new PathService(AppDomain.CurrentDomain.BaseDirectory + @"Resource\ApplicationFile\");

            string uninstallPath = GetRegistry();

            if (!string.IsNullOrEmpty(uninstallPath))
            {
                // Yes hands over to the existing uninstaller, and No keeps setup running against
                // the installed folder.
                if (MessageBox.Show(MultiLanguageHelper.GetMultiLanguage("App.SetupTip"), MultiLanguageHelper.GetMultiLanguage("Common.AppTitle"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    if (File.Exists(uninstallPath))
                    {
                        Process.Start(uninstallPath);
                        // Shutdown returns rather than ending the method, so the dump registration
                        // below still runs.
                        Current.Shutdown();
                    }
                    else
                    {
                        MessageBox.Show(MultiLanguageHelper.GetMultiLanguage("App.UninstallFileNotExists"));
                        Current.Shutdown();
                    }
                }
                else
                {
                    FileInfo fileInfo = new FileInfo(uninstallPath);
                    RunApplication(fileInfo.DirectoryName);
                }
            }
            else
            {
                // An empty path tells the main window that no existing installation was found.
                RunApplication("");
            }

            DumpHelper.GetDumpInstance().RegisterApplication(Current);
        }

        private void RunApplication(string path)
        {
            bool isRun = true;
            // Only non-administrators see the prompt, and answering No shuts the program down
            // without creating a window.
            if (!IsPCAdministrator)
            {
                if (MessageBox.Show(MultiLanguageHelper.GetMultiLanguage("Common.RunTip"), MultiLanguageHelper.GetMultiLanguage("Common.AppTitle"), MessageBoxButton.YesNo) == MessageBoxResult.No)
                {
                    isRun = false;
                }
            }

            if (isRun)
            {
                if (string.IsNullOrEmpty(path))
                {
                    m_win = new MainWindow("");
                }
                else
                {
                    m_win = new MainWindow(path);
                }

                Current.MainWindow = m_win;
                m_win.Show();
            }
            else
            {
                Current.Shutdown();
            }
        }

        /// <summary>
        /// True only when the current token is in the built-in Administrators group; a missing
        /// identity or any exception yields false.
        /// </summary>
        private bool IsPCAdministrator
        {
            get
            {
                bool admin = false;
                WindowsIdentity identity = WindowsIdentity.GetCurrent(TokenAccessLevels.AllAccess);
                try
                {
                    if (identity != null)
                    {
                        WindowsPrincipal principal = new WindowsPrincipal(identity);
                        SecurityIdentifier administratorsGroup = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
                        admin = principal.IsInRole(administratorsGroup);
                    }
                }
                catch (Exception)
                {
                }
                return admin;
            }
        }

        /// <summary>
        /// Returns the UninstallString of the SyvoRo uninstall key, or an empty string when the key
        /// or value is absent or any step throws.
        /// </summary>
        private string GetRegistry()
        {
            string path = "";
            try
            {
                string uninstallKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
                // The keys are opened read-only, so no elevation is needed to find an
                // existing installation.
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(uninstallKeyPath, false);

                if (regKey.OpenSubKey("SyvoRo", false) != null)
                {
                    regKey = regKey.OpenSubKey("SyvoRo", false);
                    // The empty default keeps ToString from running on null when the value is
                    // missing.
                    path = regKey.GetValue("UninstallString", "").ToString();
                    regKey.Close();
                }
            }
            catch
            {
            }

            return path;
        }

        #endregion
    }
}
