using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;

namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// 设备参数界面的基类: 样式(模板)来自型号的样式文件, 控件值与设备数据之间的转换
    /// 由 DeviceFieldValueParse 按字段配置文件完成
    /// </summary>
    public class BaseDeviceSettingControl : UserControl
    {
        /// <summary>
        /// 从设备读出的原始数据, 写入时没有字段对应的字节保持原值
        /// </summary>
        public byte[] OldSettingData { get; set; }

        /// <summary>
        /// 初始化界面
        /// </summary>
        public virtual void Init(int modelId, string styleFile, string styleKey)
        {
            if (File.Exists(styleFile))
            {
                this.Style = DeviceFieldValueParse.Single.LoadStyle(styleFile, styleKey);
            }
        }

        /// <summary>
        /// 设置设备数据
        /// </summary>
        /// <param name="data">数据</param>
        /// <param name="readFieldConfigFile">设备数据读取字段配置文件</param>
        public virtual bool SetDeviceData(byte[] data, string readFieldConfigFile)
        {
            this.OldSettingData = data;
            return DeviceFieldValueParse.Single.SetDeviceData(this, data, readFieldConfigFile);
        }

        /// <summary>
        /// 获取设置数据
        /// </summary>
        /// <param name="writeFieldConfigFile">设备数据写入字段配置文件</param>
        /// <param name="data">数据</param>
        public virtual bool GetDeviceData(string writeFieldConfigFile, List<byte[]> data)
        {
            return DeviceFieldValueParse.Single.GetDeviceData(this, writeFieldConfigFile, this.OldSettingData, data);
        }

        /// <summary>
        /// 获取设备数据同步前的字段值
        /// </summary>
        public virtual string GetDeviceFieldText(string writeFieldConfigFile, string fieldKey)
        {
            return DeviceFieldValueParse.Single.GetDeviceFieldText(this, writeFieldConfigFile, fieldKey);
        }
    }

    /// <summary>
    /// Lora设备的参数界面
    /// </summary>
    public class BaseLoraDeviceSettingControl : BaseDeviceSettingControl
    {
    }
}
