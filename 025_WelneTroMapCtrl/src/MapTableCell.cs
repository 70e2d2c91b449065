/*
 * Holds one table cell's text, row and column position, and font settings, and converts them to
 * and from a flat byte layout. GetBytes writes the fields in a fixed order, and BytesToObject
 * reads them back in that same order from a shared buffer. BytesToObject also advances an offset
 * held by the caller, so several cells can be read in sequence. The child map item is not part of
 * the layout.
 */
namespace WelneTro.MapCtrl
{
    using System;
    using System.IO;
    using System.Text;
    using System.Windows.Media;

    public class MapTableCell
    {
        private string m_Content;
        private int m_RowIndex;
        private int m_ColumnIndex;
        private string m_ConentFontFamily = "微软雅黑";
        private int m_FontSize = 8;
        private bool m_FontThick;
        private bool m_FontItalic;
        private Brush m_FontColor = Brushes.Black;
        private MapItem m_ChildMapItem;

        public string Content
        {
            get
            {
                return this.m_Content;
            }
            set
            {
                this.m_Content = value;
            }
        }

        public int RowIndex
        {
            get
            {
                return this.m_RowIndex;
            }
            set
            {
                this.m_RowIndex = value;
            }
        }

        public int ColumnIndex
        {
            get
            {
                return this.m_ColumnIndex;
            }
            set
            {
                this.m_ColumnIndex = value;
            }
        }

        public string ConentFontFamily
        {
            get
            {
                return this.m_ConentFontFamily;
            }
            set
            {
                this.m_ConentFontFamily = value;
            }
        }

        public int FontSize
        {
            get
            {
                return this.m_FontSize;
            }
            set
            {
                this.m_FontSize = value;
            }
        }

        public bool FontThick
        {
            get
            {
                return this.m_FontThick;
            }
            set
            {
                this.m_FontThick = value;
            }
        }

        public bool FontItalic
        {
            get
            {
                return this.m_FontItalic;
            }
            set
            {
                this.m_FontItalic = value;
            }
        }

        public Brush FontColor
        {
            get
            {
                return this.m_FontColor;
            }
            set
            {
                this.m_FontColor = value;
            }
        }

        public MapItem ChildMapItem
        {
            get
            {
                return this.m_ChildMapItem;
            }
            set
            {
                this.m_ChildMapItem = value;
            }
        }

        /// <summary>
        /// The layout is: int32 text length, text bytes, int32 row, int32 column, int32 font-family
        /// length, family bytes, int32 size, one byte each for bold and italic, then colour bytes
        /// in R, A, G, B order. With a 2-byte text and an F-byte family name the result is 28 + F
        /// bytes. Integers use BitConverter's machine byte order and strings use Encoding.Default,
        /// so the reader must run with the same settings.
        /// </summary>
        public byte[] GetBytes()
        {
            Color color;
            MemoryStream stream = new MemoryStream();
            // Content must be set first, because Encoding.GetBytes throws on a null string and a
            // new cell leaves Content null.
            byte[] bytes = Encoding.Default.GetBytes(this.m_Content);
            byte[] buffer2 = BitConverter.GetBytes(bytes.Length);
            stream.Write(buffer2, 0, buffer2.Length);
            stream.Write(bytes, 0, bytes.Length);
            buffer2 = BitConverter.GetBytes(this.m_RowIndex);
            stream.Write(buffer2, 0, buffer2.Length);
            buffer2 = BitConverter.GetBytes(this.m_ColumnIndex);
            stream.Write(buffer2, 0, buffer2.Length);
            bytes = Encoding.Default.GetBytes(this.m_ConentFontFamily);
            buffer2 = BitConverter.GetBytes(bytes.Length);
            stream.Write(buffer2, 0, buffer2.Length);
            stream.Write(bytes, 0, bytes.Length);
            buffer2 = BitConverter.GetBytes(this.m_FontSize);
            stream.Write(buffer2, 0, buffer2.Length);
            buffer2 = BitConverter.GetBytes(this.m_FontThick);
            stream.Write(buffer2, 0, buffer2.Length);
            buffer2 = BitConverter.GetBytes(this.m_FontItalic);
            stream.Write(buffer2, 0, buffer2.Length);
            // FontColor must be a SolidColorBrush or the cast throws. The channels are written as
            // R, A, G, B, not in ARGB order.
            color = ((SolidColorBrush) this.m_FontColor).Color;
            byte b = color.R;
            stream.WriteByte(b);
            color = ((SolidColorBrush) this.m_FontColor).Color;
            b = color.A;
            stream.WriteByte(b);
            color = ((SolidColorBrush) this.m_FontColor).Color;
            b = color.G;
            stream.WriteByte(b);
            b = ((SolidColorBrush)this.m_FontColor).Color.B;
            stream.WriteByte(b);
            return stream.ToArray();
        }

        /// <summary>
        /// Reads one cell starting at index and leaves index just past the cell's last byte. The
        /// buffer must hold a complete cell at that position, or BitConverter or the array access
        /// throws.
        /// </summary>
        public static MapTableCell BytesToObject(byte[] bytes, ref int index)
        {
            MapTableCell cell = new MapTableCell();
            int count = BitConverter.ToInt32(bytes, index);
            index += 4;
            cell.m_Content = Encoding.Default.GetString(bytes, index, count);
            index += count;
            cell.m_RowIndex = BitConverter.ToInt32(bytes, index);
            index += 4;
            cell.m_ColumnIndex = BitConverter.ToInt32(bytes, index);
            index += 4;
            count = BitConverter.ToInt32(bytes, index);
            index += 4;
            cell.m_ConentFontFamily = Encoding.Default.GetString(bytes, index, count);
            index += count;
            cell.m_FontSize = BitConverter.ToInt32(bytes, index);
            index += 4;
            // Each bool takes one byte, which matches what BitConverter.GetBytes(bool) wrote.
            cell.m_FontThick = BitConverter.ToBoolean(bytes, index);
            index++;
            cell.m_FontItalic = BitConverter.ToBoolean(bytes, index);
            index++;
            // Channels are read in the same R, A, G, B order that GetBytes wrote them, and the
            // final increment steps past B.
            Color color = new Color();
            color.R = bytes[index];
            color.A = bytes[++index];
            color.G = bytes[++index];
            color.B = bytes[++index];
            index++;
            cell.m_FontColor = new SolidColorBrush(color);
            return cell;
        }
    }
}
