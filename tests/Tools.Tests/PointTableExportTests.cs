/*
 * Saves two points through Point_Manager as an .xml/.xls pair, reads the .xls back with
 * LoadGeneralPointData, then checks each field under the importer's names. Index becomes
 * PointIndex, PointType becomes PointClassId and DeviceType becomes DeviceClassId. Description
 * becomes DynamicPointOrValuePoint, DisplayType becomes DevicePointDisplayFormat and Decimal
 * becomes Accuracy.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using SyvoRo.WorkStation.DeviceManager;
using WelneTro.GenerateConf;
using WelneTro.Services;
using Xunit;

namespace Tools.Tests
{
    /// <summary>
    /// 021 saves a device's point table (.xls); 012 imports it when a device of that model is added
    /// (DeviceManagerTabWindow, ModbusDeviceManagerDialog: LoadGeneralPointData.GetExcelPointData).
    /// </summary>
    public class PointTableExportTests
    {
        [Fact]
        public void PointTableSavedByTheEditorImportsAsTheSamePoints()
        {
            // The first point carries a two-state description and a display type, and the second a
            // unit and one decimal, so each set of optional columns is used once.
            var points = new ObservableCollection<Point>
            {
                new Point { Index = 1, PointName = "门磁", PointType = 20, Direction = 1, DeviceType = 300, Description = "关|开", DisplayType = 1 },
                new Point { Index = 2, PointName = "温度", PointType = 21, Direction = 2, DeviceType = 300, Unit = "℃", Decimal = 1 },
            };
            string message = string.Empty;
            // The writer's message becomes the assertion text, so a failed save shows its reason.
            Assert.True(Point_Manager.WritePoints(points, "ExportPump.xml", "ExportPump.xls", ref message), message);
            string file = Path.Combine(UiServices.Path.AppPath, "Config", "DevicePoint", "ExportPump.xls");

            string error;
            var imported = new LoadGeneralPointData().GetExcelPointData(file, out error);
            // The files are deleted before the asserts, so a failed comparison still leaves no
            // ExportPump files in the config folder.
            Point_Manager.DeletePoints("ExportPump.xml", "ExportPump.xls", ref message);

            Assert.Equal(string.Empty, error);
            Assert.Equal(new[] { (1, "门磁", 20, 300), (2, "温度", 21, 300) },
                imported.Select(p => (p.PointIndex, p.PointName, p.PointClassId, p.DeviceClassId)));
            Assert.Equal(("关|开", 1, "℃", 1), (imported[0].DynamicPointOrValuePoint, imported[0].DevicePointDisplayFormat, imported[1].Unit, imported[1].Accuracy));
        }
    }
}
