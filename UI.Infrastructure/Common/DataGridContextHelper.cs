/*
 * Lets the columns of a data grid bind to the grid's DataContext: columns are not in the visual
 * tree and inherit nothing, so the DataContext property is given to DataGridColumn too and each
 * grid, once loaded, hands its DataContext (and every later change of it) to its columns. Creating
 * one instance (the views do it in their constructors) runs the registration once.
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
            EventManager.RegisterClassHandler(typeof(DataGrid), FrameworkElement.LoadedEvent, new RoutedEventHandler(OnLoaded));
        }

        static void OnLoaded(object sender, RoutedEventArgs e)
        {
            var grid = (DataGrid)sender;
            grid.DataContextChanged -= OnDataContextChanged;
            grid.DataContextChanged += OnDataContextChanged;
            HandOn(grid);
        }

        static void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            HandOn((DataGrid)sender);
        }

        static void HandOn(DataGrid grid)
        {
            foreach (var column in grid.Columns)
                column.SetValue(FrameworkElement.DataContextProperty, grid.DataContext);
        }
    }
}
