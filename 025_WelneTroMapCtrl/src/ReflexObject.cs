/*
 * Describes one binding between a canvas item and a data value: a mark number, a bound field name,
 * a BindingPropertyEnum, the value itself and min/max limits. getObjectData and SetObjectData turn
 * the mark, name and enum into bytes and back in the same field order; Value, MaxValue and
 * MinValue are not part of those bytes.
 */
using System;
using System.Linq;
using System.Text;

namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 元件对象类
    /// 该类是绑定对象的描述对象。
    /// 通过反射及MarkObject确定绑定对象
    /// </summary>
    public class ReflexObject
    {
        private BindingPropertyEnum m_PropertyName;
        private string m_BindingPropertyName;
        // 标记对象
        private int m_MarkObject;

        private object m_Value;//对象的值

        private Double m_MaxValue;//最大值
        private Double m_MinValue;//最小值

        public Double MaxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; }
        }

        public Double MinValue
        {
            get { return m_MinValue; }
            set { m_MinValue = value; }
        }




        /// <summary>
        /// 属性名称
        /// </summary>
        public BindingPropertyEnum PropertyName
        {
            get { return m_PropertyName; }
            set { m_PropertyName = value; }
        }



        /// <summary>
        /// 绑定字段
        /// </summary>
        public string BindingPropertyName
        {
            get { return m_BindingPropertyName; }
            set { m_BindingPropertyName = value; }
        }

        /// <summary>
        /// 索引
        /// </summary>
        public int MarkObject
        {
            get { return m_MarkObject; }                                                    ///获取值
            set { m_MarkObject = value; }                                                   ///设置值
        }

        /// <summary>
        /// 绑定对象
        /// </summary>
        public Object Value
        {
            get
            {
                // Reads go through getValue, which returns the stored object as it is.
                return getValue();
            }
            set { m_Value = value; }
        }


        /// <summary>
        /// 获取值
        /// </summary>
        /// <returns></returns>
        private Object getValue()
        {
            return m_Value;
        }

        /// <summary>
        /// 获取集合流
        /// </summary>
        /// <returns></returns>
        public Byte[] getObjectData()
        {
            // Two zero bytes appended after the UTF-16 name act as its terminator.
            Byte[] bts = new byte[2];
            System.IO.MemoryStream memstream = new System.IO.MemoryStream();

            // 写入标志对症
            byte[] temp = BitConverter.GetBytes(m_MarkObject);
            memstream.Write(temp, 0, temp.Length);

            //写入名称
            temp = BitConverter.GetBytes(Encoding.Unicode.GetBytes(m_BindingPropertyName).Length + 2);
            // The stored length counts the UTF-16 bytes plus the two terminator bytes;
            // BindingPropertyName must be set, as Encoding.GetBytes rejects null.
            memstream.Write(temp, 0, temp.Length);

            temp = Encoding.Unicode.GetBytes(m_BindingPropertyName);
            temp = temp.Concat(bts).ToArray();
            memstream.Write(temp, 0, temp.Length);

            //绑定属性名称
            temp = BitConverter.GetBytes((int)m_PropertyName);
            memstream.Write(temp, 0, temp.Length);

            // For a name of four characters the result is 4 (mark) + 4 (length 10) + 10 (name and
            // terminator) + 4 (enum) = 22 bytes.
            return memstream.ToArray();
        }


        /// <summary>
        /// 写入集合流
        /// </summary>
        /// <param name="bytes"></param>
        public void SetObjectData(byte[] bytes)
        {
            int offset = 0;
            // 标志对象
            m_MarkObject = BitConverter.ToInt32(bytes, offset);
            offset += 4;

            // 读取名称          
            int nameLength = BitConverter.ToInt32(bytes, offset);
            offset += 4;
            // Reads the name together with its terminator, then TrimEnd strips the trailing null
            // characters.
            m_BindingPropertyName = Encoding.Unicode.GetString(bytes, offset, nameLength).TrimEnd('\0');
            offset += nameLength;
            
           //绑定属性名称
            m_PropertyName = (BindingPropertyEnum)BitConverter.ToInt32(bytes, offset);
            // Fields are read in the order getObjectData writes them, so both methods must change
            // together.
            offset += 4;
        }
    }
}
