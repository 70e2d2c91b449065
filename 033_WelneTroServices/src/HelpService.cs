/*
 * Maps an object, a type or a string key to its own XML help file in the HelpItem folder under
 * UiServices.Path.HelpPath. If that file exists, it is passed to a replaceable display delegate;
 * otherwise an empty help file is created in its place. The default delegate loads the file into a
 * HelpBrowse control in an 800x600 window, and double-clicking an item there opens that item's
 * file through the shell. The one lazily created instance holds the delegate and is reached
 * through Help, since the constructor is private.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Windows;
using WelneTro.Tree;
using System.Security;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Interop;

namespace WelneTro.Services
{
    /// <summary>
    /// 帮助服务类
    /// </summary>
    public class HelpService
    {
        //单例对象
        private static HelpService s_helpService;
        //执行项目地节点
        private ShowHelpActionHanlder _showHelpAction;
        /// <summary>
        /// 帮助服务类的构造函数
        /// </summary>
        private HelpService()
        {
            // 默认在窗口中用 HelpBrowse 显示帮助文件
            _showHelpAction = ShowHelpWindow;
        }

        /// <summary>
        /// Default display action: when LoadXML returns false, no window is shown and nothing is
        /// reported to the caller.
        /// </summary>
        private static void ShowHelpWindow(string helpFileName)
        {
            WelneTro.HelpManager.HelpBrowse helpBrowse = new WelneTro.HelpManager.HelpBrowse();
            if (helpBrowse.LoadXML(helpFileName))
            {
                // Each window gets its own HelpBrowse, so this handler is attached once for every
                // help file that is shown.
                helpBrowse.MouseDoubleHelpItemHandler += OpenHelpItemFile;
                Window window = new Window
                {
                    Title = helpBrowse.HelpTitle,
                    Content = helpBrowse,
                    Width = 800,
                    Height = 600,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };
                window.Show();
            }
        }

        /// <summary>
        /// 双击帮助项时打开它的操作文件（相对路径按帮助文件所在目录）
        /// </summary>
        private static void OpenHelpItemFile(object sender, WelneTro.HelpManager.MouseHelpItemEventArgs e)
        {
            WelneTro.HelpManager.HelpBrowse helpBrowse = sender as WelneTro.HelpManager.HelpBrowse;
            // Ends without action when the event carries no item or the item has an empty
            // open-file setting.
            string operFile = e.Item == null ? null : e.Item.HelpInfo.m_strOpenFile;
            if (helpBrowse != null && !string.IsNullOrEmpty(operFile))
            {
                // A relative path is joined to LoadPath by plain concatenation, so "C:\Help\" +
                // "a.doc" gives "C:\Help\a.doc"; this only yields that result when LoadPath ends
                // with a separator.
                string fileName = System.IO.Path.IsPathRooted(operFile) ? operFile : helpBrowse.LoadPath + operFile;
                if (File.Exists(fileName))
                {
                    // UseShellExecute makes the file open with the program associated with its
                    // type.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(fileName) { UseShellExecute = true });
                }
            }
        }

        /// <summary>
        /// 执行项目地节点
        /// </summary>
        public ShowHelpActionHanlder ShowHelpAction
        {
            get { return _showHelpAction; }
            // Assigning null makes ShowHelp(string) do nothing for help files that already exist.
            set { _showHelpAction = value; }
        }

        /// <summary>
        /// 帮助静态类的唯一实例
        /// </summary>
        public static HelpService Help
        {
            get
            {
                // The instance is built on the first read of Help and reused afterwards.
                if (s_helpService == null)
                {
                    s_helpService = new HelpService();
                }
                return s_helpService;
            }
        }

        #region //创建一个新的帮助项目xml
        /// <summary>
        /// 创建一个新的帮助项目xml
        /// </summary>
        /// <param name="helpFileName"></param>
        /// <returns></returns>
        public bool CreateHelpItem(string helpFileName)
        {
            bool createHelpFileResult = false;
            if (!string.IsNullOrEmpty(helpFileName))
            {
                // An existing file is left untouched and the method returns false.
                if (!File.Exists(helpFileName))
                {
                    try
                    {
                        // Writes a document holding only a Root element with an empty HelpTitle
                        // attribute.
                        using (FileStream stream = new FileStream(helpFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
                        {
                            XDocument helpDocument = new XDocument(new XDeclaration("1.0", "utf-8", "yes"));
                            XElement rootElement = new XElement("Root");
                            rootElement.SetAttributeValue("HelpTitle", "");
                            helpDocument.Add(rootElement);
                            helpDocument.Save(stream);
                            createHelpFileResult = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure is reported through TestHelper and the method returns false.
                        TestHelper.OutputErrorMsg(string.Format("创建帮助文件失败,原因:{0}", ex.Message), true);
                    }
                }
            }
            return createHelpFileResult;
        }
        #endregion

        #region //显示/新增帮助功能
        /// <summary>
        /// 显示/新增帮助功能
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="extendKey"></param>
        public void ShowHelp(object obj, string extendKey = "")
        {
            if (obj != null)
            {
                this.ShowHelp(obj.GetType(), extendKey);
            }
        }

        /// <summary>
        /// 显示/新增帮助功能
        /// </summary>
        /// <param name="type"></param>
        /// <param name="extendKey"></param>
        public void ShowHelp(Type type, string extendKey = "")
        {
            if (type != null)
            {
                // The key is the full type name plus an optional suffix: type MyApp.Form1 with
                // extendKey "Edit" gives "MyApp.Form1.Edit", and an empty extendKey gives
                // "MyApp.Form1".
                this.ShowHelp(string.Format("{0}{1}", type.ToString(), string.IsNullOrEmpty(extendKey) ? "" : "." + extendKey));
            }
        }
        /// <summary>
        /// 显示/新增帮助功能
        /// </summary>
        /// <param name="uniqueKey"></param>
        public void ShowHelp(string uniqueKey)
        {
            string helpItemPath = System.IO.Path.Combine(UiServices.Path.HelpPath, "HelpItem");
            if (!string.IsNullOrEmpty(uniqueKey))
            {
                // For example, the key "MyApp.Form1" resolves to
                // HelpPath\HelpItem\MyApp.Form1.xml.
                string helpFileName = System.IO.Path.Combine(helpItemPath, uniqueKey + ".xml");
                if (File.Exists(helpFileName))
                {
                    //显示界面
                    if (this.ShowHelpAction != null)
                    {
                        this.ShowHelpAction.Invoke(helpFileName);
                    }
                    // Returns after the display step even when no delegate is set.
                    return;
                }
                else
                {
                    // When the file is missing, the folder and an empty help file are created but
                    // nothing is shown, so a later call with the same key displays the new file.
                    // The result of CreateHelpItem is ignored.
                    if (!Directory.Exists(helpItemPath))
                    {
                        Directory.CreateDirectory(helpItemPath);
                    }
                    //还不存在地址，执行创建
                    this.CreateHelpItem(helpFileName);
                }
            }
        }
        #endregion
    }
}
