using System;
using Agilent.CyvaVik.SharedServices.Security;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Groups;
using Agilent.CyvaVik.UI.Controls;
using Agilent.CyvaVik.UI.Configuration.Events;
using Agilent.CyvaVik.UI.Infrastructure;

namespace Agilent.CyvaVik.UI.Configuration.Commands
{
    public class GroupRemoveCommand : ViewPartCommand<GroupManagementViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupRemoveCommand"/> class.
        /// </summary>
        public GroupRemoveCommand()
        {
            Name = ToolTip = UIElements.CmdRemove;
            SetImage("RibbonDelete.png");
            ToolTip = UIElements.ToolTipGroupRemoveCommand;
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(GroupManagementViewModel parameter)
        {
            try
            {
                // Ask to confirm unmapping of the group
                if (MessageBoxDialogResult.Yes
                    != ServiceFactory.StandardDialogs.ShowConfirmationDialog(MessageBoxMode.YesNo, Messages.UnmapGroupConfirmation, parameter.SelectedGroup.Title))
                {
                    return;
                }

                var group = parameter.SelectedGroup.OriginalGroup as ExternalGroup;
                if (group != null)
                {
                    group.Unmap();
                    ServiceFactory.Events.GetEvent<GroupUnmappedEvent>().Publish(parameter.SelectedGroup.OriginalGroup);
                }
                else
                {
                    throw new ArgumentException("Trying to unmap group that is not external");
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Handle(Errors.FailedToUnmapGroup, ex);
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
                && parameter.SelectedGroup.Type == GroupTypeEnum.External;
        }
    }
}
