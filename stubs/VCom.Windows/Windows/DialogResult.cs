// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// the result and state types of its dialogs and message box.
using System;

namespace VCom.Windows
{
    /// <summary>How a dialog or message box was closed; Yes is OK and No is Cancel (dialogs set one, callers test the other).</summary>
    public enum DialogResult
    {
        None = 0,
        Default = None,
        OK = 1,
        Ok = OK,
        True = OK,
        Cancel = 2,
        False = Cancel,
        Yes = OK,
        No = Cancel,
    }

    public enum UiMessageButtons
    {
        OK = 0,
        OKCancel = 1,
        OKCANCEL = OKCancel,
        OKAndCancel = OKCancel,
        OKAndCanel = OKCancel,
        OkAndCancel = OKCancel,
        OKANDCANCEL = OKCancel,
        YesNo = 4,
        YESNO = YesNo,
        Cancel = OKCancel, // a confirm box: its callers answer OK or Cancel
    }

    public enum UiMessageIcons
    {
        None = 0,
        Information,
        Question,
        Warning,
        Exclamation,
        Error,
    }

    public enum UiWindowState
    {
        Normal = 0,
        Minimized,
        Maximized,
        Closed,
    }

    /// <summary>Passed when a dialog's state changes; after it closes, State is Closed.</summary>
    public class UiWindowStateChangedEventArgs : EventArgs
    {
        public UiWindowStateChangedEventArgs(UiWindowState state, DialogResult dialogResult)
        {
            State = state;
            DialogResult = dialogResult;
        }

        public UiWindowState State { get; private set; }
        public DialogResult DialogResult { get; private set; }
    }
}
