/*
 * Wizard window for managing a collect server object. Each constructor passes the communicator,
 * server number and target to the base wizard window. The target is given either as a displayed
 * object or as class, id and container. The constructor then adds one CollectServerManagerPage as
 * the window's content.
 */
using System.Windows;
using System.Windows.Controls;
using WelneTro;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using VCom.Windows;

namespace SyvoRo.WorkStation.DeviceManager
{
    public class CollectServerManagerDialog : BaseNameObjectWizardWindow
    {
        /// <summary>构造函数</summary>
        /// <param name="communicator">通信对象</param>
        /// <param name="serverNO">子系统标识</param>
        /// <param name="nameObject">显示对象</param>
        public CollectServerManagerDialog(UiServerTcpCommunication communicator, UiServerNO serverNO, WelneTro.Common.ItemNameObjectDisplayer nameObject)
            :base(communicator, serverNO, nameObject)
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
        public CollectServerManagerDialog(UiServerTcpCommunication communicator, UiServerNO serverNO, UiClassID classId, int id = -1, UiClassID containerClassId = UiClassID.UCLSID_NULL, int containerId = -1)
            :base(communicator, serverNO, classId, id, containerClassId, containerId)
        {
            Init();
        }
        /// <summary>
        /// Runs at the end of each constructor, so the base window is already set up with its
        /// object before the page is added. Each dialog instance builds its own page.
        /// </summary>
        private void Init()
        {
            CollectServerManagerPage page = new CollectServerManagerPage();
            AddContentControl(page);
        }
    }
}
