/*
 * Defines the generic settings control whose look comes from a style file and whose field values
 * are converted to and from raw device bytes by DeviceFieldValueParse.Single, plus subclasses for
 * device families. SetDeviceData keeps the bytes in OldSettingData, applies the template and fills
 * the controls. GetDeviceData later passes those same bytes as the base for the write, so it must
 * follow SetDeviceData or an explicit OldSettingData assignment. BaseNewDeviceSettingControl also
 * exposes a model-dependent work-mode list as a dependency property.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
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
            // A missing style file raises no error here; the control keeps its default style.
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
            // Stored before parsing, so a later GetDeviceData has the full original bytes as its
            // base even if parsing reports failure.
            this.OldSettingData = data;
            // 页面进入时控件可能还未显示, 先生成模板中的控件
            this.ApplyTemplate();
            return DeviceFieldValueParse.Single.SetDeviceData(this, data, readFieldConfigFile);
        }

        /// <summary>
        /// 获取设置数据
        /// </summary>
        /// <param name="writeFieldConfigFile">设备数据写入字段配置文件</param>
        /// <param name="data">数据</param>
        public virtual bool GetDeviceData(string writeFieldConfigFile, List<byte[]> data)
        {
            // The edited field blocks are appended to the caller's list. The boolean result says
            // whether every field could be converted.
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

    /// <summary>
    /// 新型号设备的参数界面: 工作模式为服务器、客户端, 支持RTU主站的型号另有主站模式(2)
    /// </summary>
    public class BaseNewDeviceSettingControl : BaseDeviceSettingControl
    {
        public List<KeyValuePair<int, string>> WorkTypeList
        {
            get { return (List<KeyValuePair<int, string>>)GetValue(WorkTypeListProperty); }
            set { SetValue(WorkTypeListProperty, value); }
        }

        /// <summary>
        /// Registered with a null default, so bindings see null until Init assigns the list.
        /// </summary>
        public static readonly DependencyProperty WorkTypeListProperty =
            DependencyProperty.Register("WorkTypeList", typeof(List<KeyValuePair<int, string>>), typeof(BaseNewDeviceSettingControl), new UIPropertyMetadata(null));

        public override void Init(int modelId, string styleFile, string styleKey)
        {
            base.Init(modelId, styleFile, styleKey);
            // The keys are work-type codes: 0 is server and 1 is client. Code 2 (master) is added
            // only when RTUMasterStationHelper reports support for modelId, so a model without
            // that support gets just the two entries.
            List<KeyValuePair<int, string>> workTypeList = new List<KeyValuePair<int, string>>();
            workTypeList.Add(new KeyValuePair<int, string>(0, "服务器模式"));
            workTypeList.Add(new KeyValuePair<int, string>(1, "客户端模式"));
            if (RTUMasterStationHelper.IsSupportRTUMasterStation(modelId))
            {
                workTypeList.Add(new KeyValuePair<int, string>(2, "主站模式"));
            }
            this.WorkTypeList = workTypeList;
        }
    }

    /// <summary>
    /// 新型号设备的级联设备参数界面
    /// </summary>
    public class BaseNewSubDeviceSettingControl : BaseDeviceSettingControl
    {
    }

    /// <summary>
    /// 旧型号设备的级联设备参数界面
    /// </summary>
    public class BaseOldSubDeviceSettingControl1 : BaseDeviceSettingControl
    {
    }
}
