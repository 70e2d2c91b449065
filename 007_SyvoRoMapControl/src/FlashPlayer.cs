/*
 * Resizable 640×480 dialog that plays the animation file given to its constructor in a flash
 * control.
 */
using System.Windows;
using VCom.Windows;
using WelneTro.FlashControl;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// 播放预案动画的对话框
    /// </summary>
    public class FlashPlayer : BasePopupDialog
    {
        private UiFlashControl m_FlashCtrl = new UiFlashControl();
        private string m_FilePath;

        public FlashPlayer(string filePath)
        {
            m_FilePath = filePath;
            this.Width = 640;
            this.Height = 480;
            this.IsResizable = true;
            // The control stays hidden until LoadFile succeeds, so a failed load leaves an empty
            // dialog.
            m_FlashCtrl.Visibility = Visibility.Hidden;
            this.Content = m_FlashCtrl;
            Play();
        }

        /// <summary>
        /// 从头加载并显示动画
        /// </summary>
        public void Play()
        {
            if (m_FlashCtrl.LoadFile(m_FilePath))
            {
                m_FlashCtrl.Visibility = Visibility.Visible;
            }
        }
    }
}
