// Stands in for the platform server's history database and its SQL answers (0x80001 -> 0x90001).
// The rows the clients' reports read are kept in an in-process SQLite database (Microsoft.Data.Sqlite),
// in the tables and columns their SQL names: pointValue (each uploaded point value with its time,
// 0x20021), alarm (each alarm the server raises, confirms or ends, through OnAlarmChanged), LOG (each
// login, insert, modify and delete a client does through the server), NameObject (the stored objects
// and the operators, refreshed before each query) and dvrlinkageResult (no recorder here: empty).
// A query is handed on to SQLite after the SQL Server forms these queries use are rewritten
// ("select top N", "Convert(float, ...)", "getdate()", "dbo.", date literals in the client's culture,
// the [%] and [_] escapes in LIKE patterns);
// the answer table goes back in the layout 048's 0x90001 parser reads. It also answers 0x20013 (the
// decimals each point shows its value with) from the stored points.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiObject;

namespace WelneTro.UiServer
{
    public partial class UiServerStandIn
    {
        private const string DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";

        private const string HISTORY_SCHEMA =
            "create table pointValue(date DATETIME, value REAL, nDeviceID INTEGER, nIndex INTEGER);" +
            "create table alarm(nID INTEGER primary key, nAlarmLevel INTEGER, nAlarmClass INTEGER, strAlarmDesc TEXT, strDeviceName TEXT," +
            " strOperator TEXT, strConfirmDes TEXT, nDevice INTEGER, nAlarmSource INTEGER, nAlarmSourceClass INTEGER, nServerNo INTEGER," +
            " dtOccurTime DATETIME, dtConfirm DATETIME, dtClearTime DATETIME, bConfirm INTEGER, bClear INTEGER, nActuator INTEGER," +
            " nAlarmCondition INTEGER, nAlarmConfirmType INTEGER, nAlarmTemplate INTEGER, nAreaID INTEGER, nOperator INTEGER, nStatus INTEGER);" +
            "create table LOG(logTime DATETIME, OPERATOR INTEGER, ClassID INTEGER, ObjectID INTEGER, Description TEXT);" +
            "create table NameObject(nID INTEGER, nClassID INTEGER, strFullName TEXT);" +
            "create table dvrlinkageResult(nAlarmID INTEGER, nMachineID INTEGER, strFileName TEXT, strFileMD5 TEXT, nFileLength INTEGER," +
            " nActDeviceClassID INTEGER, nActDeviceID INTEGER, nLinkageDeviceID INTEGER);";

        private SqliteConnection m_history;

        /// <summary>
        /// 历史数据库(进程内SQLite), 第一次用时建表
        /// </summary>
        private SqliteConnection History
        {
            get
            {
                if (m_history == null)
                {
                    m_history = new SqliteConnection("Data Source=:memory:");
                    m_history.Open();
                    Execute(HISTORY_SCHEMA);
                }
                return m_history;
            }
        }

        private void Execute(string sql, params object[] values)
        {
            using (SqliteCommand command = History.CreateCommand())
            {
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                }
                command.ExecuteNonQuery();
            }
        }

