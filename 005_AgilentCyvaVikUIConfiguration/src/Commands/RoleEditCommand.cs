using System;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Roles;
using Agilent.CyvaVik.UI.Controls;
using Agilent.CyvaVik.UI.Infrastructure;

namespace Agilent.CyvaVik.UI.Configuration.Commands
{
    public class RoleEditCommand : ViewPartCommand<RolesManagementViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RoleEditCommand"/> class.
        /// </summary>
        public RoleEditCommand()
        {
            Name = ToolTip = UIElements.CmdEditRole;
            SetImage("RibbonEdit.png");
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(RolesManagementViewModel parameter)
        {
            try
            {
                ServiceFactory.UserDialogs.ShowModalWindow(new RoleDetailsViewModel(parameter.SelectedRole.OriginalRole));
            }
            catch (Exception ex)
            {
                ErrorHandler.Handle(Errors.FailedToEditRoleDetails, ex);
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
