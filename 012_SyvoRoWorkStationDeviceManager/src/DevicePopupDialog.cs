using VCom.Windows;
using Microsoft.Win32;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// 窗体基类，这是一个具有UiSys关系的窗体基类
    /// </summary>
    public class DevicePopupDialog : BasePopupDialog
    {
        /// <summary>
        ///构造函数
        /// </summary>
        public DevicePopupDialog()
        {
            
        }
    }
}
