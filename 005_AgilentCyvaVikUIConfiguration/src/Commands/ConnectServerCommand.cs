/*
 * Lets the user switch the application to another server chosen in the servers list. Execute asks
 * for confirmation, tests the chosen server's address, and asks again if the test fails. It then
 * stores the new server through the connection extension and restarts the application. CanExecute
 * keeps the command disabled for the server that is already connected, and both methods share the
 * connection extension fetched once in the constructor.
 */
using System;
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.UI.Configuration.ViewModels;
using Agilent.CyvaVik.UI.Controls;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.Tools;

namespace Agilent.CyvaVik.UI.Configuration.Commands
{
    public class ConnectServerCommand : ViewPartCommand<ServersListViewModel>
    {
        /// <summary>
        /// Fetched once at construction, then read in CanExecute for the connected server's Id and
        /// used in Execute to change the server.
        /// </summary>
        private readonly IConnectionExtension _connectionExtension;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectServerCommand"/> class.
        /// </summary>
        public ConnectServerCommand()
        {
            Name = UIElements.CmdConnectToServer;
            SetImage("RibbonConnect.png");
            ToolTip = UIElements.ToolTipConnectServerCommand;
            _connectionExtension = ServiceFactory.Get<IConnectionExtension>();
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(ServersListViewModel parameter)
        {
            // Every failure in this block goes to the single handler below, including an address
            // the Uri constructor rejects and any error from the server change or the restart.
            try
            {
                // Ask to confirm
                if (MessageBoxDialogResult.OK != ServiceFactory.StandardDialogs.ShowConfirmationDialog(MessageBoxMode.OkCancel, 
                        Messages.ConnectAnotherServerConfirmation, 
                        parameter.SelectedItem.Name))
                {
                    // Cancelling the first dialog leaves the connection as it was.
                    return;
                }

                var url = new Uri(parameter.SelectedItem.Address);
                var isAvailable = Connection.Test(url, false);
                // A failed test does not block the switch: the user can still go ahead after a
                // second confirmation, and only Cancel there stops it.
                if (!isAvailable)
                {
                    if (MessageBoxDialogResult.OK != ServiceFactory.StandardDialogs.ShowConfirmationDialog(MessageBoxMode.OkCancel,
                                Messages.ConnectAnotherUnavailableServerConfirmation, 
                                parameter.SelectedItem.Name))
                    {
                        return;
                    }
                }

                // The change is made before the restart, and the restart is reached only if the
                // change did not throw.
                _connectionExtension.ChangeConnectionServer(parameter.SelectedItem.Id);
                ApplicationManager.RestartApplication();
            }
            catch (Exception ex)
            {
                ErrorHandler.Handle(Errors.CannotChangeConnectionServer, ex);
            }
        }

        /// <summary>
        /// Determines whether this instance can execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///     <c>true</c> if this instance can execute; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanExecute(ServersListViewModel parameter)
        {
            // The command is disabled when there is no list or no selection, and when the selected
            // server's Id equals the connected server's Id, so the target must differ from the
            // current one.
            return parameter != null && 
                   parameter.SelectedItem != null && 
                   parameter.SelectedItem.Id != _connectionExtension.ConnectedServer.Id;
        }
    }
}
