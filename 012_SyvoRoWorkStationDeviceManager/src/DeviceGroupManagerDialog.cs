/*
 * Wizard window for managing a device group object. The constructors pass the communicator, server
 * number and target to the base wizard window. The target is either a displayed object or a class,
 * id and container. Each constructor then places a single DeviceGroupManagerPage in the window as
 * its content.
 */
using System.Windows;
using System.Windows.Controls;
using WelneTro.UiMessage;
using VCom.Windows;
using WelneTro.UiObject;
using WelneTro.Common;

namespace SyvoRo.WorkStation.DeviceManager
{
    public class DeviceGroupManagerDialog : BaseNameObjectWizardWindow
    {
        /// <summary>构造函数</summary>
        /// <param name="communicator">通信对象</param>
        /// <param name="serverNO">子系统标识</param>
        /// <param name="nameObject">显示对象</param>
        public DeviceGroupManagerDialog(UiServerTcpCommunication communicator, UiServerNO serverNO, ItemNameObjectDisplayer nameObject)
            : base(communicator, serverNO, nameObject)
        {
            Init();
        }

        /// <summary>构造函数</summary>
        /// <param name="communicator">通信对象</param> 
        /// <param name="serverNO">子系统标识</param> 
        /// <param name="classId">被操作对象的类型</param> 
        /// <param name="id">被操作对象的ID号</param> 
        /// <param name="containerClassId">容器类型</param> 
        /// <param name="containerId">容器ID号</param> 
        public DeviceGroupManagerDialog(UiServerTcpCommunication communicator, UiServerNO serverNO, UiClassID classId, int id = -1, UiClassID containerClassId = UiClassID.UCLSID_NULL, int containerId = -1)
            : base(communicator, serverNO, classId, id, containerClassId, containerId)
        {
            Init();
        }
        /// <summary>
        /// Called after the base constructor has run, so the page is added to a window that already
        /// knows its object; each dialog gets its own page.
        /// </summary>
        private void Init()
        {
            DeviceGroupManagerPage page = new DeviceGroupManagerPage();
            AddContentControl(page);
        }
    }
}
