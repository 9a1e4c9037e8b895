/*
 * Imports external groups by mapping them into the application. Execute opens a multi-select
 * search dialog over groups, using the search strategy from ServiceFactory and preselecting the
 * domain of the current user's mapped account. The dialog's save command runs
 * OnMappedGroupSelected and is enabled by CanOnMappedGroupSelected. OnMappedGroupSelected maps
 * each chosen group and publishes GroupMappedEvent for each success, then either closes the dialog
 * or keeps it open and lists the failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.CyvaVik.SharedServices.Security;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Groups;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.SearchStrategies;
using Agilent.CyvaVik.UI.Controls;
using Agilent.CyvaVik.UI.Configuration.Events;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.Services;

namespace Agilent.CyvaVik.UI.Configuration.Commands
{
    public class GroupImportCommand : ViewPartCommand<GroupManagementViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupImportCommand"/> class.
        /// </summary>
        public GroupImportCommand()
        {
            Name = ToolTip = UIElements.CmdImport;
            SetImage("RibbonImport.png");
            ToolTip = UIElements.ToolTipGroupImportCommand;
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(GroupManagementViewModel parameter)
        {
            try
            {
                var connection = ConnectionPool.GetConnection();
                var searchStrategy = ServiceFactory.Get<ExternalSearchStrategy>();
                // The connection is used only to look up the current user's mapped account, and
                // that account's Domain preselects the domain in the search dialog. A failure in
                // this lookup is reported as FailedToImportGroup.
                UserMultiSearchViewModel model = new UserMultiSearchViewModel(searchStrategy, SearchOptionsEnum.Groups)
                                                     {
                                                         SaveCommand = new RelayCommand<UserMultiSearchViewModel>(OnMappedGroupSelected, CanOnMappedGroupSelected),
                                                         SelectedDomain = connection.Security.GetMappedUserById(connection.CurrentUser.UserId).Domain,
                                                     };
                
                ServiceFactory.UserDialogs.ShowModalWindow(model);
            }
            catch (Exception ex)
            {
                ErrorHandler.Handle(Errors.FailedToImportGroup, ex);            
            }
        }

        /// <summary>
        /// Called when the dialog's save command fires. Every selected item must be a
        /// GroupSimpleViewModel whose OriginalGroup is an ExternalGroup, because both casts rely on
        /// it.
        /// </summary>
        public void OnMappedGroupSelected(UserMultiSearchViewModel model)
        {
            var selected = model.SelectedItems.Cast<GroupSimpleViewModel>();
            List<BasicSecurityActor> mapped = new List<BasicSecurityActor>();
            // Successes are collected in mapped and failed titles in errors, so one failing group
            // does not stop the rest from being processed.
            List<string> errors = new List<string>();
            foreach (var group in selected)
            {
                try
                {
                    // Map group
                    var externalGroup = (ExternalGroup)group.OriginalGroup;
                    externalGroup.Map();
                    // The event is published only after Map returns without throwing, so listeners
                    // never hear about a group that failed to map.
                    ServiceFactory.Events.GetEvent<GroupMappedEvent>().Publish(externalGroup);
                    mapped.Add(group);
                }
                catch (Agilent.CyvaVik.Security.UserAlreadyMappedException)
                {
                    // An already-mapped group is logged and counted as a failure, not as a
                    // success.
                    Logger.Warning("Trying to import already mapped group {0}", group.Title);
                    errors.Add(group.Title);
                }
                catch (Exception ex)
                {
                    Logger.Warning(string.Format("Failed to map group {0}", group.Title), ex);
                    errors.Add(group.Title);
                }
            }

            if (errors.Count > 0)
            {
                // On any failure, the groups that did map are removed from the selection and the
                // dialog stays open, so saving again retries only the failed ones. For example,
                // selecting A, B and C where B fails leaves only B selected and shows "B".
                model.SelectedItems.RemoveRangeAndNotifyOnce(mapped);
                ServiceFactory.StandardDialogs.ShowDetailedInformationDialog(Messages.CannotMapGroups, string.Join(", ", errors.ToArray()));
            }
            else
            {
                // The dialog is closed only when every selected group mapped without error.
                model.Close(true);
            }
        }

        public bool CanOnMappedGroupSelected(UserMultiSearchViewModel model)
        {
            // Save stays disabled until at least one item is selected.
            return model != null && model.SelectedItems.Any();
        }

        /// <summary>
        /// Determines whether this instance can execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///     <c>true</c> if this instance can execute; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanExecute(GroupManagementViewModel parameter)
        {
            // Import does not depend on which group is selected in the management view.
            return true;
        }
    }
}
