/*
 * WPF user control whose code-behind only builds the layout declared in its XAML markup.
 */
namespace Agilent.CyvaVik.UI.Configuration.GridColumns
{
    using System.Windows.Controls;
    /// <summary>
    /// Interaction logic for ColumnEditorView.xaml
    /// </summary>
    public partial class ColumnEditorView : UserControl
    {
        public ColumnEditorView()
        {
            // Loads the XAML-declared elements; without this call the control shows nothing.
            InitializeComponent();
        }
    }
}
