/*
 * Runs the database scripts from both shipped folders into an in-memory SQLite database, then
 * executes each statement in CodeSql against the result. The scripts are loaded through reflection
 * on the non-public GetAllSQL, and each returned item's CommandTextList runs in order before any
 * of CodeSql. A script statement SQLite rejects, or a query naming a table or column the scripts
 * did not create, throws and fails that folder's case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Tools.Tests
{
    /// <summary>
    /// 022 runs the shipped DatabaseFile (SQL Server) or AccessFile (Access) scripts; the reports and
    /// alarms then query those tables. The scripts run here on SQLite, then the columns the code's SQL
    /// names are queried.
    /// </summary>
    public class DatabaseScriptTests
    {
        // the tables and columns as 022 LogVersionInfo, 031 AlarmSearch/AlarmReport, OperationLogUserControl,
        // PointValueInfo, DeviceRunningTrendReport and 007 ShowMapControl name them
        private static readonly string[] CodeSql =
        {
            "INSERT INTO [DBUpgradeRecord]([dtUpgradeTime],[strVersion]) VALUES ('2026-12-13 18:00:00','10.0.0.0')",
            "select a.nID,a.nAlarmLevel,a.nAlarmClass,a.strAlarmDesc,a.strDeviceName,a.strOperator,a.strConfirmDes,a.nDevice,a.nAlarmSource,nAlarmSourceClass," +
                "a.nServerNo,a.dtOccurTime,a.dtConfirm,a.dtClearTime,a.bConfirm,a.bClear from alarm a where dtOccurTime >= '2026-01-01' and (bClear=0 Or bConfirm<>0)",
            "select nMachineID,strFileName,strFileMD5,nFileLength,nActDeviceClassID,nActDeviceID from dvrlinkageResult where nFileLength>0 and nAlarmID = '1'",
            "select L.logTime, O.strFullName, L.Description,L.ClassID From LOG as L left join nameobject as O on O.nid=L.OPERATOR and (O.nClassID=1200 or O.nClassID=1201) " +
                "where L.logTime >= '2026-01-01' and (Description like '%a%' or exists(select nID from NameObject where nID = L.ObjectID and strFullName like '%a%'))",
            "select nDeviceID,nIndex,[value],[date] from ( select * from PointValue where [date] between '2026-01-01' and '2026-12-31' and [nDeviceID] in (1) ) P where P.nIndex in (1) order by p.date asc",
        };

        [Theory]
        [InlineData("DatabaseFile")]
        [InlineData("AccessFile")]
        public void ShippedScriptsCreateTheTablesTheCodeQueries(string folder)
        {
            // GetType and GetMethod return null when the name or signature is not found, which
            // then surfaces as a NullReferenceException on the next call.
            var getAllSql = Assembly.Load("WelneTro.GenerateDatabase").GetType("WelneTro.GenerateDatabase.Utilities")
                .GetMethod("GetAllSQL", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(string) }, null);
            // Folders are resolved under the output directory, so the scripts must be copied there
            // when the project is built.
            var items = ((IEnumerable)getAllSql.Invoke(null, new object[] { Path.Combine(AppContext.BaseDirectory, folder) })).Cast<object>().ToList();
            // Without this check, an empty folder would run nothing and still pass.
            Assert.NotEmpty(items);

            // Each case gets a fresh in-memory database that disappears when the connection is
            // disposed.
            using (var connection = new SqliteConnection("Data Source=:memory:"))
            {
                connection.Open();
                var command = connection.CreateCommand();
                foreach (var item in items)
                {
                    // CommandTextList is read by reflection, and its statements run in list order,
                    // so a statement cannot rely on a table that a later one creates.
                    foreach (string text in (List<string>)item.GetType().GetProperty("CommandTextList").GetValue(item))
                    {
                        command.CommandText = text;
                        command.ExecuteNonQuery();
                    }
                }
                foreach (string sql in CodeSql)
                {
                    command.CommandText = sql;
                    // ExecuteNonQuery also runs the select queries; their rows are ignored, and
                    // only whether SQLite accepts them matters.
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
