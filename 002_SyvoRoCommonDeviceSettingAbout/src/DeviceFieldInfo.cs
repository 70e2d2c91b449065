/*
 * Holds the description of one device setting field: its key, display name, control name, value
 * type, byte length, reversal flag, whether it may be empty, default value, numeric bounds and
 * previous value. It is a plain mutable container with no logic of its own, so any checking of
 * values against these limits is left to the code that reads them.
 */
using VCom.Windows.Common;

namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// 设备设置字段信息
    /// </summary>
    public class DeviceFieldInfo
    {
        private string m_FieldKey = "";             //字段key
        private string m_FieldName = "";            //字段名称
        private string m_ControlName = "";          //控件名称
        /// <summary>
        /// A new field is treated as FieldType.字符串型 until a caller assigns another type.
        /// </summary>
        private FieldType m_DeviceFieldType = FieldType.字符串型;
        private int m_FieldByteLength;              //字段长度
        private bool m_IsReverse;                   //是否反转
        /// <summary>
        /// Defaults to true, so a field may be empty unless a caller turns this off.
        /// </summary>
        private bool m_IsAllowEmpty = true;         //是否允许为空
        /// <summary>
        /// Typed as object and null until set, so readers must cast it to the type the field
        /// actually holds.
        /// </summary>
        private object m_DefaultValue;              //默认值
        /// <summary>
        /// Both bounds start at 0, and nothing here keeps MinValue at or below MaxValue.
        /// </summary>
        private int m_MinValue;                     //最小值
        private int m_MaxValue;                     //最大值
        /// <summary>
        /// Null until set; typed as object like DefaultValue.
        /// </summary>
        private object m_OldValue;                  //原值

        public string FieldKey
        {
            get { return m_FieldKey; }
            set { m_FieldKey = value; }
        }

        public string FieldName
        {
            get { return m_FieldName; }
            set { m_FieldName = value; }
        }

        public string ControlName
        {
            get { return m_ControlName; }
            set { m_ControlName = value; }
        }

        public FieldType DeviceFieldType
        {
            get { return m_DeviceFieldType; }
            set { m_DeviceFieldType = value; }
        }

        public int FieldByteLength
        {
            get { return m_FieldByteLength; }
            set { m_FieldByteLength = value; }
        }

        public bool IsReverse
        {
            get { return m_IsReverse; }
            set { m_IsReverse = value; }
        }

        public object DefaultValue
        {
            get { return m_DefaultValue; }
            set { m_DefaultValue = value; }
        }

        public bool IsAllowEmpty
        {
            get { return m_IsAllowEmpty; }
            set { m_IsAllowEmpty = value; }
        }

        public int MinValue
        {
            get { return m_MinValue; }
            set { m_MinValue = value; }
        }

        public int MaxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; }
        }

        public object OldValue
        {
            get { return m_OldValue; }
            set { m_OldValue = value; }
        }
    }
}
