using System;
using System.Windows.Media;

namespace SyvoRo.Windows.Controls
{
    /// <summary>
    /// 颜色对话框的结果与所选颜色
    /// </summary>
    public class DialogEventArgs : EventArgs
    {
        internal DialogResult DialogResult { get; set; }

        public SolidColorBrush SelectedColor { get; set; }
    }
}
