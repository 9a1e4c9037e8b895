/*
 * Signs in to the server through a new Connection. Made with a connection string, it is the first
 * sign-in of the application and puts the connection in the ConnectionPool: any user, and Cancel
 * gives up. Made with an owner only, it asks the signed-in user to sign in again after the
 * application was locked: the user name is fixed, the sign-in only proves the password (its
 * connection is closed, and the pool keeps the one the loaded records hold), and the window cannot
 * be closed by the user until the sign-in succeeds; only Close from code (an automatic lock that
 * ends) closes it otherwise.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.SharedServices.Security;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.Events;

namespace Agilent.CyvaVik.UI.ShellSecurity
{
    public partial class SessionLoginDialogWindow : Window
    {
        readonly string _connectionString;
        readonly bool _isNewSession;
        bool _closeAllowed;

        /// <summary>Signs the current user in again.</summary>
        public SessionLoginDialogWindow(Window owner)
            : this(owner, ConnectionPool.GetConnection().ConnectionString, false)
        {
            var user = ConnectionPool.GetConnection().CurrentUser;
            UserNameInput.Text = user.UserName;
            UserNameInput.IsReadOnly = true;
            DomainInput.Text = user.Domain;
            DomainInput.IsEnabled = false;
            Prompt.Text = string.Format("The application is locked. {0}, enter your password to go on.", user.DomainAndName);
            CancelButton.Visibility = Visibility.Collapsed;
        }

        /// <summary>Signs a user in to the server at <paramref name="connectionString"/>.</summary>
        public SessionLoginDialogWindow(Window owner, string connectionString)
            : this(owner, connectionString, true)
        {
            Prompt.Text = string.Format("Sign in to {0}.", connectionString);
            var uri = new Uri(connectionString);
            if (Authentication.IsDomainRequired(uri))
                DomainInput.ItemsSource = Authentication.GetAvailableDomains(uri);
            else
                DomainLabel.Visibility = DomainInput.Visibility = Visibility.Collapsed;
        }

        SessionLoginDialogWindow(Window owner, string connectionString, bool isNewSession)
        {
            InitializeComponent();
            _connectionString = connectionString;
            _isNewSession = isNewSession;
            if (owner != null && owner.IsVisible)
                Owner = owner;
            else
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Closing += OnClosing;
        }

        /// <summary>The connection of the sign-in, once it succeeded.</summary>
        public Connection Connection { get; private set; }

        /// <summary>Closes the window even when no sign-in happened.</summary>
        public new void Close()
        {
            _closeAllowed = true;
            base.Close();
        }

        void OnClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = !_isNewSession && !_closeAllowed && Connection == null;
        }

        void OnSignIn(object sender, RoutedEventArgs e)
        {
            try
            {
                Connection = new Connection(_connectionString, UserNameInput.Text, DomainInput.Text ?? string.Empty, PasswordInput.Password);
            }
            catch (Exception exception)
            {
                Logger.Verbose(exception);
                ErrorText.Text = exception.Message;
                PasswordInput.Clear();
                return;
            }
            if (_isNewSession)
                ConnectionPool.SetConnection(Connection);
            else
            {
                Connection.Dispose();
                Connection = ConnectionPool.GetConnection();
            }
            ServiceFactory.Events.GetEvent<AuthenticatedEvent>().Publish(Connection.CurrentUser.UserName);
            DialogResult = true;
        }
    }
}
