using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using VCom.Windows.Common;
using WelneTro.GenerateConf;
using WelneTro.Services;
using Xunit;

namespace Tools.Tests
{
    /// <summary>
    /// 021: the device list in DevicePointConfig.xml and each device's point files, saved the way
    /// MainWindow.Save and Delete do it (configuration first, then the points).
    /// </summary>
    public class DevicePointConfigTests
    {
        // Conf_Manager joins the path by concatenation, Point_Manager by Path.Combine, as the code does.
        private static readonly string ConfigFile = UiServices.Path.AppPath + "Config\\DevicePoint\\DevicePointConfig.xml";

        private static string PointFile(string name)
        {
            return Path.Combine(UiServices.Path.AppPath, "Config", "DevicePoint", name);
        }

        private static bool Save(Conf conf)
        {
            string message = string.Empty;
            bool b = Conf_Manager.WriteConf(conf, ref message);
            Assert.True(b, message);
            conf.PreMode = conf.Mode;
            b = Point_Manager.WritePoints(conf.Points, conf.XMLFile, conf.XLSFile, ref message);
            Assert.True(b, message);
            return b;
        }

        private static Point NewPoint(int index, string name, int address, int count)
        {
            var point = new Point();
            point.Index = index;
            point.PointName = name;
            point.Address = address;
            point.Count = count;
            point.ReadCommand = 3;
            point.WriteSingleCommand = 6;
            point.WriteMultipleCommand = 16;
            point.Type = "Bool";
            point.ConversionType = DataConversionType.高位字节在前;
            point.PointType = (int)PointType.模拟量点;
            point.Direction = (int)Direction.输出;
            point.IsAutoUpload = true;
            point.IsSupportHide = false;
            point.MaxValue = 4000000000;
            point.MinValue = -20;
            point.Unit = "℃";
            point.Description = "温度";
            point.DisplayType = 2;
            point.Decimal = 1;
            point.Ratio = 0.1;
            return point;
        }

