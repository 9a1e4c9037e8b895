/*
 * Unmaps the selected external user after a Yes/No confirmation, then publishes UserUnmappedEvent
 * with that user. The user who is currently logged in cannot be removed, and any failure is passed
 * to ErrorHandler.
 */
using System;
using Agilent.CyvaVik.UI.Controls;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Users;

namespace Agilent.CyvaVik.UI.Configuration.Commands
{
	public class ExternalUserRemoveCommand : ViewPartCommand<UsersManagementViewModel>
	{
		/// <summary>
		/// Read once in the constructor from the pooled connection, so it holds whoever was logged
		/// in when the command was created.
		/// </summary>
		private readonly int _currentUserId;

		public ExternalUserRemoveCommand()
		{
			Name = ToolTip = UIElements.CmdUserRemove;
			SetImage("RibbonDelete.png");
			ToolTip = UIElements.ToolTipExternalUserRemoveCommand;

            var connection = ConnectionPool.GetConnection();
		    _currentUserId = connection.CurrentUser.UserId;
		}

		public override void Execute(UsersManagementViewModel parameter)
		{
			try
			{
				if (ServiceFactory.StandardDialogs.ShowConfirmationDialog(MessageBoxMode.YesNo, Messages.GenericRemoveConfirmation, parameter.SelectedUser.Title) == MessageBoxDialogResult.Yes)
				{
					parameter.SelectedUser.OriginalUser.Unmap();
					ServiceFactory.Events.GetEvent<Events.UserUnmappedEvent>().Publish(parameter.SelectedUser.OriginalUser);
				}
			}
			catch (Exception ex)
			{
				ErrorHandler.Handle(Errors.FailedToDeleteUser, ex);
			}
		}

		public override bool CanExecute(UsersManagementViewModel parameter)
		{
			// Disables removal of the account that is currently logged in by comparing against the
			// id captured at construction.
			return parameter != null && parameter.SelectedUser != null && parameter.SelectedUser.OriginalUser.Id != _currentUserId;
		}
	}
}
