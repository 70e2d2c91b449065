/*
 * Supplies six named, fully opaque theme colours; each getter builds a fresh Color struct with
 * Color.FromArgb, so callers receive a copy they can alter freely.
 */
using System.Windows.Media;
namespace WelneTro.Theme.Helper
{
    public static class SpecialColors
    {
        #region Public Properties

        /// <summary>
        /// Arguments are alpha, red, green, blue; alpha 255 keeps every colour solid.
        /// </summary>
        public static Color Caution
        {
            get { return Color.FromArgb(255, 220, 180, 0); }
        }

        public static Color Critical
        {
            get { return Color.FromArgb(255, 180, 60, 80); }
        }

        public static Color DataBound
        {
            get { return Color.FromArgb(255, 100, 80, 200); }
        }

        public static Color Information
        {
            get { return Color.FromArgb(255, 60, 120, 180); }
        }

        public static Color Initialize
        {
            get { return Color.FromArgb(255, 90, 160, 20); }
        }

        public static Color Success
        {
            get { return Color.FromArgb(255, 20, 140, 40); }
        }

        #endregion
    }
}
