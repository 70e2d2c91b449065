using System;
using WelneTro.UiObject;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// One row of the device point class list (DevicePointClassManageDiaolg): the class and the
    /// fields its columns show.
    /// </summary>
    public class DevicePointClassInfo
    {
        public Int32 Id { get; set; }

        public string FullName { get; set; }

        public string Description { get; set; }

        public UiDevicePointClass DevicePointClass { get; set; }
    }
}
