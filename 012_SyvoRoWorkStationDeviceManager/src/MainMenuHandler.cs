/*
 * Opens server-side management dialogs from the workstation's main menu. Each public method reads
 * the global server manager's communication list, takes its first entry and, only when that
 * connection is open, shows a modal dialog bound to it. A null or empty list or a closed
 * connection makes the method return silently, with no message to the user. The menu file name is
 * handed unchanged to the base handler.
 */
using System.Collections.Generic;
using VCom.Windows;
using SyvoRo.Common.NameObjectViewAbout;
using WelneTro.UiMessage;
using System.Windows;
using SyvoRo.Data;
using SyvoRo.Common;
using SyvoRo.MapControl;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// 工作站窗体菜单处理类
    /// </summary>
    public class MainMenuHandler : BaseTabMainMenuHandler
    {
        /// <summary>
        /// Passes the menu file name straight to the base class and sets up nothing else.
        /// </summary>
        public MainMenuHandler(string mainMenuFileName)
            : base(mainMenuFileName)
        {
        }
        /// <summary>
        /// 告警分段管理
        /// </summary>
        public void AlarmClassManager()
        {
            // Each of the six methods below repeats this guard: a null or empty list ends the
            // method with no dialog and no feedback.
            List<UiServerTcpCommunication> com = ServerManager.GlobalServerManager.Communications;
            if (com != null && com.Count > 0)
            {
                // Only the first communication is ever used; any further entries in the list are
                // ignored.
                UiServerTcpCommunication communicator = com[0];
                // A closed connection likewise shows nothing, so a menu click then appears to do
                // nothing.
                if (communicator.IsOpen)
                {
                    // This dialog gets its connection through a property, set after construction
                    // and before ShowDialog, rather than through its constructor.
                    CustomAlarmClassManageDialog dialog = new CustomAlarmClassManageDialog();
                    dialog.Communicator = communicator;
                    // ShowDialog blocks until the user closes the dialog; no result is read
                    // afterwards.
                    dialog.ShowDialog();
                }
            }
        }
        /// <summary>
        /// 设备点类型管理
        /// </summary>
        public void DevicePointClassManager()
        {
            List<UiServerTcpCommunication> com = ServerManager.GlobalServerManager.Communications;
            if (com != null && com.Count > 0)
            {
                UiServerTcpCommunication communicator = com[0];
                if (communicator.IsOpen)
                {
                    DevicePointClassManageDiaolg dialog = new DevicePointClassManageDiaolg(communicator);
                    dialog.ShowDialog();
                }
            }
        }
        /// <summary>
        /// 设备告警条件
        /// </summary>
        public void DeviceCustomerAlarm()
        {
            List<UiServerTcpCommunication> com = ServerManager.GlobalServerManager.Communications;
            if (com != null && com.Count > 0)
            {
                UiServerTcpCommunication communicator = com[0];
                if (communicator.IsOpen)
                {
                    // The false argument is passed as is and the connection is assigned
                    // afterwards, as in the alarm class dialog.
                    DeviceCustomerAlarmConditionDialog dialog = new DeviceCustomerAlarmConditionDialog(false);
                    dialog.Communicator = communicator;
                    dialog.ShowDialog();
                }
            }
        }
        /// <summary>
        /// 设置服务器端口
        /// </summary>
        public void SetListenPort()
        {
            List<UiServerTcpCommunication> com = ServerManager.GlobalServerManager.Communications;
            if (com != null && com.Count > 0)
            {
                UiServerTcpCommunication communicator = com[0];
                if (communicator.IsOpen)
                {
                    // Unlike the property-based dialogs, this one and the two below receive the
                    // connection in their constructor.
                    ListenPortSettingDialog dialog = new ListenPortSettingDialog(communicator);
                    dialog.ShowDialog();
                }
            }
        }
        /// <summary>
        /// 管理简易图元
        /// </summary>
        public void ManagerCustomSimplenessCell()
        {
            List<UiServerTcpCommunication> com = ServerManager.GlobalServerManager.Communications;
            if (com != null && com.Count > 0)
            {
                UiServerTcpCommunication communicator = com[0];
                if (communicator.IsOpen)
                {
                    // Same first-open-connection rule; the dialog is shown modally.
                    ManageServerMapCell dlg = new ManageServerMapCell(communicator);
                    dlg.ShowDialog();
                }
            }
        }
        /// <summary>
        /// 管理简易模板
        /// </summary>
        public void ManagerSimpleFileObject()
        {
            List<UiServerTcpCommunication> com = ServerManager.GlobalServerManager.Communications;
            if (com != null && com.Count > 0)
            {
                UiServerTcpCommunication communicator = com[0];
                if (communicator.IsOpen)
                {
                    // Last menu action; it follows the same guard and modal pattern as the others.
                    UiManageSimMapTemeplateFileObjectWin dlg = new UiManageSimMapTemeplateFileObjectWin(communicator);
                    dlg.ShowDialog();
                }
            }
        }
    }
}
