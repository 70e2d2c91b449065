/*
 * Keeps one manager per server connection in a static dictionary. GetNameObjectFileByte fetches a
 * file object through UiNameObjectInfoManager, from its cache or from the server. It writes the
 * object's bytes to FlashCache/<machine code or Local>/<classId>_<id>.swf under the application
 * directory, then hands the path and the object to the callback. No callback happens when the
 * object is missing, its data is empty, or the write fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SyvoRo.Data;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiObject;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// 预案动画文件的本地缓存：每个服务器连接一个实例，文件对象的数据写到程序目录的
    /// FlashCache 下，再把文件路径交给调用者。
    /// </summary>
    public class FlashCacheManager
    {
        /// <summary>
        /// Keyed by connection. This class only adds entries and never removes them.
        /// </summary>
        private static Dictionary<UiServerTcpCommunication, FlashCacheManager> s_Managers = new Dictionary<UiServerTcpCommunication, FlashCacheManager>();

        private UiServerTcpCommunication m_TcpCom;

        private FlashCacheManager(UiServerTcpCommunication com)
        {
            m_TcpCom = com;
        }

        /// <summary>
        /// 取得该连接的缓存管理器
        /// </summary>
        public static FlashCacheManager GetFlashCacheManager(UiServerTcpCommunication com)
        {
            // Locking the dictionary means concurrent first calls for one connection create a
            // single manager.
            lock (s_Managers)
            {
                FlashCacheManager manager;
                if (!s_Managers.TryGetValue(com, out manager))
                {
                    manager = new FlashCacheManager(com);
                    s_Managers.Add(com, manager);
                }
                return manager;
            }
        }

        /// <summary>
        /// 取文件对象，把其文件数据写入缓存后回调 (文件路径, 对象)；对象没有数据时不回调。
        /// </summary>
        public void GetNameObjectFileByte(UiObjectIdentity identity, Action<string, UiNameObject> fileLoaded)
        {
            // No save mode is passed, so GetNameObject's default Header mode applies.
            UiNameObjectInfoManager.GetNameObjectInfoManager().GetNameObject<UiFileObject>(m_TcpCom, m_TcpCom.TopLevelServerNO, identity.ClassId, identity.Id, (fileObject) =>
            {
                if (fileObject == null)
                {
                    return;
                }
                byte[] data = fileObject.GetFileData();
                if (data == null || data.Length == 0)
                {
                    return;
                }
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FlashCache", m_TcpCom.RemoteStringMachineCode ?? "Local");
                string file = Path.Combine(folder, (int)identity.ClassId + "_" + identity.Id + ".swf");
                try
                {
                    Directory.CreateDirectory(folder);
                    // Each call overwrites the earlier file for the same object.
                    File.WriteAllBytes(file, data);
                }
                catch (Exception)
                {
                    return;
                }
                if (fileLoaded != null)
                {
                    fileLoaded(file, fileObject);
                }
            });
        }
    }
}