        [Fact]
        public void AddsCopiesAndDeletesADeviceWithItsPoints()
        {
            if (File.Exists(ConfigFile))
            {
                File.Delete(ConfigFile);
            }
            string message = string.Empty;

            // add: the Add dialog gives name and model; the file names follow the name
            var pump = new Conf { ConfName = "Pump", Mode = 5150, XMLFile = "Pump.xml", XLSFile = "Pump.xls", VersionPoint = 7, CanRestart = true, RestartAddress = 18 };
            pump.Points = new ObservableCollection<Point> { NewPoint(2, "T2", 40003, 1), NewPoint(1, "T1", 40001, 2) };
            Save(pump);

            // copy-add: the name gets "-副本", the model comes from the dialog, the points are cloned
            var copy = new Conf { ConfName = pump.ConfName + "-副本", Mode = 5151, VersionPoint = pump.VersionPoint, CanRestart = pump.CanRestart };
            copy.XMLFile = copy.ConfName + ".xml";
            copy.XLSFile = copy.ConfName + ".xls";
            copy.Points = new ObservableCollection<Point>(pump.Points.Select(p => NewPoint(p.Index, p.PointName, p.Address, p.Count)));
            Save(copy);

            var confs = Conf_Manager.GetConf(ref message);
            Assert.Equal("", message);
            Assert.Equal(new[] { 5150, 5151 }, confs.Select(c => c.Mode));
            Assert.Equal(new[] { "Pump", "Pump-副本" }, confs.Select(c => c.ConfName));
            Assert.Equal("Pump-副本.xml", confs[1].XMLFile);
            Assert.True(confs[1].CanRestart);
            Assert.Equal(7, confs[1].VersionPoint);

            // the copy's points read back from its own files, ordered by index
            var points = Point_Manager.GetPoints(confs[1].XMLFile, confs[1].XLSFile, ref message);
            Assert.Equal("", message);
            Assert.Equal(new[] { 1, 2 }, points.Select(p => p.Index));
            var t1 = points[0];
            Assert.Equal(("T1", 40001, 2, 3, 6, 16), (t1.PointName, t1.Address, t1.Count, t1.ReadCommand, t1.WriteSingleCommand, t1.WriteMultipleCommand));
            Assert.Equal(DataConversionType.高位字节在前, t1.ConversionType);
            Assert.Equal((int)PointType.模拟量点, t1.PointType);
            Assert.Equal((int)Direction.输出, t1.Direction);
            Assert.Equal((true, false, 4000000000u, -20), (t1.IsAutoUpload, t1.IsSupportHide, t1.MaxValue, t1.MinValue));
            Assert.Equal(("℃", "温度", 2, 1, 0.1, "Bool"), (t1.Unit, t1.Description, t1.DisplayType, t1.Decimal, t1.Ratio, t1.Type));
            Assert.True(File.Exists(PointFile("Pump-副本.xls")));

            // delete the copy: its entry and both of its files go, the original stays
            Assert.True(Conf_Manager.DeleteConf(confs[1], ref message), message);
            Assert.True(Point_Manager.DeletePoints(confs[1].XMLFile, confs[1].XLSFile, ref message), message);
            confs = Conf_Manager.GetConf(ref message);
            Assert.Equal(new[] { "Pump" }, confs.Select(c => c.ConfName));
            Assert.False(File.Exists(PointFile("Pump-副本.xml")));
            Assert.False(File.Exists(PointFile("Pump-副本.xls")));
            Assert.Equal(2, Point_Manager.GetPoints("Pump.xml", "Pump.xls", ref message).Count);

            // renaming on save: the same entry (found by its loaded model) takes the new name and
            // files, the old point files are removed
            var renamed = confs[0];
            renamed.Points = Point_Manager.GetPoints(renamed.XMLFile, renamed.XLSFile, ref message);
            renamed.ConfName = "Pump2";
            renamed.Mode = 5152;
            renamed.XMLFile = "Pump2.xml";
            renamed.XLSFile = "Pump2.xls";
            Save(renamed);
            confs = Conf_Manager.GetConf(ref message);
            Assert.Equal(new[] { (5152, "Pump2") }, confs.Select(c => (c.Mode, c.ConfName)));
            Assert.False(File.Exists(PointFile("Pump.xml")));
            Assert.Equal(2, Point_Manager.GetPoints("Pump2.xml", "Pump2.xls", ref message).Count);
        }

        [Fact]
        public void StatisticsMergeRegisterRangesPerCommand()
        {
            // as StaticCMD: each point records its range under its read and write commands
            var temp = new Dictionary<int, List<KeyValuePair<int, int>>>();
            StatisticsInfo.AddCmd(temp, 3, 40018, 1);      // restart register
            StatisticsInfo.AddCmd(temp, 3, 40001, 2);      // 40001-40002
            StatisticsInfo.AddCmd(temp, 3, 40003, 1);      // joins 40001-40002
            StatisticsInfo.AddCmd(temp, 3, 40002, 1);      // inside 40001-40002
            StatisticsInfo.AddCmd(temp, 3, 40010, 1);
            StatisticsInfo.AddCmd(temp, 3, 40010, 4);      // same start, longer: keeps 40010-40013
            StatisticsInfo.AddCmd(temp, 6, 40015, 1);
            StatisticsInfo.AddCmd(temp, 6, 40016, 1);
            StatisticsInfo.AddCmd(temp, 0, 40016, 1);      // no command: not counted

            foreach (var keys in temp.OrderBy(k => k.Key))
            {
                keys.Value.Sort(new KeyValueComarer());
                StatisticsInfo.UnionAdd(keys.Value);
            }

            Assert.Equal(new[] { 3, 6 }, temp.Keys.OrderBy(k => k));
            Assert.Equal(new[] { KV(40001, 40003), KV(40010, 40013), KV(40018, 40018) }, temp[3]);
            Assert.Equal(new[] { KV(40015, 40016) }, temp[6]);
        }

        private static KeyValuePair<int, int> KV(int begin, int end)
        {
            return new KeyValuePair<int, int>(begin, end);
        }
    }
}
