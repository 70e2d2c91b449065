/*
 * Builds a tree item header as a horizontal StackPanel with a fixed 16×16 icon and a text block.
 * Header and ReportImage read and write those two children directly and keep no copy.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WelneTro.ReportManage
{
    /// <summary>
    /// Header of a report tree item: an icon and a text.
    /// </summary>
    public class ReportTreeViewItem : StackPanel
    {
        /// <summary>
        /// The right margin of 4 separates the icon from the text.
        /// </summary>
        private Image m_image = new Image { Width = 16, Height = 16, Margin = new Thickness(0, 0, 4, 0) };
        private TextBlock m_text = new TextBlock();

        public ReportTreeViewItem()
        {
            Orientation = Orientation.Horizontal;
            Children.Add(m_image);
            Children.Add(m_text);
        }

        public string Header
        {
            get { return m_text.Text; }
            set { m_text.Text = value; }
        }

        public ImageSource ReportImage
        {
            get { return m_image.Source; }
            set { m_image.Source = value; }
        }
    }
}
