/*
 * Converts device point rows between Excel workbooks and GeneralDevicePoint collections.
 * GetExcelPointData imports a sheet into a DataTable through ExcelHepler.Import. If the first
 * row's five cells are all known header names, it maps columns by those names; otherwise it reads
 * fixed column positions 0 to 20. Both parsers stop at the first row whose first cell is empty,
 * and the Get*FiledValue helpers turn blanks and unparsable numbers into 0 or empty strings.
 * GetExcelPointData_Old reads the same fixed layout directly over a Jet OLE DB connection, and
 * WriteUiPointData inserts points into the first table of a workbook through the same provider,
 * creating the file when it is absent.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.OleDb;
using System.IO;
using System.Collections.Generic;
using VCom.Windows.Helper;
using System.Data;
using WelneTro;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// Holds no fields, so every method works only on its arguments and one instance can serve any
    /// number of imports and exports.
    /// </summary>
    public class LoadGeneralPointData
    {
        public ObservableCollection<GeneralDevicePoint> GetExcelPointData_Old(string FilePath, out string strError)
        {
            // strError stays empty on every path except an exception, so a null result with an
            // empty strError means the workbook had no sheet.
            strError = string.Empty;
            ObservableCollection<GeneralDevicePoint> devicePointCollection = new ObservableCollection<GeneralDevicePoint>();
            try
            {
                // HDR=No makes Jet return the first row as data rather than column names, and
                // IMEX=1 asks it to read mixed-type columns as text, which is why every cell goes
                // through Convert below.
                string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + FilePath + ";Extended Properties='Excel 8.0;HDR=No;IMEX=1'";
                OleDbConnection conn = new OleDbConnection(connectionString);
                conn.Open(); // 打开数据库连接

                // 读取Excel工作表架构
                DataTable worksheets = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);

                string query = "";
                if (worksheets == null || worksheets.Rows.Count == 0)
                {
                    return null;
                }

                // The first table the schema lists is used, limited to columns A to U, which are
                // the 21 fields read as indexes 0 to 20; for a table named Sheet1$ the query reads
                // [Sheet1$A:U].
                query = "SELECT * FROM [" + worksheets.Rows[0]["Table_Name"] + "A:U]"; // "A:U"代表从A扫描到U列
                OleDbCommand cmd = new OleDbCommand(query, conn); // 创建命令对象
                OleDbDataReader reader = cmd.ExecuteReader(); // 执行SQL查询，并读取数据到OleDbDataReader中
                GeneralDevicePoint dp;
                while (reader.Read()) // 通过指针读取数据
                {
                    dp = new GeneralDevicePoint();
                    // Reading stops at the first row whose column 0 is empty, and the points
                    // collected so far are returned; for example, filled rows 1 to 3 and a blank
                    // row 4 give three points even if row 5 has data.
                    if (reader[0] == DBNull.Value)
                    {
                        TestHelper.OutputMsg("从Excel导入设备点第一列为空，数量:" + devicePointCollection.Count, true);
                        return devicePointCollection;
                    }
                    // Convert.ToInt32 throws on text such as a word in a numeric column, and the
                    // catch below then discards the whole import and returns null.
                    dp.DeviceClassId = Convert.ToInt32(reader[0] != DBNull.Value ? reader[0] : 0);
                    dp.PointIndex = Convert.ToInt32(reader[1] != DBNull.Value ? reader[1] : 0);
                    dp.PointClassId = Convert.ToInt32(reader[2] != DBNull.Value ? reader[2] : 0);
                    dp.PointName = reader[3].ToString();
                    dp.PointInputOutPut = Convert.ToInt32(reader[4] != DBNull.Value ? reader[4] : 0);
                    dp.OpenAndClose0Value = Convert.ToInt32(reader[5] != DBNull.Value ? reader[5] : 0);
                    dp.OpenAndClose1Value = Convert.ToInt32(reader[6] != DBNull.Value ? reader[6] : 0);
                    dp.OpenAndClosePulseLength = Convert.ToInt32(reader[7] != DBNull.Value ? reader[7] : 0);
                    dp.Unit = reader[8].ToString();
                    dp.Formula = reader[9].ToString();
                    dp.DynamicPointOrValuePoint = reader[10].ToString();
                    // Columns 11 to 20 are read only when the reader reports that many fields;
                    // otherwise those properties keep whatever value a new GeneralDevicePoint
                    // starts with.
                    if (reader.FieldCount > 11)
                    {
                        dp.SaveTime = Convert.ToInt32(reader[11] != DBNull.Value ? reader[11] : 0);
                    }
                    if (reader.FieldCount > 12)
                    {
                        dp.Accuracy = Convert.ToInt32(reader[12] != DBNull.Value ? reader[12] : 0);
                    }
                    if (reader.FieldCount > 13)
                    {
                        dp.IsDisplay = Convert.ToInt32(reader[13] != DBNull.Value ? reader[13] : 0);
                    }
                    if (reader.FieldCount > 14)
                    {
                        dp.IsSave = Convert.ToInt32(reader[14] != DBNull.Value ? reader[14] : 0);
                    }
                    if (reader.FieldCount > 15)
                    {
                        dp.IsPointSave = Convert.ToInt32(reader[15] != DBNull.Value ? reader[15] : 0);
                    }
                    if (reader.FieldCount > 16)
                    {
                        dp.PointSaveTime = Convert.ToInt32(reader[16] != DBNull.Value ? reader[16] : 0);
                    }
                    if (reader.FieldCount > 17)
                    {
                        dp.SaveThreshold = reader[17].ToString();
                    }
                    if (reader.FieldCount > 18)
                    {
                        dp.Isless = Convert.ToInt32(reader[18] != DBNull.Value ? reader[18] : 0);
                    }
                    if (reader.FieldCount > 19)
                    {
                        dp.SavePointExpression = reader[19].ToString();
                    }
                    if (reader.FieldCount > 20)
                    {
                        dp.DevicePointDisplayFormat = Convert.ToInt32(reader[20] != DBNull.Value ? reader[20] : 0);
                    }
                    devicePointCollection.Add(dp);
                }
                return devicePointCollection;

            }
            catch (Exception e)
            {
                // Any failure, whether in opening the file, running the query or converting a
                // cell, returns null with the exception message.
                strError = e.Message;
                return null;
            }
        }

        /// <summary>
        /// 如果Excel第一行没有定义文件头，可以通过这个方法解读设备点
        /// </summary>
        /// <param name="FilePath"></param>
        /// <param name="strError"></param>
        /// <returns></returns>
        public ObservableCollection<GeneralDevicePoint> GetExcelPointData(string FilePath, out string strError)
        {
            // strError is set only when an exception is caught; an empty or missing table returns
            // null with strError left empty.
            strError = string.Empty;
            try
            {
                DataTable devicePointDataTable = ExcelHepler.Import(FilePath);
                if (devicePointDataTable != null && devicePointDataTable.Rows.Count > 0)
                {
                    // These five names are the only header texts that make the first row count as
                    // a header; their column order in the sheet may vary.
                    List<string> devicePropertiesList = new List<string>() { "点名称", "点索引", "点类型", "单位", "点值描述" };

                    // All five of the first cells must be non-empty and appear in the list; for
                    // example, a first row of 点索引, 点名称, 单位, 点类型, 点值描述 passes and is parsed by
                    // name.
                    if (devicePointDataTable.Rows[0][0] != DBNull.Value && devicePropertiesList.Contains(devicePointDataTable.Rows[0][0].ToString()) &&
                        devicePointDataTable.Rows[0][1] != DBNull.Value && devicePropertiesList.Contains(devicePointDataTable.Rows[0][1].ToString()) &&
                        devicePointDataTable.Rows[0][2] != DBNull.Value && devicePropertiesList.Contains(devicePointDataTable.Rows[0][2].ToString()) &&
                        devicePointDataTable.Rows[0][3] != DBNull.Value && devicePropertiesList.Contains(devicePointDataTable.Rows[0][3].ToString()) &&
                        devicePointDataTable.Rows[0][4] != DBNull.Value && devicePropertiesList.Contains(devicePointDataTable.Rows[0][4].ToString()))
                    {                        
                        // If the first row repeats a name, for example 点名称 twice, it still passes
                        // the check, but the header parser then throws on the duplicate key or a
                        // missing name, and the catch below returns null.
                        return GetGeneralDevicePointWithHeader(devicePointDataTable);
                    }
                    else
                    {
                        // Without a header, row 0 is treated as the first data row and columns are
                        // read by fixed position.
                        return GetGeneralDevicePoint(devicePointDataTable);
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                strError = e.Message;
                // The failure is both returned through strError and logged, so callers that ignore
                // strError still leave a trace.
                TestHelper.OutputMsg("导入设备点出错，原因：" + e.Message, true);
                return null;
            }
        }

        /// <summary>
        /// 解读带表头的Excel
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private ObservableCollection<GeneralDevicePoint> GetGeneralDevicePointWithHeader(DataTable dt)
        {
            // Returns the points parsed before the first blank first cell; for rows with at least
            // one point, only the five header columns are read.
            ObservableCollection<GeneralDevicePoint> devicePointList = new ObservableCollection<GeneralDevicePoint>();

            // Maps each header text to its column index, so later lookups by name find the right
            // column whatever order the sheet uses.
            Dictionary<string, int> headerDictionary = new Dictionary<string, int>();
            headerDictionary.Add(dt.Rows[0][0].ToString(),0);
            headerDictionary.Add(dt.Rows[0][1].ToString(), 1);
            headerDictionary.Add(dt.Rows[0][2].ToString(), 2);
            headerDictionary.Add(dt.Rows[0][3].ToString(), 3);
            headerDictionary.Add(dt.Rows[0][4].ToString(), 4);

            // Starts at row 1 because row 0 holds the headers.
            for (int i = 1; i < dt.Rows.Count; i++)
            {
                GeneralDevicePoint dp = new GeneralDevicePoint();
                // The stop test looks at column 0, which here is whichever header the sheet put
                // first, not necessarily the point name.
                if (dt.Rows[i][0] == DBNull.Value || dt.Rows[i][0] == null || string.IsNullOrEmpty(dt.Rows[i][0].ToString()))
                {
                    return devicePointList;
                }
                // Fields that a header sheet cannot carry are set to 0 or empty; SaveTime and the
                // later save-related fields are not set at all.
                dp.DeviceClassId = 0;
                dp.PointInputOutPut = 0;

                dp.PointName = dt.Rows[i][headerDictionary["点名称"]] != DBNull.Value ? dt.Rows[i][headerDictionary["点名称"]].ToString() : string.Empty;
                dp.PointIndex = GetIntFiledValue(dt.Rows[i][headerDictionary["点索引"]]);
                dp.PointClassId = GetIntFiledValue(dt.Rows[i][headerDictionary["点类型"]]);
                dp.Unit = GetStringFiledValue(dt.Rows[i][headerDictionary["单位"]]);
                dp.OpenAndClose0Value = 0;
                dp.OpenAndClose1Value = 0;
                dp.OpenAndClosePulseLength = 0;
                dp.Formula = string.Empty;
                dp.DynamicPointOrValuePoint = GetStringFiledValue(dt.Rows[i][headerDictionary["点值描述"]]);
                devicePointList.Add(dp);
            }
            return devicePointList;
        }

        /// <summary>
        /// 解读没有表头的Excel
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private ObservableCollection<GeneralDevicePoint> GetGeneralDevicePoint(DataTable dt)
        {
            // Assumes the fixed 21-column layout; columns 0 to 10 are read unconditionally, so a
            // table with fewer than 11 columns throws here, and GetExcelPointData returns null.
            ObservableCollection<GeneralDevicePoint> devicePointList = new ObservableCollection<GeneralDevicePoint>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                GeneralDevicePoint dp = new GeneralDevicePoint();
                // Same stop rule as the other parsers: the first row with an empty column 0 ends
                // the import, and later rows are ignored.
                if (dt.Rows[i][0] == DBNull.Value || dt.Rows[i][0] == null || string.IsNullOrEmpty(dt.Rows[i][0].ToString()))
                {
                    return devicePointList;
                }
                dp.DeviceClassId = GetIntFiledValue(dt.Rows[i][0]);
                dp.PointIndex = GetIntFiledValue(dt.Rows[i][1]);
                dp.PointClassId = GetIntFiledValue(dt.Rows[i][2]);
                dp.PointName = GetStringFiledValue(dt.Rows[i][3]);
                dp.PointInputOutPut = GetIntFiledValue(dt.Rows[i][4]);
                dp.OpenAndClose0Value = GetIntFiledValue(dt.Rows[i][5]);
                dp.OpenAndClose1Value = GetIntFiledValue(dt.Rows[i][6]);
                dp.OpenAndClosePulseLength = GetIntFiledValue(dt.Rows[i][7]);
                dp.Unit = GetStringFiledValue(dt.Rows[i][8]);
                dp.Formula = GetStringFiledValue(dt.Rows[i][9]);
                dp.DynamicPointOrValuePoint = GetStringFiledValue(dt.Rows[i][10]);
                // Columns 11 to 20 are optional and checked against the table's column count, so
                // shorter sheets still load with those properties left at their initial values.
                if (dt.Columns.Count > 11)
                {
                    dp.SaveTime = GetIntFiledValue(dt.Rows[i][11]);
                }
                if (dt.Columns.Count > 12)
                {
                    dp.Accuracy = GetIntFiledValue(dt.Rows[i][12]);
                }
                if (dt.Columns.Count > 13)
                {
                    dp.IsDisplay = GetIntFiledValue(dt.Rows[i][13]);
                }
                if (dt.Columns.Count > 14)
                {
                    dp.IsSave = GetIntFiledValue(dt.Rows[i][14]);
                }
                if (dt.Columns.Count > 15)
                {
                    dp.IsPointSave = GetIntFiledValue(dt.Rows[i][15]);
                }
                if (dt.Columns.Count > 16)
                {
                    dp.PointSaveTime = GetIntFiledValue(dt.Rows[i][16]);
                }
                if (dt.Columns.Count > 17)
                {
                    dp.SaveThreshold = GetStringFiledValue(dt.Rows[i][17]);
                }
                if (dt.Columns.Count > 18)
                {
                    dp.Isless = GetIntFiledValue(dt.Rows[i][18]);
                }
                if (dt.Columns.Count > 19)
                {
                    dp.SavePointExpression = GetStringFiledValue(dt.Rows[i][19]);
                }
                if (dt.Columns.Count > 20)
                {
                    dp.DevicePointDisplayFormat = GetIntFiledValue(dt.Rows[i][20]);
                }
                devicePointList.Add(dp);
            }
            return devicePointList;
        }

        /// <summary>
        /// Returns an empty string for DBNull or null, and the cell's ToString text otherwise.
        /// </summary>
        private string GetStringFiledValue(object obj)
        {
            string objvalue = "";
            if (obj != DBNull.Value && obj != null)
            {
                objvalue = obj.ToString();
            }
            return objvalue;
        }

        /// <summary>
        /// Goes through the cell's text, so a numeric cell 3.0 becomes "3" and then 3; empty text
        /// stays 0, and text such as "12.5" or "abc" throws inside Convert, which the empty catch
        /// swallows, giving 0.
        /// </summary>
        private int GetIntFiledValue(object obj)
        {
            int objvalue = 0;
            if (obj != DBNull.Value && obj != null)
            {
                try
                {
                    if (!string.IsNullOrEmpty(obj.ToString()))
                    {
                        objvalue = Convert.ToInt32(obj.ToString());
                    }
                }
                catch { }
            }
            return objvalue;
        }

        /// <summary>
        /// Convert.ToBoolean on a string accepts only true or false in any letter case; text such
        /// as "1" throws and is swallowed, leaving false.
        /// </summary>
        private bool GetBoolFiledValue(object obj)
        {
            bool value = false;
            if (obj != DBNull.Value && obj != null)
            {
                try
                {
                    if (!string.IsNullOrEmpty(obj.ToString()))
                    {
                        value = Convert.ToBoolean(obj.ToString());
                    }
                }
                catch { }
            }
            return value;
        }

        /// <summary>
        /// 写入到文件
        /// </summary>
        /// <param name="deviceDataPoint"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool WriteUiPointData(ObservableCollection<GeneralDevicePoint> deviceDataPoint, string filePath)
        {
            // Returns true only when every insert ran; any exception, including a failed insert,
            // ends the method with false and no message.
            try
            {
                // Stays null when the file already exists, so a sheet is created only for a new
                // workbook.
                string createQuery = null;
                //打开或生成Excel文件
                if (!File.Exists(filePath))
                {
                    // Jet creates the workbook when this table is created on the open connection
                    // below. The sheet gets the 14 written columns, their names in the first row.
                    createQuery = "CREATE TABLE [Sheet1] ([DeviceClassId] INT,[PointIndex] INT,[PointClassId] INT,[PointName] MEMO,[PointInputOutPut] INT,[OpenAndClose0Value] INT,[OpenAndClose1Value] INT,[OpenAndClosePulseLength] INT,[Unit] MEMO,[Formula] MEMO,[DynamicPointOrValuePoint] MEMO,[SaveTime] INT,[Accuracy] INT,[IsDisplay] INT)";
                }
                else
                {
                    // Clears the read-only attribute of an existing workbook so the inserts below
                    // can write to it.
                    FileInfo fileInfo = new FileInfo(filePath);
                    fileInfo.IsReadOnly = false;
                }
                //链接模式为读写模式，属性设置Excel8.0的版本格式
                string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + filePath + ";Extended Properties='Excel 8.0';Persist Security Info=False ";

                OleDbConnection conn = new OleDbConnection(connectionString);
                conn.Open(); // 打开数据库连接
                // The table is created on the open connection before the schema is read, so a new
                // workbook lists it as its first table.
                if (createQuery != null)
                {
                    new OleDbCommand(createQuery, conn).ExecuteNonQuery();
                }

                // 读取Excel工作表架构              
                DataTable worksheets = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
                // Every command is built before any is run, so an exception while building inserts
                // no rows at all.
                List<OleDbCommand> commandList = new List<OleDbCommand>();
                // With no table to insert into, nothing is written and false is returned.
                if (worksheets == null || worksheets.Rows.Count == 0)
                {
                    return false;
                }
                // There are 14 placeholders, bound by position in the order the parameters are
                // added below, as the readers' columns 0-13. The later save fields are not written.
                string iQuery = "INSERT INTO [" + worksheets.Rows[0]["Table_Name"] + "]VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?)";
                // Each point gets its own command with parameters added in column order; a null
                // PointName, Unit, Formula or DynamicPointOrValuePoint is written as an empty
                // string.
                foreach (GeneralDevicePoint dp in deviceDataPoint)
                {
                    OleDbCommand cmd = new OleDbCommand(iQuery, conn); // 创建命令对象
                    //设备类型
                    cmd.Parameters.AddWithValue("?", dp.DeviceClassId);
                    //点索引
                    cmd.Parameters.AddWithValue("?", dp.PointIndex);
                    //点类型
                    cmd.Parameters.AddWithValue("?", dp.PointClassId);
                    //点名称
                    cmd.Parameters.AddWithValue("?", dp.PointName ?? string.Empty);
                    //点输入输出
                    cmd.Parameters.AddWithValue("?", dp.PointInputOutPut);
                    //开出0对应值
                    cmd.Parameters.AddWithValue("?", dp.OpenAndClose0Value);
                    //开出1对应值
                    cmd.Parameters.AddWithValue("?", dp.OpenAndClose1Value);
                    //开出脉冲宽度
                    cmd.Parameters.AddWithValue("?", dp.OpenAndClosePulseLength);
                    //单位
                    cmd.Parameters.AddWithValue("?", dp.Unit ?? string.Empty);

                    //内存公式
                    cmd.Parameters.AddWithValue("?", dp.Formula ?? string.Empty);
                    //动态点或值域点
                    cmd.Parameters.AddWithValue("?", dp.DynamicPointOrValuePoint ?? string.Empty);
                    //保存时间
                    cmd.Parameters.AddWithValue("?", dp.SaveTime);
                    //小数位数
                    cmd.Parameters.AddWithValue("?", dp.Accuracy);
                    //是否显示
                    cmd.Parameters.AddWithValue("?", Convert.ToInt32(dp.IsDisplay));

                    commandList.Add(cmd);
                }

                foreach (OleDbCommand cmd in commandList)
                {
                    // Rows are inserted one by one; if one insert throws, the rows before it stay
                    // in the workbook while the method still returns false.
                    cmd.ExecuteNonQuery(); // 执行SQL查询
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
