/*
 * Holds a four-integer key (ChildClassID, ChildID, AttributeClassID, AttributeID) plus a data
 * length and an index. It converts that key between a semicolon-separated string, a packed 28-byte
 * marshalled image and several hand-built byte layouts. The byte constructor and GetKey read
 * fields in declaration order, so GetKey(GetBytes()) restores the five integer fields. ToString
 * and GetStringKey give the same "a;b;c;d" text that GetStringToStruct parses, and IsDefault
 * compares through that text. Because this is a struct, methods that assign fields change only the
 * copy they are called on.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;


namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 节点关联返回的图形包结构内容
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct GraphicItem
    {
        /// <summary>
        /// With Pack = 1 the five ints and the long lie with no padding, so Marshal.SizeOf gives 20
        /// + 8 = 28 bytes.
        /// </summary>
        public int ChildClassID;
        public int ChildID;
        public int AttributeClassID;
        public int AttributeID;
        /// <summary>
        /// 便于上传解析
        /// </summary>
        public int DateLength;
        /// <summary>
        /// 数据包索引
        /// </summary>
        public long IndexID;

        /// <summary>
        /// A struct constructor must assign every field before calling an instance method, hence
        /// the explicit zeros. IndexID starts at -1 and is not read from the bytes, while GetKey
        /// fills as many of the other five fields as the array holds. A null array throws at
        /// bytes.Length.
        /// </summary>
        public GraphicItem(byte[] bytes)
        {
            ChildClassID = 0;
            ChildID = 0;
            AttributeClassID = 0;
            AttributeID = 0;
            DateLength = 0;
            IndexID = -1;
            this.GetKey(bytes);
        }
        /// <summary>
        /// 字符串=》结构内容
        /// </summary>
        /// <param name="str">字符串</param>
        /// <returns></returns>
        public GraphicItem GetStringToStruct(string str)
        {
            if(!string.IsNullOrEmpty(str))
            {
                // Each present segment is parsed with int.Parse, which throws on non-numeric text.
                // Missing trailing segments leave their fields unchanged, so "3;7" sets only
                // ChildClassID = 3 and ChildID = 7.
                string[] strArry = str.Split(';');
                if (strArry.Length >= 1) this.ChildClassID = int.Parse(strArry[0]);
                if (strArry.Length >= 2) this.ChildID = int.Parse(strArry[1]);
                if (strArry.Length >= 3) this.AttributeClassID = int.Parse(strArry[2]);
                if (strArry.Length >= 4) this.AttributeID = int.Parse(strArry[3]);
            }
            // Returns a copy of the updated struct; other copies held by callers do not see the
            // change.
            return this;
        }
        /// <summary>
        /// 字符串=》结构字节内容
        /// </summary>
        /// <param name="str">字符串</param>
        /// <returns></returns>
        public byte[] GetStructBytes(string str)
        {
            byte[] bytes = new byte[0];
            // Only null gives an empty array. An empty string skips parsing but still marshals the
            // current 28 bytes in declaration order, DateLength and IndexID included.
            if(str != null)
            {
                GetStringToStruct(str);
                int rawsize = Marshal.SizeOf(this);
                IntPtr buffer = Marshal.AllocHGlobal(rawsize);//分配非托管内存空间
                bytes = new byte[rawsize];
                Marshal.StructureToPtr(this, buffer, true);
                Marshal.Copy(buffer, bytes, 0, rawsize);
                Marshal.FreeHGlobal(buffer);
            }
            return bytes;
        }

        public bool IsDefault()
        {
            GraphicItem item = new GraphicItem();
            // Only the four key fields take part in the comparison, so an item with a nonzero
            // DateLength or IndexID but all key fields zero still counts as default; the -1
            // IndexID set by the byte constructor is ignored too.
            if (this.ToString() == item.ToString()) return true;
            return false;
        }

        public string GetKey(byte[] bytes)
        {            
            int read = 0;
            // Each field is read only when four more bytes remain, in the machine's byte order. A
            // 10-byte array sets ChildClassID and ChildID and leaves the rest as they were.
            if (bytes.Length >= sizeof(int))
            {
                ChildClassID = BitConverter.ToInt32(bytes, read);
                read += sizeof(int);
            }
            if (bytes.Length >= read + sizeof(int))
            {
                ChildID = BitConverter.ToInt32(bytes, read);
                read += sizeof(int);
            }
            if (bytes.Length >= read + sizeof(int))
            {
                AttributeClassID = BitConverter.ToInt32(bytes, read);
                read += sizeof(int);
            }
            if (bytes.Length >= read + sizeof(Int32))
            {
                AttributeID = BitConverter.ToInt32(bytes, read);
                read += sizeof(int);
            }
            if (bytes.Length >= read + sizeof(Int32))
            {
                DateLength = BitConverter.ToInt32(bytes, read);
                read += sizeof(int);
            }
            return this.ToString();
        }

        public override string ToString()
        {
            return ChildClassID + ";" + ChildID + ";" + AttributeClassID + ";" + AttributeID;
        }
        /// <summary>
        /// 获取值
        /// </summary>
        /// <returns></returns>
        public byte[] GetBytes()
        {
            MemoryStream ms = new MemoryStream();
            // Produces 20 bytes in the same order GetKey reads them.
            byte[] bytes = BitConverter.GetBytes(ChildClassID);
            ms.Write(bytes, 0, bytes.Length);
            bytes = BitConverter.GetBytes(ChildID);
            ms.Write(bytes, 0, bytes.Length);
            bytes = BitConverter.GetBytes(AttributeClassID);
            ms.Write(bytes, 0, bytes.Length);
            bytes = BitConverter.GetBytes(AttributeID);
            ms.Write(bytes, 0, bytes.Length);
            bytes = BitConverter.GetBytes(DateLength);
            ms.Write(bytes, 0, bytes.Length);
            return ms.ToArray();
        }

        /// <summary>
        /// 获取Key
        /// </summary>
        /// <returns></returns>
        public byte[] GetKeyBytes()
        {
            // Produces 16 bytes holding only the four key fields, the binary counterpart of
            // GetStringKey.
            MemoryStream ms = new MemoryStream();
            byte[] bytes = BitConverter.GetBytes(ChildClassID);
            ms.Write(bytes, 0, bytes.Length);
            bytes = BitConverter.GetBytes(ChildID);
            ms.Write(bytes, 0, bytes.Length);
            bytes = BitConverter.GetBytes(AttributeClassID);
            ms.Write(bytes, 0, bytes.Length);
            bytes = BitConverter.GetBytes(AttributeID);
            ms.Write(bytes, 0, bytes.Length);
            return ms.ToArray();
        }

        /// <summary>
        /// 获取Key+IndexID
        /// </summary>
        /// <returns></returns>
        public byte[] GetIndexBytes(bool isHasDataLength = true)
        {
            MemoryStream ms = new MemoryStream();
            byte[] bytes = BitConverter.GetBytes(ChildClassID);
            ms.Write(bytes, 0, bytes.Length);
            bytes = BitConverter.GetBytes(ChildID);
            ms.Write(bytes, 0, bytes.Length);
            bytes = BitConverter.GetBytes(AttributeClassID);
            ms.Write(bytes, 0, bytes.Length);
            bytes = BitConverter.GetBytes(AttributeID);
            ms.Write(bytes, 0, bytes.Length);
            // Here the 8-byte IndexID follows AttributeID and DateLength comes last. The result is
            // 28 bytes with the flag set or 24 without, in a different order from GetBytes and
            // from the marshalled layout.
            bytes = BitConverter.GetBytes(IndexID);
            ms.Write(bytes, 0, bytes.Length);
            if(isHasDataLength)
            {
                bytes = BitConverter.GetBytes(DateLength);
                ms.Write(bytes, 0, bytes.Length);
            }            
            return ms.ToArray();
        }
        /// <summary>
        /// 获取Key
        /// </summary>
        /// <returns></returns>
        public string GetStringKey()
        {
            return ChildClassID + ";" + ChildID + ";" + AttributeClassID + ";" + AttributeID;
        }
        /// <summary>
        /// 是否可用
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                // Only the all -1 key is unavailable; a default all-zero item reports true.
                if (ChildClassID == -1 && ChildID == -1 && AttributeClassID == -1 && AttributeID == -1) return false;
                return true;
            }
        }
    }
}
