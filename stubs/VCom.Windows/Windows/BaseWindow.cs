// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// BaseWindow and BasePopupDialog, its window bases (a header, a dialog result of its own, shown
// modally or not with a callback when it closes), as thin subclasses of WPF's Window.
using System;
using System.ComponentModel;
using System.Windows;

namespace VCom.Windows
{
    public class BaseWindow : Window
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(BaseWindow),
            new PropertyMetadata(null, (d, e) => ((Window)d).Title = e.NewValue as string));

        public static readonly DependencyProperty IsResizableProperty = DependencyProperty.Register("IsResizable", typeof(bool), typeof(BaseWindow),
            new PropertyMetadata(true, (d, e) => ((Window)d).ResizeMode = (bool)e.NewValue ? ResizeMode.CanResize : ResizeMode.NoResize));

        DialogResult m_DialogResult = DialogResult.None;
        EventHandler<UiWindowStateChangedEventArgs> m_StateChanged;
        bool m_IsClosing;
        bool m_IsClosed;

        public BaseWindow()
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        /// <summary>The text shown in the title bar.</summary>
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public bool IsResizable
        {
            get { return (bool)GetValue(IsResizableProperty); }
            set { SetValue(IsResizableProperty, value); }
        }

        /// <summary>Setting a result other than None on a shown window closes it.</summary>
        public new DialogResult DialogResult
        {
            get { return m_DialogResult; }
            set
            {
                m_DialogResult = value;
                if (value != DialogResult.None && IsLoaded && !m_IsClosing && !m_IsClosed)
                {
                    Close();
                }
            }
        }

        public new UiWindowState WindowState
        {
            get
            {
                if (m_IsClosed)
                {
                    return UiWindowState.Closed;
                }
                return (UiWindowState)(int)base.WindowState;
            }
            set
            {
                if (value != UiWindowState.Closed)
                {
                    base.WindowState = (System.Windows.WindowState)(int)value;
                }
                else if (!m_IsClosing && !m_IsClosed)
                {
                    Close();
                }
            }
        }

        /// <summary>Shows the window modally; <paramref name="stateChanged"/> is called once it has closed.</summary>
        public void ShowDialog(EventHandler<UiWindowStateChangedEventArgs> stateChanged)
        {
            ShowDialog(stateChanged, false, false);
        }

        /// <summary>
        /// Shows the window modally, in the task bar when <paramref name="showInTaskbar"/>, on top
        /// of all others when <paramref name="topmost"/>; <paramref name="stateChanged"/> is called once
        /// it has closed.
        /// </summary>
        public void ShowDialog(EventHandler<UiWindowStateChangedEventArgs> stateChanged, bool showInTaskbar, bool topmost = false)
        {
            m_StateChanged = stateChanged;
            ShowInTaskbar = showInTaskbar;
            Topmost = topmost;
            SetOwner();
            base.ShowDialog();
        }

        /// <summary>Shows the window without waiting; <paramref name="stateChanged"/> is called once it has closed.</summary>
        public void Show(EventHandler<UiWindowStateChangedEventArgs> stateChanged)
        {
            m_StateChanged = stateChanged;
            base.Show();
        }

        void SetOwner()
        {
            if (Owner == null && Application.Current != null && Application.Current.MainWindow != null
                && Application.Current.MainWindow != this && Application.Current.MainWindow.IsLoaded)
            {
                Owner = Application.Current.MainWindow;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            m_IsClosing = true;
            base.OnClosing(e);
            m_IsClosing = false;
        }

        protected override void OnClosed(EventArgs e)
        {
            m_IsClosed = true;
            base.OnClosed(e);
            EventHandler<UiWindowStateChangedEventArgs> handler = m_StateChanged;
            m_StateChanged = null;
            if (handler != null)
            {
                handler(this, new UiWindowStateChangedEventArgs(UiWindowState.Closed, m_DialogResult));
            }
        }
    }

    /// <summary>The popup dialog base of most of the project's dialogs.</summary>
    public class BasePopupDialog : BaseWindow
    {
        public BasePopupDialog()
        {
            ShowInTaskbar = false;
            LoadResources();
        }

        Visibility m_MinimizeButtonVisibility = Visibility.Visible;
        Visibility m_MaximizeButtonVisibility = Visibility.Visible;

        /// <summary>The height of the title bar; 0 with no window style leaves only the content.</summary>
        public double CaptionHeight { get; set; }

        public Visibility CloseButtonVisibility { get; set; }

        /// <summary>Hiding the minimize or maximize button takes that way of resizing from the window.</summary>
        public Visibility MinimizeButtonVisibility
        {
            get { return m_MinimizeButtonVisibility; }
            set { m_MinimizeButtonVisibility = value; SetResizeMode(); }
        }

        public Visibility MaximizeButtonVisibility
        {
            get { return m_MaximizeButtonVisibility; }
            set { m_MaximizeButtonVisibility = value; SetResizeMode(); }
        }

        void SetResizeMode()
        {
            if (m_MaximizeButtonVisibility == Visibility.Visible)
            {
                ResizeMode = ResizeMode.CanResize;
            }
            else
            {
                ResizeMode = m_MinimizeButtonVisibility == Visibility.Visible ? ResizeMode.CanMinimize : ResizeMode.NoResize;
            }
        }

        /// <summary>Sets the dialog's style; run once as the dialog is made.</summary>
        protected virtual void LoadResources()
        {
        }
    }
}
