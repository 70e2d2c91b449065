using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SyvoRo.Windows.Controls
{
    // The project's own search box, lost from this part: a key box, a "check the match" box and a
    // search button; each search hands the key to SearchAction, then remembers it as OldKey.
    public class SelectKeyControl : DockPanel
    {
        private readonly TextBox m_keyBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };
        private readonly CheckBox m_checkBox = new CheckBox { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(3, 0, 3, 0) };
        private readonly Button m_searchButton = new Button { Content = "🔍", MinWidth = 24 };

        public SelectKeyControl()
        {
            SetDock(m_searchButton, Dock.Right);
            SetDock(m_checkBox, Dock.Right);
            Children.Add(m_searchButton);
            Children.Add(m_checkBox);
            Children.Add(m_keyBox);
            m_searchButton.Click += (s, e) => Search();
            m_keyBox.KeyDown += (s, e) => { if (e.Key == System.Windows.Input.Key.Enter) Search(); };
        }

        public Action<string, bool> SearchAction { get; set; }

        /// <summary>The key of the previous search.</summary>
        public string OldKey { get; private set; }

        public string Key
        {
            get { return m_keyBox.Text; }
            set { m_keyBox.Text = value; }
        }

        private void Search()
        {
            string key = m_keyBox.Text;
            if (SearchAction != null) SearchAction(key, m_checkBox.IsChecked == true);
            OldKey = key;
        }
    }
}
