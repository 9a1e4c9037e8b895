using System;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Users;
using Agilent.CyvaVik.UI.Controls;
using Agilent.CyvaVik.UI.Infrastructure;

namespace Agilent.CyvaVik.UI.Configuration.Commands
{
    public class UserCreateCommand : ViewPartCommand<UsersManagementViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserCreateCommand"/> class.
        /// </summary>
        public UserCreateCommand()
        {
            Name = ToolTip = UIElements.CmdUserCreate;
            SetImage("RibbonCreate.png");
            ToolTip = UIElements.ToolTipUserCreateCommand;
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(UsersManagementViewModel parameter)
        {
            try
            {
                // Show dialog.
                ServiceFactory.UserDialogs.ShowModalWindow(new UserDetailsViewModel());
            }
            catch (Exception ex)
            {
                ErrorHandler.Handle(Errors.FailedToCreateUser, ex);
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
            return true;
        }
    }
}