        private static string DbTime(DateTime time)
        {
            return time == DateTime.MinValue ? null : time.ToString(DATE_FORMAT, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 保存上传的点值(0x20021), 时间为收到的时间; 不是数值的点值存它的文字
        /// </summary>
        private void SavePointValues(List<KeyValuePair<UiDevicePoint, byte[]>> values)
        {
            string now = DbTime(DateTime.Now);
            foreach (KeyValuePair<UiDevicePoint, byte[]> value in values)
            {
                object pointValue = value.Key.PointValue;
                object stored = pointValue is IConvertible && !(pointValue is string) ? (object)Convert.ToDouble(pointValue) : value.Key.ValueString;
                Execute("insert into pointValue(date, value, nDeviceID, nIndex) values(@p0, @p1, @p2, @p3)", now, stored, value.Key.ParentDeviceID, value.Key.Index);
            }
        }

        /// <summary>
        /// 报警产生、确认或结束: 按报警ID保存或更新报警记录
        /// </summary>
        partial void OnAlarmChanged(UiAlarm alarm)
        {
            string deviceName = null;
            foreach (StoredObject stored in m_objects.Values)
            {
                if (stored.NameObject.Id == alarm.nDeviceID && UiNameObject.IsDerivedFrom(stored.NameObject.ObjectClassId, UiClassID.DEVICE))
                {
                    deviceName = stored.NameObject.FullName;
                    break;
                }
            }
            Execute("insert or replace into alarm(nID, nAlarmLevel, nAlarmClass, strAlarmDesc, strDeviceName, strOperator, strConfirmDes, nDevice," +
                " nAlarmSource, nAlarmSourceClass, nServerNo, dtOccurTime, dtConfirm, dtClearTime, bConfirm, bClear, nActuator, nAlarmCondition," +
                " nAlarmConfirmType, nAlarmTemplate, nAreaID, nOperator, nStatus)" +
                " values(@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16, @p17, @p18, @p19, @p20, @p21, @p22)",
                (long)alarm.ID, alarm.Level, alarm.AlarmClass, alarm.Desc, deviceName, alarm.Operator, alarm.ConfirmDes, alarm.nDeviceID,
                alarm.AlarmSource, alarm.AlarmSourceClass, m_serverNO.Value, DbTime(alarm.OccurTime), DbTime(alarm.Confirm),
                DbTime(alarm.ClearTime), alarm.IsConfirmed() ? 1 : 0, alarm.IsCleared() ? 1 : 0, alarm.Actuator, alarm.AlarmCondition,
                alarm.AlarmConfirmType, alarm.AlarmTemplate, alarm.AreaID, alarm.OperatorID, alarm.Status);
        }

        /// <summary>
        /// 记一条操作日志(登录、添加、修改、删除): 操作员, 对象的类和ID, 描述
        /// </summary>
        private void LogOperation(ClientInfo client, UiNameObject nameObject, string action)
        {
            string description = nameObject == null ? action : action + " " + nameObject.FullName;
            Execute("insert into LOG(logTime, OPERATOR, ClassID, ObjectID, Description) values(@p0, @p1, @p2, @p3, @p4)",
                DbTime(DateTime.Now), client.OperatorId, nameObject == null ? (int)UiClassID.Operator : (int)nameObject.ObjectClassId,
                nameObject == null ? client.OperatorId : nameObject.Id, description);
        }

        /// <summary>
        /// 执行SQL查询(0x80001): 应答 0, 行数, -1, 列数, 每行(0, 每列(0, 类型, 字节数, 值))
        /// </summary>
        private void AnswerSql(ClientInfo client, UiMessageBag bag, string sql)
        {
            RefreshNameObjects();
            MemoryStream reply = new MemoryStream();
            MemoryStream rows = new MemoryStream();
            int rowCount = 0;
            using (SqliteCommand command = History.CreateCommand())
            {
                command.CommandText = ToSqlite(sql);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rowCount++;
                        rows.WriteObject(0);
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            WriteCell(rows, reader.IsDBNull(i) ? null : reader.GetValue(i), reader.GetDataTypeName(i));
                        }
                    }
                    reply.WriteObject(0);
                    reply.WriteObject(rowCount);
                    reply.WriteObject(-1);
                    reply.WriteObject(reader.FieldCount);
                }
            }
            reply.WriteObject(rows.ToArray());
            ReplyBody(client, bag, ResponseError.ErrorCode_OK, reply.ToArray());
        }

        private static void WriteCell(Stream stream, object value, string declaredType)
        {
            stream.WriteObject(0);
            if (value == null)
            {
                stream.WriteObject((int)VARENUM.VT_NULL);
                stream.WriteObject(0);
            }
            else if (value is long)
            {
                long number = (long)value;
                bool isInt = number >= int.MinValue && number <= int.MaxValue;
                stream.WriteObject((int)(isInt ? VARENUM.VT_I4 : VARENUM.VT_I8));
                stream.WriteObject(isInt ? 4 : 8);
                if (isInt)
                {
                    stream.WriteObject((int)number);
                }
                else
                {
                    stream.WriteObject(number);
                }
            }
            else if (value is double)
            {
                stream.WriteObject((int)VARENUM.VT_R8);
                stream.WriteObject(8);
                stream.WriteObject((double)value);
            }
            else if (value is byte[])
            {
                stream.WriteObject((int)(VARENUM.VT_ARRAY | VARENUM.VT_UI1));
                stream.WriteObject(((byte[])value).Length);
                stream.WriteObject((byte[])value);
            }
            else if (declaredType.ToUpperInvariant().Contains("DATE"))
            {
                stream.WriteObject((int)VARENUM.VT_DATE);
                stream.WriteObject(8);
                stream.WriteObject(DateTime.Parse((string)value, CultureInfo.InvariantCulture));
            }
            else
            {
                stream.WriteObject((int)VARENUM.VT_BSTR);
                stream.WriteObject(0);
                stream.WriteObject(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// NameObject表: 存储中的对象和操作员(登录用户, 操作员ID即登录时的ID)
        /// </summary>
        private void RefreshNameObjects()
        {
            using (SqliteTransaction transaction = History.BeginTransaction())
            {
                Execute("delete from NameObject");
                foreach (StoredObject stored in m_objects.Values)
                {
                    Execute("insert into NameObject(nID, nClassID, strFullName) values(@p0, @p1, @p2)", stored.NameObject.Id, (int)stored.NameObject.ObjectClassId, stored.NameObject.FullName);
                }
                List<string> users = new List<string>(m_users.Keys);
                for (int i = 0; i < users.Count; i++)
                {
                    Execute("insert into NameObject(nID, nClassID, strFullName) values(@p0, @p1, @p2)", i + 1, (int)UiClassID.Operator, users[i]);
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// 把查询中的SQL Server写法改成SQLite的: select top N -> limit N, Convert(float, x) -> cast(x as real),
        /// getdate() -> 当前时间, dbo. 前缀去掉, 按客户端区域格式写的时间文字改成库中的格式, like 中的 [%] [_] -> \% \_ escape '\'
        /// </summary>
        private static string ToSqlite(string sql)
        {
            string limit = null;
            // Only a leading "select top N" followed by whitespace is rewritten, and its limit is
            // put at the end of the whole statement; SQL Server also accepts TOP inside subqueries
            // and in the form "top (N)", and those reach SQLite here unchanged.
            Match top = Regex.Match(sql, @"^\s*select\s+top\s+(\d+)\s", RegexOptions.IgnoreCase);
            if (top.Success)
            {
                limit = top.Groups[1].Value;
                sql = "select " + sql.Substring(top.Length);
            }
            Match convert;
            while ((convert = Regex.Match(sql, @"convert\s*\(\s*float\s*,", RegexOptions.IgnoreCase)).Success)
            {
                int depth = 1;
                int end = convert.Index + convert.Length;
                for (; end < sql.Length && depth > 0; end++)
                {
                    depth += sql[end] == '(' ? 1 : sql[end] == ')' ? -1 : 0;
                }
                sql = sql.Substring(0, convert.Index) + "cast(" + sql.Substring(convert.Index + convert.Length, end - 1 - convert.Index - convert.Length) + " as real)" + sql.Substring(end);
            }
            // In SQL Server, getdate() gives the local time with fractions of a second; SQLite's
            // datetime('now', 'localtime') used here gives the local time as text in whole
            // seconds.
            sql = Regex.Replace(sql, @"getdate\s*\(\s*\)", "datetime('now', 'localtime')", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bdbo\.", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\blike\s*'((?:[^']|'')*)'", like => "like '" + Regex.Replace(like.Groups[1].Value.Replace("\\", "\\\\"), @"\[([%_])\]", @"\$1") + "' escape '\\'", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"'(\d[\d/.\-]*\d[ T]\d{1,2}:\d{2}(:\d{2})?(\s?[^'\s\d]{1,4})?)'", delegate(Match literal)
            {
                DateTime time;
                return DateTime.TryParse(literal.Groups[1].Value, out time) ? "'" + DbTime(time) + "'" : literal.Value;
            });
            return limit == null ? sql : sql.TrimEnd() + " limit " + limit;
        }

        /// <summary>
        /// 请求中的点: 点数, (设备ID, 点索引, 掩码); 找不到的点为null (0x2000F, 0x20013)
        /// </summary>
        private List<UiDevicePoint> ReadRequestedPoints(byte[] body)
        {
            int offset = 0;
            int count = body.ReadInt32(ref offset);
            List<UiDevicePoint> points = new List<UiDevicePoint>();
            for (int i = 0; i < count; i++)
            {
                int deviceID = body.ReadInt32(ref offset);
                int pointIndex = body.ReadInt32(ref offset);
                body.ReadInt32(ref offset);
                points.Add(FindPoint(deviceID, pointIndex));
            }
            return points;
        }

        /// <summary>
        /// 取点值的小数位数(0x20013): 应答每个点: 错误码, 小数位数(点的格式所写的位数, 模拟量默认2位, 其他点没有时为-1, 按原值显示)
        /// </summary>
        private void AnswerPointDegrees(ClientInfo client, UiMessageBag bag, byte[] body)
        {
            List<UiDevicePoint> points = ReadRequestedPoints(body);
            MemoryStream reply = new MemoryStream();
            reply.WriteObject(points.Count);
            foreach (UiDevicePoint found in points)
            {
                int degree;
                reply.WriteObject((int)(found == null ? ResponseError.ErrorCode_ObjectNotExist : ResponseError.ErrorCode_OK));
                if (found != null)
                {
                    reply.WriteObject(int.TryParse(found.Format, out degree) && degree >= 0 ? degree : found is UiAnalogPoint ? 2 : -1);
                }
            }
            ReplyBody(client, bag, ResponseError.ErrorCode_OK, reply.ToArray());
        }
    }
}
