// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// UiDataGridView.CanMultiSort, whether the rows can be sorted by several columns at once (Shift+click).
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace VCom.Windows.UiDataGridViewControl
{
    public static class UiDataGridViewMultiSort
    {
        public static readonly DependencyProperty CanMultiSortProperty = DependencyProperty.RegisterAttached("CanMultiSort", typeof(bool), typeof(UiDataGridViewMultiSort),
            new PropertyMetadata(true, (d, e) =>
            {
                DataGrid grid = (DataGrid)d;
                grid.Sorting -= Grid_Sorting;
                if (!(bool)e.NewValue)
                {
                    grid.Sorting += Grid_Sorting;
                }
            }));

        extension(UiDataGridView grid)
        {
            /// <summary>Whether Shift+click adds a column to the sort; when false a click sorts by that column only.</summary>
            public bool CanMultiSort
            {
                get { return (bool)grid.GetValue(CanMultiSortProperty); }
                set { grid.SetValue(CanMultiSortProperty, value); }
            }
        }

        static void Grid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            DataGrid grid = (DataGrid)sender;
            foreach (DataGridColumn column in grid.Columns)
            {
                if (column != e.Column)
                {
                    column.SortDirection = null;
                }
            }
            ListSortDirection direction = e.Column.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            grid.Items.SortDescriptions.Clear();
            grid.Items.SortDescriptions.Add(new SortDescription(e.Column.SortMemberPath, direction));
            e.Column.SortDirection = direction;
            e.Handled = true;
        }
    }
}
