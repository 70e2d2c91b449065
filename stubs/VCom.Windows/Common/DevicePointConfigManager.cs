// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// DevicePointConfigManager and its infos, reading Config\DevicePoint\DevicePointConfig.xml (as the
// device-point config editor writes it) and the point relation files it names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace VCom.Windows.Common
{
    /// <summary>One device model's entry in DevicePointConfig.xml.</summary>
    public class DevicePointConfigInfo
    {
        public int ModelId { get; set; }
        public string Name { get; set; }
        /// <summary>Full path of the point relation file (.xml).</summary>
        public string RelationFile { get; set; }
        /// <summary>Full path of the point list file (.xls).</summary>
        public string DevicePointFile { get; set; }
        public int VersionPoint { get; set; }
        public int SubAddressOffset { get; set; }
        public int WriteProtectionAddress { get; set; }
        public int WriteProtectionAddressCount { get; set; }
        public int WriteProtectionCommand { get; set; }
        public byte[] WriteProtectionData { get; set; }
    }

    /// <summary>How one device point maps onto the device's Modbus registers.</summary>
    public class DevicePointRelationInfo
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public int StartAddress { get; set; }
        public int AddressCount { get; set; }
        public int Bit { get; set; }
        public int ReadCommand { get; set; }
        public int WriteSingleCommand { get; set; }
        public int WriteMultipleCommand { get; set; }
        public FieldType DevicePointType { get; set; }
        public DataConversionType ConversionType { get; set; }
        public int ValueLength { get; set; }
        public bool IsWriteProtection { get; set; }
        public bool IsAutoUploadData { get; set; }
        /// <summary>Whether the point may be hidden.</summary>
        public bool IsSupportHide { get; set; }
        public long MaxValue { get; set; }
        public long MinValue { get; set; }
        public double Ratio { get; set; }
    }

    public class DevicePointConfigManager
    {
        static DevicePointConfigManager s_Single;
        static readonly object s_Lock = new object();

        public static DevicePointConfigManager Single
        {
            get
            {
                lock (s_Lock)
                {
                    if (s_Single == null)
                    {
                        s_Single = new DevicePointConfigManager();
                    }
                    return s_Single;
                }
            }
        }

        Dictionary<int, DevicePointConfigInfo> m_Infos = new Dictionary<int, DevicePointConfigInfo>();
        DateTime m_LoadedTime = DateTime.MinValue;

        /// <summary>The folder of DevicePointConfig.xml and its point files.</summary>
        public string ConfigFolder
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "DevicePoint"); }
        }

        string ConfigFile
        {
            get { return Path.Combine(ConfigFolder, "DevicePointConfig.xml"); }
        }

        /// <summary>The model's entry, or null when the file has none.</summary>
        public DevicePointConfigInfo GetDevicePointConfigInfo(int modelId)
        {
            lock (s_Lock)
            {
                Load();
                DevicePointConfigInfo info;
                return m_Infos.TryGetValue(modelId, out info) ? info : null;
            }
        }

        /// <summary>The points of the model's relation file by index; empty when there is none.</summary>
        public Dictionary<int, DevicePointRelationInfo> GetDevicePointRelationInfoList(DevicePointConfigInfo info)
        {
            var list = new Dictionary<int, DevicePointRelationInfo>();
            if (info == null || string.IsNullOrEmpty(info.RelationFile))
            {
                return list;
            }
            string file = info.RelationFile;
            if (!File.Exists(file))
            {
                return list;
            }
            XDocument doc = XDocument.Load(file);
            foreach (XElement node in doc.Descendants("DevicePoint"))
            {
                var point = new DevicePointRelationInfo();
                point.Index = GetInt(node, "Index");
                point.Name = (string)node.Attribute("Name") ?? "";
                point.StartAddress = GetInt(node, "Address");
                point.AddressCount = GetInt(node, "Count");
                point.Bit = GetInt(node, "Bit");
                point.ReadCommand = GetInt(node, "ReadCommand");
                point.WriteSingleCommand = GetInt(node, "WriteSingleCommand");
                point.WriteMultipleCommand = GetInt(node, "WriteMultipleCommand");
                FieldType type;
                point.DevicePointType = Enum.TryParse((string)node.Attribute("Type"), true, out type) ? type : FieldType.TwoChar;
                DataConversionType conversion;
                point.ConversionType = Enum.TryParse((string)node.Attribute("ConversionType"), true, out conversion) ? conversion : 0;
                point.ValueLength = GetInt(node, "ValueLength");
                point.IsWriteProtection = GetBool(node, "IsWriteProtection");
                point.IsAutoUploadData = GetBool(node, "IsAutoUpload");
                bool supportHide;
                point.IsSupportHide = !bool.TryParse((string)node.Attribute("IsSupportHide"), out supportHide) || supportHide;
                point.MaxValue = GetLong(node, "MaxValue");
                point.MinValue = GetLong(node, "MinValue");
                double ratio;
                point.Ratio = double.TryParse((string)node.Attribute("Ratio"), NumberStyles.Float, CultureInfo.InvariantCulture, out ratio) ? ratio : 1;
                list[point.Index] = point;
            }
            return list;
        }

        void Load()
        {
            string file = ConfigFile;
            if (!File.Exists(file))
            {
                m_Infos.Clear();
                m_LoadedTime = DateTime.MinValue;
                return;
            }
            DateTime time = File.GetLastWriteTimeUtc(file);
            if (time == m_LoadedTime)
            {
                return;
            }
            var infos = new Dictionary<int, DevicePointConfigInfo>();
            XDocument doc = XDocument.Load(file);
            foreach (XElement node in doc.Descendants("Device"))
            {
                var info = new DevicePointConfigInfo();
                info.ModelId = GetInt(node, "Model");
                info.Name = (string)node.Attribute("Name") ?? "";
                info.RelationFile = FullPath((string)node.Attribute("RelationFile"));
                info.DevicePointFile = FullPath((string)node.Attribute("DevicePointFile"));
                info.VersionPoint = GetInt(node, "VersionPoint");
                info.SubAddressOffset = GetInt(node, "SubAddressOffset");
                info.WriteProtectionAddress = GetInt(node, "WriteProtectionAddress");
                info.WriteProtectionAddressCount = GetInt(node, "WriteProtectionAddressCount");
                info.WriteProtectionCommand = GetInt(node, "WriteProtectionCommand");
                info.WriteProtectionData = HexToBytes((string)node.Attribute("WriteProtectionData"));
                if (!infos.ContainsKey(info.ModelId))
                {
                    infos.Add(info.ModelId, info);
                }
            }
            m_Infos = infos;
            m_LoadedTime = time;
        }

        /// <summary>A file the config names, as a path in the config folder; empty when none is named.</summary>
        string FullPath(string fileName)
        {
            return string.IsNullOrEmpty(fileName) ? "" : Path.Combine(ConfigFolder, fileName);
        }

        /// <summary>"0A 0B", "0x0A,0x0B" or "0A0B" as bytes; null when empty or not hex.</summary>
        static byte[] HexToBytes(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            string hex = text.Replace("0x", "").Replace("0X", "").Replace(" ", "").Replace(",", "").Replace("-", "");
            if (hex.Length % 2 != 0)
            {
                hex = "0" + hex;
            }
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                if (!byte.TryParse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out bytes[i]))
                {
                    return null;
                }
            }
            return bytes;
        }

        static int GetInt(XElement node, string name)
        {
            int value;
            return int.TryParse((string)node.Attribute(name), out value) ? value : 0;
        }

        static long GetLong(XElement node, string name)
        {
            long value;
            return long.TryParse((string)node.Attribute(name), out value) ? value : 0;
        }

        static bool GetBool(XElement node, string name)
        {
            bool value;
            return bool.TryParse((string)node.Attribute(name), out value) && value;
        }
    }
}
