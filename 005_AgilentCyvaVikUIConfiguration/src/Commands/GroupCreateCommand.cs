using System;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Groups;
using Agilent.CyvaVik.UI.Controls;
using Agilent.CyvaVik.UI.Infrastructure;

namespace Agilent.CyvaVik.UI.Configuration.Commands
{
    public class GroupCreateCommand : ViewPartCommand<GroupManagementViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupCreateCommand"/> class.
        /// </summary>
        public GroupCreateCommand()
        {
            Name = ToolTip = UIElements.BtnCreate;
            SetImage("RibbonCreate.png");
            ToolTip = UIElements.ToolTipGroupCreateCommand;
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(GroupManagementViewModel parameter)
        {
            try
            {
                // Show dialog.
                ServiceFactory.UserDialogs.ShowModalWindow(new GroupDetailsViewModel());
            }
            catch (Exception ex)
            {
                ErrorHandler.Handle(Errors.FailedToCreateGroup, ex);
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
            return true;
        }
    }
}
