/*
 * Event data naming which kind of grid view raised an event and carrying that view; both values
 * are set by the constructor and are read-only to code outside this class.
 */
using System;
using SyvoRo.Windows.Controls;

namespace WelneTro.Alarm.AlarmEventsList.ObjectGridViews
{
    public class ObjectGridViewEventArgs : EventArgs
    {
        /// <summary>
        /// 表格视图的类型
        /// </summary>
        public TypeOfGridView TypeOfGridView
        { 
            get;
            private set; 
        }

        /// <summary>
        /// 表格视图
        /// </summary>
        public ObjectGridView ObjectGridView
        {
            get;
            private set;
        }

        public ObjectGridViewEventArgs(TypeOfGridView typeOfGridView, ObjectGridView objectGridView)
        {
            this.TypeOfGridView = typeOfGridView;
            this.ObjectGridView = objectGridView;
        }
    }
}
