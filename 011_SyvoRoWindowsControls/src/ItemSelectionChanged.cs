/*
 * Declares the handler signature for item selection change events.
 */
namespace SyvoRo.Windows.Controls
{
    public delegate void ItemSelectionChangedEventHandler(object sender, ItemSelectionChangedEventArgs e);
}
