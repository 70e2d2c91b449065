// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// BaseMainTabControl, the tab control of the workstation's main window that holds the tab windows,
// and BaseTabWindow, the base of those tab windows.
using System.Windows.Controls;

namespace VCom.Windows
{
    /// <summary>The main window's tab control; a tab window finds it among its parents to switch tabs.</summary>
    public class BaseMainTabControl : TabControl
    {
    }

    /// <summary>A window shown as a tab of the main window; views find it among their parents.</summary>
    public class BaseTabWindow : UserControl
    {
    }
}
