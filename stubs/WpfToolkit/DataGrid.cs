/*
 * Stand-in for the WPF Toolkit's Microsoft.Windows.Controls.DataGrid, which the configuration
 * module's views use through the toolkit's XAML namespace: the data grid that WPF itself has
 * carried since .NET 4, System.Windows.Controls.DataGrid, under the toolkit's name.
 */
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/wpf/2008/toolkit", "Microsoft.Windows.Controls")]

namespace Microsoft.Windows.Controls
{
    public class DataGrid : System.Windows.Controls.DataGrid
    {
    }
}
