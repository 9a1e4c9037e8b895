/*
 * Code-behind for a search view: Enter in the pattern box runs the search, and Enter in the result
 * grid passes the grid's selected items to the command held in its Tag. The handlers share one
 * flag, so Enter searches again only after the text or the parameters change.
 */
using Microsoft.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Agilent.CyvaVik.UI.Configuration.Views
{
    /// <summary>
    /// Interaction logic for UserMultiSearchView.xaml
    /// </summary>
    public partial class UserMultiSearchView : UserControl
    {
        public UserMultiSearchView()
        {
            this.InitializeComponent();
            DataGridContextHelper helper = new DataGridContextHelper();
        }

        /// <summary>
        /// Occurs when a key is pressed in the ItemsList control.
        /// </summary>
        private void ItemsList_KeyDown(object sender, KeyEventArgs e)
        {
            // Get the selected items and pass them to the command when the RETURN key is pressed
            if (e.Key == Key.Return)
            {
                Microsoft.Windows.Controls.DataGrid itemsList = (Microsoft.Windows.Controls.DataGrid)sender;
                ICommand cmd = itemsList.Tag as ICommand;
                if (cmd != null)
                    cmd.Execute(itemsList.SelectedItems);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Starts true so the first Enter searches; it is cleared after each search and set again
        /// by text or parameter changes.
        /// </summary>
        private bool _paramsChanged = true;

        private void Search_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && _paramsChanged)
            {
                _paramsChanged = false;
                // TextBox Text normally updates its source only on lost focus, so the binding is
                // pushed first so that the command sees the pattern just typed.
                var be = SearchPattern.GetBindingExpression(TextBox.TextProperty);
                if (be != null)
                    be.UpdateSource();
                SearchButton.Command.Execute(DataContext);
                e.Handled = true;
            }
        }

        private void OnParamsChanged(object sender, EventArgs e)
        {
            _paramsChanged = true;
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            _paramsChanged = false;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            _paramsChanged = true;
        }
    }
}
