using System.Windows.Controls;

namespace SyvoRo.Setup
{
    /// <summary>
    /// SetupProgressControl.xaml 的交互逻辑：安装进度
    /// </summary>
    public partial class SetupProgressControl : UserControl
    {
        public SetupProgressControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 设置进度条的起止值，并回到起始值
        /// </summary>
        public void SetProgressNumber(int minimum, int maximum)
        {
            progressBar.Minimum = minimum;
            progressBar.Maximum = maximum;
            progressBar.Value = minimum;
        }

        /// <summary>
        /// 进度前进 step 步，显示当前步骤的说明
        /// </summary>
        public void SetProgressValue(int step, string text)
        {
            progressBar.Value += step;
            txtProgress.Text = text;
            txtProgress.ToolTip = text;
        }
    }
}
