/*
 * Moves field values between fixed-layout device byte blocks and the named controls of a templated
 * WPF UserControl, following an XML field list. GetDeviceFieldInfoList reads the Field elements of
 * a config file into DeviceFieldInfo entries keyed by Key, and carries over each field's last
 * value read from the device. SetDeviceData reads fields out of the block at a running offset,
 * pushes each value into its control and stores the list as the read snapshot. GetDeviceData reads
 * the controls back, checks empty and range rules, turns each value into exactly FieldByteLength
 * bytes and splits the output into chunks at Quaternary fields. Fields that have no control are
 * filled from that snapshot or from the old bytes, so SetDeviceData should run before
 * GetDeviceData on the shared Single instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.IO;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using VCom.Windows;
using VCom.Windows.Common;
using VCom.Windows.Controls.Editor;
using WelneTro.Utility.MultiLanguage;
using System.Xml;

using WelneTro;


namespace SyvoRo.Common.DeviceSettingAbout
{
    public class DeviceFieldValueParse
    {
        /// <summary>
        /// Created on the first read of Single; every caller after that gets the same instance and
        /// so shares m_ReadFieldInfoList.
        /// </summary>
        private static DeviceFieldValueParse s_Manager;
        public static DeviceFieldValueParse Single
        {
            get
            {
                if (s_Manager == null)
                {
                    s_Manager = new DeviceFieldValueParse();
                }
                return s_Manager;
            }
        }

        /// <summary>
        /// Snapshot from the last SetDeviceData call. GetDeviceData writes its OldValue for fields
        /// that have no control, and GetDeviceFieldInfoList copies its OldValue into every new
        /// list, where it serves as the fallback for out-of-range values.
        /// </summary>
        private Dictionary<string, DeviceFieldInfo> m_ReadFieldInfoList = new Dictionary<string, DeviceFieldInfo>();

        private DeviceFieldValueParse()
        {
        }

        #region 外部接口
        /// <summary>
        /// 设置设备数据
        /// </summary>
        /// <param name="userControl"></param>
        /// <param name="data"></param>
        /// <param name="readFieldConfigFile"></param>
        /// <returns></returns>
        public bool SetDeviceData(UserControl userControl, byte[] data, string readFieldConfigFile)
        {
            // A null control returns false before anything is parsed, and the previous snapshot is
            // kept.
            if (userControl == null)
            {
                return false;
            }
            // BytesToObject moves this offset forward through the ref parameter, so each field is
            // read right after the previous one in the order the dictionary lists them.
            int offset = 0;
            Dictionary<string, DeviceFieldInfo> tempFieldInfoList = GetDeviceFieldInfoList(readFieldConfigFile);
            // Without an applied template nothing is read, yet the snapshot is still replaced with
            // the freshly parsed list, whose OldValue entries come from the previous snapshot.
            if (userControl.Template != null)
            {
                try
                {
                    foreach (KeyValuePair<string, DeviceFieldInfo> value in tempFieldInfoList)
                    {
                        object objectValue = DeviceDataParse.BytesToObject(data, value.Value.FieldByteLength, ref offset, value.Value.DeviceFieldType, value.Value.IsReverse, 1, true);
                        // OldValue is stored for every field, including fields that have no
                        // control, so GetDeviceData can later write them back unchanged.
                        value.Value.OldValue = objectValue;
                        if (objectValue != null && !string.IsNullOrEmpty(value.Value.ControlName))
                        {
                            // Controls are looked up by name inside the UserControl's control
                            // template, so a ControlName must match an element named in that
                            // template.
                            object control = userControl.Template.FindName(value.Value.ControlName, userControl);
                            if (control != null)
                            {
                                if (control is TextBox)
                                {
                                    (control as TextBox).Text = objectValue.ToString();
                                }
                                else if (control is ValueEditor)
                                {
                                    (control as ValueEditor).Value = objectValue.ToString();
                                }
                                else if (control is IPEditor)
                                {
                                    (control as IPEditor).Value = objectValue.ToString();
                                }
                                else if (control is ComboBox)
                                {
                                    // The ComboBox receives the value as a boxed int in
                                    // SelectedValue, so it only selects an item whose selected
                                    // value is an int; non-numeric text leaves the selection as it
                                    // was.
                                    int selectIndex = 0;
                                    if (Int32.TryParse(objectValue.ToString(), out selectIndex))
                                    {
                                        (control as ComboBox).SelectedValue = selectIndex;
                                    }
                                }
                                else if (control is TextBlock)
                                {
                                    (control as TextBlock).Text = objectValue.ToString();
                                }
                                else if (control is CheckBox)
                                {
                                    // bool.TryParse accepts only true or false text in any case,
                                    // so a numeric 0 or 1 leaves the CheckBox unchanged.
                                    bool isChecked = false;
                                    if (bool.TryParse(objectValue.ToString(), out isChecked))
                                    {
                                        (control as CheckBox).IsChecked = isChecked;
                                    }
                                }
                                else if (control is PasswordBox)
                                {
                                    (control as PasswordBox).Password = objectValue.ToString();
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception ends the loop, so fields after the failing one keep their old
                    // control values and have no OldValue, yet the snapshot is still stored and
                    // the method returns true.
                    TestHelper.OutputMsg("SetDeviceData出错，原因：" + ex.Message, true);
                }
            }
            //解析完数据后，保存设备字段对应的值
            m_ReadFieldInfoList = tempFieldInfoList;
            return true;
        }

        /// <summary>
        /// 获取设备数据（写入数据）
        /// </summary>
        /// <param name="userControl"></param>
        /// <param name="writeFieldConfigFile"></param>
        /// <param name="oldData"></param>
        /// <param name="dataList"></param>
        /// <returns></returns>
        public bool GetDeviceData(UserControl userControl, string writeFieldConfigFile, byte[] oldData, List<byte[]> dataList)
        {
            // With no control or no template the method returns true and adds nothing to dataList.
            if (userControl != null && userControl.Template != null)
            {
                // Bytes of the current chunk; it is flushed into dataList at each Quaternary field
                // and at the end.
                List<byte> tempDataList = new List<byte>();
                //获取写入数据字段配置列表
                Dictionary<string, DeviceFieldInfo> tempWriteFieldInfoList = GetDeviceFieldInfoList(writeFieldConfigFile);
                //当前偏移量
                int currentOffset = 0;
                foreach (KeyValuePair<string, DeviceFieldInfo> value in tempWriteFieldInfoList)
                {
                    //如果属于非结构体的类型，并且已经解析了结构体数据
                    if (value.Value.DeviceFieldType == FieldType.Quaternary && tempDataList.Count > 0)
                    {
                        // A Quaternary field starts a new chunk. For fields A(4 bytes), B(2), Q(4)
                        // and C(1), where Q is Quaternary, dataList receives first the 6 bytes of
                        // A and B, then the 5 bytes of Q and C.
                        dataList.Add(tempDataList.ToArray());
                        tempDataList.Clear();
                    }
                    // DefaultValue is kept when the named control is not found in the template,
                    // and in that case no validation runs.
                    object objectValue = value.Value.DefaultValue;
                    if (!string.IsNullOrEmpty(value.Value.ControlName))
                    {
                        object control = userControl.Template.FindName(value.Value.ControlName, userControl);
                        if (control != null)
                        {
                            if (control is TextBox)
                            {
                                objectValue = (control as TextBox).Text;
                            }
                            else if (control is ValueEditor)
                            {
                                objectValue = (control as ValueEditor).Value;
                            }
                            else if (control is IPEditor)
                            {
                                objectValue = (control as IPEditor).Value;
                            }
                            else if (control is ComboBox)
                            {
                                objectValue = (control as ComboBox).SelectedValue;
                            }
                            else if (control is TextBlock)
                            {
                                objectValue = (control as TextBlock).Text;
                            }
                            else if (control is CheckBox)
                            {
                                objectValue = (control as CheckBox).IsChecked;
                            }
                            else if (control is PasswordBox)
                            {
                                objectValue = (control as PasswordBox).Password;
                            }
                            // Validation runs only for fields whose control was found. A failure
                            // shows a dialog and returns false, but chunks already added to
                            // dataList stay there.
                            if (!VerifyEmpty(objectValue, value.Value))
                            {
                                return false;
                            }
                            if (!VerifyValue(objectValue, value.Value,control as FrameworkElement))
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        //如果没有设置控制cotnrol，则非控件字段以初始化从设备读取的值
                        if (m_ReadFieldInfoList.ContainsKey(value.Key))
                            objectValue = m_ReadFieldInfoList[value.Key].OldValue;
                        else
                        {
                            // With no snapshot entry, the raw bytes are copied from oldData at the
                            // running offset; if oldData is null or too short, zeros are used. For
                            // example, offset 6 and length 4 need oldData.Length of at least 10.
                            byte[] originbyte = new byte[value.Value.FieldByteLength];
                            if ((oldData != null) && (oldData.Length >= currentOffset + value.Value.FieldByteLength))
                                Array.Copy(oldData, currentOffset, originbyte, 0, originbyte.Length);
                            objectValue = originbyte;
                        }
                            
                    }
                    //偏移量递加
                    currentOffset = currentOffset + value.Value.FieldByteLength;
                    try
                    {
                        // An out-of-range value is replaced, without a message, by the OldValue
                        // read from the device. For a range of 1 to 100, a value of 0 from a
                        // disabled control is replaced by the device's earlier value.
                        byte[] writeData = DeviceDataParse.ObjectToBytes(VerifyValueNoTips(objectValue, value.Value) ? objectValue : value.Value.OldValue, value.Value.DeviceFieldType, value.Value.IsReverse);
                        if (writeData == null)
                        {
                            // Reassigning the parameter only changes the local reference, so the
                            // caller's list keeps any chunks added before this point.
                            dataList = new List<byte[]>();
                            return false;
                        }
                        // Every field takes exactly FieldByteLength bytes: longer output keeps its
                        // first bytes and shorter output is padded with zeros. For example, 4
                        // converted bytes in a 2-byte field keep only the first 2.
                        byte[] fieldData = new byte[value.Value.FieldByteLength];
                        if (writeData.Length >= value.Value.FieldByteLength)
                        {
                            Array.Copy(writeData, 0, fieldData, 0, fieldData.Length);
                        }
                        else
                        {
                            Array.Copy(writeData, 0, fieldData, 0, writeData.Length);
                        }
                        tempDataList.AddRange(fieldData);
                    }
                    catch
                    {
                        // Any conversion exception ends the whole call with false.
                        return false;
                    }
                }
                // Flushes the last chunk; if no field produced bytes, dataList gets nothing.
                if (tempDataList.Count > 0)
                {
                    dataList.Add(tempDataList.ToArray());
                }
            }
            return true;
        }

        /// <summary>
        /// 根据fieldKey获取界面控制输入的文本
        /// </summary>
        /// <param name="userControl"></param>
        /// <param name="writeFieldConfigFile"></param>
        /// <param name="fieldKey"></param>
        /// <returns></returns>
        public string GetDeviceFieldText(UserControl userControl, string writeFieldConfigFile, string fieldKey)
        {
            // Returns an empty string when the control or template is missing, when the key is not
            // in the file, or when the control type is none of the handled ones.
            string result = "";
            if (userControl != null && userControl.Template != null)
            {
                Dictionary<string, DeviceFieldInfo> tempWriteFieldInfoList = GetDeviceFieldInfoList(writeFieldConfigFile);
                DeviceFieldInfo fieldInfo = null;
                if (tempWriteFieldInfoList.TryGetValue(fieldKey, out fieldInfo))
                {
                    object control = userControl.Template.FindName(fieldInfo.ControlName, userControl);
                    if (control != null)
                    {
                        if (control is TextBox)
                        {
                            result = (control as TextBox).Text;
                        }
                        else if (control is ValueEditor)
                        {
                            result = (control as ValueEditor).Value;
                        }
                        else if (control is IPEditor)
                        {
                            result = (control as IPEditor).Value;
                        }
                        else if (control is ComboBox)
                        {
                            // The ComboBox gives its displayed Text here, not the SelectedValue
                            // that GetDeviceData writes, so this is the visible label.
                            result = (control as ComboBox).Text;
                        }
                        else if (control is TextBlock)
                        {
                            result = (control as TextBlock).Text;
                        }
                        else if (control is CheckBox)
                        {
                            result = (control as CheckBox).IsChecked.ToString();
                        }
                        else if (control is PasswordBox)
                        {
                            result = (control as PasswordBox).Password;
                        }
                    }
                }
            }
            return result;
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// 获取字段数据
        /// </summary>
        /// <param name="objectValue"></param>
        /// <param name="info"></param>
        /// <param name="data"></param>
        private bool GetFeildData(object objectValue, DeviceFieldInfo info, out byte[] data)
        {
            // Turns one value into bytes by field type. A null value is first replaced by
            // DefaultValue, and the result then goes through the empty check, which shows a dialog
            // when it fails.
            List<byte> tempData = new List<byte>();
            if (objectValue == null)
            {
                objectValue = info.DefaultValue;
            }
            if (!VerifyEmpty(objectValue, info))
            {
                data = null;
                return false;
            }
            switch (info.DeviceFieldType)
            {
                // Integer types share one pattern: range check with a dialog, text that does not
                // parse becomes 0, BitConverter gives the bytes in machine order, and IsReverse
                // flips them. On a little-endian machine TwoChar 258 becomes 02 01, and 01 02
                // after reversing.
                case FieldType.One:
                    {
                        byte value = 0;
                        if (objectValue != null)
                        {
                            if (!VerifyValue(objectValue, info))
                            {
                                data = null;
                                return false;
                            }
                            // Text outside 0 to 255 fails Byte.TryParse and is written as 0 unless
                            // the range check has already rejected it.
                            if (!Byte.TryParse(objectValue.ToString(), out value))
                            {
                                value = 0;
                            }
                        }
                        tempData.Add(value);
                        break;
                    }
                case FieldType.TwoChar:
                    {
                        ushort value = 0;
                        if (objectValue != null)
                        {
                            if (!VerifyValue(objectValue, info))
                            {
                                data = null;
                                return false;
                            }
                            if (!UInt16.TryParse(objectValue.ToString(), out value))
                            {
                                value = 0;
                            }
                        }
                        byte[] tipData = BitConverter.GetBytes(value);
                        if (info.IsReverse)
                        {
                            Array.Reverse(tipData);
                        }
                        tempData.AddRange(tipData);
                        break;
                    }
                case FieldType.TwoSignedChar:
                    {
                        short value = 0;
                        if (objectValue != null)
                        {
                            if (!VerifyValue(objectValue,info))
                            {
                                data = null;
                                return false;
                            }
                            if (!Int16.TryParse(objectValue.ToString(), out value))
                            {
                                value = 0;
                            }
                        }
                        byte[] tipData = BitConverter.GetBytes(value);
                        if (info.IsReverse)
                        {
                            Array.Reverse(tipData);
                        }
                        tempData.AddRange(tipData);
                        break;
                    }
                case FieldType.FourChar:
                    {
                        uint value = 0;
                        if (objectValue != null)
                        {
                            if (!VerifyValue(objectValue, info))
                            {
                                data = null;
                                return false;
                            }
                            if (!UInt32.TryParse(objectValue.ToString(), out value))
                            {
                                value = 0;
                            }
                        }
                        byte[] tipData = BitConverter.GetBytes(value);
                        if (info.IsReverse)
                        {
                            Array.Reverse(tipData);
                        }
                        tempData.AddRange(tipData);
                        break;
                    }
                case FieldType.FourSignedChar:
                    {
                        int value = 0;
                        if (objectValue != null)
                        {
                            if (!VerifyValue(objectValue, info))
                            {
                                data = null;
                                return false;
                            }
                            if (!Int32.TryParse(objectValue.ToString(), out value))
                            {
                                value = 0;
                            }
                        }
                        byte[] tipData = BitConverter.GetBytes(value);
                        if (info.IsReverse)
                        {
                            Array.Reverse(tipData);
                        }
                        tempData.AddRange(tipData);
                        break;
                    }
                case FieldType.EightChar:
                    {
                        ulong value = 0;
                        if (objectValue != null)
                        {
                            if (!VerifyValue(objectValue,info))
                            {
                                data = null;
                                return false;
                            }
                            if (!UInt64.TryParse(objectValue.ToString(), out value))
                            {
                                value = 0;
                            }
                        }
                        byte[] tipData = BitConverter.GetBytes(value);
                        if (info.IsReverse)
                        {
                            Array.Reverse(tipData);
                        }
                        tempData.AddRange(tipData);
                        break;
                    }
                case FieldType.EightSignedChar:
                    {
                        long value = 0;
                        if (objectValue != null)
                        {
                            if (!VerifyValue(objectValue,info))
                            {
                                data = null;
                                return false;
                            }
                            if (!Int64.TryParse(objectValue.ToString(), out value))
                            {
                                value = 0;
                            }
                        }
                        byte[] tipData = BitConverter.GetBytes(value);
                        if (info.IsReverse)
                        {
                            Array.Reverse(tipData);
                        }
                        tempData.AddRange(tipData);
                        break;
                    }
                // A bool is written as a 4-byte int, 1 or 0, and there is no range check; text
                // that does not parse counts as false.
                case FieldType.Bool:
                    {
                        bool value = false;
                        if (objectValue != null)
                        {
                            if (!Boolean.TryParse(objectValue.ToString(), out value))
                            {
                                value = false;
                            }
                        }
                        byte[] tipData = BitConverter.GetBytes(Convert.ToInt32(value));
                        if (info.IsReverse)
                        {
                            Array.Reverse(tipData);
                        }
                        tempData.AddRange(tipData);
                        break;
                    }
                // Only a real byte[] value is copied, cut or zero-padded to FieldByteLength; any
                // other object, such as a string, gives zeros. A length of 0 adds no bytes.
                case FieldType.ByteBuffer:
                    {
                        if (info.FieldByteLength > 0)
                        {
                            byte[] tipData = new byte[info.FieldByteLength];
                            if (objectValue != null)
                            {
                                byte[] data1 = objectValue as byte[];
                                if (data1 != null && data1.Length > 0)
                                {
                                    for (int i = 0; i < tipData.Length; i++)
                                    {
                                        if (data1.Length > i)
                                            tipData[i] = data1[i];
                                    }
                                }
                            }
                            tempData.AddRange(tipData);
                        }
                        break;
                    }
                // Floating-point values skip the range check; a double gives 8 bytes and a float
                // gives 4.
                case FieldType.Double:
                    {
                        double value = 0;
                        if (objectValue != null)
                        {
                            if (!double.TryParse(objectValue.ToString(), out value))
                            {
                                value = 0;
                            }
                        }
                        byte[] tipData = BitConverter.GetBytes(value);
                        if (info.IsReverse)
                        {
                            Array.Reverse(tipData);
                        }
                        tempData.AddRange(tipData);
                        break;
                    }
                case FieldType.Float:
                    {
                        float value = 0;
                        if (objectValue != null)
                        {
                            if (!float.TryParse(objectValue.ToString(), out value))
                            {
                                value = 0;
                            }
                        }
                        byte[] tipData = BitConverter.GetBytes(value);
                        if (info.IsReverse)
                        {
                            Array.Reverse(tipData);
                        }
                        tempData.AddRange(tipData);                    
                        break;
                    }
                // Dotted parts fill the 4 bytes in order: missing parts stay 0 and parts beyond
                // the fourth are ignored. Non-numeric or empty parts make Convert.ToInt32 throw,
                // and the cast to byte wraps, so 300 becomes 44.
                case FieldType.IPAddress:
                    {
                        byte[] tipData = new byte[4];
                        if (objectValue != null)
                        {
                            string[] ips = objectValue.ToString().Split('.');
                            if (ips.Length > 0)
                            {
                                for (int i = 0; i < tipData.Length; i++)
                                {
                                    if (ips.Length > i)
                                    {
                                        tipData[i] = (byte)Convert.ToInt32(ips[i]);
                                    }
                                }
                            }
                        }
                        if (info.IsReverse)
                        {
                            Array.Reverse(tipData);
                        }
                        tempData.AddRange(tipData);
                        break;
                    }
                case FieldType.String:
                    {
                        byte[] tipData = new byte[info.FieldByteLength];
                        if (objectValue != null)
                        {
                            // Text is encoded as GB2312 and cut to FieldByteLength. The last byte
                            // is then forced to 0, so at most FieldByteLength minus 1 text bytes
                            // remain; a length of 0 makes this index throw.
                            byte[] data1 = Encoding.GetEncoding("GB2312").GetBytes(objectValue.ToString());
                            for (int i = 0; i < tipData.Length; i++)
                            {
                                if (data1.Length > i)
                                    tipData[i] = data1[i];
                            }
                        }
                        tipData[tipData.Length - 1] = 0;
                        tempData.AddRange(tipData);
                        break;
                    }
                // Writes a 2-byte number when the text parses as an unsigned 16-bit value,
                // otherwise two zero bytes; there is no range check.
                case FieldType.Unicode:
                    {
                        byte[] tipData = new byte[2];
                        if (objectValue != null)
                        {
                            ushort value;
                            if (UInt16.TryParse(objectValue.ToString(), out value))
                            {
                                tipData = BitConverter.GetBytes(value);
                            }
                        }
                        if (info.IsReverse)
                        {
                            Array.Reverse(tipData);
                        }
                        tempData.AddRange(tipData);
                        break;
                    }
            }
            // Types with no case here, such as Quaternary, add no bytes and still return true with
            // an empty array.
            data = tempData.ToArray();
            return true;
        }

        /// <summary>
        /// 验证值是否为空，如果不允许为空，则验证
        /// </summary>
        /// <param name="objectValue"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        private bool VerifyEmpty(object objectValue, DeviceFieldInfo info)
        {
            // Only fields marked as not allowed to be empty are checked; null or empty text fails
            // and shows a dialog with the field name.
            bool result = true;
            if (!info.IsAllowEmpty)
            {
                if (objectValue == null || string.IsNullOrEmpty(objectValue.ToString()))
                {
                    UiMessageBox.ShowDialog(string.Format("{0}不能为空!", info.FieldName), null);
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// 验证值是否合法
        /// </summary>
        /// <param name="objectValue"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        private bool VerifyValue(object objectValue, DeviceFieldInfo info)
        {
            // The range check is off when MinValue equals MaxValue. Only text that parses as an
            // int is checked, so text such as abc or 3.5 passes. The bounds are inclusive: with 1
            // to 100, 100 passes and 101 fails with a dialog.
            bool result = true;
            if (info.MinValue != info.MaxValue)
            {
                if (objectValue != null)
                {
                    int tempValue = 0;
                    if (Int32.TryParse(objectValue.ToString(), out tempValue))
                    {
                        if (tempValue < info.MinValue || tempValue > info.MaxValue)
                        {
                            UiMessageBox.ShowDialog(string.Format("{0}设置不正确，范围是：{1} ~ {2}!", info.FieldName,info.MinValue,info.MaxValue), null);
                            result = false;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 验证值是否合法
        /// </summary>
        /// <param name="objectValue"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        private bool VerifyValueNoTips(object objectValue, DeviceFieldInfo info)
        {
            // Same range rule as VerifyValue but with no dialog; GetDeviceData uses it to switch
            // quietly to OldValue.
            bool result = true;
            if (info.MinValue != info.MaxValue)
            {
                if (objectValue != null)
                {
                    int tempValue = 0;
                    if (Int32.TryParse(objectValue.ToString(), out tempValue))
                    {
                        if (tempValue < info.MinValue || tempValue > info.MaxValue)
                        {
                            result = false;
                        }
                    }
                }
            }
            return result;
        }

        private bool VerifyValue(object objectValue, DeviceFieldInfo info,FrameworkElement control)
        {
            // Out-of-range values are rejected with a dialog only on an enabled control; with a
            // disabled or null control the method returns true.
            bool result = true;
            if (info.MinValue != info.MaxValue)
            {
                if (objectValue != null)
                {
                    int tempValue = 0;
                    if (Int32.TryParse(objectValue.ToString(), out tempValue))
                    {
                        if (tempValue < info.MinValue || tempValue > info.MaxValue)
                        {
                            if (control != null && control.IsEnabled)
                            {
                                UiMessageBox.ShowDialog(string.Format("{0}设置不正确，范围是：{1} ~ {2}!", info.FieldName, info.MinValue, info.MaxValue), null);
                                result = false;
                            }
                            else
                                result = true;
                            
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 加载Style
        /// </summary>
        /// <param name="styleFileName"></param>
        /// <param name="styleKey"></param>
        /// <returns></returns>
        public Style LoadStyle(string styleFileName, string styleKey)
        {
            // Returns null when the file is missing, when its root is not a ResourceDictionary,
            // when the key holds no Style, or when loading throws, in which case the error is
            // logged.
            Style templateStyle = null;
            if (File.Exists(styleFileName))
            {
                try
                {
                    ResourceDictionary resourceDictionary = XamlReader.Load(XmlReader.Create(styleFileName)) as ResourceDictionary;
                    if (resourceDictionary != null)
                    {
                        templateStyle = resourceDictionary[styleKey] as Style;
                    }
                }
                catch(Exception ex)
                {
                    TestHelper.OutputMsg("加载设置模板文件出错，原因：" + ex.Message, true);
                }
            }
            return templateStyle;
        }

        /// <summary>
        /// 获取设备字段信息列表
        /// </summary>
        /// <param name="fieldConfigFile"></param>
        /// <returns></returns>
        private Dictionary<string, DeviceFieldInfo> GetDeviceFieldInfoList(string fieldConfigFile)
        {
            // A missing file gives an empty dictionary. Any parse error, such as a Field without a
            // Key attribute or a number that does not convert, is swallowed and keeps only the
            // fields read before it.
            Dictionary<string, DeviceFieldInfo> tempFieldInfoList = new Dictionary<string, DeviceFieldInfo>();
            if (System.IO.File.Exists(fieldConfigFile))
            {
                try
                {
                    XElement root = XElement.Load(fieldConfigFile);
                    if (root != null)
                    {
                        DeviceFieldInfo fieldInfo = null;
                        foreach (XElement item in root.Elements("Field"))
                        {
                            fieldInfo = new DeviceFieldInfo();
                            // Key is the only required attribute; every other property keeps the
                            // DeviceFieldInfo default when its attribute is absent.
                            fieldInfo.FieldKey = item.Attribute("Key").Value;
                            if (item.Attribute("FieldName") != null)
                            {
                                fieldInfo.FieldName = MultiLanguageHelper.GetMultiLanguage(item.Attribute("FieldName").Value);
                            }
                            if (item.Attribute("ControlName") != null)
                            {
                                fieldInfo.ControlName = item.Attribute("ControlName").Value;
                            }
                            if (item.Attribute("DeviceFieldType") != null)
                            {
                                fieldInfo.DeviceFieldType = GetFieldType(item.Attribute("DeviceFieldType").Value);
                            }
                            if (item.Attribute("FieldByteLength") != null)
                            {
                                fieldInfo.FieldByteLength = Convert.ToInt32(item.Attribute("FieldByteLength").Value);
                            }
                            if (item.Attribute("IsReverse") != null)
                            {
                                fieldInfo.IsReverse = Convert.ToBoolean(item.Attribute("IsReverse").Value);
                            }
                            if (item.Attribute("DefaultValue") != null)
                            {
                                fieldInfo.DefaultValue = item.Attribute("DefaultValue").Value;
                            }
                            if (item.Attribute("IsAllowEmpty") != null)
                            {
                                fieldInfo.IsAllowEmpty = Convert.ToBoolean(item.Attribute("IsAllowEmpty").Value);
                            }
                            if (item.Attribute("MinValue") != null)
                            {
                                fieldInfo.MinValue = Convert.ToInt32(item.Attribute("MinValue").Value);
                            }
                            if (item.Attribute("MaxValue") != null)
                            {
                                fieldInfo.MaxValue = Convert.ToInt32(item.Attribute("MaxValue").Value);
                            }
                            // With duplicate Keys the first Field wins and later ones are dropped.
                            if (!tempFieldInfoList.ContainsKey(fieldInfo.FieldKey))
                            {
                                tempFieldInfoList.Add(fieldInfo.FieldKey, fieldInfo);
                            }
                            // Copies the value last read from the device into the new entry so
                            // GetDeviceData can fall back to it for out-of-range input.
                            if (this.m_ReadFieldInfoList != null && this.m_ReadFieldInfoList.ContainsKey(fieldInfo.FieldKey))
                            {
                                fieldInfo.OldValue = this.m_ReadFieldInfoList[fieldInfo.FieldKey].OldValue;
                            }
                        }
                    }
                }
                catch
                { 
                }
            }
            return tempFieldInfoList;
        }
        #endregion
        #region 将设备字段类型字符串转换为FieldType枚举类型
        /// <summary>
        /// 将FieldType字符转换为FieldType枚举类型
        /// </summary>
        /// <param name="fieldTypeString"></param>
        /// <returns></returns>
        public FieldType GetFieldType(string fieldTypeString)
        {
            // Enum.TryParse matches the member name in any case, and it also accepts numeric text,
            // which it maps to the matching enum value.
            FieldType rtnFieldType = FieldType.FourSignedChar;
            Enum.TryParse(fieldTypeString, true, out rtnFieldType);
            return rtnFieldType;
        }
        #endregion
    }
}
