using System;

namespace WelneTro.MapCtrl
{
    /// <summary>
    /// Pairs a value with the image shown for it.
    /// </summary>
    public struct  ValueCorresponding
    {
        /// <summary>
        /// 对应的值
        /// </summary>
        public Double Value;
        /// <summary>
        /// 对应的图片
        /// </summary>
        public MapItemImage MapImage;
    }
}
