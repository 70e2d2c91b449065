using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace WelneTro.TreeView.Tree
{
    /// <summary>
    /// Has no behavior of its own; its look comes entirely from the default style keyed to this
    /// type.
    /// </summary>
    public class RowExpander : Control
    {
        static RowExpander()
        {
            //This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RowExpander), new FrameworkPropertyMetadata(typeof(RowExpander)));
        }
    }
}
