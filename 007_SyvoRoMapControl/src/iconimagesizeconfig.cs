/*
 * Saves and loads a width and height for one integer class id, storing each pair as a small XML
 * file in an IconSize folder under the cache path. The class is a lazily created singleton, so
 * callers go through GetSingleObject. SaveClassIconSize writes a Main root with Width and Height
 * children. LoadClassIconSize reads those two children back. Both methods catch every exception,
 * report it through TestHelper and return false, so callers learn of failure only from the bool,
 * and from widths and heights of -1 on load.
 */
using System;
using System.IO;
using System.Xml;
using SyvoRo.Windows.Controls;
using WelneTro;
using WelneTro.Services;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// 图元大小信息管理（此类只存储类型的大小值）
    /// </summary>
    public class IconImageSizeConfig
    {
        /// <summary>
        /// The single shared instance, created on the first GetSingleObject call and kept for the
        /// life of the process.
        /// </summary>
        private static IconImageSizeConfig s_IconImageSizeConfig;

        private IconImageSizeConfig()
        {
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static IconImageSizeConfig GetSingleObject()
        {
            if (s_IconImageSizeConfig == null)
            {
                s_IconImageSizeConfig = new IconImageSizeConfig();
            }
            return s_IconImageSizeConfig;
        }

        /// <summary>
        /// 保存指定类型的大小信息（保存于缓存文件下）
        /// </summary>
        /// <param name="Classid"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public bool SaveClassIconSize(int Classid, double width, double height)
        {
            try
            {
                // The IconSize folder is created on demand, so the first save for any class also
                // creates the folder.
                string strPath = Path.Combine(UiServices.Path.CachePath, "IconSize");
                if (!Directory.Exists(strPath))
                {
                    Directory.CreateDirectory(strPath);
                }
                // The file name is the class id's digits with no extension, e.g. class 12 is
                // stored as IconSize/12, so each class has exactly one file.
                strPath = Path.Combine(strPath, Classid.ToString());

                XmlDocument xmlDoc = new XmlDocument();
                XmlElement RootNode = xmlDoc.CreateElement("Main");


                XmlElement WidthNode = xmlDoc.CreateElement("Width");
                // Both numbers are written with the current culture's formatting, and
                // LoadClassIconSize reads them back with double.Parse under the current culture.
                WidthNode.InnerText = width.ToString();

                XmlElement HeightNode = xmlDoc.CreateElement("Height");
                HeightNode.InnerText = height.ToString();


                RootNode.AppendChild(WidthNode);
                RootNode.AppendChild(HeightNode);
                xmlDoc.AppendChild(RootNode);
                // Save replaces any existing file for this class, so the most recent call wins.
                xmlDoc.Save(strPath);
                return true;
            }
            catch (Exception e)
            {
                TestHelper.OutputErrorMsg(e.Message, true);
                return false;
            }
        }

        /// <summary>
        /// 加载指定类型的大小信息（当没有保存过此类型时返回 false 并且传出的宽高为 -1）
        /// </summary>
        /// <param name="Classid"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public bool LoadClassIconSize(int Classid, out double width, out double height)
        {
            try
            {
                string strPath = Path.Combine(UiServices.Path.CachePath, "IconSize");
                // Loading also creates the folder, so a first load on a clean cache still reaches
                // the File.Exists check instead of failing.
                if (!Directory.Exists(strPath))
                {
                    Directory.CreateDirectory(strPath);
                }
                strPath = Path.Combine(strPath, Classid.ToString());

                // A class that was never saved returns false with both sizes set to -1, matching
                // the catch path below.
                if (!File.Exists(strPath))
                {
                    width = -1;
                    height = -1;
                    return false;
                }

                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, the document cannot pull in external DTDs or entities while
                // loading.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(strPath);
                XmlElement RootNode = xmlDoc.DocumentElement;

                // The paths are relative to Main, so a missing Width or Height element yields
                // null, and reading InnerText then throws into the catch, giving -1/-1 and false.
                XmlNode WidthNode = RootNode.SelectSingleNode("Width");
                width = double.Parse(WidthNode.InnerText);

                XmlNode HeightNode = RootNode.SelectSingleNode("Height");
                height = double.Parse(HeightNode.InnerText);

                xmlDoc.Save(strPath);
                return true;
            }
            catch (Exception e)
            {
                // Unreadable XML and unparsable numbers take this path too, so callers cannot tell
                // a corrupt file from a missing one.
                TestHelper.OutputErrorMsg(e.Message, true);
                width = -1;
                height = -1;
                return false;
            }
        }
    }
}
