using System.Windows;
using System.Windows.Controls;

namespace SyvoRo.Setup
{
    /// <summary>
    /// OptionsControl.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class OptionsControl : UserControl
    {
        /// <summary>
        /// The XAML binds to this control by the name m_optionsControl, so that name must stay in
        /// sync.
        /// </summary>
        public OptionsControl()
        {
            InitializeComponent();
        }

        public string FolderPath
        {
            // The path is never validated here; text typed into txtPath reaches this property
            // unchanged, including an empty string.
            get { return (string)GetValue(FolderPathProperty); }
            set { SetValue(FolderPathProperty, value); }
        }

        // Using a DependencyProperty as the backing store for FolderPath.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty FolderPathProperty =
            DependencyProperty.Register("FolderPath", typeof(string), typeof(OptionsControl), new UIPropertyMetadata(@"C:\Program Files\SyvoRo\"));


        public bool IsAddShortcut
        {
            get { return (bool)GetValue(IsAddShortcutProperty); }
            set { SetValue(IsAddShortcutProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsAddShortcut.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsAddShortcutProperty =
            DependencyProperty.Register("IsAddShortcut", typeof(bool), typeof(OptionsControl), new UIPropertyMetadata(true));



        public bool IsAddStartMenu
        {
            get { return (bool)GetValue(IsAddStartMenuProperty); }
            set { SetValue(IsAddStartMenuProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsAddStartMenu.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsAddStartMenuProperty =
            DependencyProperty.Register("IsAddStartMenu", typeof(bool), typeof(OptionsControl), new UIPropertyMetadata(true));

        /// <summary>
        /// Defaults to true, so the server part is set up unless the user unchecks it.
        /// </summary>
        public bool IsSetupServer
        {
            get { return (bool)GetValue(IsSetupServerProperty); }
            set { SetValue(IsSetupServerProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsSetupServer.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsSetupServerProperty =
            DependencyProperty.Register("IsSetupServer", typeof(bool), typeof(OptionsControl), new UIPropertyMetadata(true));

        /// <summary>
        /// Setting FolderPath here also updates txtPath through its TwoWay binding, so the text box
        /// and the property never disagree.
        /// </summary>
        private void btnSelectPath_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Only an OK result overwrites FolderPath, so cancelling the dialog keeps the
                // previous path. The dialog does not start at the current FolderPath, and
                // SelectedPath has no trailing backslash, unlike the default value.
                FolderPath = dlg.SelectedPath;
            }
        }
    }
}
