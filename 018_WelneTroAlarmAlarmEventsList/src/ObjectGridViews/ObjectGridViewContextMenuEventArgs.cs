/*
 * Carries a context menu together with the grid view type and grid view passed to the base event
 * arguments; the menu is set once in the constructor and is read-only afterwards.
 */
using System.Windows.Controls;

namespace WelneTro.Alarm.AlarmEventsList.ObjectGridViews
{
    public class ObjectGridViewContextMenuEventArgs : ObjectGridViewEventArgs
    {
        public ContextMenu ContextMenu
        {
            get;
            private set;
        }

        public ObjectGridViewContextMenuEventArgs(TypeOfGridView typeOfGridView, ObjectGridView objectGridView,
            ContextMenu contextMenu)
            : base(typeOfGridView, objectGridView)
        {
            ContextMenu = contextMenu;
        }
    }
}
