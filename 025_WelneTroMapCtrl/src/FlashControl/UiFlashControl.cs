// Stand-in for the Flash (SWF) player control that hosted Flash animations on the map.
// No Flash renderer exists here: the control checks the SWF header and shows a framed
// placeholder with the file name in the movie's place.
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WelneTro.FlashControl
{
    /// <summary>
    /// Flash 动画播放控件
    /// </summary>
    public class UiFlashControl : UserControl
    {
        private TextBlock m_Text = new TextBlock();

        public UiFlashControl()
        {
            m_Text.HorizontalAlignment = HorizontalAlignment.Center;
            m_Text.VerticalAlignment = VerticalAlignment.Center;
            this.Content = new Border() { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = m_Text };
        }

        /// <summary>
        /// 动画文件
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// 加载动画文件，不是 SWF 文件返回 false
        /// </summary>
        public bool LoadFile(string strFilePath)
        {
            try
            {
                byte[] head = new byte[8];
                using (FileStream fs = File.OpenRead(strFilePath))
                {
                    if (fs.Read(head, 0, head.Length) < head.Length)
                        return false;
                }
                string sign = System.Text.Encoding.ASCII.GetString(head, 0, 3);
                if (sign != "FWS" && sign != "CWS")
                    return false;
                FilePath = strFilePath;
                m_Text.Text = Path.GetFileName(strFilePath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
