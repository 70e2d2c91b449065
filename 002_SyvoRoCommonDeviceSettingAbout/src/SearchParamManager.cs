/*
 * Supplies device-search connection options as strings: a network timeout and serial-port framing.
 * They are taken from root attributes of a template XML, read once when the single lazily created
 * instance is built, with built-in defaults kept for anything absent or unreadable.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// 设备搜索参数: 网络搜索的超时(毫秒, 连接选项 "T:超时"), 串口的通信参数(连接选项 "S:波特率,参数").
    /// 读 Config\DeviceSettingTemplate\SearchParam.xml, 没有时用默认值
    /// </summary>
    public class SearchParamManager
    {
        private static SearchParamManager s_Single;
        public static SearchParamManager Single
        {
            get
            {
                if (s_Single == null)
                {
                    s_Single = new SearchParamManager();
                }
                return s_Single;
            }
        }

        /// <summary>
        /// These defaults stay in effect when the file is missing, when an attribute is absent, or
        /// when loading throws before assignment.
        /// </summary>
        private string m_NetWorkSearchParam = "1000";
        private string m_SerialPortSearchParam = "8,N,1";

        private SearchParamManager()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "DeviceSettingTemplate", "SearchParam.xml");
            try
            {
                if (File.Exists(file))
                {
                    XElement root = XDocument.Load(file).Root;
                    // An absent attribute casts to null, so ?? keeps the current default for it.
                    m_NetWorkSearchParam = (string)root.Attribute("NetWorkTimeOut") ?? m_NetWorkSearchParam;
                    m_SerialPortSearchParam = (string)root.Attribute("SerialPort") ?? m_SerialPortSearchParam;
                }
            }
            catch (Exception ex)
            {
                // Errors are reported and swallowed, so construction does not fail and the getters
                // return whatever values were set before the error.
                WelneTro.TestHelper.OutputMsg("读取搜索参数出错，原因：" + ex.Message, true);
            }
        }

        public string GetNetWorkSearchParam()
        {
            return m_NetWorkSearchParam;
        }

        public string GetSerialPortSearchParam()
        {
            return m_SerialPortSearchParam;
        }
    }
}
