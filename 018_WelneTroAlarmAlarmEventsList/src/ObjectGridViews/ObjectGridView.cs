/*
 * Provides two base controls for alarm grids. AlarmRecordGridView rebuilds its context menu on
 * every right-click from the overridable GetContextMenu, lets ContextMenuInitedAction adjust it,
 * and attaches it only when it has items. ObjectGridView wraps a UiDataGridView that subclasses
 * assign, and adds a header dependency property, sorting by field, a resource-release hook and a
 * context-menu event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VCom.Windows.UiDataGridViewControl;
using System.ComponentModel;


namespace WelneTro.Alarm.AlarmEventsList.ObjectGridViews
{
    /// <summary>
    /// 报警记录表格
    /// </summary>
    public class AlarmRecordGridView : UiDataGridView
    {
        #region 构造
        public AlarmRecordGridView()
        {
            this.PreviewMouseRightButtonDown += AlarmRecordGridView_PreviewMouseRightButtonDown;
            // Allows sorting on several columns at once.
            this.CanMultiSort = true;
        }
        private void AlarmRecordGridView_PreviewMouseRightButtonDown(object sender,System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clearing first means a previous menu is never reused; if no menu is produced, or it
            // ends up empty, the right-click shows none.
            this.ContextMenu = null;
            var cm = this.GetContextMenu();
            if (cm != null)
            {
                // The action runs before the HasItems check, so it can fill an empty menu or
                // remove every item to suppress it.
                if (this.ContextMenuInitedAction != null)
                    this.ContextMenuInitedAction(cm);
                if (cm.HasItems)
                {
                    this.ContextMenu = cm;
                }
            }
        }
        public Action<ContextMenu> ContextMenuInitedAction { get; set; }
        #endregion

        #region 公开属性
        /// <summary>
        /// 报警级别显示
        /// </summary>
        public virtual Visibility AlarmLevelVisibility { get; set; }
        /// <summary>
        /// 报警清除时间显示
        /// </summary>
        public virtual Visibility AlarmClearTimeVisibility { get; set; }
        #endregion

        #region 公开方法
        /// <summary>
        /// Returns null here, so without an override no context menu ever appears.
        /// </summary>
        public virtual ContextMenu GetContextMenu()
        {
            return null;
        }
        #endregion

        
    }


    public class ObjectGridView : UserControl
    {
        #region Public Properties
        public object ViewHeader
        {
            get { return GetValue(ViewHeaderProperty); }
            set { SetValue(ViewHeaderProperty, value); }
        }
        public static readonly DependencyProperty ViewHeaderProperty =
            DependencyProperty.Register("ViewHeader", typeof(object), typeof(ObjectGridView), new UIPropertyMetadata(null));
        public UiDataGridView DataGridView
        {
            get;
            protected set;
        }
        public TypeOfGridView TypeOfGridView
        {
            get;
            internal set;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Appends rather than replaces, so repeated calls build a multi-level sort with the first
        /// field as primary; does nothing while DataGridView is unset.
        /// </summary>
        public virtual void SortByField(string field, ListSortDirection sortType)
        {
            if (this.DataGridView != null)
                this.DataGridView.Items.SortDescriptions.Add(new SortDescription(field, sortType));
        }
        /// <summary>
        /// Empty hook that subclasses override to release what they hold.
        /// </summary>
        public virtual void ClearResource()
        { 
        }
        #endregion
        #region Events
        public event EventHandler<ObjectGridViewContextMenuEventArgs> ObjectGridViewContextMenuInited;
        #endregion

        #region Event Actions
        protected void OnObjectGridViewContextMenuInited(ObjectGridViewContextMenuEventArgs e)
        {
            if (ObjectGridViewContextMenuInited != null)
                ObjectGridViewContextMenuInited(this, e);
        }
        #endregion

    }
}
