/*
 * Deletes the user selected in the users management view after the user confirms, then publishes
 * UserDeletedEvent with the deleted user. The current user's Id is read once from the pooled
 * connection at construction. CanExecute compares the selection against that Id, so the command is
 * disabled for the signed-in account.
 */
using System;
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Users;
using Agilent.CyvaVik.UI.Controls;
using Agilent.CyvaVik.UI.Configuration.Events;
using Agilent.CyvaVik.UI.Infrastructure;

namespace Agilent.CyvaVik.UI.Configuration.Commands
{
    public class InternalUserRemoveCommand : ViewPartCommand<UsersManagementViewModel>
    {
        /// <summary>
        /// Set only in the constructor, since the field is readonly, so the comparison uses the
        /// user who was signed in when the command was created.
        /// </summary>
        private readonly int _currentUserId;

        public InternalUserRemoveCommand()
        {
            Name = ToolTip = UIElements.CmdUserRemove;
            SetImage("RibbonDelete.png");
            ToolTip = UIElements.ToolTipInternalUserRemoveCommand;
            Connection connection = ConnectionPool.GetConnection();
            _currentUserId = connection.CurrentUser.UserId;
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(UsersManagementViewModel parameter)
        {
            try
            {

                // Ask to confirm
                if (MessageBoxDialogResult.OK == ServiceFactory.StandardDialogs.ShowConfirmationDialog(MessageBoxMode.OkCancel,
                        Messages.GenericRemoveConfirmation, parameter.SelectedUser.Title))
                {
                    // Delete runs before the event is published, so the event goes out only if the
                    // deletion did not throw. Choosing Cancel skips both.
                    parameter.SelectedUser.OriginalUser.Delete();
                    ServiceFactory.Events.GetEvent<UserDeletedEvent>().Publish(parameter.SelectedUser.OriginalUser);
                }
            }
            catch (Exception ex)
            {
                // Failures from the dialog, the delete or the publish are all reported under
                // FailedToDeleteUser.
                ErrorHandler.Handle(Errors.FailedToDeleteUser, ex);
            }
        }

        /// <summary>
        /// Determines whether this instance can execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///     <c>true</c> if this instance can execute; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanExecute(UsersManagementViewModel parameter)
        {
            // Admin can't delete himself
            return 
                parameter != null &&
                parameter.SelectedUser != null && 
                parameter.SelectedUser.OriginalUser.Id != _currentUserId;                
        }
    }
}
