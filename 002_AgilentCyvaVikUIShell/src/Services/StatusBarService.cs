/*
 * The shell's status bar: a message, a progress bar and the signed-in user's text, side by side in
 * the shell's status bar grid. The progress bar shows only while a progress is given.
 */
using System.Windows;
using System.Windows.Controls;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.Services;
using Agilent.CyvaVik.UI.Shell.Views;

namespace Agilent.CyvaVik.UI.Shell.Services
{
    internal class StatusBarService : IStatusBarService
    {
        readonly MessageStatusBar _message = new MessageStatusBar();
        readonly ProgressStatusBar _progress = new ProgressStatusBar { Width = 150, Visibility = Visibility.Collapsed };
        readonly SecurityStatusBar _security = new SecurityStatusBar();

        public StatusBarService()
        {
            var grid = ServiceFactory.Get<ShellView>().StatusBarGrid;
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Add(grid, _message, 0);
            Add(grid, _progress, 1);
            Add(grid, _security, 2);
        }

        static void Add(Grid grid, UIElement element, int column)
        {
            Grid.SetColumn(element, column);
            grid.Children.Add(element);
        }

        public void ShowMessage(string message)
        {
            _message.Message.Text = message;
        }

        public void ShowProgress(double? percent)
        {
            _progress.Visibility = percent.HasValue ? Visibility.Visible : Visibility.Collapsed;
            _progress.ProgressBar.Value = percent ?? 0;
        }

        public void ShowSecurityStatus(string text)
        {
            _security.SecurityText.Text = text;
        }

        /// <summary>Shows the signed-in user's text.</summary>
        public void RegisterSecurityStatusBar(string text)
        {
            ShowSecurityStatus(text);
        }
    }
}
