/*
 * Offers a popup palette of color swatches and reports the chosen SolidColorBrush through
 * SelectedColorChanged. On construction it fills the third and fourth swatch rows with shades
 * blended between each second-row swatch and its counterpart in the last row. Hovering a Border
 * records its brush in CurrentColor, so a later swatch click reports whatever was last hovered.
 * The transparent button reports Colors.Transparent. The more-colors link opens an
 * AdvancedColorPickerDialog in a modal borderless window, and an OK result from it is forwarded
 * the same way.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace SyvoRo.Windows.Controls
{
    public partial class ColorPopup : Popup
    {
        #region Event Handling
        public event EventHandler<DialogEventArgs> SelectedColorChanged;

        /// <summary>
        /// Holds the last swatch brush that was hovered or chosen; it stays null until the pointer
        /// passes over a Border with a solid brush or a choice is made.
        /// </summary>
        public SolidColorBrush CurrentColor { get; set; }


        #endregion

        #region Constructors and Initializors
        public ColorPopup()
        {
            InitializeComponent();
            // Each column i needs a ContentControl at index i in SecondRow, LastSecondRow,
            // ThirdRow and ForthRow; a last-row swatch without a SolidColorBrush leaves that
            // column's middle rows untouched.
            for (var i = 0; i < SecondRow.Children.Count; i++)
            {
                var contentControl = SecondRow.Children[i] as ContentControl;
                var lastContentControl = LastSecondRow.Children[i] as ContentControl;
                var colorTop = lastContentControl.Background as SolidColorBrush;
                var colorBottom = contentControl.Background as SolidColorBrush;
                if (colorTop != null)
                {
                    // The step is a third of the gap from the last-row color to the second-row
                    // color. A negative gap wraps in the byte casts, but the wrap cancels in the
                    // subtractions below: R 255 over 0 gives step 85 and shades 170 and 85, and R
                    // 0 over 255 gives step 171 and shades 85 and 170.
                    var stepSizeR1 = (byte)((colorBottom.Color.R - colorTop.Color.R) / 3);
                    var stepSizeG2 = (byte)((colorBottom.Color.G - colorTop.Color.G) / 3);
                    var stepSizeB = (byte)((colorBottom.Color.B - colorTop.Color.B) / 3);
                    var color1 = Color.FromRgb((byte) (colorBottom.Color.R - stepSizeR1),
                                               (byte) (colorBottom.Color.G - stepSizeG2),
                                               (byte) (colorBottom.Color.B - stepSizeB));
                    var color2 = Color.FromRgb((byte) (colorBottom.Color.R - stepSizeR1*2),
                                               (byte) (colorBottom.Color.G - stepSizeG2*2),
                                               (byte) (colorBottom.Color.B - stepSizeB*2));
                    var contentControl1 = ThirdRow.Children[i] as ContentControl;
                    var contentControl2 = ForthRow.Children[i] as ContentControl;
                    contentControl1.Background = new SolidColorBrush(color1);
                    contentControl2.Background = new SolidColorBrush(color2);
                }
            }
        }

        #endregion

        #region User Interactions
        // User Clicks on a color ContentControl
        public void Button_Click(object sender, RoutedEventArgs e)
        {
            popup.IsOpen = false;
            // Leaves the click unhandled so it keeps routing to outer elements.
            e.Handled = false;
            // Reports CurrentColor, which Border_MouseMove set from the last hovered swatch,
            // rather than a color read from sender.
            SelectedColorChanged?.Invoke(this, new DialogEventArgs { DialogResult = DialogResult.OK, SelectedColor = CurrentColor });
            
        }

        // User marks the MoreColors InLine TextButton
        public void MoreColorsClicked(object sender, RoutedEventArgs e)
        {
            // Create the Window to Display the Advanced Color Dialog
            var advancedDialog = new AdvancedColorPickerDialog();
            
            // Builds a borderless, transparent, content-sized window centered on its owner; each
            // click replaces the window held in the field.
            _advancedPickerWindow = new Window
                {
                    AllowsTransparency = true,
                    Content = advancedDialog,
                    WindowStyle = WindowStyle.None,
                    ShowInTaskbar = false,
                    Background = new SolidColorBrush(Colors.Transparent),
                    Padding = new Thickness(0),
                    Margin = new Thickness(0),
                    WindowState = WindowState.Normal,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    SizeToContent = SizeToContent.WidthAndHeight
                };
            _advancedPickerWindow.DragMove();
            _advancedPickerWindow.KeyDown += AdvancedPickerPopUpKeyDown;

            // Respond to the User's Dialog Responses
            advancedDialog.DialogResultEvent += AdvancedColorPickerDialogDialogResultEvent;
            // Dragging the dialog moves the whole host window.
            advancedDialog.Drag += AdvancedColorPickerDialogDrag;

            // Show the Created UIElement Data Collection Dialog
            ShowModal(_advancedPickerWindow);
        }

        // User presses Escape in the Advanced Color Dialog window
        private void AdvancedPickerPopUpKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                _advancedPickerWindow.Close();
            }
        }

        private void AdvancedColorPickerDialogDialogResultEvent(object sender, EventArgs e)
        {
            // Closing the host lets the modal ShowDialog call in MoreColorsClicked return. The
            // cast throws unless e is a DialogEventArgs, and a Cancel result leaves CurrentColor
            // unchanged and raises nothing.
            _advancedPickerWindow.Close();

            // Close the Spawned Dialog and Respond to User's Response
            var ret = (DialogEventArgs)e;
            if (ret.DialogResult == DialogResult.Cancel) return;
            CurrentColor = ret.SelectedColor;
            SelectedColorChanged?.Invoke(this, new DialogEventArgs { DialogResult = DialogResult.OK, SelectedColor = CurrentColor });
            
        }
        private void AdvancedColorPickerDialogDrag(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            _advancedPickerWindow.DragMove();
        }

        // Support the ability to show a UIElement as Modal within the Shell Managed Layout
        private static void ShowModal(Window advancedColorWindow)
        {
            // Scope the dialog to the application's main window
            advancedColorWindow.Owner = Application.Current.MainWindow;
            // Blocks until the window closes; making the main window its owner lets CenterOwner
            // place it over that window.
            advancedColorWindow.ShowDialog();
        }

        #endregion

        /// <summary>
        /// Holds the host window of the open advanced dialog, which the Escape, result and drag
        /// handlers all share.
        /// </summary>
        private Window _advancedPickerWindow;

        private void btnTransparent_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = false;
            // With no subscriber, the popup stays open and CurrentColor keeps its value.
            if (SelectedColorChanged == null) return;
            CurrentColor = new SolidColorBrush(Colors.Transparent);
            SelectedColorChanged(this, new DialogEventArgs { DialogResult = DialogResult.OK, SelectedColor = CurrentColor });
            IsOpen = false;
        }

        private void Border_MouseMove(object sender, MouseEventArgs e)
        {
            var mouseOverObject = Mouse.DirectlyOver;
            // Only a Border directly under the pointer with a solid brush updates CurrentColor;
            // other elements leave the previous color in place.
            if(mouseOverObject==null || !(mouseOverObject is Border)) return;
            var border= (Border)mouseOverObject;
            var brush = (border.Background as SolidColorBrush);
            if (brush == null) return;
            CurrentColor = brush;
        }
    }
}
