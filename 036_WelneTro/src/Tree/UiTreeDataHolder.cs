/*
 * Holds the check state for one data node of a tree data view. Each IsChecked change is reported
 * to the owning view through OnNodeCheckedChanged, with the node and its new value. A holder
 * without a view raises no notification.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Collections.Generic;

namespace WelneTro.Tree
{
    using System.Windows;

    public class UiTreeDataHolder : DependencyObject
    {
        /// <summary>
        /// Defaults to false. Null is the mixed state that parent propagation assigns when children
        /// disagree.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register( "IsChecked", typeof( bool? ), typeof( UiTreeDataHolder ),
        new PropertyMetadata( false, ( sender, ex ) =>
        {
            UiTreeDataHolder holder = ( sender as UiTreeDataHolder );
            if ( holder != null && holder.TreeView != null )
            {
                holder.TreeView.OnNodeCheckedChanged( new DataNodeCheckedChangedEventArgs( holder.Data, holder.IsChecked ) );
            }
        } ) );
        /// <summary>
        /// Starts empty; nothing in this class adds to it.
        /// </summary>
        public List<UiTreeDataHolder> Children { get; private set; }
        public UiTreeDataNode Data { get; private set; }

        internal TreeDataView TreeView { get; set; }

        private UiTreeDataHolder()
        {
            Children = new List<UiTreeDataHolder>();
        }

        public UiTreeDataHolder( UiTreeDataNode treeDataNode, TreeDataView treeView )
            : this()
        {
            Data = treeDataNode;
            TreeView = treeView;
        }

        public bool? IsChecked
        {
            get { return (bool?)GetValue( IsCheckedProperty ); }
            set { SetValue( IsCheckedProperty, value ); }
        }
    }
}
