/*
 * Decides, per device, which settings dialog to show and which main and sub device settings
 * controls to build, along with their style file, style key and read and write field file paths.
 * It can then create the dialog by reflection. GetDeviceSettingConfigInfo first takes built-in
 * values from GetDefaultConfigInfo, chosen by setting data length. It then overlays any values
 * that an XML file under the application base directory gives for the model id. The result is a
 * DeviceSettingConfigInfo holding two DeviceSettingControlConfigInfo objects, whose class names
 * and paths are read later, for example by ConverterDeviceInfoSettingPage. GetDeviceSettingDialog
 * turns its SettingDialog name into a BaseSettingDialog instance. Callers reach the manager
 * through the shared Single instance, since the constructor is private.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Linq;
using WelneTro;
using VCom.Windows;

namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// 从配置文件中获取对应设备类型的设备设置对话框信息
    /// </summary>
    public class DeviceSettingConfigManager
    {
        /// <summary>
        /// 配置文件管理类单个实例
        /// </summary>
        private static DeviceSettingConfigManager s_Manager;

        /// <summary>
        /// 通用设置对话框管理类单个实例
        /// </summary>
        public static DeviceSettingConfigManager Single
        {
            // The instance is created on first access and reused afterwards. The class keeps no
            // other state, so every caller works with the same instance.
            get
            {
                if (s_Manager == null)
                {
                    s_Manager = new DeviceSettingConfigManager();
                }
                return s_Manager;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        private DeviceSettingConfigManager()
        { }

        /// <summary>
        /// 主站通讯板型号决定对应的配置文件信息
        /// </summary>
        /// <param name="modelId">型号</param>
        /// <param name="settingDataLength">设置数据长度</param>
        /// <returns>配置文件信息</returns>
        public DeviceSettingConfigInfo GetDeviceSettingConfigInfo(int modelId, int settingDataLength)
        {
            // Defaults depend only on the data length. A null here means the length has no
            // built-in entry, but the XML below can still supply a config for the model id.
            DeviceSettingConfigInfo configInfo = GetDefaultConfigInfo(modelId, settingDataLength);
            // Relative style, read and write file names from the XML are joined to this folder,
            // which is resolved against the executable's base directory, not the working
            // directory.
            string styleFileDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Config\DeviceSettingTemplate", @"SettingTemplate");
            // The overlay file sits one level above the template folder. If it does not exist, the
            // defaults are returned unchanged, which may be null.
            string xmlFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Config\DeviceSettingTemplate", "DeviceSettingTemplateConfig.xml");
            if (File.Exists(xmlFile))
            {
                try
                {
                    // Only the direct DeviceSetting children of the loaded root are examined; the
                    // root's own name is not checked.
                    XElement element = XElement.Load(xmlFile);
                    if (element != null)
                    {
                        // Matching compares the ModelId attribute text with modelId.ToString(), so
                        // "007" does not match 7. Every DeviceSetting element needs a ModelId
                        // attribute, because a missing one throws while the filter runs, and the
                        // catch below ends the overlay.
                        IEnumerable<XElement> elements = element.Elements("DeviceSetting").Where(tempElement => tempElement.Attribute("ModelId").Value == modelId.ToString());
                        // If no element matches, nothing is overlaid and the defaults are returned
                        // as they are.
                        if (elements != null && elements.Count() > 0)
                        {
                            // When several elements share the model id, only the first in document
                            // order is used.
                            XElement ele = elements.First();
                            // An unknown data length combined with a matching model id starts from
                            // an empty config, whose strings all read "".
                            if (configInfo == null)
                            {
                                configInfo = new DeviceSettingConfigInfo(modelId);
                            }
                            // SettingDialog is required on a matching element. If the attribute is
                            // missing, this throws, and the method returns the config as it stood
                            // before this step.
                            configInfo.SettingDialog = ele.Attribute("SettingDialog").Value;
                            XElement settingEle = ele.Element("DeviceSettingTemplate");
                            if (settingEle != null)
                            {
                                // Each attribute is optional and overrides only its own value. For
                                // example, data length 192 with a matching element whose
                                // DeviceSettingTemplate carries only StyleKey="s" keeps the
                                // converter class, style file and field files, and changes just
                                // the style key to s.
                                if (settingEle.Attribute("ClassName") != null)
                                {
                                    configInfo.NetWorkConfigInfo.ClassName = settingEle.Attribute("ClassName").Value;
                                }
                                if (settingEle.Attribute("StyleFile") != null)
                                {
                                    // Path.Combine returns its second part unchanged when that
                                    // part is rooted, so an absolute file name in the XML replaces
                                    // the template folder instead of being joined to it.
                                    configInfo.NetWorkConfigInfo.StyleFile = Path.Combine(styleFileDir, settingEle.Attribute("StyleFile").Value);
                                }
                                if (settingEle.Attribute("StyleKey") != null)
                                {
                                    configInfo.NetWorkConfigInfo.StyleKey = settingEle.Attribute("StyleKey").Value;
                                }
                                if (settingEle.Attribute("ReadFieldConfigFile") != null)
                                {
                                    configInfo.NetWorkConfigInfo.ReadFieldConfigFile = Path.Combine(styleFileDir, settingEle.Attribute("ReadFieldConfigFile").Value);
                                }
                                if (settingEle.Attribute("WriteFieldConfigFile") != null)
                                {
                                    configInfo.NetWorkConfigInfo.WriteFieldConfigFile = Path.Combine(styleFileDir, settingEle.Attribute("WriteFieldConfigFile").Value);
                                }
                            }
                            // The sub device block follows the same rules but fills
                            // SubDeviceConfigInfo. For some data lengths that entry has no
                            // defaults, so this block is the only source of its values.
                            settingEle = ele.Element("SubDeviceSettingTemplate");
                            if (settingEle != null)
                            {
                                if (settingEle.Attribute("ClassName") != null)
                                {
                                    configInfo.SubDeviceConfigInfo.ClassName = settingEle.Attribute("ClassName").Value;
                                }
                                if (settingEle.Attribute("StyleFile") != null)
                                {
                                    configInfo.SubDeviceConfigInfo.StyleFile = Path.Combine(styleFileDir, settingEle.Attribute("StyleFile").Value);
                                }
                                if (settingEle.Attribute("StyleKey") != null)
                                {
                                    configInfo.SubDeviceConfigInfo.StyleKey = settingEle.Attribute("StyleKey").Value;
                                }
                                if (settingEle.Attribute("ReadFieldConfigFile") != null)
                                {
                                    configInfo.SubDeviceConfigInfo.ReadFieldConfigFile = Path.Combine(styleFileDir, settingEle.Attribute("ReadFieldConfigFile").Value);
                                }
                                if (settingEle.Attribute("WriteFieldConfigFile") != null)
                                {
                                    configInfo.SubDeviceConfigInfo.WriteFieldConfigFile = Path.Combine(styleFileDir, settingEle.Attribute("WriteFieldConfigFile").Value);
                                }
                            }
                        }
                    }
                }
                catch (Exception exp)
                {
                    // Load and parse errors are only logged. The method still returns the config
                    // built up to the point of failure, which may be the plain defaults or null.
                    TestHelper.OutputMsg("GetDeviceSettingConfigInfo出错，原因："  + exp.Message, true);
                }
            }
            // The result is null only when the data length has no default and no config was
            // created from the XML: the file is missing, no element matches, or an error came
            // first.
            return configInfo;
        }

        /// <summary>
        /// 主站通讯板型号决定的缺省配置文件信息
        /// </summary>
        /// <param name="modelId">型号</param>
        /// <param name="settingDataLength">设置数据长度</param>
        /// <returns>配置文件信息</returns>
        private DeviceSettingConfigInfo GetDefaultConfigInfo(int modelId, int settingDataLength)
        {
            // modelId is only stored in the result and plays no part in choosing the defaults.
            DeviceSettingConfigInfo configInfo = new DeviceSettingConfigInfo(modelId);
            // This is the same template folder as in GetDeviceSettingConfigInfo; every default
            // file name below is joined to it.
            string styleFileDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Config\DeviceSettingTemplate", @"SettingTemplate");
            // Each case sets the dialog class and the main device control entry. The sub device
            // entry is also filled except for lengths 768, 192, 127 and 140, where its strings
            // stay "". Class names are full type names that are later looked up by reflection in
            // this assembly.
            switch (settingDataLength)
            {
                // Lengths 680 and 764 share the dialog, the control classes and all sub device
                // entries. They differ only in the numbered main style and field files: 2 for 680
                // and 1 for 764.
                case 680:  //旧RF通讯服务器
                    {
                        configInfo.SettingDialog = "SyvoRo.Common.DeviceSettingAbout.OldDeviceSettingDialog1";
                        configInfo.NetWorkConfigInfo.ClassName = "SyvoRo.Common.DeviceSettingAbout.BaseOldDeviceSettingControl1";
                        configInfo.NetWorkConfigInfo.StyleFile = Path.Combine(styleFileDir, "DefaultOldDeviceSetting2.xaml");
                        configInfo.NetWorkConfigInfo.StyleKey = "defaultDeviceSettingStyle";
                        configInfo.NetWorkConfigInfo.ReadFieldConfigFile = Path.Combine(styleFileDir, "DefaultReadOldDeviceSetting2.xml");
                        configInfo.NetWorkConfigInfo.WriteFieldConfigFile = Path.Combine(styleFileDir, "DefaultWriteOldDeviceSetting2.xml");
                        configInfo.SubDeviceConfigInfo.ClassName = "SyvoRo.Common.DeviceSettingAbout.BaseOldSubDeviceSettingControl1";
                        configInfo.SubDeviceConfigInfo.StyleFile = Path.Combine(styleFileDir, "DefaultOldSubDeviceSetting.xaml");
                        configInfo.SubDeviceConfigInfo.StyleKey = "defaultSubDeviceSettingStyle";
                        configInfo.SubDeviceConfigInfo.ReadFieldConfigFile = Path.Combine(styleFileDir, "DefaultReadOldSubDeviceSetting.xml");
                        configInfo.SubDeviceConfigInfo.WriteFieldConfigFile = Path.Combine(styleFileDir, "DefaultWriteOldSubDeviceSetting.xml");
                        break;
                    }
                case 764:  //旧RS485通讯服务器、旧WIFI通讯板
                    {
                        configInfo.SettingDialog = "SyvoRo.Common.DeviceSettingAbout.OldDeviceSettingDialog1";
                        configInfo.NetWorkConfigInfo.ClassName = "SyvoRo.Common.DeviceSettingAbout.BaseOldDeviceSettingControl1";
                        configInfo.NetWorkConfigInfo.StyleFile = Path.Combine(styleFileDir, "DefaultOldDeviceSetting1.xaml");
                        configInfo.NetWorkConfigInfo.StyleKey = "defaultDeviceSettingStyle";
                        configInfo.NetWorkConfigInfo.ReadFieldConfigFile = Path.Combine(styleFileDir, "DefaultReadOldDeviceSetting1.xml");
                        configInfo.NetWorkConfigInfo.WriteFieldConfigFile = Path.Combine(styleFileDir, "DefaultWriteOldDeviceSetting1.xml");
                        configInfo.SubDeviceConfigInfo.ClassName = "SyvoRo.Common.DeviceSettingAbout.BaseOldSubDeviceSettingControl1";
                        configInfo.SubDeviceConfigInfo.StyleFile = Path.Combine(styleFileDir, "DefaultOldSubDeviceSetting.xaml");
                        configInfo.SubDeviceConfigInfo.StyleKey = "defaultSubDeviceSettingStyle";
                        configInfo.SubDeviceConfigInfo.ReadFieldConfigFile = Path.Combine(styleFileDir, "DefaultReadOldSubDeviceSetting.xml");
                        configInfo.SubDeviceConfigInfo.WriteFieldConfigFile = Path.Combine(styleFileDir, "DefaultWriteOldSubDeviceSetting.xml");
                        break;
                    }
                // Lengths 704, 768 and 140 all use BaseNewDeviceSettingControl with the same main
                // style and field files, each with its own dialog class. Only 704 also fills the
                // sub device entry.
                case 704:  //RF通讯服务器
                    {
                        configInfo.SettingDialog = "SyvoRo.Common.DeviceSettingAbout.DeviceSettingDialog";
                        configInfo.NetWorkConfigInfo.ClassName = "SyvoRo.Common.DeviceSettingAbout.BaseNewDeviceSettingControl";
                        configInfo.NetWorkConfigInfo.StyleFile = Path.Combine(styleFileDir, "DefaultNewDeviceSetting.xaml");
                        configInfo.NetWorkConfigInfo.StyleKey = "defaultDeviceSettingStyle";
                        configInfo.NetWorkConfigInfo.ReadFieldConfigFile = Path.Combine(styleFileDir, "DefaultReadNewDeviceSetting.xml");
                        configInfo.NetWorkConfigInfo.WriteFieldConfigFile = Path.Combine(styleFileDir, "DefaultWriteNewDeviceSetting.xml");
                        configInfo.SubDeviceConfigInfo.ClassName = "SyvoRo.Common.DeviceSettingAbout.BaseNewSubDeviceSettingControl";
                        configInfo.SubDeviceConfigInfo.StyleFile = Path.Combine(styleFileDir, "DefaultNewSubDeviceSetting.xaml");
                        configInfo.SubDeviceConfigInfo.StyleKey = "defaultSubDeviceSettingStyle";
                        configInfo.SubDeviceConfigInfo.ReadFieldConfigFile = Path.Combine(styleFileDir, "DefaultReadNewSubDeviceSetting.xml");
                        configInfo.SubDeviceConfigInfo.WriteFieldConfigFile = Path.Combine(styleFileDir, "DefaultWriteNewSubDeviceSetting.xml");
                        break;
                    }
                case 768:  //ZGB通讯服务器
                    {
                        configInfo.SettingDialog = "SyvoRo.Common.DeviceSettingAbout.ZGBDeviceSettingDialog";
                        configInfo.NetWorkConfigInfo.ClassName = "SyvoRo.Common.DeviceSettingAbout.BaseNewDeviceSettingControl";
                        configInfo.NetWorkConfigInfo.StyleFile = Path.Combine(styleFileDir, "DefaultNewDeviceSetting.xaml");
                        configInfo.NetWorkConfigInfo.StyleKey = "defaultDeviceSettingStyle";
                        configInfo.NetWorkConfigInfo.ReadFieldConfigFile = Path.Combine(styleFileDir, "DefaultReadNewDeviceSetting.xml");
                        configInfo.NetWorkConfigInfo.WriteFieldConfigFile = Path.Combine(styleFileDir, "DefaultWriteNewDeviceSetting.xml");
                        break;
                    }
                // Length 252 and length 452 differ only in the dialog class; the page classes,
                // style files and field files are identical.
                case 252:  //新RS485通讯服务器、新WIFI设备、LORA设备
                    {
                        configInfo.SettingDialog = "SyvoRo.Common.DeviceSettingAbout.ComServerDeviceSettingDialog";
                        configInfo.NetWorkConfigInfo.ClassName = "SyvoRo.Common.DeviceSettingAbout.DeviceBaseInfoSettingPage";
                        configInfo.NetWorkConfigInfo.StyleFile = Path.Combine(styleFileDir, "DefaultComServerDeviceSetting.xaml");
                        configInfo.NetWorkConfigInfo.StyleKey = "defaultDeviceSettingStyle";
                        configInfo.NetWorkConfigInfo.ReadFieldConfigFile = Path.Combine(styleFileDir, "DefaultReadNewDeviceSetting.xml");
                        configInfo.NetWorkConfigInfo.WriteFieldConfigFile = Path.Combine(styleFileDir, "DefaultWriteNewDeviceSetting.xml");
                        configInfo.SubDeviceConfigInfo.ClassName = "SyvoRo.Common.DeviceSettingAbout.DeviceComInfoSettingPage";
                        configInfo.SubDeviceConfigInfo.StyleFile = Path.Combine(styleFileDir, "DefaultComServerDeviceSocketSetting.xaml");
                        configInfo.SubDeviceConfigInfo.StyleKey = "defaultSubDeviceSettingStyle";
                        configInfo.SubDeviceConfigInfo.ReadFieldConfigFile = Path.Combine(styleFileDir, "DefaultReadNewSubDeviceSetting.xml");
                        configInfo.SubDeviceConfigInfo.WriteFieldConfigFile = Path.Combine(styleFileDir, "DefaultWriteNewSubDeviceSetting.xml");
                        break;
                    }
                // This case keeps its own dialog, page classes and style files but shares the
                // common read and write field files used by most of the newer lengths.
                case 276:  //RS485A接口通讯服务器、RS485C接口通讯服务器
                    {
                        configInfo.SettingDialog = "SyvoRo.Common.DeviceSettingAbout.CustomADeviceSettingDialog";
                        configInfo.NetWorkConfigInfo.ClassName = "SyvoRo.Common.DeviceSettingAbout.CustomABaseInfoSettingPage";
                        configInfo.NetWorkConfigInfo.StyleFile = Path.Combine(styleFileDir, "CustomADeviceSetting.xaml");
                        configInfo.NetWorkConfigInfo.StyleKey = "defaultDeviceSettingStyle";
                        configInfo.NetWorkConfigInfo.ReadFieldConfigFile = Path.Combine(styleFileDir, "DefaultReadNewDeviceSetting.xml");
                        configInfo.NetWorkConfigInfo.WriteFieldConfigFile = Path.Combine(styleFileDir, "DefaultWriteNewDeviceSetting.xml");
                        configInfo.SubDeviceConfigInfo.ClassName = "SyvoRo.Common.DeviceSettingAbout.CustomAComInfoSettingPage";
                        configInfo.SubDeviceConfigInfo.StyleFile = Path.Combine(styleFileDir, "DefaultCustomADeviceSocketSetting.xaml");
                        configInfo.SubDeviceConfigInfo.StyleKey = "defaultSubDeviceSettingStyle";
                        configInfo.SubDeviceConfigInfo.ReadFieldConfigFile = Path.Combine(styleFileDir, "DefaultReadNewSubDeviceSetting.xml");
                        configInfo.SubDeviceConfigInfo.WriteFieldConfigFile = Path.Combine(styleFileDir, "DefaultWriteNewSubDeviceSetting.xml");
                        break;
                    }
                // This is the case whose main entry ConverterDeviceInfoSettingPage instantiates.
                // Because it has no sub device defaults, its sub device class name stays "" unless
                // the XML supplies one.
                case 192:  //转换器
                    {
                        configInfo.SettingDialog = "SyvoRo.Common.DeviceSettingAbout.ConverterDeviceSettingDialog";
                        configInfo.NetWorkConfigInfo.ClassName = "SyvoRo.Common.DeviceSettingAbout.BaseConverterDeviceSettingControl";
                        configInfo.NetWorkConfigInfo.StyleFile = Path.Combine(styleFileDir, "DefaultConverterDeviceSetting.xaml");
                        configInfo.NetWorkConfigInfo.StyleKey = "defaultDeviceSettingStyle";
                        configInfo.NetWorkConfigInfo.ReadFieldConfigFile = Path.Combine(styleFileDir, "DefaultReadConverterDeviceSetting.xml");
                        configInfo.NetWorkConfigInfo.WriteFieldConfigFile = Path.Combine(styleFileDir, "DefaultWriteConverterDeviceSetting.xml");
                        break;
                    }
                case 528:  //ModbusGateway
                    {
                        configInfo.SettingDialog = "SyvoRo.Common.DeviceSettingAbout.ModbusGatewayDeviceSettingDialog";
                        configInfo.NetWorkConfigInfo.ClassName = "SyvoRo.Common.DeviceSettingAbout.ModbusGatewayBaseInfoSettingPage";
                        configInfo.NetWorkConfigInfo.StyleFile = Path.Combine(styleFileDir, "M2SHE0101CB1DeviceSetting.xaml");
                        configInfo.NetWorkConfigInfo.StyleKey = "defaultDeviceSettingStyle";
                        configInfo.NetWorkConfigInfo.ReadFieldConfigFile = Path.Combine(styleFileDir, "DefaultReadNewDeviceSetting.xml");
                        configInfo.NetWorkConfigInfo.WriteFieldConfigFile = Path.Combine(styleFileDir, "DefaultWriteNewDeviceSetting.xml");
                        configInfo.SubDeviceConfigInfo.ClassName = "SyvoRo.Common.DeviceSettingAbout.ModbusGatewayComInfoSettingPage";
                        configInfo.SubDeviceConfigInfo.StyleFile = Path.Combine(styleFileDir, "M2SHE0101CB1SubDeviceSetting.xaml");
                        configInfo.SubDeviceConfigInfo.StyleKey = "defaultSubDeviceSettingStyle";
                        configInfo.SubDeviceConfigInfo.ReadFieldConfigFile = Path.Combine(styleFileDir, "DefaultReadNewSubDeviceSetting.xml");
                        configInfo.SubDeviceConfigInfo.WriteFieldConfigFile = Path.Combine(styleFileDir, "DefaultWriteNewSubDeviceSetting.xml");
                        break;
                    }
                // The main and sub device entries use separate multi-port page classes and style
                // files but the shared field files.
                case 1404:  //新RS485通讯服务器五口、新WIFI五口
                    {
                        configInfo.SettingDialog = "SyvoRo.Common.DeviceSettingAbout.MultiComServerDeviceSettingDialog";
                        configInfo.NetWorkConfigInfo.ClassName = "SyvoRo.Common.DeviceSettingAbout.DeviceMultiComBaseInfoSettingPage";
                        configInfo.NetWorkConfigInfo.StyleFile = Path.Combine(styleFileDir, "DefaultMultiComServerDeviceSetting.xaml");
                        configInfo.NetWorkConfigInfo.StyleKey = "defaultDeviceSettingStyle";
                        configInfo.NetWorkConfigInfo.ReadFieldConfigFile = Path.Combine(styleFileDir, "DefaultReadNewDeviceSetting.xml");
                        configInfo.NetWorkConfigInfo.WriteFieldConfigFile = Path.Combine(styleFileDir, "DefaultWriteNewDeviceSetting.xml");
                        configInfo.SubDeviceConfigInfo.ClassName = "SyvoRo.Common.DeviceSettingAbout.DeviceMultiComInfoSettingPage";
                        configInfo.SubDeviceConfigInfo.StyleFile = Path.Combine(styleFileDir, "DefaultMultiComServerDeviceSocketSetting.xaml");
                        configInfo.SubDeviceConfigInfo.StyleKey = "defaultSubDeviceSettingStyle";
                        configInfo.SubDeviceConfigInfo.ReadFieldConfigFile = Path.Combine(styleFileDir, "DefaultReadNewSubDeviceSetting.xml");
                        configInfo.SubDeviceConfigInfo.WriteFieldConfigFile = Path.Combine(styleFileDir, "DefaultWriteNewSubDeviceSetting.xml");
                        break;
                    }
                case 452:  //新wifi通讯模块
                    {
                        configInfo.SettingDialog = "SyvoRo.Common.DeviceSettingAbout.WIFIDeviceSettingDialog";
                        configInfo.NetWorkConfigInfo.ClassName = "SyvoRo.Common.DeviceSettingAbout.DeviceBaseInfoSettingPage";
                        configInfo.NetWorkConfigInfo.StyleFile = Path.Combine(styleFileDir, "DefaultComServerDeviceSetting.xaml");
                        configInfo.NetWorkConfigInfo.StyleKey = "defaultDeviceSettingStyle";
                        configInfo.NetWorkConfigInfo.ReadFieldConfigFile = Path.Combine(styleFileDir, "DefaultReadNewDeviceSetting.xml");
                        configInfo.NetWorkConfigInfo.WriteFieldConfigFile = Path.Combine(styleFileDir, "DefaultWriteNewDeviceSetting.xml");
                        configInfo.SubDeviceConfigInfo.ClassName = "SyvoRo.Common.DeviceSettingAbout.DeviceComInfoSettingPage";
                        configInfo.SubDeviceConfigInfo.StyleFile = Path.Combine(styleFileDir, "DefaultComServerDeviceSocketSetting.xaml");
                        configInfo.SubDeviceConfigInfo.StyleKey = "defaultSubDeviceSettingStyle";
                        configInfo.SubDeviceConfigInfo.ReadFieldConfigFile = Path.Combine(styleFileDir, "DefaultReadNewSubDeviceSetting.xml");
                        configInfo.SubDeviceConfigInfo.WriteFieldConfigFile = Path.Combine(styleFileDir, "DefaultWriteNewSubDeviceSetting.xml");
                        break;
                    }
                // Like 452 it uses DeviceBaseInfoSettingPage for the main device, but with its own
                // style files and a distinct sub device page class.
                case 476:  //4G通讯模块
                    {
                        configInfo.SettingDialog = "SyvoRo.Common.DeviceSettingAbout.FourGIODeviceSettingDialog";
                        configInfo.NetWorkConfigInfo.ClassName = "SyvoRo.Common.DeviceSettingAbout.DeviceBaseInfoSettingPage";
                        configInfo.NetWorkConfigInfo.StyleFile = Path.Combine(styleFileDir, "FourGIODeviceSetting.xaml");
                        configInfo.NetWorkConfigInfo.StyleKey = "defaultDeviceSettingStyle";
                        configInfo.NetWorkConfigInfo.ReadFieldConfigFile = Path.Combine(styleFileDir, "DefaultReadNewDeviceSetting.xml");
                        configInfo.NetWorkConfigInfo.WriteFieldConfigFile = Path.Combine(styleFileDir, "DefaultWriteNewDeviceSetting.xml");
                        configInfo.SubDeviceConfigInfo.ClassName = "SyvoRo.Common.DeviceSettingAbout.Device4GIOInfoSettingPage";
                        configInfo.SubDeviceConfigInfo.StyleFile = Path.Combine(styleFileDir, "FourGIODeviceSocketSetting.xaml");
                        configInfo.SubDeviceConfigInfo.StyleKey = "defaultSubDeviceSettingStyle";
                        configInfo.SubDeviceConfigInfo.ReadFieldConfigFile = Path.Combine(styleFileDir, "DefaultReadNewSubDeviceSetting.xml");
                        configInfo.SubDeviceConfigInfo.WriteFieldConfigFile = Path.Combine(styleFileDir, "DefaultWriteNewSubDeviceSetting.xml");
                        break;
                    }
                // Unlike most cases, this one points at its own read and write field files rather
                // than the shared DefaultReadNewDeviceSetting.xml and
                // DefaultWriteNewDeviceSetting.xml.
                case 127:  //新LORA设备
                    {
                        configInfo.SettingDialog = "SyvoRo.Common.DeviceSettingAbout.LoraDeviceSettingDialog";
                        configInfo.NetWorkConfigInfo.ClassName = "SyvoRo.Common.DeviceSettingAbout.BaseLoraDeviceSettingControl";
                        configInfo.NetWorkConfigInfo.StyleFile = Path.Combine(styleFileDir, "DefaultLoraDeviceSetting.xaml");
                        configInfo.NetWorkConfigInfo.StyleKey = "defaultDeviceSettingStyle";
                        configInfo.NetWorkConfigInfo.ReadFieldConfigFile = Path.Combine(styleFileDir, "DefaultReadLoraDeviceSetting.xml");
                        configInfo.NetWorkConfigInfo.WriteFieldConfigFile = Path.Combine(styleFileDir, "DefaultWriteLoraDeviceSetting.xml");
                        break;
                    }
                case 140:  //新RS485接口140协议
                    {
                        configInfo.SettingDialog = "SyvoRo.Common.DeviceSettingAbout.DeviceCom140SettingDialog";
                        configInfo.NetWorkConfigInfo.ClassName = "SyvoRo.Common.DeviceSettingAbout.BaseNewDeviceSettingControl";
                        configInfo.NetWorkConfigInfo.StyleFile = Path.Combine(styleFileDir, "DefaultNewDeviceSetting.xaml");
                        configInfo.NetWorkConfigInfo.StyleKey = "defaultDeviceSettingStyle";
                        configInfo.NetWorkConfigInfo.ReadFieldConfigFile = Path.Combine(styleFileDir, "DefaultReadNewDeviceSetting.xml");
                        configInfo.NetWorkConfigInfo.WriteFieldConfigFile = Path.Combine(styleFileDir, "DefaultWriteNewDeviceSetting.xml");
                        break;
                    }
                // Any other length, including 0 or a negative value, discards the config created
                // above and returns null.
                default:
                    {
                        configInfo = null;
                        break;
                    }
            }
            return configInfo;
        }

        /// <summary>
        /// 根据设置配置信息生成设置对话框
        /// </summary>
        /// <param name="configInfo">设置配置文件信息</param>
        /// <returns>设备控制类</returns>
        public BaseSettingDialog GetDeviceSettingDialog(DeviceSettingConfigInfo configInfo)
        {
            // The result stays null for a null config, an empty SettingDialog, a type name not
            // found in this assembly, a type that is not a BaseSettingDialog, or a failing
            // constructor. Callers must check for null.
            BaseSettingDialog w = null;
            if (configInfo != null && !string.IsNullOrEmpty(configInfo.SettingDialog))
            {
                try
                {
                    System.Reflection.Assembly ass = System.Reflection.Assembly.GetAssembly(this.GetType());
                    if (ass != null)
                    {
                        // CreateInstance searches only this class's assembly, case-sensitively, by
                        // full type name, using a public parameterless constructor. An unknown
                        // name returns null rather than throwing.
                        w = ass.CreateInstance(configInfo.SettingDialog) as BaseSettingDialog;
                    }
                    else
                    {
                        // Logged, and null is returned.
                        TestHelper.OutputMsg("无法加载程序集:" + this.GetType().ToString(), true);
                    }
                }
                catch (Exception exp)
                {
                    // Covers, for example, a type without a usable constructor or a constructor
                    // that throws; null is returned.
                    TestHelper.OutputMsg("GetDeviceSettingDialog出错，原因：" + exp.Message, true);
                }
            }
            return w;
        }
    }

    /// <summary>
    /// Describes one device: the dialog class name plus one control config for the main device and
    /// one for the sub device. Instances are built by GetDefaultConfigInfo or from the XML, then
    /// read by the dialog and pages.
    /// </summary>
    public class DeviceSettingConfigInfo
    {
        /// <summary>
        /// 型号
        /// </summary>
        private Int32 m_ModelId;

        /// <summary>
        /// 型号
        /// </summary>
        public Int32 ModelId
        {
            // Holds the model id passed to the constructor. The manager matches XML elements
            // against this number but never changes it.
            get
            {
                return m_ModelId;
            }

            set
            {
                m_ModelId = value;
            }
        }

        /// <summary>
        /// 设置对话框类名
        /// </summary>
        private string m_SettingDialog = "";

        /// <summary>
        /// 设置对话框类名
        /// </summary>
        public string SettingDialog
        {
            // Defaults to "", which GetDeviceSettingDialog treats as having no dialog, so it
            // returns null.
            get
            {
                return m_SettingDialog;
            }

            set
            {
                m_SettingDialog = value;
            }
        }

        /// <summary>
        /// 主设备设置控件配置信息
        /// </summary>
        private DeviceSettingControlConfigInfo m_NetWorkConfigInfo;

        /// <summary>
        /// 主设备设置控件配置信息
        /// </summary>
        public DeviceSettingControlConfigInfo NetWorkConfigInfo
        {
            // The constructor fills this, and the manager and ConverterDeviceInfoSettingPage
            // dereference it without a null check, so assigning null here would make them throw.
            get
            {
                return m_NetWorkConfigInfo;
            }

            set
            {
                m_NetWorkConfigInfo = value;
            }
        }

        /// <summary>
        /// 子设备设置控件配置信息
        /// </summary>
        private DeviceSettingControlConfigInfo m_SubDeviceConfigInfo;

        /// <summary>
        /// 子设备设置控件配置信息
        /// </summary>
        public DeviceSettingControlConfigInfo SubDeviceConfigInfo
        {
            get
            {
                return m_SubDeviceConfigInfo;
            }

            set
            {
                m_SubDeviceConfigInfo = value;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public DeviceSettingConfigInfo(Int32 modelId)
        {
            // Both control configs are created up front so every field can be assigned or read
            // without null checks, and unconfigured entries read as "".
            NetWorkConfigInfo = new DeviceSettingControlConfigInfo();
            SubDeviceConfigInfo = new DeviceSettingControlConfigInfo();
            m_ModelId = modelId;
        }
    }

    /// <summary>
    /// Names one settings control and the files it needs: a full type name for reflection, a style
    /// file and style key, and read and write field files. Paths set by the manager have already
    /// been combined with the template folder.
    /// </summary>
    public class DeviceSettingControlConfigInfo
    {
        /// <summary>
        /// 设置控件类名
        /// </summary>
        private string m_ClassName = "";

        /// <summary>
        /// 设置控件类名
        /// </summary>
        public string ClassName
        {
            // All string members start as "", so an unconfigured entry never reads as null.
            get
            {
                return m_ClassName;
            }

            set
            {
                m_ClassName = value;
            }
        }

        /// <summary>
        /// 设置控件样式文件名
        /// </summary>
        private string m_StyleFile = "";

        /// <summary>
        /// 设置控件样式文件名
        /// </summary>
        public string StyleFile
        {
            // When the manager sets it, this is a full path; the style key below is stored as
            // given.
            get
            {
                return m_StyleFile;
            }

            set
            {
                m_StyleFile = value;
            }
        }

        /// <summary>
        /// 设置控件样式类名
        /// </summary>
        private string m_StyleKey = "";

        /// <summary>
        /// 设置控件样式类名
        /// </summary>
        public string StyleKey
        {
            get
            {
                return m_StyleKey;
            }

            set
            {
                m_StyleKey = value;
            }
        }

        /// <summary>
        /// 设置控件数据读取配置文件名
        /// </summary>
        private string m_ReadFieldConfigFile = "";

        /// <summary>
        /// 设置控件数据读取配置文件名
        /// </summary>
        public string ReadFieldConfigFile
        {
            // ConverterDeviceInfoSettingPage passes this file along with the incoming data to
            // SetDeviceData. The write file below goes to GetDeviceData when the page is left.
            get
            {
                return m_ReadFieldConfigFile;
            }

            set
            {
                m_ReadFieldConfigFile = value;
            }
        }

        /// <summary>
        /// 设置控件数据写入配置文件名
        /// </summary>
        private string m_WriteFieldConfigFile = "";

        /// <summary>
        /// 设置控件数据写入配置文件名
        /// </summary>
        public string WriteFieldConfigFile
        {
            get
            {
                return m_WriteFieldConfigFile;
            }

            set
            {
                m_WriteFieldConfigFile = value;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public DeviceSettingControlConfigInfo()
        { }
    }
}
