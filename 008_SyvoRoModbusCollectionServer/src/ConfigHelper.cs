using System;
using System.IO;
using System.Xml.Linq;

namespace SyvoRo.ModbusCollectionServer
{
    /// <summary>
    /// Reads and writes the platform-server settings of the collection server in
    /// Config\ServerConfig.xml next to the program.
    /// </summary>
    public static class ConfigHelper
    {
        private static string ServerConfigFilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "ServerConfig.xml"); }
        }

        /// <summary>
        /// Fills ServerInfo's instance from the file; without the file it stays as it is.
        /// </summary>
        public static ServerInfo LoadServerInfo()
        {
            ServerInfo info = ServerInfo.GetInstance();
            try
            {
                if (File.Exists(ServerConfigFilePath))
                {
                    XElement server = XElement.Load(ServerConfigFilePath);
                    info.IPAddress = (string)server.Attribute("IPAddress");
                    info.Port = (int?)server.Attribute("Port") ?? info.Port;
                    info.UserName = (string)server.Attribute("UserName");
                    info.Password = (string)server.Attribute("Password");
                }
            }
            catch (Exception ex)
            {
                WelneTro.TestHelper.OutputMsg("加载服务器配置出错：" + ex.ToString(), true);
            }
            return info;
        }

        public static void SaveServerInfo(ServerInfo info)
        {
            try
            {
                new XElement("Server",
                    new XAttribute("IPAddress", info.IPAddress ?? ""),
                    new XAttribute("Port", info.Port),
                    new XAttribute("UserName", info.UserName ?? ""),
                    new XAttribute("Password", info.Password ?? "")).Save(ServerConfigFilePath);
            }
            catch (Exception ex)
            {
                WelneTro.TestHelper.OutputMsg("保存服务器配置出错：" + ex.ToString(), true);
            }
        }
    }
}
