using System;
using System.IO;
using System.Data.SqlClient;

namespace WelneTro.GenerateDatabase
{
    /// <summary>
    /// Creates, drops and recreates SQL Server databases, and recreates the Access database file.
    /// Each SQL operation connects to the server with Windows authentication, switches to master
    /// and runs a single statement. Results come back as a bool plus an error message through ref
    /// instead of exceptions.
    /// </summary>
    public class DatabaseEntity
    {
        /// <summary>
        /// Creation runs only when the drop succeeded, and errorMsg holds the message from
        /// whichever step failed.
        /// </summary>
        public static bool Regenerate(string serverName, string databaseName, ref string errorMsg)
        {
            errorMsg = string.Empty;
            bool result = DeleteDatabase(serverName, databaseName, ref errorMsg);

            if (result)
            {
                result = CreateDatabase(serverName, databaseName, ref errorMsg);
            }

            return result;
        }


        public static bool CreateDatabase(string serverName, string databaseName, ref string errorMsg)
        {
            errorMsg = string.Empty;
            try
            {
                string conn = string.Format("Data Source={0};Integrated Security=True", serverName);
                string name = databaseName ?? string.Empty;
                // Closing brackets are doubled so the name stays inside the bracketed identifier,
                // for example a]b becomes [a]]b]. A null name becomes empty.
                return Execute(conn, "master", string.Format("CREATE DATABASE [{0}]", name.Replace("]", "]]")), ref errorMsg);
            }
            catch (Exception ex)
            {
                errorMsg = ex.Message;
            }

            return false;
        }


        public static bool DeleteDatabase(string serverName, string databaseName, ref string errorMsg)
        {
            errorMsg = string.Empty;
            try
            {
                string conn = string.Format("Data Source={0};Integrated Security=True", serverName);
                string name = databaseName ?? string.Empty;
                // The name appears twice with different escaping: single quotes are doubled in the
                // N'' literal and closing brackets are doubled in the identifier. The IF EXISTS
                // check makes dropping a database that is absent a success.
                return Execute(conn, "master", string.Format("IF EXISTS(SELECT * FROM SYSDATABASES WHERE NAME=N'{0}') DROP DATABASE [{1}]", name.Replace("'", "''"), name.Replace("]", "]]")), ref errorMsg);
            }
            catch (Exception ex)
            {
                errorMsg = ex.Message;
            }

            return false;
        }

        private static bool Execute(string conn, string databaseName, string sql, ref string errorMsg)
        {
            errorMsg = string.Empty;
            // Open and ChangeDatabase run outside the try below, so their exceptions reach the
            // calling method's catch, which also sets errorMsg and returns false.
            SqlConnection sqlConn = new SqlConnection(conn);
            SqlCommand sqlCmd = new SqlCommand(sql, sqlConn);
            sqlCmd.Connection.Open(); //创建数据库顺序可能引起问题 注意 
            sqlCmd.Connection.ChangeDatabase(databaseName);
            try
            {
                sqlCmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                errorMsg = ex.Message;
            }
            finally
            {
                sqlCmd.Connection.Close();
            }

            return false;
        }

        /// <summary>
        /// Access数据库创建db文件,Access数据库只要不是自己程序产生的 ，程序就看不到内容，使用ado类库来新建文件
        /// </summary>
        /// <returns></returns>
        public static bool CreateAccessDatabase(ref string errorMsg)
        {

            errorMsg = string.Empty;
            bool result = true;

            try
            {
                string databaseName = Utilities.GetDBName();
                string accessDBFullPath = DBHelper.ACCESS_PATH + databaseName;
                // A delete failure is recorded in errorMsg but does not stop the method or set
                // result to false. Later steps decide the outcome, and a later failure replaces
                // the message.
                if (File.Exists(accessDBFullPath))
                {
                    try
                    {
                        //如果存在则删除文件
                        File.Delete(accessDBFullPath);
                    }
                    catch (Exception e)
                    {
                        errorMsg = e.Message;
                    }
                }

                // Creates the Access subfolder under the application path before the catalog
                // writes the file into it.
                if (!Directory.Exists(DBHelper.ACCESS_PATH + "Access"))
                {
                    //判断文件夹是否存在 如果不存在则创建文件夹
                    Directory.CreateDirectory(DBHelper.ACCESS_PATH + "Access");
                }

                //获取数据库路径
                //定义Catalog对象，这个对象类似“企业管理器”，它提供Access数据库管理功能  
                //需要引用ADOX.dll  加入com中Microsoft ADO Ext. 2.8 for DDL and Security
                ADOX.Catalog cat_obj = new ADOX.Catalog();
                //创建新数据库 注意ADOX                
                //Provider:用于指定Catalog对象连接数据库时所使用的提供商名字，在此例中我们使用连接Access数据库时的提供商Microsoft.Jet.OLEDB.4.0‘
                cat_obj.Create("Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + accessDBFullPath + "; Jet OLEDB:Engine Type=5");
                //Jet OLEDB:Engine Type = 5。这个在3,4.0中有这个参数，2.7版的访问数据库不用(较高版本支持低版本)
                //参数“Engine Type=5”意味着该数据库打开后将被存储成.mdb格式，如果“Engine Type=4”则说打开时存储成Access2000格式
            }
            catch (Exception ex)
            {
                // Any failure while creating the catalog or the folder is returned as false with
                // its message.
                errorMsg = ex.Message;
                result = false;
            }

            return result;
        }
    }
}
