// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// UiDataGridView and DataGridRowHelper, its data grid (a thin subclass of WPF's DataGrid) and the
// helper that finds a row's cells.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Media;

namespace VCom.Windows.UiDataGridViewControl
{
    public class UiDataGridView : DataGrid
    {
        public static readonly DependencyProperty ConfigNameProperty = DependencyProperty.Register("ConfigName", typeof(string), typeof(UiDataGridView));

        /// <summary>The name the grid's layout is known by.</summary>
        public string ConfigName
        {
            get { return (string)GetValue(ConfigNameProperty); }
            set { SetValue(ConfigNameProperty, value); }
        }

        /// <summary>The row under the mouse; null when there is none.</summary>
        public DataGridRow RowFromMousePos()
        {
            return RowFromRelativePosition(Mouse.GetPosition(this));
        }

        /// <summary>The row at a point relative to the grid; null when there is none.</summary>
        public DataGridRow RowFromRelativePosition(Point point)
        {
            return FindAt<DataGridRow>(point);
        }

        /// <summary>The column of the cell or header at a point relative to the grid; null when there is none.</summary>
        public DataGridColumn ColumnFromRelativePosition(Point point)
        {
            DataGridCell cell = FindAt<DataGridCell>(point);
            if (cell != null)
            {
                return cell.Column;
            }
            DataGridColumnHeader header = FindAt<DataGridColumnHeader>(point);
            return header == null ? null : header.Column;
        }

        T FindAt<T>(Point point) where T : DependencyObject
        {
            DependencyObject hit = InputHitTest(point) as DependencyObject;
            while (hit != null && !(hit is T))
            {
                hit = hit is Visual || hit is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(hit) : LogicalTreeHelper.GetParent(hit);
            }
            return hit as T;
        }

        /// <summary>Sorts the rows again by the current sort columns.</summary>
        public void RefreshSort()
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(ItemsSource ?? Items);
            if (view != null)
            {
                view.Refresh();
            }
        }
    }

    public static class DataGridRowHelper
    {
        /// <summary>The row's cells, by column; empty until the row has been laid out.</summary>
        public static List<DataGridCell> GetDataGridCells(DataGridRow row)
        {
            List<DataGridCell> cells = new List<DataGridCell>();
            if (row == null)
            {
                return cells;
            }
            DataGridCellsPresenter presenter = FindChild<DataGridCellsPresenter>(row);
            if (presenter == null)
            {
                row.ApplyTemplate();
                presenter = FindChild<DataGridCellsPresenter>(row);
            }
            if (presenter == null)
            {
                return cells;
            }
            for (int i = 0; i < presenter.Items.Count; i++)
            {
                DataGridCell cell = presenter.ItemContainerGenerator.ContainerFromIndex(i) as DataGridCell;
                if (cell != null)
                {
                    cells.Add(cell);
                }
            }
            return cells;
        }

        static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? FindChild<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
