/*
 * Keeps one shared BitmapManager that turns raw image bytes into BitmapImage objects and caches
 * them by the MD5 hash of those bytes. Callers get the instance from GetSingleObject and pass
 * streams to GetStreamBitmapIamge, so identical image data decodes only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Media.Imaging;
using System.Security.Cryptography;

namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 位图管理
    /// </summary>
    public class BitmapManager
    {
        private  static BitmapManager s_BitmapManager;
        /// <summary>
        /// Md5值与图片值
        /// </summary>
        private Dictionary<String, BitmapImage> m_dicMs5AndImage;
        private BitmapManager()
        {
            m_dicMs5AndImage = new Dictionary<string, BitmapImage>();
        }
        /// <summary>
        /// 获取静态对象
        /// </summary>
        /// <returns></returns>
        public static BitmapManager GetSingleObject()
        {
            if (s_BitmapManager == null)
            {
                s_BitmapManager = new BitmapManager();
            }
            return s_BitmapManager;
        }
        /// <summary>
        /// 获取流中位图对象
        /// </summary>
        /// <param name="memstream"></param>
        /// <returns></returns>
        public BitmapImage GetStreamBitmapIamge(System.IO.MemoryStream memstream)
        {

            // ToArray copies the whole stream contents whatever its current Position, so the key
            // covers every byte, not only the unread part.
            Byte[] bts =memstream.ToArray();

            String bitMapKey = CommonUtility.GetMD5HashFromBytes(bts);

            BitmapImage memBtestmap = null;
            // A hit returns the very BitmapImage stored earlier, so every caller with the same
            // bytes shares one object; a miss decodes, stores and returns it, and no member
            // removes entries.
            if (m_dicMs5AndImage.TryGetValue(bitMapKey, out memBtestmap))
            {
                return memBtestmap;
            }
            else
            {
                BitmapImage bit = CommonUtility.BytesToBitmapImage(bts);
                m_dicMs5AndImage.Add(bitMapKey, bit);
                return bit;
            }
        }
    }
}
