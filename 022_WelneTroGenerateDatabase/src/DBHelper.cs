/*
 * Runs SQL script commands against either SQL Server or an Access file, choosing the provider from
 * the stored connection settings each time a connection is built. One shared instance is used, and
 * each public ExecuteNonQuery opens its own connection, runs its commands and closes it. The batch
 * overload handles table scripts first, walking the list from the end and running those matched by
 * m_transcationSql inside a transaction. It then runs the remaining scripts, collects the commands
 * that failed and retries each of them once at the end. Callers receive a callback with each
 * script's file name as it finishes, which drives progress reporting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using System.Data.OleDb;
using System.Data.Common;

namespace WelneTro.GenerateDatabase
{
    class DBHelper
    {
        /// <summary>
        /// Rebuilt by every GetSqlConnection call, so it always reflects the most recently read
        /// settings rather than a fixed configuration.
        /// </summary>
        private string m_ConnectString;

        /// <summary>
        /// File names are appended directly to this path with no separator added, for example
        /// ACCESS_PATH + "Access\x.mdb".
        /// </summary>
        public static readonly string ACCESS_PATH = WelneTro.Services.UiServices .Path.AppPath;

        /// <summary>
        /// Script file names whose table commands run as one transaction. The match is a
        /// case-sensitive Contains on the item's FileName.
        /// </summary>
        List<string> m_transcationSql = new List<string>() { "SkillCertTable.sql" };

        /// <summary>
        /// The private constructor leaves Singleton as the only instance, created once by the
        /// nested class's static initializer.
        /// </summary>
        private DBHelper() { }
        public static DBHelper Singleton { get { return NestClass.m_Singleton; } }

        class NestClass
        {
            public static readonly DBHelper m_Singleton = new DBHelper();
        }

        /// <summary>
        /// 获取数据库连接
        /// </summary>
        /// <returns></returns>
        private DbConnection GetSqlConnection()
        {
            //获取数据库服务器名称
            int dbType = Utilities.GetDBConnectType();
            string serverName = Utilities.GetDBServerName();
            string databaseName = Utilities.GetDBName();
            string accessDBFullPath = ACCESS_PATH + databaseName;

            // Connection type 1 selects SQL Server with Windows authentication, for example server
            // "." and database "Db" give "Data Source=.;initial Catalog=Db;Integrated
            // Security=True". Any other value selects a Jet OLE DB connection to the file at
            // ACCESS_PATH plus the database name.
            if (dbType == 1)
            {
                m_ConnectString = "Data Source=" + serverName + ";initial Catalog=" + databaseName + ";Integrated Security=True";
            }
            else
            {
                m_ConnectString = string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0}", accessDBFullPath);
            }

            DbConnection sqlConn = null;

            if (dbType == 1)
            {
                sqlConn = new SqlConnection(m_ConnectString);
            }
            else
            {
                sqlConn = new OleDbConnection(m_ConnectString);
            }

            // Returned unopened; callers open it and dispose it through using.
            return sqlConn;
        }

        private DbCommand CreateCommand(string command, DbConnection connection)
        {
            // Pairs the command type with the connection's provider, so a SqlConnection gets a
            // SqlCommand and any other connection is treated as OLE DB.
            if (connection is SqlConnection)
            {
                return new SqlCommand(command, connection as SqlConnection);
            }
            else
            {
                return new OleDbCommand(command, connection as OleDbConnection);
            }
        }

        /// <summary>
        /// 执行一次数据库操作
        /// </summary>
        /// <param name="fileName">命令来源文件</param>
        /// <param name="command">要执行的命令</param>
        public void ExecuteNonQuery(string fileName, string command)
        {
            // Uses a fresh connection per call, so it can run after the batch methods have closed
            // theirs.
            using (DbConnection sqlConn = GetSqlConnection())
            {
                sqlConn.Open();
                using (DbCommand sqlCmd = CreateCommand(command, sqlConn))
                {
                    // Gives the command a practically unlimited wait, so long scripts are not cut
                    // off by the default timeout.
                    sqlCmd.CommandTimeout = int.MaxValue;
                    try
                    {
                        sqlCmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        // Failures are reported with the error, the source file and the full
                        // command, and are not rethrown, so the caller cannot tell the command
                        // failed.
                        string showMsg = ex.Message + "\r\n" + fileName + "\r\n" + command + "\r\n执行失败";
                        TestHelper.OutputMsg(showMsg, true);
                    }
                    finally
                    {
                        sqlConn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// 执行数据库操作
        /// </summary>
        /// <param name="sqlDataList">命令列表</param>
        /// <param name="action">命令异常操作</param>
        public void ExecuteNonQuery(List<ExecuteItem> sqlDataList, Action<string> action, bool isOutputError = false)
        {
            try
            {
                List<KeyValuePair<string, string>> failList = new List<KeyValuePair<string, string>>();
                using (DbConnection sqlConn = GetSqlConnection())
                {
                    sqlConn.Open();
                    // A single command object is reused for every non-transactional command by
                    // changing only its CommandText.
                    DbCommand sqlCmd = CreateCommand("", sqlConn);
                    sqlCmd.CommandTimeout = int.MaxValue;

                    // Walks backwards because matched items are removed from sqlDataList inside
                    // the loop, and removing at or after index i leaves the lower indices still to
                    // be visited unchanged.
                    for (int i = sqlDataList.Count - 1; i >= 0; i--)
                    {
                        ExecuteItem sqlData = sqlDataList[i];
                        // The path is upper-cased first, so a "\table\" folder of any casing
                        // counts as a table script.
                        if (sqlData.FileName.ToUpper().Trim().Contains(@"\TABLE\") == true)//创建表时，使用事务执行，如果执行失败，则挂起数据库
                        {
                            bool isQuaction = false;
                            // The flag is overwritten on each pass, so its final value comes from
                            // the last entry; with the single entry shown it is true when the name
                            // contains SkillCertTable.sql.
                            foreach (var item in m_transcationSql)
                            {
                                isQuaction = sqlData.FileName.Contains(item);
                            }
                            // Transactional table files run as one transaction, then are removed
                            // from the list and reported like the others.
                            if (isQuaction)
                            {
                                // ExecuteTranscation catches its own errors, so a rolled-back file
                                // is still removed and reported through the callback.
                                ExecuteTranscation(sqlConn, sqlData.CommandTextList);
                                sqlDataList.Remove(sqlData);
                                action(sqlData.FileName);
                            }
                            else
                            {
                                foreach (var commandText in sqlData.CommandTextList)
                                {
                                    sqlCmd.CommandText = commandText;
                                    try
                                    {
                                        sqlCmd.ExecuteNonQuery();
                                    }
                                    catch (Exception ex)
                                    {
                                        // In the first batch pass the caller passes false, so
                                        // table-script errors stay silent there; the second pass
                                        // passes true.
                                        if (isOutputError == true)
                                        {
                                            string showMsg = ex.Message + "\r\n" + sqlData.FileName + "\r\n" + commandText + "\r\n执行失败";
                                            TestHelper.OutputMsg(showMsg, true);
                                        }
                                    }
                                }
                                sqlDataList.Remove(sqlData);
                                action(sqlData.FileName);
                            }
                        }
                    }

                    // Only non-table scripts remain here, because every table script was removed
                    // above.
                    foreach (var sqlData in sqlDataList)
                    {
                        foreach (var commandText in sqlData.CommandTextList)
                        {
                            sqlCmd.CommandText = commandText;

                            try
                            {
                                sqlCmd.ExecuteNonQuery();
                            }
                            catch
                            {
                                // Failed commands are remembered and retried only after every
                                // other script has run, so a command that depended on a later
                                // script can succeed the second time.
                                failList.Add(new KeyValuePair<string, string>(sqlData.FileName, commandText));
                            }
                        }

                        action(sqlData.FileName);
                    }

                    // Retry failures are always reported, whatever isOutputError is.
                    foreach (var failed in failList)
                    {
                        sqlCmd.CommandText = failed.Value;
                        try
                        {
                            sqlCmd.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            string showMsg = ex.Message + "\r\n" + failed.Key + "\r\n" + failed.Value + "\r\n执行失败";
                            TestHelper.OutputMsg(showMsg, true);
                        }
                    }

                    sqlConn.Close();
                }
            }
            catch (Exception ex)
            {
                // Failures outside the per-command handlers, such as opening the connection or an
                // exception from the callback, reach the caller. MainWindow relies on this to
                // detect a SqlException.
                throw ex;
            }
        }


        /// <summary>
        /// 可用于数据库回滚
        /// 新建sql文件进行异常，对同一个进行操作。
        /// 用事务去执行它，用数据库去执行读取数据，不写文件，速度更快。
        /// 
        /// </summary>
        /// <param name="sqlConn"></param>
        /// <param name="commands"></param>
        private void ExecuteTranscation(DbConnection sqlConn, List<string> commands)
        {
            // Runs all commands of one script on the caller's open connection and commits only if
            // every one succeeds.
            DbTransaction trans = null;
            try
            {
                trans = sqlConn.BeginTransaction();
                //新建一个command对象
                DbCommand sqlCmd = CreateCommand("", sqlConn);
                //执行前，给command对象，设置事务属性
                sqlCmd.Transaction = trans;
                // 2 * 60 gives each command in the transaction 120 seconds, unlike the unlimited
                // timeout used elsewhere.
                sqlCmd.CommandTimeout = 2 * 60;
                sqlCmd.CommandType = CommandType.Text;
                foreach (var commandText in commands)
                {
                    sqlCmd.CommandText = commandText;
                    sqlCmd.ExecuteNonQuery();
                }

                trans.Commit();
            }
            catch (Exception ex)
            {
                // Any failing command undoes the whole script and is reported here, not rethrown.
                trans.Rollback();
                TestHelper.OutputMsg("事务执行失败，原因：" + ex.Message, true);
            }
        }
    }
}
