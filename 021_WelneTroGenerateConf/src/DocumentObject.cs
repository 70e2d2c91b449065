/*
 * Each call returns a new document with a version 1.0, UTF-8, standalone declaration, so callers
 * never share one tree.
 */
using System.Xml.Linq;

namespace WelneTro.GenerateConf
{
    /// <summary>
    /// 配置文件的空文档
    /// </summary>
    public class DocumentObject
    {
        /// <summary>
        /// 设备点配置文件（DevicePointConfig.xml）的空文档，Device 节点加在根节点下
        /// </summary>
        public static XDocument CreateXDocument()
        {
            return new XDocument(new XDeclaration("1.0", "utf-8", "yes"), new XElement("DevicePointConfig"));
        }
    }
}
