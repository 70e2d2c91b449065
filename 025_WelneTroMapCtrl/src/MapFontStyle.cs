/*
 * Holds a map text style of font family name, integer size and solid colour, defaulting to size 36
 * and black, and converts it to and from bytes. The byte layout is a 4-byte name length, the name
 * bytes in Encoding.Default, a 4-byte size, then the colour as A, R, G, B bytes. LoadFontStyle
 * reads exactly what SaveFontStyle writes, in the same order.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Media;

namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 地图字体样式
    /// </summary>
    public class MapFontStyle
    {
        public MapFontStyle()
        {
            Fontfamily = "宋体";
            FontSize = 36;
            FontColor = Brushes.Black;
        }

        /// <summary>
        /// 字体类型
        /// </summary>
        public string Fontfamily{ get; set; }

        /// <summary>
        /// 字体大小
        /// </summary>
        public int FontSize { get; set; }

        /// <summary>
        /// 地图文字颜色
        /// </summary>
        public SolidColorBrush FontColor { get; set; }

        /// <summary>
        /// 获得地图字体样式
        /// </summary>
        /// <param name="bytes">地图字体样式字节流</param>
        public void LoadFontStyle(byte[] bytes)
        {
            int index = 0;
            // The length prefix tells how many name bytes follow. The size and colour are read
            // after it, so a wrong length shifts every later field.
            int len = BitConverter.ToInt32(bytes, index); index += 4;
            // The name is decoded with the machine's default encoding, so bytes written on a
            // machine with a different default may decode differently.
            Fontfamily = Encoding.Default.GetString(bytes, index, len); index += len;
            FontSize = BitConverter.ToInt32(bytes, index); index += 4;
            Color color = new Color();
            color.A = bytes[index++];
            color.R = bytes[index++];
            color.G = bytes[index++];
            color.B = bytes[index++];
            this.FontColor = new SolidColorBrush(color);
        }

        /// <summary>
        /// 地图字体样式
        /// </summary>
        /// <remarks>
        /// 返回字体样式字节流
        /// </remarks>
        /// <returns>字节流</returns>
        public byte[] SaveFontStyle()
        {
            MemoryStream memStream = new MemoryStream();
            // For example, a 5-byte name gives 4 + 5 + 4 + 4 = 17 bytes in total. FontColor must
            // be non-null when saving.
            byte[] buff = Encoding.Default.GetBytes(Fontfamily);
            byte[] buff_temp = BitConverter.GetBytes(buff.Length);
            memStream.Write(buff_temp, 0, buff_temp.Length);
            memStream.Write(buff, 0, buff.Length);
            buff_temp = BitConverter.GetBytes(this.FontSize);
            memStream.Write(buff_temp, 0, buff_temp.Length);
            Color color = this.FontColor.Color;
            memStream.WriteByte(color.A);
            memStream.WriteByte(color.R);
            memStream.WriteByte(color.G);
            memStream.WriteByte(color.B);
            return memStream.ToArray();
        }
    }
}
