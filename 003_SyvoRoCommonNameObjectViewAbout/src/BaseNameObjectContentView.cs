/*
 * Base user control for object content views; SetFocusNode does nothing and GetCurrentMapControl
 * returns null unless a subclass overrides them.
 */
using System.Windows.Controls;
using WelneTro.Tree;
using WelneTro.UiObject;

namespace SyvoRo.Common.NameObjectViewAbout
{
    /// <summary>
    /// 管理对象内容视图.
    /// </summary>
    public class BaseNameObjectContentView : UserControl
    {
        /// <summary>
        /// 设置焦点节点.
        /// </summary>
        public virtual void SetFocusNode(UiTreeNode node)
        {
        }

        public virtual SyvoRo.MapControl.ShowMapControl GetCurrentMapControl()
        {
            return null;
        }
    }
}
