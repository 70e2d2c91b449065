/*
 * Holds one custom map cell's description, picture and raw bytes. LoadCellDetail parses a byte
 * block into these, keeping the whole block in DataBytes.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Media.Imaging;

namespace SyvoRo.MapControl
{
    public class MapCustomCellDetail
    {
        private string m_CellName;
        private string m_CellDesc;
        private BitmapImage m_CellPic;
        private byte[] m_DataBytes;
        public string CellName
        {
            get { return m_CellName; }
            set { m_CellName = value; }
        }

        public string CellDesc
        {
            get { return m_CellDesc; }
            set { m_CellDesc = value; }
        }

        public BitmapImage CellPic
        {
            get { return m_CellPic; }
            set { m_CellPic = value; }
        }

        public byte[] DataBytes
        {
            get { return m_DataBytes; }
            set { m_DataBytes = value; }
        }
        public static MapCustomCellDetail LoadCellDetail(byte[] bytes)
        {
            MapCustomCellDetail detail = new MapCustomCellDetail();
            Int64 len = BitConverter.ToInt64(bytes, 0);
            // Parsing starts at byte 20, where an Int64 gives the picture length; the picture
            // bytes follow from byte 28. For a 100-byte picture they fill bytes 28 to 127.
            int offset = 20;
            len = BitConverter.ToInt64(bytes, offset);
            offset += 8;
            var picBytes = new byte[len];
            Array.Copy(bytes, offset, picBytes, 0, picBytes.Length);
            BitmapImage img = new BitmapImage();
            img.BeginInit();
            img.StreamSource = new MemoryStream(picBytes);
            img.EndInit();

            // After the picture, 4 bytes are skipped and an Int32 holds the description length.
            // With a 100-byte picture that length sits at bytes 132 to 135, and the text starts at
            // 136, decoded with Encoding.Default.
            offset += (int)len;
            offset += 4;
            int desclen = BitConverter.ToInt32(bytes, offset);
            offset += 4;
            var desc = Encoding.Default.GetString(bytes, offset, desclen);
            detail.m_CellDesc = desc;
            detail.m_CellPic = img;
            detail.m_DataBytes = bytes;
            return detail;
        }
    }
}
