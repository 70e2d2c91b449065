/*
 * Builds a borderless dialog with no caption, no taskbar entry and no window buttons. It opens
 * maximized, so it fills the screen with nothing but its content.
 */
using VCom.Windows;
using System.Windows;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// 无标题全屏窗口
    /// </summary>
    public class FullScreenDialog : BasePopupDialog
    {
        public FullScreenDialog()
        {
            this.CaptionHeight = 0;
            this.WindowStyle = WindowStyle.None;
            this.ShowInTaskbar = false;
            this.MaximizeButtonVisibility = Visibility.Collapsed;
            this.MinimizeButtonVisibility = Visibility.Collapsed;
            this.CloseButtonVisibility = Visibility.Collapsed;
            this.WindowState = UiWindowState.Maximized;
        }
    }
}
