/*
 * Describes one tree icon entry: the icon file name taken from configuration and the decoded
 * frames of that file, keyed by pixel width. Frames are loaded lazily by LoadIcons, which reads
 * the named .ico file from the tree icon folder once. HasEverLoaded then tells lookup code whether
 * a further load attempt is worth making.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;

namespace WelneTro.Services
{
    #region 图标设置
    public class TreeIconInfo
    {
        /// <summary>
        /// 图标大小
        /// </summary>
        public enum IconSize
        {   /// <summary>
            /// 自适应图标的大小
            /// </summary>
            AUTO = 0,
            /// <summary>
            /// Each value equals a pixel width, so a decoded frame's PixelWidth cast to this enum
            /// lands on the matching member.
            /// </summary>
            IMAGE_16 = 16,
            IMAGE_24 = 24,
            IMAGE_32 = 32,
            IMAGE_48 = 48,
            IMAGE_64 = 64,
            IMAGE_96 = 96,
            IMAGE_128 = 128,
            /// <summary>
            /// Size64 and Big are aliases with the same value as IMAGE_64, so they name the same
            /// dictionary key.
            /// </summary>
            Size64 = IMAGE_64,
            Big = IMAGE_64,
        }

        public string m_strIconName = string.Empty;
        /// <summary>
        /// Frames are keyed by their pixel width; widths not listed in IconSize are still stored,
        /// as undefined enum values.
        /// </summary>
        public Dictionary<IconSize, BitmapSource> m_Icons = new Dictionary<IconSize, BitmapSource>();

        /// <summary>
        /// Becomes true after the first LoadIcons call, even if no name was set or the file was
        /// missing, so callers do not retry the load.
        /// </summary>
        private bool m_hasEverLoaded;

        public bool HasEverLoaded
        {
            get => m_hasEverLoaded;
            private set => m_hasEverLoaded = value;
        }

        /// <summary>
        /// 加载图标
        /// </summary>
        /// <returns>返回BitmapImage对象</returns>
        public BitmapImage LoadIcons()
        {
            string imgFolder;
            string iconNameFromConfig;
            string fullPath;
            // Nothing assigns this variable, so the method returns null in every path; results are
            // left in m_Icons.
            BitmapImage retImage = null;
            if (!string.IsNullOrEmpty(iconNameFromConfig = m_strIconName))
            {
                imgFolder = UiServices.Path.TreeIconPath;
                fullPath = System.IO.Path.Combine(imgFolder, iconNameFromConfig);
                if (File.Exists(fullPath))
                {
                    using (FileStream fileStream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        // OnLoad caching decodes the frames while the stream is still open, so
                        // they stay usable after the using block closes the file.
                        IconBitmapDecoder iDecoder = new IconBitmapDecoder(fileStream, BitmapCreateOptions.DelayCreation, BitmapCacheOption.OnLoad);
                        if (m_Icons == null)
                        {
                            m_Icons = new Dictionary<IconSize, BitmapSource>();
                        }
                        for (int i = 0; i < iDecoder.Frames.Count; i++)
                        {
                            BitmapFrame iFrame = iDecoder.Frames[i];
                            // Only the first frame of each width is kept; a later frame with the
                            // same width, or a width already present, is skipped.
                            if (iFrame != null && !m_Icons.ContainsKey((IconSize)iFrame.PixelWidth))
                            {
                                m_Icons.Add((IconSize)iFrame.PixelWidth, iFrame);
                            }
                        }
                    }
                }
            }
            HasEverLoaded = true;
            return retImage;
        }
    }
    #endregion
}
