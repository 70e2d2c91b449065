/*
 * Declares the outcome codes carried by DialogEventArgs.DialogResult.
 */
namespace SyvoRo.Windows.Controls
{
    internal enum DialogResult
    {
        OK,
        Cancel,
        Yes,
        NO,
        Abort,
        Retry,
        Ignore
    };
}
