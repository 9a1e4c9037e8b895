using System;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Roles;
using Agilent.CyvaVik.UI.Controls;
using Agilent.CyvaVik.UI.Infrastructure;

namespace Agilent.CyvaVik.UI.Configuration.Commands
{
    public class RoleCreateCommand : ViewPartCommand<RolesManagementViewModel>
    {
        public RoleCreateCommand()
        {
            Name = ToolTip = UIElements.CmdRoleCreate;
            SetImage("RibbonCreate.png");
            ToolTip = UIElements.ToolTipRoleCreateCommand;
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(RolesManagementViewModel parameter)
        {
            try
            {
                // Show dialog.
                ServiceFactory.UserDialogs.ShowModalWindow(new RoleDetailsViewModel());
            }
            catch (Exception ex)
            {
                ErrorHandler.Handle(Errors.FailedToCreateNewRole, ex);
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
            return true;
        }
    }
}
