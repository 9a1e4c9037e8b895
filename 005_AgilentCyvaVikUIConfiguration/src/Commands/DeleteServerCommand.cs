using System;
using Agilent.CyvaVik.UI.Configuration.ViewModels;
using Agilent.CyvaVik.UI.Configuration.Events;
using Agilent.CyvaVik.UI.Controls;
using Agilent.CyvaVik.UI.Infrastructure;

namespace Agilent.CyvaVik.UI.Configuration.Commands
{
    public class DeleteServerCommand : ViewPartCommand<ServersListViewModel>
    {
        private readonly IConnectionExtension _connectionExtension;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteServerCommand"/> class.
        /// </summary>
        public DeleteServerCommand()
        {
            Name = UIElements.CmdDeleteServer;
            SetImage("RibbonDelete.png");
            ToolTip = UIElements.ToolTipDeleteServerCommand;
            _connectionExtension = ServiceFactory.Get<IConnectionExtension>();
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(ServersListViewModel parameter)
        {
            // Ask to confirm
            if (MessageBoxDialogResult.OK != ServiceFactory.StandardDialogs.ShowConfirmationDialog(MessageBoxMode.OkCancel, 
                    Messages.GenericDeleteConfirmation, 
                    parameter.SelectedItem.Name))
            {
                return;
            }

            try
            {
                _connectionExtension.RemoveServer(parameter.SelectedItem.Id);
                ServiceFactory.Events.GetEvent<RefreshServerListEvent>().Publish(null);
            }
            catch (Exception ex)
            {
                ErrorHandler.Handle(Errors.CannotDeleteServer, ex);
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
            return parameter != null && 
                parameter.SelectedItem != null && 
                parameter.SelectedItem.Id != _connectionExtension.LocalConnectionId &&
                parameter.SelectedItem.Id != _connectionExtension.ConnectedServer.Id; // Can't delete  current connected server
        }
    }
}
