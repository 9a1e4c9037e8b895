/*
 * Drives the start's connection to the server: a splash window shows the application's name and
 * the current step; Connect signs in through a new 003 Connection (anonymously when the server
 * needs no sign-in, by single sign-on when the server and the user's setting allow it, else through
 * the sign-in window) and puts it in the ConnectionPool. A failure to reach the server, then or
 * later (ErrorHandler hands such failures here), is shown with the server's address. Dispose closes
 * the splash and the connection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.SharedServices.Security;
using Agilent.CyvaVik.UI.Common;
using Agilent.CyvaVik.UI.Controls;
using Agilent.CyvaVik.UI.Environment;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.Events;
using Agilent.CyvaVik.UI.ShellSecurity;

namespace Agilent.CyvaVik.UI.Shell.Services
{
    internal class ConnectionController : IDisposable
    {
        /// <summary>The user's single sign-on setting, which the configuration module's servers list sets.</summary>
        const string SingleSignOnEnabledKey = "SSOEnabled";

        readonly IConnectionExtension _connectionExtension;
        readonly string _applicationName;
        Window _splash;
        TextBlock _message;

        public ConnectionController(IConnectionExtension connectionExtension, string applicationName)
        {
            _connectionExtension = connectionExtension;
            _applicationName = applicationName;
        }

        public void ShowSplash()
        {
            if (_splash != null)
                return;
            _message = new TextBlock { Margin = new Thickness(0, 16, 0, 0), TextWrapping = TextWrapping.Wrap };
            var content = new StackPanel { Margin = new Thickness(24), VerticalAlignment = VerticalAlignment.Center };
            content.Children.Add(new TextBlock { Text = _applicationName, FontSize = 24 });
            content.Children.Add(_message);
            _splash = new Window
            {
                Title = _applicationName,
                Content = content,
                Width = 420,
                Height = 200,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            _splash.Show();
            _splash.Refresh();
        }

        public void ShowMessage(string message)
        {
            Logger.Verbose(message);
            if (_splash == null)
                return;
            _message.Text = message;
            _splash.Refresh();
        }

        public void HideSplash()
        {
            if (_splash == null)
                return;
            _splash.Close();
            _splash = null;
        }

        /// <summary>True when the application is signed in to its server.</summary>
        public bool Connect()
        {
            var connectionString = _connectionExtension.ConnectionString;
            ShowMessage(UIElements.BootstrapperConnectingToSharedServices);
            try
            {
                var uri = new Uri(connectionString);
                Connection connection;
                if (!Authentication.IsLoginRequired(uri))
                    connection = new Connection(connectionString);
                else if (Authentication.IsSingleSignOnEnabled(uri) && Authentication.IsSingleSignOnPossible(uri)
                         && UsersConfiguration.Current.GetWithDefault(SingleSignOnEnabledKey, true))
                {
                    connection = new Connection(connectionString, true);
                    ServiceFactory.Events.GetEvent<AuthenticatedEvent>().Publish(connection.CurrentUser.UserName);
                }
                else
                {
                    var login = new SessionLoginDialogWindow(_splash, connectionString);
                    if (login.ShowDialog() != true)
                    {
                        Logger.Info(Errors.UserIsNotConnected);
                        return false;
                    }
                    connection = login.Connection;
                }
                ConnectionPool.SetConnection(connection);
                return true;
            }
            catch (Exception exception)
            {
                OnConnectionFailure(exception);
                return false;
            }
        }

        public void OnConnectionFailure(Exception exception)
        {
            Logger.Error(exception);
            HideSplash();
            ServiceFactory.StandardDialogs.ShowDialog(MessageBoxType.Error,
                string.Format(Errors.CouldNotConnect, _connectionExtension.ConnectionString), MessageBoxMode.Ok, exception.Message, exception.ToString());
        }

        public void Dispose()
        {
            HideSplash();
            ConnectionPool.Release();
        }
    }
}
