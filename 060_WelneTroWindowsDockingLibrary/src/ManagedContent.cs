namespace WelneTro.Windows.DockingLibrary
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// 由 DockManager 显示的面板
    /// </summary>
    public abstract class ManagedContent : ContentControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(ManagedContent), new PropertyMetadata(string.Empty));

        /// <summary>
        /// 标题 (页签或面板头)
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// 显示本面板的停靠区
        /// </summary>
        public DockManager DockManager { get; set; }

        /// <summary>
        /// 在停靠区中显示
        /// </summary>
        public abstract void Show();
    }

    /// <summary>
    /// 文档面板, 以页签显示在停靠区中间
    /// </summary>
    public class DocumentContent : ManagedContent
    {
        public override void Show()
        {
            DockManager.ShowDocument(this);
        }
    }

    /// <summary>
    /// 可停靠面板, 停靠在停靠区的一边
    /// </summary>
    public class DockableContent : ManagedContent
    {
        public override void Show()
        {
            Show(Dock.Left, true);
        }

        /// <summary>
        /// 停靠在 dock 一边; isExpanded 为 false 时只显示标题, 点击展开
        /// </summary>
        public void Show(Dock dock, bool isExpanded)
        {
            DockManager.ShowDockable(this, dock, isExpanded);
        }
    }
}
