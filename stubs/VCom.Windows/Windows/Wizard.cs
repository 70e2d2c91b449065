// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// its wizard: IWizardContent pages, BaseWizardPage, and BaseWizardWindow, which steps through the
// pages (Previous / Next / Finish) and hands the finished work to Finished.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace VCom.Windows
{
    /// <summary>A wizard page.</summary>
    public interface IWizardContent
    {
        string WizardContentTitle { get; }
        /// <summary>Called when the page is shown, with the wizard's object.</summary>
        bool EnterPage(object initiator);
        /// <summary>Called when the page is left forward; false keeps the wizard on it.</summary>
        bool ExitPage(object dataAccepter);
    }

    public class BaseWizardPage : UserControl, IWizardContent
    {
        public virtual string WizardContentTitle { get; set; }
        public virtual string WizardContentDescription { get; set; }

        public virtual bool EnterPage(object initiator)
        {
            return true;
        }

        public virtual bool ExitPage(object dataAccepter)
        {
            return true;
        }
    }

    public class BaseWizardWindow : BasePopupDialog
    {
        /// <summary>The object the pages fill in.</summary>
        protected object m_initiator;
        /// <summary>Whether the wizard creates a new object rather than editing one.</summary>
        protected bool m_isCreate;

        readonly List<FrameworkElement> m_Pages = new List<FrameworkElement>();
        int m_CurrentIndex = -1;
        readonly ContentControl m_PageHost = new ContentControl();
        readonly TextBlock m_Title = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 8) };
        readonly StackPanel m_OperatePanel = new StackPanel { Orientation = Orientation.Horizontal };
        readonly Button m_PreviousButton = new Button { Content = "< Previous", MinWidth = 80, Margin = new Thickness(8, 0, 0, 0) };
        readonly Button m_NextButton = new Button { Content = "Next >", MinWidth = 80, Margin = new Thickness(8, 0, 0, 0) };
        readonly Button m_FinishButton = new Button { Content = "Finish", MinWidth = 80, Margin = new Thickness(8, 0, 0, 0) };
        readonly Button m_CancelButton = new Button { Content = "Cancel", MinWidth = 80, Margin = new Thickness(8, 0, 0, 0), IsCancel = true };

        public BaseWizardWindow()
        {
            Width = 640;
            Height = 480;
            DockPanel root = new DockPanel { Margin = new Thickness(12) };
            DockPanel.SetDock(m_Title, Dock.Top);
            root.Children.Add(m_Title);
            DockPanel buttons = new DockPanel { Margin = new Thickness(0, 12, 0, 0) };
            DockPanel.SetDock(buttons, Dock.Bottom);
            StackPanel navigation = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            navigation.Children.Add(m_PreviousButton);
            navigation.Children.Add(m_NextButton);
            navigation.Children.Add(m_FinishButton);
            navigation.Children.Add(m_CancelButton);
            DockPanel.SetDock(navigation, Dock.Right);
            buttons.Children.Add(navigation);
            buttons.Children.Add(m_OperatePanel);
            root.Children.Add(buttons);
            root.Children.Add(m_PageHost);
            Content = root;
            m_PreviousButton.Click += (s, e) => GoTo(m_CurrentIndex - 1, false);
            m_NextButton.Click += (s, e) => GoTo(m_CurrentIndex + 1, true);
            m_FinishButton.Click += (s, e) => Finish();
            m_CancelButton.Click += (s, e) => DialogResult = DialogResult.Cancel;
            Loaded += (s, e) =>
            {
                if (m_CurrentIndex < 0 && m_Pages.Count > 0)
                {
                    GoTo(0, false);
                }
            };
        }

        public string FinishButtonText
        {
            get { return m_FinishButton.Content as string; }
            set { m_FinishButton.Content = value; }
        }

        /// <summary>Adds a page at the end.</summary>
        public void AddContentControl(FrameworkElement page)
        {
            m_Pages.Add(page);
            UpdateButtons();
        }

        public void RemoveContentControl(FrameworkElement page)
        {
            int index = m_Pages.IndexOf(page);
            if (index < 0)
            {
                return;
            }
            m_Pages.RemoveAt(index);
            if (index == m_CurrentIndex)
            {
                m_CurrentIndex = -1;
                m_PageHost.Content = null;
                if (m_Pages.Count > 0)
                {
                    GoTo(Math.Min(index, m_Pages.Count - 1), false);
                }
            }
            else if (index < m_CurrentIndex)
            {
                m_CurrentIndex--;
            }
            UpdateButtons();
        }

        /// <summary>Adds a control beside the navigation buttons.</summary>
        public void AddOperateControl(UIElement control)
        {
            m_OperatePanel.Children.Add(control);
        }

        /// <summary>The object handed to page <paramref name="pageIndex"/>'s EnterPage and ExitPage.</summary>
        public virtual object GetWizardParameters(int pageIndex)
        {
            return m_initiator;
        }

        /// <summary>
        /// Called by Finish after the last page has been left; the wizard closes with OK when
        /// <paramref name="action"/> is given true.
        /// </summary>
        public virtual void Finished(Action<bool> action)
        {
            if (action != null)
            {
                action(true);
            }
        }

        /// <summary>Shows the current page again with the wizard's object (after the object has changed).</summary>
        protected void ReEnterPage()
        {
            if (m_CurrentIndex >= 0)
            {
                int index = m_CurrentIndex;
                m_CurrentIndex = -1;
                GoTo(index, false);
            }
        }

        void GoTo(int index, bool exitCurrent)
        {
            if (index < 0 || index >= m_Pages.Count)
            {
                return;
            }
            IWizardContent current = m_CurrentIndex >= 0 ? m_Pages[m_CurrentIndex] as IWizardContent : null;
            if (exitCurrent && current != null && !current.ExitPage(GetWizardParameters(m_CurrentIndex)))
            {
                return;
            }
            m_CurrentIndex = index;
            FrameworkElement page = m_Pages[index];
            IWizardContent content = page as IWizardContent;
            if (content != null)
            {
                content.EnterPage(GetWizardParameters(index));
                m_Title.Text = content.WizardContentTitle;
            }
            m_PageHost.Content = page;
            UpdateButtons();
        }

        void Finish()
        {
            IWizardContent current = m_CurrentIndex >= 0 ? m_Pages[m_CurrentIndex] as IWizardContent : null;
            if (current != null && !current.ExitPage(GetWizardParameters(m_CurrentIndex)))
            {
                return;
            }
            m_FinishButton.IsEnabled = false;
            Finished(ok =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    m_FinishButton.IsEnabled = true;
                    if (ok)
                    {
                        DialogResult = DialogResult.OK;
                    }
                }));
            });
        }

        void UpdateButtons()
        {
            m_PreviousButton.IsEnabled = m_CurrentIndex > 0;
            m_NextButton.IsEnabled = m_CurrentIndex >= 0 && m_CurrentIndex < m_Pages.Count - 1;
            m_FinishButton.IsEnabled = m_CurrentIndex == m_Pages.Count - 1 && m_Pages.Count > 0;
        }
    }
}
