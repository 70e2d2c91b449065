// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// WelcomeDialog, its "please wait" window shown while long work runs.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VCom.Windows.Dialog
{
    public class WelcomeDialog : Window
    {
        public static readonly DependencyProperty DefaultBackgroundProperty = DependencyProperty.Register("DefaultBackground", typeof(Brush), typeof(WelcomeDialog),
            new PropertyMetadata(null, (d, e) => ((WelcomeDialog)d).m_Border.Background = e.NewValue as Brush));

        readonly Border m_Border = new Border { Padding = new Thickness(24) };

        WelcomeDialog(string title, string text, string detail)
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = false;
            Topmost = true;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Title = title;
            StackPanel panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = text, FontWeight = FontWeights.Bold });
            panel.Children.Add(new TextBlock { Text = detail });
            panel.Children.Add(new ProgressBar { IsIndeterminate = true, Height = 12, Width = 200, Margin = new Thickness(0, 8, 0, 0) });
            m_Border.Child = panel;
            Content = m_Border;
        }

        /// <summary>The brush behind the dialog's content.</summary>
        public Brush DefaultBackground
        {
            get { return (Brush)GetValue(DefaultBackgroundProperty); }
            set { SetValue(DefaultBackgroundProperty, value); }
        }

        /// <summary>
        /// Creates the dialog, lets <paramref name="initialize"/> set it up, shows it, then hands it
        /// to <paramref name="shown"/>, which closes it when the work is done.
        /// </summary>
        public static void CreateWelcomeDialog(Action<WelcomeDialog> shown, string title, string text, string detail, Action<WelcomeDialog> initialize)
        {
            WelcomeDialog dialog = new WelcomeDialog(title, text, detail);
            if (initialize != null)
            {
                initialize(dialog);
            }
            dialog.Show();
            dialog.UpdateLayout();
            if (shown != null)
            {
                shown(dialog);
            }
        }
    }
}
