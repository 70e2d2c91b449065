using System;

namespace SyvoRo.Windows.Controls
{
    public class ItemSelectionChangedEventArgs : EventArgs
    {
    }
}
