/*
 * Carries the settings for drawing a report title: font name and size, the brush that paints it,
 * and its left and top position, each a plain get/set property over a private field.
 */
using System.Drawing;

namespace WelneTro.Reporting
{
    /// <summary>
    /// Report title information.
    /// </summary>
    public class ReportTitleInfo
    {
        private string m_FontName;
        private int m_FontSize;

        /// <summary>
        /// Stays null until set; this class neither creates nor disposes the brush.
        /// </summary>
        private Brush m_FontBrush;

        private int m_Left;
        private int m_Top;

        public string FontName
        {
            get { return m_FontName; }
            set { m_FontName = value; }
        }

        public int FontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public Brush FontBrush
        {
            get { return m_FontBrush; }
            set { m_FontBrush = value; }
        }

        public int Left
        {
            get{ return m_Left; }
            set{ m_Left = value; }
        }

        public int Top
        {
            get { return m_Top; }
            set { m_Top = value; }
        }
    }
}
