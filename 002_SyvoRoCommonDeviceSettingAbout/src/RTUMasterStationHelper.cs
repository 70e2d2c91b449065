/*
 * Answers whether a device model id supports RTU master-station mode, using ids read once from the
 * model config XML under the application base directory and then kept in a static set for the life
 * of the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// RTU主站: 型号配置(Config\DeviceModel\DeviceModelConfig.xml)中 RTUMasterStation="true" 的型号支持RTU主站工作模式
    /// </summary>
    public static class RTUMasterStationHelper
    {
        /// <summary>
        /// Null until the first query; after that it holds the loaded ids, and an empty set if the
        /// file did not exist.
        /// </summary>
        private static HashSet<int> s_ModelIds;

        public static bool IsSupportRTUMasterStation(int modelId)
        {
            if (s_ModelIds == null)
            {
                HashSet<int> ids = new HashSet<int>();
                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "DeviceModel", "DeviceModelConfig.xml");
                if (File.Exists(file))
                {
                    foreach (XElement node in XDocument.Load(file).Descendants("Model"))
                    {
                        int id;
                        bool support;
                        // A Model counts only when Id parses as an int and RTUMasterStation parses
                        // as a true bool, so RTUMasterStation="True" is accepted but "1" or a
                        // missing attribute skips that model.
                        if (int.TryParse((string)node.Attribute("Id"), out id)
                            && bool.TryParse((string)node.Attribute("RTUMasterStation"), out support) && support)
                        {
                            ids.Add(id);
                        }
                    }
                }
                s_ModelIds = ids;
            }
            return s_ModelIds.Contains(modelId);
        }
    }
}
