/*
 * Dialog that asks how many times to copy. CopyTimes holds the count and starts at 1. OK accepts
 * the count only when it is at least 1, after which the caller can read CopyTimes.
 */
using System.Windows;
using System.Windows.Controls;
using VCom.Windows;
using VCom.Windows.Controls.Editor;

namespace WelneTro.GenerateConf
{
    /// <summary>
    /// InputCopyTimesDialog.xaml 的交互逻辑
    /// </summary>
    public partial class InputCopyTimesDialog : BaseWindow
    {
        private bool m_isUpdate = false;
        public InputCopyTimesDialog()
        {
            InitializeComponent();

        }

        /// <summary>
        /// A dependency property, which WPF bindings can target; its default is 1.
        /// </summary>
        public static readonly DependencyProperty CopyTimesProperty =
            DependencyProperty.Register("CopyTimes", typeof(int), typeof(InputCopyTimesDialog), new UIPropertyMetadata(1));

        public int CopyTimes
        {
            get { return (int)GetValue(CopyTimesProperty); }
            set { SetValue(CopyTimesProperty, value); }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // A count of zero or below shows a prompt and returns before DialogResult is set.
            if(CopyTimes<1)
            {
                UiMessageBox.ShowDialog("请输入复制次数！", null);
                return;
            }

            this.DialogResult = VCom.Windows.DialogResult.OK;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = VCom.Windows.DialogResult.Cancel;
        }
    }
}
