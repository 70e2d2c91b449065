/*
 * Checks LoadGeneralPointData.GetExcelPointData on .xls sheets that are written at run time with
 * NPOI. It covers a sheet read by fixed column positions, a sheet whose first row names its
 * columns, and a row too short for the fixed layout. WriteSheet writes every cell as text to a
 * temp file, and Load reads the file back and then deletes it, even if the read throws.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using SyvoRo.WorkStation.DeviceManager;
using Xunit;

namespace DeviceManager.Tests
{
    /// <summary>
    /// The .xls point import of the device manager (GeneralLoadPointControl's import reads files
    /// through LoadGeneralPointData.GetExcelPointData).
    /// </summary>
    public class LoadGeneralPointDataTests
    {
        /// <summary>
        /// Each inner array is one row and may have any length; every value is written as a string
        /// cell, so the loader has to parse numbers from text.
        /// </summary>
        static string WriteSheet(params string[][] rows)
        {
            HSSFWorkbook workbook = new HSSFWorkbook();
            ISheet sheet = workbook.CreateSheet("Sheet1");
            for (int r = 0; r < rows.Length; r++)
            {
                IRow row = sheet.CreateRow(r);
                for (int c = 0; c < rows[r].Length; c++)
                {
                    row.CreateCell(c).SetCellValue(rows[r][c]);
                }
            }
            // A GUID name gives each call its own file in the temp folder.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xls");
            // The stream is closed before the path is returned, so the loader can open the file.
            using (FileStream fs = new FileStream(file, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(fs);
            }
            return file;
        }

        static ObservableCollection<GeneralDevicePoint> Load(string file, out string error)
        {
            try
            {
                // The error text from the loader is passed straight through to the caller.
                return new LoadGeneralPointData().GetExcelPointData(file, out error);
            }
            finally
            {
                // Deletes the temp file whether the import succeeds or throws.
                File.Delete(file);
            }
        }

        [Fact]
        public void SheetWithoutHeaderGivesOnePointPerRowUpToTheFirstEmptyRow()
        {
            // The columns map by position: 0 device class, 1 point index, 2 point class, 3 name, 4
            // input/output, 6 value for 1, 7 pulse length, 8 unit, 9 formula, 10 value texts, 11
            // save time, 12 accuracy, 13 display, 16 point save time, 17 save threshold, 18
            // Isless, 19 save expression and 20 display format. The third row has no device class
            // or name, so it counts as empty; the fourth row after it is never read, which gives
            // two points.
            string file = WriteSheet(
                new[] { "300", "1", "20", "门磁", "1", "0", "1", "5", "", "", "关|开", "60", "2", "1", "1", "0", "30", "0.5", "1", "", "1" },
                new[] { "300", "2", "21", "温度", "2", "0", "0", "0", "℃", "(^,1)*10", "", "0", "1", "0", "0", "1", "10", "1.5", "0", "x", "0" },
                new[] { "", "3", "20", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" },
                new[] { "300", "4", "20", "不读", "1", "0", "0", "0", "", "", "", "", "", "", "", "", "", "", "", "", "" });

            string error;
            ObservableCollection<GeneralDevicePoint> points = Load(file, out error);

            // On success the error is an empty string, not null.
            Assert.Equal(string.Empty, error);
            Assert.Equal(2, points.Count);
            GeneralDevicePoint first = points[0];
            Assert.Equal(300, first.DeviceClassId);
            Assert.Equal(1, first.PointIndex);
            Assert.Equal(20, first.PointClassId);
            Assert.Equal("门磁", first.PointName);
            Assert.Equal(1, first.PointInputOutPut);
            Assert.Equal(1, first.OpenAndClose1Value);
            Assert.Equal(5, first.OpenAndClosePulseLength);
            Assert.Equal("关|开", first.DynamicPointOrValuePoint);
            Assert.Equal(60, first.SaveTime);
            Assert.Equal(2, first.Accuracy);
            Assert.Equal(1, first.IsDisplay);
            Assert.Equal(30, first.PointSaveTime);
            Assert.Equal(1, first.Isless);
            Assert.Equal(1, first.DevicePointDisplayFormat);
            GeneralDevicePoint second = points[1];
            Assert.Equal("温度", second.PointName);
            Assert.Equal("℃", second.Unit);
            Assert.Equal("(^,1)*10", second.Formula);
            Assert.Equal("x", second.SavePointExpression);
        }

        [Fact]
        public void SaveThresholdOfARowIsKeptAndAnEmptyOneStaysUnset()
        {
            // GeneralLoadPointControl parses a set threshold (float for analog, int for numeric
            // points) and skips an unset one; a table saved by 021 leaves it empty.
            string file = WriteSheet(
                new[] { "300", "1", "21", "温度", "2", "0", "0", "0", "℃", "(^,1)*10", "", "0", "1", "1", "0", "0", "0", "0.5", "0", "", "0" },
                new[] { "300", "2", "22", "状态", "2", "0", "0", "0", "", "", "0,关;1,开", "0", "0", "1", "0", "0", "0", "", "0", "", "0" });

            string error;
            // The threshold is kept as text: "0.5" stays "0.5", and an empty cell gives null
            // rather than an empty string.
            Assert.Equal(new[] { "0.5", null }, Load(file, out error).Select(p => p.SaveThreshold));
        }

        [Fact]
        public void SheetWithHeaderMapsColumnsByName()
        {
            // The first row names the columns, so columns can come in any order and only a subset
            // of them; a column that is absent falls back to a default, as the DeviceClassId of 0
            // and the empty Formula show below.
            string file = WriteSheet(
                new[] { "点索引", "点名称", "单位", "点类型", "点值描述" },
                new[] { "7", "湿度", "%", "22", "0=干|1=湿" },
                new[] { "8", "状态", "", "20", "" });

            string error;
            ObservableCollection<GeneralDevicePoint> points = Load(file, out error);

            Assert.Equal(2, points.Count);
            Assert.Equal(7, points[0].PointIndex);
            Assert.Equal("湿度", points[0].PointName);
            Assert.Equal("%", points[0].Unit);
            Assert.Equal(22, points[0].PointClassId);
            Assert.Equal("0=干|1=湿", points[0].DynamicPointOrValuePoint);
            Assert.Equal(0, points[0].DeviceClassId);
            Assert.Equal(string.Empty, points[0].Formula);
            Assert.Equal(8, points[1].PointIndex);
        }

        [Fact]
        public void RowTooShortForTheLayoutIsReportedAndNothingIsImported()
        {
            // Without a header a row needs the 11 fixed columns (device class ... value texts).
            string file = WriteSheet(new[] { "300", "1", "20", "门磁", "1", "0" });

            string error;
            ObservableCollection<GeneralDevicePoint> points = Load(file, out error);

            // A short row fails the whole import: the result is null rather than the rows that did
            // parse, and the error carries a message.
            Assert.Null(points);
            Assert.False(string.IsNullOrEmpty(error));
        }
    }
}
