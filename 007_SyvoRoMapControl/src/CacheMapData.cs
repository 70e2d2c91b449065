/*
 * Caches map background images, extended background images and per-cell map data as files under
 * MapCache, beneath the application directory. Files are grouped by server machine code, or
 * "Local", and then by map identity. Every file begins with the 8-byte DateTime.ToBinary stamp of
 * the data's modify time. A read succeeds only when that stamp equals the time the caller passes,
 * so any change of modify time turns the cached copy into a miss. All public methods go through
 * ReadFile and WriteFile, which run disk access under one static lock and turn I/O errors into
 * misses or skipped writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessageCommonStruct;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// 地图数据的本地缓存：背景图、扩展背景图和地图单元数据，按服务器机器码和地图对象分目录保存在
    /// 程序目录的 MapCache 下。每个文件前 8 字节是数据的修改时间，时间不同即视为过期。
    /// </summary>
    public static class CacheMapData
    {
        /// <summary>
        /// One lock covers the whole class, so reads and writes for different maps also wait for
        /// each other.
        /// </summary>
        private static readonly object s_Lock = new object();

        private static string GetMapFolder(UiObjectIdentity identity, string machineCode)
        {
            // Example: class id 12, id 5 and an empty machine code give
            // <base>\MapCache\Local\12_5.
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MapCache",
                string.IsNullOrEmpty(machineCode) ? "Local" : machineCode,
                (int)identity.ClassId + "_" + identity.Id);
            return folder;
        }

        private static bool ReadFile(string file, DateTime modifyTime, out byte[] data)
        {
            data = null;
            lock (s_Lock)
            {
                try
                {
                    if (!File.Exists(file))
                    {
                        return false;
                    }
                    byte[] all = File.ReadAllBytes(file);
                    // A file shorter than the 8-byte stamp, or one stamped with any other time,
                    // counts as stale, and data stays null. For example, a file written for time T
                    // misses when asked for T plus one second.
                    if (all.Length < 8 || BitConverter.ToInt64(all, 0) != modifyTime.ToBinary())
                    {
                        return false;
                    }
                    // The payload is everything after the stamp. A file of exactly 8 bytes yields
                    // an empty array and true.
                    data = new byte[all.Length - 8];
                    Array.Copy(all, 8, data, 0, data.Length);
                    return true;
                }
                catch (Exception)
                {
                    // Any read failure, such as a file locked by another process, is reported as a
                    // plain miss.
                    return false;
                }
            }
        }

        private static void WriteFile(string file, DateTime modifyTime, byte[] data)
        {
            // A null payload writes nothing and leaves any existing file as it was.
            if (data == null)
            {
                return;
            }
            lock (s_Lock)
            {
                try
                {
                    // The directory is created for the first write of a map. Failures here or
                    // while writing are swallowed, so a failed save only shows up later as a miss.
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    // File.Create truncates an existing file, so the new stamp and payload replace
                    // the old copy completely.
                    using (FileStream fs = File.Create(file))
                    {
                        byte[] time = BitConverter.GetBytes(modifyTime.ToBinary());
                        fs.Write(time, 0, time.Length);
                        fs.Write(data, 0, data.Length);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private static string GetCellFile(string folder, MapSimpleData simpleData)
        {
            // BitConverter.ToString gives dash-separated hex, and the dashes are removed. Example:
            // binding bytes {0x0A, 0xFF} with IndexID 3 give Cell_0AFF_3.dat.
            return Path.Combine(folder, "Cell_" + BitConverter.ToString(simpleData.MapBindingCellData).Replace("-", "") + "_" + simpleData.IndexID + ".dat");
        }

        /// <summary>
        /// 是否缓存了该修改时间的背景图
        /// </summary>
        public static bool IsCacheBackImage(UiObjectIdentity identity, string machineCode, out byte[] backImage, DateTime modifyTime)
        {
            // The modify time is the freshness key. A background saved with one time is not
            // returned when the caller asks with another.
            return ReadFile(Path.Combine(GetMapFolder(identity, machineCode), "BackImage.dat"), modifyTime, out backImage);
        }

        /// <summary>
        /// 缓存背景图
        /// </summary>
        public static void SaveCacheBackImage(UiObjectIdentity identity, string machineCode, byte[] backImage, DateTime modifyTime)
        {
            WriteFile(Path.Combine(GetMapFolder(identity, machineCode), "BackImage.dat"), modifyTime, backImage);
        }

        /// <summary>
        /// 是否缓存了该修改时间的扩展背景图
        /// </summary>
        public static bool IsCacheExtImageData(UiObjectIdentity identity, DateTime modifyTime, string machineCode, out byte[] imageBytes)
        {
            return ReadFile(Path.Combine(GetMapFolder(identity, machineCode), "ExtImage.dat"), modifyTime, out imageBytes);
        }

        /// <summary>
        /// 缓存扩展背景图
        /// </summary>
        public static void SaveExtImageData(UiObjectIdentity identity, DateTime modifyTime, string machineCode, byte[] imageBytes)
        {
            WriteFile(Path.Combine(GetMapFolder(identity, machineCode), "ExtImage.dat"), modifyTime, imageBytes);
        }

        /// <summary>
        /// 取出缓存中编辑时间未变的单元数据，有任何一个即返回 true
        /// </summary>
        public static bool IsBeingCaheData(UiObjectIdentity identity, string machineCode, List<MapSimpleData> listSimpleData, out Dictionary<MapSimpleData, byte[]> dicCellData)
        {
            // The dictionary is always created, so callers get an empty dictionary rather than
            // null when the result is false.
            dicCellData = new Dictionary<MapSimpleData, byte[]>();
            if (listSimpleData == null)
            {
                return false;
            }
            string folder = GetMapFolder(identity, machineCode);
            foreach (MapSimpleData simpleData in listSimpleData)
            {
                byte[] data;
                // Cells without binding data are skipped, because their file name cannot be built.
                // Each cell is checked against its own EditCellDataTime.
                if (simpleData.MapBindingCellData != null && ReadFile(GetCellFile(folder, simpleData), simpleData.EditCellDataTime, out data))
                {
                    dicCellData[simpleData] = data;
                }
            }
            // True as soon as at least one cell hits. Cells missing from the dictionary still have
            // to be fetched by the caller.
            return dicCellData.Count > 0;
        }

        /// <summary>
        /// 缓存单元数据
        /// </summary>
        public static void SaveCacheCellData(UiObjectIdentity identity, string machineCode, MapSimpleData simpleData, byte[] cellData)
        {
            // The same guard as in IsBeingCaheData, so cells without binding data are never
            // written and never found.
            if (simpleData.MapBindingCellData == null)
            {
                return;
            }
            WriteFile(GetCellFile(GetMapFolder(identity, machineCode), simpleData), simpleData.EditCellDataTime, cellData);
        }
    }
}
