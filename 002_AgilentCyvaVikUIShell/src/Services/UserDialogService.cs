/*
 * Shows a dialog view model in a modal window over the main window: the window's content is the
 * view model, which its data template (from a module's resources) shows, and its title follows the
 * view model's. The view model's Close ends the dialog with its result; closing the window closes
 * the view model with a negative result.
 */
using System.Windows;
using System.Windows.Data;
using Agilent.CyvaVik.UI.Infrastructure.Services;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;

namespace Agilent.CyvaVik.UI.Shell.Services
{
    internal class UserDialogService : IUserDialogService
    {
        public bool ShowModalWindow(DialogContentViewModel viewModel)
        {
            var type = viewModel.GetType();
            while (type != null && Application.Current.TryFindResource(new DataTemplateKey(type)) == null)
                type = type.BaseType;
            if (type == null)
                throw new LayoutException(string.Format("No view is registered for {0}.", viewModel.GetType().FullName));

            var window = new Window
            {
                Content = viewModel,
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            window.SetBinding(Window.TitleProperty, new Binding("Title") { Source = viewModel });
            var owner = Application.Current.MainWindow;
            if (owner != null && owner.IsVisible)
                window.Owner = owner;
            else
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            var windowClosed = false;
            viewModel.Closed += (sender, e) =>
            {
                if (!windowClosed)
                    window.Close();
            };
            window.Closed += (sender, e) =>
            {
                windowClosed = true;
                viewModel.Close(false);
            };
            window.ShowDialog();
            return viewModel.DialogResult;
        }
    }
}
