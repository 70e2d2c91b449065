using WelneTro.Services;
using WelneTro.UiObject;
using WelneTro.UiMessage;
using System.Windows.Controls;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// 设备的配置显示对象内容
    /// </summary>
    public class MjDeviceMenuContent : BaseMapMenuShowObject
    {
        
        /// <summary>
        /// 设防
        /// </summary>
        public void SetDeployment()
        {
        }

        /// <summary>
        /// 撤防
        /// </summary>
        public void SetDisarm()
        {

        }
    }
}
