/*
 * Lets the columns of a data grid bind to the grid's DataContext: columns are not in the visual
 * tree and inherit nothing, so the DataContext property is given to DataGridColumn too and every
 * change of a grid's DataContext is handed on to its columns. Creating one instance (the views do
 * it in their constructors) runs the registration once.
 */
using System.Windows;
using System.Windows.Controls;

namespace Agilent.CyvaVik.UI
{
    public class DataGridContextHelper
    {
        static DataGridContextHelper()
        {
            FrameworkElement.DataContextProperty.AddOwner(typeof(DataGridColumn));
            FrameworkElement.DataContextProperty.OverrideMetadata(typeof(DataGrid),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnDataContextChanged));
        }

        static void OnDataContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as DataGrid;
            if (grid == null)
                return;
            foreach (var column in grid.Columns)
                column.SetValue(FrameworkElement.DataContextProperty, e.NewValue);
        }
    }
}
