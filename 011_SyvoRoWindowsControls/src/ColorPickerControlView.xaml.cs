/*
 * A user control that holds one selected color in the CurrentColor dependency property, which
 * defaults to a black brush. The color is set either by SelectColorCommand, whose parameter is
 * parsed as a color string, or by a popup opened from ColorButton. A color chosen in the popup is
 * copied into CurrentColor and then passed on to this control's own SelectedColorChanged
 * subscribers with an OK result.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;

namespace SyvoRo.Windows.Controls
{
    /// <summary>
    /// ColorPickerControlView.xaml 的交互逻辑
    /// </summary>
    public partial class ColorPickerControlView : UserControl
    {
        public static DependencyProperty CurrentColorProperty = DependencyProperty.Register("CurrentColor", typeof(SolidColorBrush), typeof(ColorPickerControlView), new PropertyMetadata(Brushes.Black));
        public static RoutedUICommand SelectColorCommand = new RoutedUICommand("SelectColorCommand", "SelectColorCommand", typeof(ColorPickerControlView));

        public event EventHandler<DialogEventArgs> SelectedColorChanged;

        public SolidColorBrush CurrentColor
        {
            get
            {
                return (SolidColorBrush)GetValue(CurrentColorProperty);
            }
            set
            {
                SetValue(CurrentColorProperty, value);
            }
        }

        public ColorPickerControlView()
        {
            InitializeComponent();
            this.CommandBindings.Add(new CommandBinding(SelectColorCommand, SelectColorCommandExecute));
            this.Loaded += new RoutedEventHandler(ColorPickerControlView_Loaded);
        }

        void ColorPickerControlView_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaches itself, so the handler runs only on the first Loaded event of each
            // instance.
            this.Loaded -= new RoutedEventHandler(ColorPickerControlView_Loaded);
        }

        #region Command Functions

        private void SelectColorCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter's string form goes through ColorConverter, so "#FF0000" or "Red" both
            // give an opaque red brush; a null parameter or an unknown color string throws.
            CurrentColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(e.Parameter.ToString()));
        }

        #endregion

        #region Functions

        private static void ShowModal(Window advancedColorWindow)
        {
            // Making the main window the owner keeps the dialog above it, and ShowDialog blocks
            // until the dialog closes.
            advancedColorWindow.Owner = Application.Current.MainWindow;
            advancedColorWindow.ShowDialog();
        }

        #endregion

        private void popup_SelectedColorChanged(object sender, DialogEventArgs e)
        {
            CurrentColor = e.SelectedColor;
            if (SelectedColorChanged != null)
            {
                SelectedColorChanged(this, new DialogEventArgs() { DialogResult = DialogResult.OK, SelectedColor = this.CurrentColor });
            }
        }

        private ColorPopup popup;

        private void ColorButton_Click(object sender, RoutedEventArgs e)
        {
            // The popup is built and subscribed once and then reused, so later clicks only reopen
            // it and the handler is never attached twice.
            if (popup == null)
            {
                popup = new ColorPopup();
                popup.PlacementTarget = ColorButton;
                popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                popup.SelectedColorChanged += new EventHandler<DialogEventArgs>(popup_SelectedColorChanged);
            }
            popup.IsOpen = true;
        }
    }
}
