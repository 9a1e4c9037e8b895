/*
 * Opens a modal multi-user search over external accounts, preset to the current user's domain, and
 * maps the users the operator picks. OnMappedUserSelected is the dialog's save action. It maps
 * users one at a time and publishes UserMappedEvent for each success. It then either closes the
 * dialog or leaves only the failed users selected and lists their names.
 */
using System;
using System.Collections.Generic;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.SharedServices.Security;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.SearchStrategies;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Users;
using Agilent.CyvaVik.UI.Infrastructure;
using System.Linq;

namespace Agilent.CyvaVik.UI.Configuration.Commands
{
	public class UserImportCommand : ViewPartCommand<UsersManagementViewModel>
	{
		public UserImportCommand()
		{
			Name = ToolTip = UIElements.CmdUserImport;
			SetImage("RibbonImport.png");
			ToolTip = UIElements.ToolTipUserImportCommand;
		}

		public override void Execute(UsersManagementViewModel parameter)
		{
            try
            {
                var connection = ConnectionPool.GetConnection();
                var strategy = ServiceFactory.Get<ExternalSearchStrategy>();
                var viewModel = new UserMultiSearchViewModel(strategy, SearchOptionsEnum.Users)
                {
                    SaveCommand = new RelayCommand<UserMultiSearchViewModel>(OnMappedUserSelected, CanOnMappedUserSelected),
                    SelectedDomain = connection.Security.GetMappedUserById(connection.CurrentUser.UserId).Domain
                };
                ServiceFactory.UserDialogs.ShowModalWindow(viewModel);
            }
            catch (Exception ex)
            {
                ErrorHandler.Handle(Errors.FailedToMapUserDuringImport, ex);
            }
		}

		private static void OnMappedUserSelected(UserMultiSearchViewModel model)
		{
			var items = model.SelectedItems.Cast<UserSimpleViewModel>();
			var removedUsers = new List<BasicSecurityActor>();
			var failedUserNames = new List<string>();
			foreach (var selectedUser in items)
			{
				try
				{
					var user = selectedUser.OriginalUser;
					user.Map();
					ServiceFactory.Events.GetEvent<Events.UserMappedEvent>().Publish(user);
					// Collects successes so they can be dropped from the selection if another user
					// fails.
					removedUsers.Add(selectedUser);
				}
				catch (UserAlreadyMappedException)
				{
					Logger.Warning("Trying to import already mapped user {0}", selectedUser.Title);
					failedUserNames.Add(selectedUser.Title);
				}
				catch (Exception ex)
				{
					Logger.Warning(string.Format("Failed to map user {0}", selectedUser.Title), ex);
					failedUserNames.Add(selectedUser.Title);
				}
			}

			// Example: picking A, B and C where B is already mapped maps A and C, removes them
			// from the selection, leaves B selected, reports "B" and keeps the dialog open. With
			// no failures, the dialog closes with true.
			if (failedUserNames.Count > 0)
			{
				model.SelectedItems.RemoveRangeAndNotifyOnce(removedUsers);
				ServiceFactory.StandardDialogs.ShowDetailedInformationDialog(Messages.CannotMapUsers, string.Join(", ", failedUserNames.ToArray()));
			}
			else
			{
				model.Close(true);
			}
		}

		private static bool CanOnMappedUserSelected(UserMultiSearchViewModel model)
		{
			// Save is enabled only once at least one user is selected.
			return model != null && model.SelectedItems.Any();
		}

		public override bool CanExecute(UsersManagementViewModel parameter)
		{
			return true;
		}
	}
}
