// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// DeviceModelManager and DeviceModelInfo, the device and sub-device models, read from
// Config\DeviceModel\DeviceModelConfig.xml (<Model Id Name Flag SettingInfoByteCount IsSubDevice/>).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace VCom.Windows.Common
{
    /// <summary>Bits of DeviceModelInfo.Flag.</summary>
    [Flags]
    public enum DeviceFlag
    {
        CanBeSubDevice = 1,
    }

    public class DeviceModelInfo
    {
        public int ModelId { get; set; }
        public string ModelName { get; set; }
        public int Flag { get; set; }
        /// <summary>Length of the model's setting data in bytes.</summary>
        public int SetttingInfoByteCount { get; set; }
        public bool IsSubDevice { get; set; }

        public override string ToString()
        {
            return ModelName;
        }
    }

    public class DeviceModelManager
    {
        static readonly DeviceModelManager s_Single = new DeviceModelManager();

        public static DeviceModelManager Single
        {
            get { return s_Single; }
        }

        List<DeviceModelInfo> m_Models;

        List<DeviceModelInfo> Models
        {
            get
            {
                if (m_Models == null)
                {
                    m_Models = Load();
                }
                return m_Models;
            }
        }

        static List<DeviceModelInfo> Load()
        {
            var list = new List<DeviceModelInfo>();
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "DeviceModel", "DeviceModelConfig.xml");
            if (!File.Exists(file))
            {
                return list;
            }
            foreach (XElement node in XDocument.Load(file).Descendants("Model"))
            {
                int id, flag, count;
                bool isSub;
                list.Add(new DeviceModelInfo
                {
                    ModelId = int.TryParse((string)node.Attribute("Id"), out id) ? id : 0,
                    ModelName = (string)node.Attribute("Name") ?? "",
                    Flag = int.TryParse((string)node.Attribute("Flag"), out flag) ? flag : 0,
                    SetttingInfoByteCount = int.TryParse((string)node.Attribute("SettingInfoByteCount"), out count) ? count : 0,
                    IsSubDevice = bool.TryParse((string)node.Attribute("IsSubDevice"), out isSub) && isSub,
                });
            }
            return list;
        }

        public List<DeviceModelInfo> GetDeviceModelList()
        {
            return Models.Where(m => !m.IsSubDevice).ToList();
        }

        public List<DeviceModelInfo> GetSubDeviceModelList()
        {
            return Models.Where(m => m.IsSubDevice).ToList();
        }

        public DeviceModelInfo GetDeviceModelInfo(int modelId)
        {
            return Models.FirstOrDefault(m => !m.IsSubDevice && m.ModelId == modelId);
        }

        public DeviceModelInfo GetSubDeviceModelInfo(int modelId)
        {
            return Models.FirstOrDefault(m => m.IsSubDevice && m.ModelId == modelId);
        }

        /// <summary>The model's name; the number itself when the model is unknown.</summary>
        public string GetDeviceModelString(int modelId)
        {
            DeviceModelInfo info = GetDeviceModelInfo(modelId);
            return info != null ? info.ModelName : modelId.ToString();
        }

        public string GetSubDeviceModelString(int modelId)
        {
            DeviceModelInfo info = GetSubDeviceModelInfo(modelId);
            return info != null ? info.ModelName : modelId.ToString();
        }
    }
}
