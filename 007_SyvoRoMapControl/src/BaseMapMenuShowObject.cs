using System.Windows.Controls;
using System.Windows;
using WelneTro.UiObject;
using WelneTro.UiMessage;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// 右键菜单显示对象的基类
    /// </summary>
    public class BaseMapMenuShowObject
    {
        /// <summary>
        /// 所在工作站的通讯服务器
        /// </summary>
        public UiServerTcpCommunication Communication { get; set; }

        /// <summary>
        /// 设备所在机器的服务器ID
        /// </summary>
        public UiServerNO ServerNO { get; set; }

        /// <summary>
        /// 额外增加的显示对象
        /// </summary>
        public object[] ObjectDatas{get; set;}

        /// <summary>
        /// 显示对象等处理事件
        /// </summary>
        public virtual ContextMenu OnShowMenu(ContextMenu contextmenu)
        {
            // The base class adds no menu. Subclasses override this to build or extend the context
            // menu.
            return null;
        }
    }
}
