// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// BaseUserControl, its user-control base (a thin subclass of WPF's UserControl).
using System.Windows.Controls;

namespace VCom.Windows
{
    public class BaseUserControl : UserControl
    {
    }
}
