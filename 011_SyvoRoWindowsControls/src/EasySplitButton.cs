using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SyvoRo.Windows.Controls
{
    // The project's own split button, lost from this part: a main button and a drop-down of
    // sub-items (EditDevicePoint's "add point" button).
    public class EasySplitButtonItem
    {
        public object SubContent { get; set; }

        public object SubTag { get; set; }
    }

    public class ButtonItemsCollection : ObservableCollection<EasySplitButtonItem>
    {
    }

    public class EasySplitButton : StackPanel
    {
        public static readonly DependencyProperty ButtonItemsProperty =
            DependencyProperty.Register("ButtonItems", typeof(ButtonItemsCollection), typeof(EasySplitButton),
            new PropertyMetadata(null, (d, e) => ((EasySplitButton)d).m_menu.ItemsSource = e.NewValue as ButtonItemsCollection));

        public static readonly RoutedEvent MainButtonClickEvent = EventManager.RegisterRoutedEvent(
            "MainButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EasySplitButton));

        public static readonly RoutedEvent SubButtonClickEvent = EventManager.RegisterRoutedEvent(
            "SubButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EasySplitButton));

        private readonly Button m_mainButton = new Button { MinWidth = 75 };
        private readonly ToggleButton m_dropButton = new ToggleButton { Content = "▼", Width = 18 };
        private readonly ContextMenu m_menu = new ContextMenu();

        public EasySplitButton()
        {
            Orientation = Orientation.Horizontal;
            Children.Add(m_mainButton);
            Children.Add(m_dropButton);
            m_menu.DisplayMemberPath = "SubContent";
            m_menu.PlacementTarget = this;
            m_menu.Closed += (s, e) => m_dropButton.IsChecked = false;
            m_menu.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(OnMenuItemClick));
            m_mainButton.Click += (s, e) => RaiseEvent(new RoutedEventArgs(MainButtonClickEvent, this));
            m_dropButton.Checked += (s, e) => m_menu.IsOpen = true;
        }

        public ButtonItemsCollection ButtonItems
        {
            get { return GetValue(ButtonItemsProperty) as ButtonItemsCollection; }
            set { SetValue(ButtonItemsProperty, value); }
        }

        public object MainContent
        {
            get { return m_mainButton.Content; }
            set { m_mainButton.Content = value; }
        }

        /// <summary>The sub-item the last SubButtonClick came from.</summary>
        public EasySplitButtonItem CurrentClickedItem { get; private set; }

        public event RoutedEventHandler MainButtonClick
        {
            add { AddHandler(MainButtonClickEvent, value); }
            remove { RemoveHandler(MainButtonClickEvent, value); }
        }

        public event RoutedEventHandler SubButtonClick
        {
            add { AddHandler(SubButtonClickEvent, value); }
            remove { RemoveHandler(SubButtonClickEvent, value); }
        }

        private void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            var item = e.OriginalSource as MenuItem;
            CurrentClickedItem = item == null ? null : item.DataContext as EasySplitButtonItem;
            RaiseEvent(new RoutedEventArgs(SubButtonClickEvent, this));
        }
    }
}
