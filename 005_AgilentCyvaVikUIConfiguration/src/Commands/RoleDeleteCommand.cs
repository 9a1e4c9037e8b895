using System;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Roles;
using Agilent.CyvaVik.UI.Controls;
using Agilent.CyvaVik.UI.Configuration.Events;
using Agilent.CyvaVik.UI.Infrastructure;

namespace Agilent.CyvaVik.UI.Configuration.Commands
{
    public class RoleDeleteCommand : ViewPartCommand<RolesManagementViewModel>
    {
        public RoleDeleteCommand()
        {
            Name = ToolTip = UIElements.CmdDeleteRole;
            SetImage("RibbonDelete.png");
            ToolTip = UIElements.ToolTipRoleDeleteCommand;
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(RolesManagementViewModel parameter)
        {
            try
            {
                // Ask to confirm deletion. Proceed if seems good.
                if (MessageBoxDialogResult.OK == ServiceFactory.StandardDialogs.ShowConfirmationDialog(MessageBoxMode.OkCancel, 
                        Messages.GenericDeleteConfirmation, 
                        parameter.SelectedRole.Name))
                {
                    parameter.SelectedRole.OriginalRole.Delete();
                    ServiceFactory.Events.GetEvent<RoleDeletedEvent>().Publish(parameter.SelectedRole.OriginalRole);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Handle(Errors.FailedToDeleteRole, ex);
            }
        }

        /// <summary>
        /// Determines whether this instance can execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///     <c>true</c> if this instance can execute; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanExecute(RolesManagementViewModel parameter)
        {
            return parameter != null
                && parameter.SelectedRole != null
                && !parameter.SelectedRole.IsReadOnly;                
        }
    }
}
