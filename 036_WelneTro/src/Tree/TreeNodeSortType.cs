using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using WelneTro.Common;
using WelneTro.TreeView;
using WelneTro.Utility.MultiLanguage;

namespace WelneTro.Tree
{
    /// <summary>
    /// 树节点的排序方式
    /// </summary>
    public enum TreeNodeSortType
    {
        /// <summary>
        /// 不排序
        /// </summary>
        None,
        /// <summary>
        /// 类型排序
        /// </summary>
        Class,
        /// <summary>
        /// 全名排序
        /// </summary>
        FullName,
        /// <summary>
        /// 类型和全名排序
        /// </summary>
        ClassAndFullName,
        /// <summary>
        /// 未配置时的排序方式
        /// </summary>
        Default = ClassAndFullName,
    }
}
