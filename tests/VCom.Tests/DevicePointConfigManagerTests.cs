/*
 * Saves a device model and one point through Conf_Manager and Point_Manager, configuration first,
 * as the editor does. It then reads them back through DevicePointConfigManager.Single by the
 * model's Mode and checks each field under the reader's names.
 */
using System.Collections.ObjectModel;
using System.IO;
using VCom.Windows.Common;
using WelneTro.GenerateConf;
using WelneTro.Services;
using Xunit;

namespace VCom.Tests
{
    /// <summary>
    /// The collection server reads a device model's registers through DevicePointConfigManager, from
    /// the DevicePointConfig.xml and point file that 021 saves (MainWindow.Save: configuration, then points).
    /// </summary>
    public class DevicePointConfigManagerTests
    {
        [Fact]
        public void ReadsTheModelAndPointsTheConfigEditorSaved()
        {
            string configFile = UiServices.Path.AppPath + "Config\\DevicePoint\\DevicePointConfig.xml";
            // An earlier DevicePointConfig.xml is removed, so the read sees only the model written
            // here.
            if (File.Exists(configFile))
            {
                File.Delete(configFile);
            }
            string message = string.Empty;
            // Mode 7301 is the key GetDevicePointConfigInfo looks the model up by.
            // WriteProtectionData is a space-separated hex string that the reader returns as the
            // bytes 0x0A and 0x0B.
            var conf = new Conf { ConfName = "Meter", Mode = 7301, XMLFile = "Meter.xml", XLSFile = "Meter.xls", SubAddressOffset = 3, WriteProtectionAddress = 40100, WriteProtectionCommand = 6, WriteProtectionData = "0A 0B" };
            var point = new Point { Index = 4, PointName = "Volt", Address = 40007, Count = 2, ReadCommand = 3, WriteSingleCommand = 6, WriteMultipleCommand = 16, Type = "FourChar", ConversionType = DataConversionType.高位字节在前, IsAutoUpload = true, MaxValue = 500, MinValue = -5, Ratio = 0.1 };
            conf.Points = new ObservableCollection<Point> { point };
            Assert.True(Conf_Manager.WriteConf(conf, ref message), message);
            Assert.True(Point_Manager.WritePoints(conf.Points, conf.XMLFile, conf.XLSFile, ref message), message);

            DevicePointConfigInfo info = DevicePointConfigManager.Single.GetDevicePointConfigInfo(7301);
            Assert.NotNull(info);
            Assert.Equal(("Meter", 3, 40100, 6), (info.Name, info.SubAddressOffset, info.WriteProtectionAddress, info.WriteProtectionCommand));
            Assert.Equal(new byte[] { 0x0A, 0x0B }, info.WriteProtectionData);

            // Assert.Single returns the only dictionary entry, so this point must be the model's
            // one relation.
            DevicePointRelationInfo read = Assert.Single(DevicePointConfigManager.Single.GetDevicePointRelationInfoList(info)).Value;
            // Address reads back as StartAddress and Count as AddressCount.
            Assert.Equal((4, "Volt", 40007, 2, 3, 6, 16), (read.Index, read.Name, read.StartAddress, read.AddressCount, read.ReadCommand, read.WriteSingleCommand, read.WriteMultipleCommand));
            // The Type string FourChar becomes FieldType.FourChar, and the limits come back as
            // long values, hence 500L and -5L.
            Assert.Equal((FieldType.FourChar, DataConversionType.高位字节在前, true, 500L, -5L, 0.1), (read.DevicePointType, read.ConversionType, read.IsAutoUploadData, read.MaxValue, read.MinValue, read.Ratio));
        }
    }
}
