/*
 * Base setting control for converter devices: it loads an optional style, fills a fixed two-entry
 * work-type list, and hands data reading and writing to DeviceFieldValueParse using field config
 * files.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SyvoRo.Common.DeviceSettingAbout
{
    public class BaseConverterDeviceSettingControl : BaseDeviceSettingControl
    {
        /// <summary>
        /// Work-type options bindable from the control's template; the default is null until Init
        /// assigns the list.
        /// </summary>
        public static readonly DependencyProperty WorkTypeListProperty = DependencyProperty.Register("WorkTypeList", typeof(List<KeyValuePair<int, string>>), typeof(BaseConverterDeviceSettingControl), new UIPropertyMetadata(null));

        public List<KeyValuePair<int, string>> WorkTypeList
        {
            get
            {
                return (List<KeyValuePair<int, string>>)GetValue(WorkTypeListProperty);
            }
            set
            {
                SetValue(WorkTypeListProperty, value);
            }
        }



        public BaseConverterDeviceSettingControl()
        {
            
        }

        /// <summary>
        /// The style is replaced only if styleFile exists on disk; otherwise the current Style is
        /// kept, while the work-type list is built either way.
        /// </summary>
        public override void Init(int modelId, string styleFile, string styleKey)
        {
            if (System.IO.File.Exists(styleFile))
            {
                Style = DeviceFieldValueParse.Single.LoadStyle(styleFile, styleKey);
            }

            // Key 0 is the server-mode entry and key 1 the client-mode entry.
            List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
            list.Add(new KeyValuePair<int, string>(0, "服务器模式"));
            list.Add(new KeyValuePair<int, string>(1, "客户端模式"));
            WorkTypeList = list;
        }

        /// <summary>
        /// Stores the incoming bytes as OldSettingData before parsing, so GetDeviceData later has
        /// them to pass on.
        /// </summary>
        public override bool SetDeviceData(byte[] data, string readFieldConfigFile)
        {
            OldSettingData = data;
            // 页面进入时控件可能还未显示, 先生成模板中的控件
            ApplyTemplate();
            return DeviceFieldValueParse.Single.SetDeviceData(this, data, readFieldConfigFile);
        }

        /// <summary>
        /// Passes OldSettingData as last stored by SetDeviceData, or its earlier value if
        /// SetDeviceData was never called, along with the list that receives the output.
        /// </summary>
        public override bool GetDeviceData(string writeFieldConfigFile, List<byte[]> data)
        {
            return DeviceFieldValueParse.Single.GetDeviceData(this, writeFieldConfigFile, OldSettingData, data);
        }

        public override string GetDeviceFieldText(string writeFieldConfigFile, string fieldKey)
        {
            return DeviceFieldValueParse.Single.GetDeviceFieldText(this, writeFieldConfigFile, fieldKey);
        }
    }
}
