/*
 * Defines records for map items, GPS fixes and mobile intercom calls. The two change-notice
 * classes use sequential layout, so their four ints map directly onto bytes. UiMessageGpsStruct
 * reads and writes one fixed 32-byte layout. MobilePhoneIntercomRecord writes a length-prefixed
 * UTF-16 phone number, which MobilePhoneIntercomRecordNotify.BytesToClass reads back. The readers
 * take the offset by ref and move it past what they consumed, so records can be read one after
 * another from one buffer.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace WelneTro.UiMessageCommonStruct
{
    /// <summary>
    /// 地图图元的简要数据: 绑定单元数据(16字节), 数据编号, 修改时间
    /// </summary>
    public class MapSimpleData
    {
        public byte[] MapBindingCellData { get; set; }

        public long IndexID { get; set; }

        public DateTime EditCellDataTime { get; set; }
    }

    /// <summary>
    /// GIS地图对象的简要数据
    /// </summary>
    public class MapGisSimpleData
    {
        public int ObjectClassID { get; set; }

        public int ObjectID { get; set; }

        public int ServerNOValue { get; set; }

        public int AttributeClassID { get; set; }

        public int AttributeID { get; set; }

        public long Index { get; set; }

        public DateTime LastModifiedDateTime { get; set; }

        public byte[] ParamData { get; set; }
    }

    /// <summary>
    /// 3D地图对象的简要数据, 比GIS的多一个MD5
    /// </summary>
    public class Map3DSimpleData : MapGisSimpleData
    {
        public string MD5 { get; set; }
    }

    /// <summary>
    /// 3D地图图元变化通知, 按字节布局直接读出
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class MapItem3DChangedInfo
    {
        /// <summary>
        /// Sequential layout keeps declaration order, so the four ints occupy bytes 0-15 in this
        /// order. Reordering the fields changes how the bytes map.
        /// </summary>
        public int ObjectClassID;
        public int ObjectID;
        public int ServerNOValue;
        public int ChangeType;
    }

    /// <summary>
    /// GIS地图图元变化通知, 布局与 MapItem3DChangedInfo 相同
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class GISMapItemChangedInfo
    {
        public int ObjectClassID;
        public int ObjectID;
        public int ServerNOValue;
        public int ChangeType;
    }

    /// <summary>
    /// 一条GPS定位: 对象类ID, 对象ID, 经度, 纬度, 时间(OLE日期)
    /// </summary>
    public class UiMessageGpsStruct
    {
        public UiMessageGpsStruct()
        {
        }

        /// <summary>
        /// Reads 32 bytes at index: class ID 0-3, object ID 4-7, longitude 8-15, latitude 16-23 and
        /// OLE date 24-31. Starting at 10 leaves index at 42, and a buffer shorter than index + 32
        /// makes BitConverter throw.
        /// </summary>
        public UiMessageGpsStruct(byte[] bytes, ref int index)
        {
            this.ObjectClassID = BitConverter.ToInt32(bytes, index);
            this.ObjectID = BitConverter.ToInt32(bytes, index + 4);
            this.Longitude = BitConverter.ToDouble(bytes, index + 8);
            this.Latitude = BitConverter.ToDouble(bytes, index + 16);
            this.Time = DateTime.FromOADate(BitConverter.ToDouble(bytes, index + 24));
            index += 32;
        }

        public int ObjectClassID { get; set; }

        public int ObjectID { get; set; }

        public double Longitude { get; set; }

        public double Latitude { get; set; }

        public DateTime Time { get; set; }

        public byte[] GetDataBytes()
        {
            // Writes the same 32-byte order that the byte constructor reads, so the output parses
            // back with index 0.
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(this.ObjectClassID);
            writer.Write(this.ObjectID);
            writer.Write(this.Longitude);
            writer.Write(this.Latitude);
            writer.Write(this.Time.ToOADate());
            return stream.ToArray();
        }
    }

    /// <summary>
    /// 手机对讲记录: 对讲设备类ID, 设备ID, 手机号, 开始和结束时间(OLE日期)
    /// </summary>
    public class MobilePhoneIntercomRecord
    {
        public int DeviceClassID { get; set; }

        public int DeviceID { get; set; }

        public string PhoneNumber { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public byte[] GetBytes()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // A null number is written as empty, which still gives a count of 1 and the two-byte
            // terminator.
            byte[] phone = Encoding.Unicode.GetBytes(this.PhoneNumber ?? "");
            writer.Write(this.DeviceClassID);
            writer.Write(this.DeviceID);
            // The count is UTF-16 code units plus one for the terminator: "123" gives 6 bytes and
            // a count of 4.
            writer.Write(phone.Length / 2 + 1);
            writer.Write(phone);
            writer.Write((short)0);
            writer.Write(this.StartTime.ToOADate());
            writer.Write(this.EndTime.ToOADate());
            return stream.ToArray();
        }
    }

    /// <summary>
    /// 服务器推送的手机对讲记录
    /// </summary>
    public class MobilePhoneIntercomRecordNotify : MobilePhoneIntercomRecord
    {
        /// <summary>
        /// Reads the layout that GetBytes writes, advancing index by 12 + 2 * count + 16 in total.
        /// </summary>
        public static MobilePhoneIntercomRecordNotify BytesToClass(byte[] bytes, ref int index)
        {
            MobilePhoneIntercomRecordNotify record = new MobilePhoneIntercomRecordNotify();
            record.DeviceClassID = BitConverter.ToInt32(bytes, index);
            record.DeviceID = BitConverter.ToInt32(bytes, index + 4);
            int charCount = BitConverter.ToInt32(bytes, index + 8);
            index += 12;
            // Drops the two terminator bytes: count 4 decodes 6 bytes to "123", then index moves
            // by 8.
            record.PhoneNumber = charCount > 0 ? Encoding.Unicode.GetString(bytes, index, charCount * 2 - 2) : "";
            // A negative count is treated as zero, so index never moves backwards.
            index += Math.Max(charCount, 0) * 2;
            record.StartTime = DateTime.FromOADate(BitConverter.ToDouble(bytes, index));
            record.EndTime = DateTime.FromOADate(BitConverter.ToDouble(bytes, index + 8));
            index += 16;
            return record;
        }
    }
}
