using SyvoRo.Common.DeviceSettingAbout;
using VCom.Windows.Common;
using WelneTro.UiObject;
using Xunit;

namespace DeviceManager.Tests
{
    /// <summary>
    /// The device-tree jobs on a fresh server: the classes the add menus, the point list and the
    /// device templates name, and the shipped device models that the device pages and the sync use.
    /// </summary>
    public class DeviceTreeClassTests
    {
        static DeviceTreeClassTests()
        {
            UiAccessInitClass.InitDllAllClass();
            UiDeviceInitClass.InitDllAllClass();
            UiWorkStationInitClass.InitDllAllClass();
        }

        [Fact]
        public void AddMenusCreateTheObjectsTheirPagesFillAndPointsAndDevicesAreOfTheClassesAskedFor()
        {
            // ServerShowObjectType.AddDeviceGroup -> DeviceGroupManagerPage (UiAreaGroup)
            Assert.IsType<UiAreaGroup>(UiNameObject.CreateObject(UiClassID.UiDeviceLinkGroup));
            // DeviceGroupShowObjectType.AddCollectServer -> CollectServerManagerPage (UiModbusCollectServer)
            Assert.IsType<UiModbusCollectServer>(UiNameObject.CreateObject(UiClassID.COLLVCOMSERVER));
            // AddSubDevice of a group and of a Modbus device -> SubDeviceManagerPage (UiComDeviceBase)
            Assert.IsAssignableFrom<UiComDeviceBase>(UiNameObject.CreateObject(UiClassID.VCOM_STATION));
            Assert.IsAssignableFrom<UiComDeviceBase>(UiNameObject.CreateObject(UiClassID.MODBUSTCPDEVPOINTGROUP));
            // EditDevicePoint lists the sub-objects derived from UiDevicePointClass
            Assert.True(UiNameObject.IsDerivedFrom(UiClassID.NumericPoint, UiClassID.UiDevicePointClass));
            // ImportMapTemeplate takes device templates for classes derived from WS
            Assert.True(UiNameObject.IsDerivedFrom(UiClassID.UiModbusTcpDevice, UiClassID.WS));
            Assert.True(UiNameObject.IsDerivedFrom(UiClassID.UiComDeviceBase, UiClassID.WS));
        }

        [Fact]
        public void SyncReadsBackTheSettingsOfAShippedModel()
        {
            DeviceModelInfo model = DeviceModelManager.Single.GetDeviceModelList().Find(m => m.ModelName == "N5001");
            Assert.NotNull(model);
            byte[] settings = new byte[model.SetttingInfoByteCount];
            settings[0] = 0x5A;
            Assert.True(DeviceSettingManager.Single.SetNetWorkDeviceData(model.ModelId, "00-11-22-33-44-01", "127.0.0.1", settings));
            Assert.Equal(settings, DeviceSettingManager.Single.GetNetWorkDeviceSettingData(model.ModelId, "00-11-22-33-44-01", "127.0.0.1"));
        }
    }
}
