using System.Windows;
using System.Windows.Media;

namespace WelneTro
{
    /// <summary>
    /// ImageType.
    /// </summary>
    public enum ImageType
    {
        None = 0,
        /// <summary>
        /// Each value is the first two bytes of the file read as a little-endian ushort, first byte
        /// in the low bits.
        /// </summary>
        BMP = ('B' | ('M' << 8)),      // Windows Bitmap
        JPG = (0xFF | (0xD8 << 8)),    // Joint Photographic Experts Group
        GIF = ('G' | ('I' << 8)),      // Graphics Interchange Format
        PCX = (0x0A | (0x05 << 8)),    // Zsoft Paintbrush
        PNG = (0x89 | ('P' << 8)),     // Portable Network Graphics
        PSD = ('8' | ('B' << 8)),      // Adobe Photoshop
        RAS = (0x59 | (0xA6 << 8)),    // Sun raster
        SGI = (0x01 | (0xDA << 8)),    // SGI graphics
        TIFF = ('I' | ('I' << 8)),     // Tagged Image File Format
        WMF = (0xD7 | (0xCD << 8))     // Windows Metafile
    }
}

namespace WelneTro
{
    /// <summary>
    /// ZipResultCode.
    /// </summary>
    public enum ZipResultCode
    {
        /// <summary>
        /// Values match the zlib status codes, with negatives for errors.
        /// </summary>
        OK = 0,                         //操作成功
        StreamEnd = 1,                  //  流的末端
        NeedDict = 2,                   // 需要字典
        ErrNO = -1,                     //未知错误或其他错误
        StreamError = -2,               //流的状态错误
        DataError = -3,                 //输入数据错误
        MemError = -4,                  //内存错误
        BufError = -5,                  //缓冲区错误
        VersionError = -6               //版本错误
    }
}

namespace WelneTro
{
    /// <summary>
    /// 常用实用工具类
    /// </summary>
    public class Utilities
    {
        /// <summary>
        /// 查找元素的父级元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static T FindVisualParent<T>(DependencyObject obj) where T : class
        {
            // Starts with obj itself, so an element that is already a T is returned rather than
            // its ancestor.
            while (obj != null)
            {
                if (obj is T)
                    return obj as T;

                obj = VisualTreeHelper.GetParent(obj);
            }
            // Null when no ancestor in the visual tree is a T, or when obj is null.
            return null;
        }
    }
}
