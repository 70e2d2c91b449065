/*
 * Edits one device point value through a single text box whose input rule is chosen from the
 * point's class. SetValueData stores a length limit and a min/max range.
 * SetDevicePointControlParam then sets the check type, precision and length for the given point
 * and loads its current value. GetDevicePointValue checks the text and returns it as text, or as a
 * byte array for response messages. Errors are shown in a message box and passed back to the
 * caller as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WelneTro.UiObject;
using VCom.Windows;
using VCom.Windows.Controls.Editor;

namespace SyvoRo.DevicePointControl
{
    /// <summary>
    /// 默认的设备点设置编辑
    /// </summary>
    public partial class DefaultDevicePointControl : BaseDevicePointControl
    {
        /// <summary>
        /// Point last passed to SetDevicePointControlParam; GetDevicePointValue reads its class to
        /// decide whether hex text is turned into a byte array.
        /// </summary>
        private UiDevicePoint m_CurrentDevicePoint;

        public DefaultDevicePointControl()
        {
            InitializeComponent();
        }



        /// <summary>
        /// Range stored by SetValueData; at the initial 0 and 0, non-hex input passes the check in
        /// GetDevicePointValue only when it equals 0.
        /// </summary>
        private long m_MinValue=0;
        private long m_MaxValue=0;
        /// <summary>
        /// Set when SetValueData took the length from the range, so that SetDevicePointControlParam
        /// widens it to make room for decimals.
        /// </summary>
        private bool m_IsRangeLength = false;

        /// <summary>
        /// 获取当前设备点的输入值
        /// </summary>
        /// <returns>
        /// 响应报文返回字节数组，其它返回输入文本，输入无效时返回null
        /// </returns>
        public override object GetDevicePointValue()
        {
            object objValue = null;
            // Hex input is never range-checked; every other check type must be non-empty and lie
            // within the stored range.
            if(txtDevicePointValue.CheckType!= ValueCheckType.Hex)
            {
                if (string.IsNullOrEmpty(txtDevicePointValue.Text))
                {
                    UiMessageBox.ShowDialog("设备点值不能为空！");
                    return null;
                    
                }
                // A minimum greater than the maximum turns the range check off, and any non-empty
                // text is returned.
                if (m_MinValue <= m_MaxValue)
                {
                    var doubleValue = Convert.ToDouble(txtDevicePointValue.Text);
                    if (doubleValue < m_MinValue || doubleValue > m_MaxValue)
                    {
                        // Equal bounds allow only one value, so the message names that value
                        // instead of a range.
                        if (m_MinValue == m_MaxValue)
                        {
                            UiMessageBox.ShowDialog(string.Format("该设备点的值只能设置为："+m_MinValue));
                        }
                        else
                        {
                            UiMessageBox.ShowDialog(string.Format("设备点超出可设置的范围({0} ~ {1})", m_MinValue, m_MaxValue));
                        }
                        
                        return null;
                    }
                    objValue = txtDevicePointValue.Text;
                }
                else
                {
                    objValue = txtDevicePointValue.Text;
                }
               

            }
            else
            {
                objValue = txtDevicePointValue.Text;
                // Hex text for any class other than ResponseMessage is returned unchanged as a
                // string.
                if (m_CurrentDevicePoint != null)
                {
                    //确定输入数据类型
                    if (m_CurrentDevicePoint.ObjectClassId == WelneTro.UiObject.UiClassID.ResponseMessage)
                    {
                        // Cleared first so that a failed conversion returns null after the message
                        // is shown.
                        objValue = null;
                        //十六进制的值需要进行转化
                        var strValue = txtDevicePointValue.Text.Trim().Replace(" ", "");//去空格
                        try
                        {
                            var byteValue = new List<byte>();
                            // Reads two characters per byte; for example "0A 1F" becomes "0A1F"
                            // and gives the bytes 0x0A and 0x1F.
                            for (int i = 0; i < strValue.Length - 1; i = i + 2)
                            {
                                string gett;
                                gett = strValue.Substring(i, 2);
                                byteValue.Add(Convert.ToByte(gett, 16));
                            }
                            objValue = byteValue.ToArray();
                        }
                        catch 
                        {
                            UiMessageBox.ShowDialog("设备点值输入不正确!");
                        }
                    }
                }
            }

            return objValue;
        }


       
        /// <summary>
        /// 设置设备点编辑控件的参数
        /// </summary>
        public override void SetDevicePointControlParam(UiDevicePoint devicePoint)
        {
            if (devicePoint == null)
            {
                return;
            }
            // Stored so that a later GetDevicePointValue can choose the output form from this
            // point's class.
            m_CurrentDevicePoint = devicePoint;
            string value = m_CurrentDevicePoint.ValueString;
            //类型   
            switch (m_CurrentDevicePoint.ObjectClassId)
            {
                case UiClassID.Analog://模拟量
                    txtDevicePointValue.CheckType = ValueCheckType.Double;
                    var analogPoint = (UiAnalogPoint)m_CurrentDevicePoint;
                    if (analogPoint != null)
                    {
                        // The analog point's Format is read as the number of decimals; a Format
                        // that does not parse as an integer gives 0.
                        int intPrecisionFormat = 0;
                        if (!int.TryParse(analogPoint.Format, out intPrecisionFormat))
                        {
                            intPrecisionFormat = 0;
                        }
                        txtDevicePointValue.Precision = intPrecisionFormat;
                    }
                    break;
                case UiClassID.Accumulation://电度量
                    txtDevicePointValue.CheckType = ValueCheckType.Double;
                    txtDevicePointValue.Precision = 1;
                    break;
                case UiClassID.UiOtherState://其他开关量
                    txtDevicePointValue.CheckType = ValueCheckType.UInt;
                    break;
                case UiClassID.Digital://数字量
                    txtDevicePointValue.CheckType = ValueCheckType.Hex;
                    break;
                case UiClassID.ResponseMessage://响应报文
                    txtDevicePointValue.CheckType = ValueCheckType.Hex;
                    // Spaces are removed from the shown value, matching the space stripping done
                    // when the value is read back.
                    value = value.Replace(" ", "");
                    // Doubles whatever length SetValueData set, because each byte is entered as
                    // two hex characters.
                    txtDevicePointValue.MaxLength = txtDevicePointValue.MaxLength * 2;
                    break;
                default:
                    txtDevicePointValue.CheckType = ValueCheckType.Hex;
                    break;
            }
            // Example: a range of -100 to 5000 gives MaxLength 4; with precision 2 this becomes 7,
            // which fits "5000.00".
            if (m_IsRangeLength && txtDevicePointValue.Precision > 0)
            {
                txtDevicePointValue.MaxLength += txtDevicePointValue.Precision + 1;
            }

            txtDevicePointValue.Value = value.ToString();
            txtDevicePointValue.Focus();
            txtDevicePointValue.SelectAll();
        }
        /// <summary>
        /// Stores the text length limit and the allowed range used by the other two methods; a
        /// valueLength of 0 or less makes the length come from the range.
        /// </summary>
        public void SetValueData(int valueLength, long minValue, long maxValue)
        {
            if (valueLength > 0)
            {
                txtDevicePointValue.MaxLength = valueLength;
            }
            else
            {
                // Without an explicit length, the limit is the longer character count of minValue
                // and maxValue; SetDevicePointControlParam, called later, adds the decimal point
                // and digits allowed by the precision.
                txtDevicePointValue.MaxLength = Math.Max(minValue.ToString().Length, maxValue.ToString().Length);
                m_IsRangeLength = true;
            }
            m_MinValue = minValue; m_MaxValue = maxValue;
        }
    }
}
