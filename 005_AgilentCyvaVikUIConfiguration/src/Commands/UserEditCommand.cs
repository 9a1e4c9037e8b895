/*
 * Opens a modal UserDetailsViewModel for the user selected in the users management view; it is
 * enabled only while a user is selected, and failures are passed to ErrorHandler.
 */
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Users;

namespace Agilent.CyvaVik.UI.Configuration.Commands
{
	public class UserEditCommand : ViewPartCommand<UsersManagementViewModel>
	{
		public UserEditCommand()
		{
			Name = ToolTip = UIElements.CmdUserEdit;
			SetImage("RibbonEdit.png");
			ToolTip = UIElements.ToolTipUserEditCommand;
		}

		public override void Execute(UsersManagementViewModel parameter)
		{
			try
			{
				// Relies on CanExecute having confirmed that SelectedUser is set.
				ServiceFactory.UserDialogs.ShowModalWindow(new UserDetailsViewModel(parameter.SelectedUser));
			}
			catch (System.Exception ex)
			{
				ErrorHandler.Handle(Errors.FailedToEditUserDetails, ex);
			}
		}

		public override bool CanExecute(UsersManagementViewModel parameter)
		{
			return parameter != null && parameter.SelectedUser != null;
		}
	}
}
