/*名字空间 WelneTro.HelpManager.HelpItem.cs
*功能：帮助步骤项 (图片、标题, 说明为提示)
*/
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace WelneTro.HelpManager
{
    /// <summary>
    /// A square tile with the step image above its title. It starts transparent and stays hidden
    /// until ShowItem fades it in. Once that fade ends, the arrow set by SetNextLine fades in, and
    /// only then is completion reported.
    /// </summary>
    public class HelpItem : UserControl
    {
        public const double DefaultWidth = 100;
        /// <summary>
        /// The item and its arrow each fade over 300 ms, so a step with an arrow takes about 600
        /// ms.
        /// </summary>
        private static readonly Duration s_showDuration = new Duration(TimeSpan.FromMilliseconds(300));

        private readonly Image m_image = new Image();
        private readonly TextBlock m_title = new TextBlock();
        private HelpLine m_nextLine;

        public HelpItem()
        {
            Width = DefaultWidth;
            Height = DefaultWidth;
            Opacity = 0;
            Cursor = System.Windows.Input.Cursors.Hand;

            m_image.Stretch = Stretch.Uniform;
            m_title.TextAlignment = TextAlignment.Center;
            m_title.TextTrimming = TextTrimming.CharacterEllipsis;
            DockPanel panel = new DockPanel();
            // The title is docked at the bottom and added first, so the image, added last, fills
            // the remaining space.
            DockPanel.SetDock(m_title, Dock.Bottom);
            panel.Children.Add(m_title);
            panel.Children.Add(m_image);
            Content = new Border { BorderBrush = Brushes.SteelBlue, BorderThickness = new Thickness(1), Padding = new Thickness(4), Child = panel };
        }

        /// <summary>
        /// 所属帮助文件
        /// </summary>
        public string HelpXmlPath { get; set; }

        public HelpInfo HelpInfo { get; private set; }

        public void SetHelpInfo(HelpInfo info)
        {
            HelpInfo = info;
            m_title.Text = info.m_strTitle;
            // An empty description gives no tooltip at all, not an empty one.
            ToolTip = string.IsNullOrEmpty(info.m_strDescribe) ? null : info.m_strDescribe;
            // Cleared first, so a step without a readable image does not keep the previous step's
            // picture.
            m_image.Source = null;
            if (!string.IsNullOrEmpty(info.m_strImagePath) && File.Exists(info.m_strImagePath))
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad reads the file during EndInit, so the image file is not held open
                // afterwards.
                image.CacheOption = BitmapCacheOption.OnLoad;
                // The path must be absolute; a relative path makes the Uri constructor throw.
                image.UriSource = new Uri(info.m_strImagePath, UriKind.Absolute);
                image.EndInit();
                m_image.Source = image;
            }
        }

        /// <summary>
        /// 指向下一项的箭头, 随本项之后显示
        /// </summary>
        public void SetNextLine(HelpLine line)
        {
            m_nextLine = line;
        }

        /// <summary>
        /// 显示本项 (及其后的箭头), 完成后调用 completed
        /// </summary>
        public bool ShowItem(ShowEffect effect, EventHandler<ShowCompleEventArgs> completed)
        {
            // The fade always starts from opacity 0, even if the item is already visible.
            DoubleAnimation animation = new DoubleAnimation(0, 1, s_showDuration);
            animation.Completed += (sender, e) =>
            {
                // completed is called exactly once per ShowItem: after the arrow's fade, or
                // straight away if there is no arrow.
                if (m_nextLine != null)
                {
                    DoubleAnimation lineAnimation = new DoubleAnimation(0, 1, s_showDuration);
                    lineAnimation.Completed += (s, args) => OnShowCompleted(completed);
                    m_nextLine.BeginAnimation(OpacityProperty, lineAnimation);
                }
                else
                {
                    OnShowCompleted(completed);
                }
            };
            BeginAnimation(OpacityProperty, animation);
            return true;
        }

        private void OnShowCompleted(EventHandler<ShowCompleEventArgs> completed)
        {
            if (completed != null)
            {
                // The item passes itself as both the sender and the event's Item.
                completed(this, new ShowCompleEventArgs(this));
            }
        }
    }

    /// <summary>
    /// 帮助项显示完成
    /// </summary>
    public class ShowCompleEventArgs : EventArgs
    {
        public ShowCompleEventArgs(HelpItem item)
        {
            Item = item;
        }

        public HelpItem Item { get; private set; }
    }

    /// <summary>
    /// 鼠标点击帮助项
    /// </summary>
    public class MouseHelpItemEventArgs : EventArgs
    {
        public MouseHelpItemEventArgs(HelpItem item, int index)
        {
            Item = item;
            Index = index;
        }

        public HelpItem Item { get; private set; }

        /// <summary>
        /// 项的序号, 不在列表中为 -1
        /// </summary>
        public int Index { get; private set; }
    }
}
