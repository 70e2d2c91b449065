/*
 * Holds the connection and login settings and status flags for one server, mostly as public
 * fields. ServerAddress, ServerName and ServerPort are property views over m_strIPAddr, m_strName
 * and m_nPort, so writing either form changes the same value. ServerNO and MainCommunication are
 * auto-properties with their own storage.
 */
using System;
using System.Collections.Generic;
using WelneTro.UiObject;

namespace WelneTro.UiMessage
{
    public class UiServerInfoV2
    {
        /// <summary>
        /// Static and not initialized here, so it is null until some caller assigns it, and it is
        /// shared by every instance.
        /// </summary>
        public static IList<UiServerInfoV2> ms_ServerList;

        public string m_strName;

        public string m_strIPAddr;

        public int m_nPort;

        public string m_strOperatorName;

        public string m_strPassword;

        /// <summary>
        /// 主通信
        /// </summary>
        protected UiServerTcpCommunicationV2 m_hServer;

        //这个是打开成功的事件,例如日常监控和历史库监控都配置端口0,0,同一个ip
        //在打连接时,只要一个连接打开成功,那么另外一个就可以不需要再重打连接了
        //通信连接打开成功事件的回调处理交由各自的views控制,收到后打开另外的连接
        protected IntPtr m_hOpenEvent;
        protected IntPtr m_hCloseEvent;

        /// <summary>
        /// 是否需要退出标志--软件退出时,防止再次打开的标志
        /// </summary>
        public bool m_bExit;


        /// <summary>
        /// 是否已经登陆
        /// </summary>
        public bool m_bHasLogin;

        /// <summary>
        /// 是否正在登陆
        /// </summary>
        public bool m_bLogining;

        /// <summary>
        /// 是否连接上
        /// </summary>
        public bool m_bConnected;

        public int m_nType;

        /// <summary>
        /// 标志位，是否需要下传设备配置包。
        /// true：表示需要下传设备配置包进行设备信息的初始化，false：表示不需要下传设备配置包进行设备信息的初始化。
        /// 需要考虑到音箱系统界面在这里不会用到设备信息需要避免无用的传输。
        /// </summary>
        public bool m_bNeedGetDeviceInfo;

        // 是否是系统用户分组
        public bool m_bIsSysOperatorGroup;

        /// <summary>
        /// 服务器信息
        /// </summary>
        /// <param name="serverNO"></param>
        public UiServerInfoV2(UiServerNO serverNO)
        {
            // Only ServerNO is set, so the strings stay null, the port stays 0 and every flag
            // stays false until assigned.
            this.ServerNO = serverNO;
        }

        /// <summary>
        /// 主通信
        /// </summary>
        public UiServerTcpCommunicationV2 MainCommunication
        {
            // Uses storage separate from the protected m_hServer field, so setting one does not
            // update the other.
            get;
            set;
        }

        /// <summary>
        /// 服务器地址
        /// </summary>
        public string ServerAddress
        {
            // Shares m_strIPAddr with the public field, so either can be used to read or write the
            // address.
            get { return m_strIPAddr; }
            set { m_strIPAddr = value; }
        }

        /// <summary>
        /// 服务器名
        /// </summary>
        public string ServerName
        {
            // Shares m_strName with the public field.
            get { return m_strName; }
            set { m_strName = value; }
        }

        /// <summary>
        /// 服务器端口
        /// </summary>
        public int ServerPort
        {
            // Shares m_nPort with the public field, and no range check is applied.
            get { return m_nPort; }
            set { m_nPort = value; }
        }

        /// <summary>
        /// 服务器标识
        /// </summary>
        public UiServerNO ServerNO
        {
            // Set by the constructor but can be reassigned later.
            get;
            set;
        }
    }
}
