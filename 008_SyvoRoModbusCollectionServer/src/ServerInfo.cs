namespace SyvoRo.ModbusCollectionServer
{
    /// <summary>
    /// 服务信息.
    /// </summary>
    public class ServerInfo
    {
        /// <summary>
        /// 实例.
        /// </summary>
        private static ServerInfo m_Single;

        /// <summary>
        /// 构造函数.
        /// </summary>
        private ServerInfo()
        {
            // Port defaults to 22110 until a caller sets it; the address, user name and password
            // start as null.
            this.Port = 22110; 
        }

        /// <summary>
        /// 获取实例,单实例模式.
        /// </summary>
        /// <returns></returns>
        public static ServerInfo GetInstance()
        {
            // Lazy creation without a lock: two threads calling this at the same time could each
            // create an instance, so first use should happen on one thread.
            if (m_Single == null)
            {
                m_Single = new ServerInfo();
            }

            return m_Single;
        }

        /// <summary>
        /// IPAddress
        /// </summary>
        public string IPAddress { get; set; }

        /// <summary>
        /// Port
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// UserName
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Password
        /// </summary>
        public string Password { get; set; }
    }
}
