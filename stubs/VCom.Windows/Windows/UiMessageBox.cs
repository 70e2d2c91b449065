// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// UiMessageBox, its modal message box (text, caption, icon, buttons, a callback with the result).
using System.Windows;
using System.Windows.Controls;

namespace VCom.Windows
{
    public class UiMessageBox : BasePopupDialog
    {
        /// <summary>Called with the button the user chose, after the box has closed.</summary>
        public delegate void OKAndCanelEvenTreatment(DialogResult result);

        /// <summary>An empty box, for the caller's own content.</summary>
        public UiMessageBox()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
        }

        UiMessageBox(string text, string caption, UiMessageIcons icon, UiMessageButtons buttons)
        {
            Header = string.IsNullOrEmpty(caption) ? (icon == UiMessageIcons.None ? "" : icon.ToString()) : caption;
            SizeToContent = SizeToContent.WidthAndHeight;
            MinWidth = 280;
            MaxWidth = 600;
            IsResizable = false;
            DockPanel panel = new DockPanel { Margin = new Thickness(16) };
            StackPanel buttonPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 16, 0, 0) };
            DockPanel.SetDock(buttonPanel, Dock.Bottom);
            panel.Children.Add(buttonPanel);
            panel.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap });
            switch (buttons)
            {
                case UiMessageButtons.OKCancel:
                    AddButton(buttonPanel, "OK", DialogResult.OK, true, false);
                    AddButton(buttonPanel, "Cancel", DialogResult.Cancel, false, true);
                    break;
                case UiMessageButtons.YesNo:
                    AddButton(buttonPanel, "Yes", DialogResult.Yes, true, false);
                    AddButton(buttonPanel, "No", DialogResult.No, false, true);
                    break;
                default:
                    AddButton(buttonPanel, "OK", DialogResult.OK, true, true);
                    break;
            }
            Content = panel;
        }

        void AddButton(StackPanel panel, string text, DialogResult result, bool isDefault, bool isCancel)
        {
            Button button = new Button { Content = text, MinWidth = 72, Margin = new Thickness(8, 0, 0, 0), IsDefault = isDefault, IsCancel = isCancel };
            button.Click += (s, e) => DialogResult = result;
            panel.Children.Add(button);
        }

        public static void ShowDialog(string text)
        {
            ShowDialog(text, "", UiMessageIcons.None, UiMessageButtons.OK, null);
        }

        public static void ShowDialog(string text, OKAndCanelEvenTreatment treatment)
        {
            ShowDialog(text, "", UiMessageIcons.None, UiMessageButtons.OK, treatment);
        }

        public static void ShowDialog(string text, string caption, OKAndCanelEvenTreatment treatment)
        {
            ShowDialog(text, caption, UiMessageIcons.None, UiMessageButtons.OK, treatment);
        }

        public static void ShowDialog(string text, string caption, UiMessageButtons buttons = UiMessageButtons.OK, OKAndCanelEvenTreatment treatment = null)
        {
            ShowDialog(text, caption, UiMessageIcons.None, buttons, treatment);
        }

        public static void ShowDialog(string text, string caption, DialogButtonStyle buttons)
        {
            ShowDialog(text, caption, UiMessageIcons.None, (UiMessageButtons)buttons, null);
        }

        /// <summary>
        /// Shows the box modally on the UI thread; a box closed without a button gives Cancel
        /// (No for Yes/No).
        /// </summary>
        public static void ShowDialog(string text, string caption, UiMessageIcons icon, UiMessageButtons buttons = UiMessageButtons.OK, OKAndCanelEvenTreatment treatment = null)
        {
            Application app = Application.Current;
            if (app != null && !app.Dispatcher.CheckAccess())
            {
                app.Dispatcher.Invoke(() => ShowDialog(text, caption, icon, buttons, treatment));
                return;
            }
            UiMessageBox box = new UiMessageBox(text, caption, icon, buttons);
            box.ShowDialog(null, false, true);
            DialogResult result = box.DialogResult;
            if (result == DialogResult.None)
            {
                result = buttons == UiMessageButtons.YesNo ? DialogResult.No : (buttons == UiMessageButtons.OK ? DialogResult.OK : DialogResult.Cancel);
            }
            if (treatment != null)
            {
                treatment(result);
            }
        }
    }
}
