/*
 * Returns the bytes of the .cell template file that an XML config maps to a device class id, and
 * records such mappings. FindCellStream looks up the class's pointobject entry and reads the named
 * file from the CustomizeCell folder. When the config file, the entry or that file is missing, it
 * hands off to LoadDefaultCell. LoadDefaultCell tries the config's DefaultCustomizeCell name, then
 * "Alarm", then the first .cell file in the folder. SaveNewDevicePointCell edits the same config,
 * creating it with an "Alarm" default entry if absent. Both public methods swallow exceptions:
 * FindCellStream logs and returns null, and the save returns false.
 */
using System.Linq;
using System.Xml;
using WelneTro.Services;
using System.IO;
using WelneTro;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// 元件配置管理类
    /// </summary>
    public static class ManageCellConfig
    {
        /// <summary>
        /// 根据设备ClassId查找自定义元件
        /// </summary>
        /// <param name="classId">设备ClassId号</param>
        /// <returns>自定义元件的数据流</returns>
        public static byte[] FindCellStream(int classId)
        {
            XmlDocument document = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities that the config file
            // references.
            document.XmlResolver = null;

            var configFilePath = UiServices.Path.AppPath + "\\config\\PointMapCustomizeCell.xml";
            try
            {
                //带路径获取
                if (File.Exists(configFilePath))
                {
                    document.Load(configFilePath);
                    // The class id is spliced into the XPath as a bare number, so classId 62 gives
                    // config/pointobject[@classId=62]. XPath compares the attribute numerically,
                    // so "62" and "062" both match, and the first matching entry in document order
                    // wins.
                    XmlNode configNode = document.SelectSingleNode("config/pointobject[@classId=" + classId + "]");
                    if (configNode != null)
                    {
                        // An entry without a FileName attribute makes Attributes["FileName"] null,
                        // so .Value throws and the catch below returns null.
                        string fileName = configNode.Attributes["FileName"].Value;
                        // A FileName that names no existing file falls back to the default cell
                        // rather than failing.
                        if (!File.Exists(UiServices.Path.AppPath + "CustomizeCell/" + fileName + ".cell"))
                        {
                            return LoadDefaultCell(document);
                        }
                        using (FileStream file = File.OpenRead(UiServices.Path.AppPath + "/CustomizeCell/" + fileName + ".cell"))
                        {
                            // The buffer is sized to the whole file length, and the file is read
                            // into it in one call.
                            byte[] by = new byte[file.Length];
                            file.Read(by, 0, by.Length);

                            return by;
                        }
                    }
                    else
                    {
                        return LoadDefaultCell(document);
                    }

                }
                else
                {
                    return LoadDefaultCell(document);
                }

            }
            catch
            {

                // Any failure reaches here, including malformed XML, XPath errors and IO errors.
                // The message is logged with its flag set, and null tells the caller that no cell
                // is available.
                TestHelper.OutputMsg("自定义元件配置文件不存在或XML文件格式错误", true);

                return null;
            }

        }

        /// <summary>
        /// 加载默认元件
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        static byte[] LoadDefaultCell(XmlDocument document)
        {
            // The document may be empty when the config file did not exist, so this lookup returns
            // null and the name stays "Alarm".
            XmlNode defaultNode = document.SelectSingleNode("config/DefaultCustomizeCell");

            string defaultName = "Alarm";
            if (defaultNode != null)
            {
                defaultName = defaultNode.Attributes["FileName"].Value;
            }
            //如果没有，则查找路径下位任意cell文件
            defaultName = defaultName + ".cell";
            // The fallback scan only runs when the chosen default file is absent.
            if (!File.Exists(UiServices.Path.AppPath + "CustomizeCell/" + defaultName))
            {
                // Errors while listing the folder are ignored, which leaves defaultName unchanged
                // so the final existence check simply fails.
                try
                {
                    string directoryname = Path.Combine(UiServices.Path.AppPath, "CustomizeCell");
                    //判断路径是否存在
                    if (Directory.Exists(directoryname))
                    {
                        // Takes whichever .cell file Directory.GetFiles returns first. Its
                        // FileInfo.Name already includes the extension, which matches the ".cell"
                        // suffix appended above.
                        string[] filenames = Directory.GetFiles(directoryname, "*.cell");

                        //如果有文件，则加载第一个
                        if (filenames != null &&
                            filenames.Length > 0)
                        {
                            FileInfo info = new FileInfo(filenames[0]);
                            defaultName = info.Name;
                        }
                    }
                }
                catch
                { 
                }
            }
            //加载默认文件
            if (File.Exists(UiServices.Path.AppPath + "CustomizeCell/" + defaultName))
            {
                using (FileStream file = File.OpenRead(UiServices.Path.AppPath + "/CustomizeCell/" + defaultName))
                {
                    byte[] by = new byte[file.Length];
                    file.Read(by, 0, by.Length);

                    return by;
                }
            }

            // Reached when neither the named default nor any .cell file exists in the folder.
            return null;
        }

        /// <summary>
        /// 保存设置为新的保存文件
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="classId">设备ID</param>
        /// <returns></returns>
        public static bool SaveNewDevicePointCell(string fileName, int classId)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;

            // This check runs before the try, so an exception from FileInfo reaches the caller
            // instead of producing false.
            FileInfo finfo = new FileInfo(fileName);
            //去除只读属性。
            if (finfo.Attributes == FileAttributes.ReadOnly)
            {
                // This only fires when the attributes equal ReadOnly exactly. For example,
                // ReadOnly|Archive is not equal to ReadOnly and is left as it is.
                finfo.Attributes = FileAttributes.Archive;
            }


            //带路径载入文件信息
            string configFilePath = UiServices.Path.AppPath + "\\config\\PointMapCustomizeCell.xml";
            try
            {
                if (File.Exists(configFilePath))
                {
                    document.Load(configFilePath);

                }
                else
                {
                    // A new config gets a DefaultCustomizeCell entry named "Alarm", the same name
                    // LoadDefaultCell assumes when that entry is absent.
                    XmlDeclaration xmldecl = document.CreateXmlDeclaration("1.0", "utf-8", "yes");
                    document.AppendChild(xmldecl);
                    XmlElement element = document.CreateElement("config");
                    document.AppendChild(element);
                    XmlElement defaultElement = document.CreateElement("DefaultCustomizeCell");
                    defaultElement.SetAttribute("FileName", "Alarm");
                    document.DocumentElement.AppendChild(defaultElement);

                }
                // This uses the same numeric XPath as FindCellStream, so an existing entry for the
                // class is overwritten instead of being duplicated.
                XmlNode CellNode = document.SelectSingleNode("config/pointobject[@classId=" + classId + "]");
                if (CellNode != null)
                {
                    // The string is stored exactly as passed. FindCellStream later prepends the
                    // CustomizeCell folder and appends ".cell" to whatever is stored here.
                    CellNode.Attributes["FileName"].Value = fileName;
                }
                else
                {
                    XmlElement elem = document.CreateElement("pointobject");
                    XmlAttribute attrLong = document.CreateAttribute("classId");
                    attrLong.Value = classId.ToString();
                    XmlAttribute attrPath = document.CreateAttribute("FileName");
                    attrPath.Value = fileName;
                    elem.Attributes.Append(attrLong);
                    elem.Attributes.Append(attrPath);
                    document.DocumentElement.AppendChild(elem);
                }

                // Save overwrites the whole config file. If it fails, for example because the
                // config folder is missing, the catch turns that into false.
                document.Save(configFilePath);

                return true;
            }
            catch
            {
                return false;
            }


        }

    }

}
