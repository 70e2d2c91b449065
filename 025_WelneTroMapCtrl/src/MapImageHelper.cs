/*
 * Identifies an image format from the first bytes of its data. Each check compares the leading
 * bytes with one format's fixed signature, in the order Bmp, Jpg, Png, Gif, Tif, Ico, and the
 * first match wins.
 */
namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 图片类型
    /// </summary>
    public enum MapImageType
    {
        None = 0,
        Bmp,
        Jpg,
        Png,
        Gif,
        Tif,
        Ico
    }

    /// <summary>
    /// 图片数据帮助类
    /// </summary>
    public static class MapImageHelper
    {
        /// <summary>
        /// 由文件头判断图片类型，不是图片返回 None
        /// </summary>
        public static MapImageType CheckImageType(byte[] bytes)
        {
            // The longest check reads four bytes, so null or shorter input is reported as None
            // instead of being read past its end.
            if (bytes == null || bytes.Length < 4)
                return MapImageType.None;
            if (bytes[0] == 'B' && bytes[1] == 'M')
                return MapImageType.Bmp;
            if (bytes[0] == 0xFF && bytes[1] == 0xD8 && bytes[2] == 0xFF)
                return MapImageType.Jpg;
            if (bytes[0] == 0x89 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
                return MapImageType.Png;
            if (bytes[0] == 'G' && bytes[1] == 'I' && bytes[2] == 'F')
                return MapImageType.Gif;
            if ((bytes[0] == 'I' && bytes[1] == 'I' && bytes[2] == 42 && bytes[3] == 0) || (bytes[0] == 'M' && bytes[1] == 'M' && bytes[2] == 0 && bytes[3] == 42))
                return MapImageType.Tif;
            if (bytes[0] == 0 && bytes[1] == 0 && bytes[2] == 1 && bytes[3] == 0)
                return MapImageType.Ico;
            return MapImageType.None;
        }
    }
}
