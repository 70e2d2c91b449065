/*
 * An ObservableCollection that records an owner object given at construction. It makes the base
 * class's protected PropertyChanged event public by forwarding add and remove to it.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace WelneTro.TreeView.Tree
{
    /// <summary>
    /// 带所有者的可通知列表 (所有者为树视图或父节点)
    /// </summary>
    public class ObservableList<T> : ObservableCollection<T>
    {
        public ObservableList(object owner)
        {
            Owner = owner;
        }

        /// <summary>
        /// 列表的所有者
        /// </summary>
        public object Owner { get; private set; }

        public new event PropertyChangedEventHandler PropertyChanged
        {
            add { base.PropertyChanged += value; }
            remove { base.PropertyChanged -= value; }
        }
    }
}
