using System;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Groups;
using Agilent.CyvaVik.UI.Controls;
using Agilent.CyvaVik.UI.Infrastructure;

namespace Agilent.CyvaVik.UI.Configuration.Commands
{
    public class GroupEditCommand : ViewPartCommand<GroupManagementViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupEditCommand"/> class.
        /// </summary>
        public GroupEditCommand()
        {
            Name = ToolTip = UIElements.CmdEditGroup;
            SetImage("RibbonEdit.png");
            ToolTip = UIElements.ToolTipGroupEditCommand;
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(GroupManagementViewModel parameter)
        {
            try
            {
                // Show edition dialog.
                ServiceFactory.UserDialogs.ShowModalWindow(new GroupDetailsViewModel(parameter.SelectedGroup));
            }
            catch (Exception ex)
            {
                ErrorHandler.Handle(Errors.FailedToEditGroup, ex);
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
            return parameter != null && parameter.SelectedGroup != null;
        }
    }
}
