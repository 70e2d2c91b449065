// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// ExcelHepler, .xls import into a DataTable and DataSet export to .xls (over NPOI).
using System;
using System.Data;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace VCom.Windows.Helper
{
    public static class ExcelHepler
    {
        /// <summary>
        /// The first sheet as a table: every sheet row is a data row (cells as text), in columns
        /// Column1..n as wide as the widest row. Null when the file can't be read.
        /// </summary>
        public static DataTable Import(string fileName)
        {
            try
            {
                IWorkbook workbook;
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    workbook = fileName.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase) ? (IWorkbook)new XSSFWorkbook(fs) : new HSSFWorkbook(fs);
                }
                ISheet sheet = workbook.GetSheetAt(0);
                DataTable table = new DataTable(sheet.SheetName);
                int columnCount = 0;
                for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
                {
                    IRow row = sheet.GetRow(r);
                    if (row != null)
                    {
                        columnCount = Math.Max(columnCount, (int)row.LastCellNum);
                    }
                }
                for (int i = 0; i < columnCount; i++)
                {
                    table.Columns.Add("Column" + (i + 1));
                }
                DataFormatter formatter = new DataFormatter();
                for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
                {
                    IRow row = sheet.GetRow(r);
                    if (row == null)
                    {
                        continue;
                    }
                    DataRow dataRow = table.NewRow();
                    for (int i = 0; i < columnCount; i++)
                    {
                        ICell cell = row.GetCell(i);
                        dataRow[i] = cell == null ? "" : formatter.FormatCellValue(cell);
                    }
                    table.Rows.Add(dataRow);
                }
                return table;
            }
            catch (IOException)
            {
                return null;
            }
        }

        /// <summary>Each table as a sheet, one sheet row a data row with no header row (as Import and the
        /// point-table readers take it). False when it can't be written.</summary>
        public static bool Export(DataSet dataSet, string fileName)
        {
            if (dataSet == null)
            {
                return false;
            }
            try
            {
                IWorkbook workbook = fileName.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase) ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
                foreach (DataTable table in dataSet.Tables)
                {
                    ISheet sheet = workbook.CreateSheet(string.IsNullOrEmpty(table.TableName) ? "Sheet" + (workbook.NumberOfSheets + 1) : table.TableName);
                    for (int r = 0; r < table.Rows.Count; r++)
                    {
                        IRow row = sheet.CreateRow(r);
                        for (int i = 0; i < table.Columns.Count; i++)
                        {
                            object value = table.Rows[r][i];
                            row.CreateCell(i).SetCellValue(value == null || value == DBNull.Value ? "" : value.ToString());
                        }
                    }
                }
                if (workbook.NumberOfSheets == 0)
                {
                    workbook.CreateSheet("Sheet1");
                }
                string folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
                Directory.CreateDirectory(folder);
                using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    workbook.Write(fs);
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
