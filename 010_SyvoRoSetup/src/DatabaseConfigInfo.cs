/*
 * Carries the five DataBaseConfig entries read from an earlier install's MJSYS.ini and written
 * back after setup.
 */
namespace SyvoRo.Setup
{
    class DatabaseConfigInfo
    {
        public string DBConnectType { get; set; }
        public string ODBCName { get; set; }
        public string DBServerName { get; set; }
        public string DBEngine { get; set; }
        public string DBTableName { get; set; }
    }
}
