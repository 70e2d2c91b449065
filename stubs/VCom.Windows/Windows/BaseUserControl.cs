// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// BaseUserControl, its user-control base (a thin subclass of WPF's UserControl that carries the
// server connection its content works through).
using System.Windows.Controls;
using WelneTro.UiMessage;

namespace VCom.Windows
{
    public class BaseUserControl : UserControl
    {
        public UiServerTcpCommunication Communicator { get; set; }
    }
}
