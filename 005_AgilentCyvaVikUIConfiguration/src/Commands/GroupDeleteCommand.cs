using System;
using Agilent.CyvaVik.SharedServices.Security;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Groups;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.SearchStrategies;
using Agilent.CyvaVik.UI.Controls;
using Agilent.CyvaVik.UI.Configuration.Events;
using Agilent.CyvaVik.UI.Infrastructure;

namespace Agilent.CyvaVik.UI.Configuration.Commands
{
    public class GroupDeleteCommand : ViewPartCommand<GroupManagementViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupDeleteCommand"/> class.
        /// </summary>
        public GroupDeleteCommand()
        {
            Name = ToolTip = UIElements.BtnDelete;
            SetImage("RibbonDelete.png");
            ToolTip = UIElements.ToolTipGroupDeleteCommand;
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(GroupManagementViewModel parameter)
        {
            try
            {
                // Ask to confirm deletion. Proceed if seems good.
                if (MessageBoxDialogResult.OK == ServiceFactory.StandardDialogs.ShowConfirmationDialog(MessageBoxMode.OkCancel,
                        Messages.GenericDeleteConfirmation, parameter.SelectedGroup.Title))
                {
                    parameter.SelectedGroup.OriginalGroup.Delete();
                    ServiceFactory.Events.GetEvent<GroupDeletedEvent>().Publish(parameter.SelectedGroup.OriginalGroup);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Handle(Errors.FailedToDeleteGroup, ex);
            }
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
            return parameter != null
                && parameter.SelectedGroup != null
                && parameter.SelectedGroup.Type == GroupTypeEnum.Internal;
        }
    }
}
