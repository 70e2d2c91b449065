/*
 * Icon categories for tree nodes, numbered 0 to 3, with None as the zero default.
 */
namespace WelneTro.Services
{
    /// <summary>
    /// 每个图标的类型，此类型在TreeConfig.xml中作为一个属性添加
    /// </summary>
    public enum TreeNodeIconType
    {
        None = 0,
        Root = 1,
        Server = 2,
        Class = 3,
    }
}
