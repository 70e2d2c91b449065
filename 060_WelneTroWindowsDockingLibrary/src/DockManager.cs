/*
 * Hosts managed panels in a DockPanel whose last child is always the document TabControl, so the
 * tabs fill whatever space the docked panes leave. Documents become tabs whose headers are bound
 * to their Title. Dockable panels are wrapped in an Expander that is docked to one side.
 */
namespace WelneTro.Windows.DockingLibrary
{
    using System.Windows.Controls;
    using System.Windows.Data;

    /// <summary>
    /// 停靠区: 文档面板以页签显示在中间, 可停靠面板停靠在四边, 可折叠
    /// </summary>
    public class DockManager : ContentControl
    {
        private readonly DockPanel m_dockPanel = new DockPanel();
        private readonly TabControl m_documents = new TabControl();

        public DockManager()
        {
            m_dockPanel.LastChildFill = true;
            m_dockPanel.Children.Add(m_documents);
            Content = m_dockPanel;
        }

        internal void ShowDocument(DocumentContent content)
        {
            // A document already shown is only selected again, matched by reference, so Show never
            // adds a second tab for it.
            foreach (TabItem tab in m_documents.Items)
            {
                if (tab.Content == content)
                {
                    m_documents.SelectedItem = tab;
                    return;
                }
            }
            TabItem item = new TabItem();
            item.SetBinding(HeaderedContentControl.HeaderProperty, new Binding("Title") { Source = content });
            item.Content = content;
            m_documents.Items.Add(item);
            m_documents.SelectedItem = item;
        }

        internal void ShowDockable(DockableContent content, Dock dock, bool isExpanded)
        {
            // An Expander parent means the panel was docked before; it is taken out and
            // re-inserted, so showing it again moves it to the new side.
            Expander pane = content.Parent as Expander;
            if (pane == null)
            {
                pane = new Expander();
                pane.SetBinding(HeaderedContentControl.HeaderProperty, new Binding("Title") { Source = content });
                pane.Content = content;
            }
            else
            {
                m_dockPanel.Children.Remove(pane);
            }
            // Each expander opens toward the centre; Right falls to the default case and opens
            // leftward.
            switch (dock)
            {
                case Dock.Top:
                    pane.ExpandDirection = ExpandDirection.Down;
                    break;
                case Dock.Bottom:
                    pane.ExpandDirection = ExpandDirection.Up;
                    break;
                case Dock.Left:
                    pane.ExpandDirection = ExpandDirection.Right;
                    break;
                default:
                    pane.ExpandDirection = ExpandDirection.Left;
                    break;
            }
            pane.IsExpanded = isExpanded;
            // Inserting at Count - 1 keeps the tabs last: with children [tabs], the pane goes to
            // index 0, giving [pane, tabs].
            DockPanel.SetDock(pane, dock);
            // 文档页签是最后一个子项, 填满剩下的区域
            m_dockPanel.Children.Insert(m_dockPanel.Children.Count - 1, pane);
        }
    }
}
