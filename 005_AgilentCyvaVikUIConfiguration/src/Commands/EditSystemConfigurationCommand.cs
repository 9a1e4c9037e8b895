using Agilent.CyvaVik.UI.Controls;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Configuration;
using Agilent.CyvaVik.UI.Infrastructure;

namespace Agilent.CyvaVik.UI.Configuration.Commands
{
    public class EditSystemConfigurationCommand : ViewPartCommand<SystemConfigurationInfoViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EditSystemConfigurationCommand"/> class.
        /// </summary>
        public EditSystemConfigurationCommand()
        {
            Name = UIElements.CmdEditSystemConfiguration;
            SetImage("RibbonConfigure.png");
            ToolTip = UIElements.ToolTipEditSystemConfigurationCommand;
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(SystemConfigurationInfoViewModel parameter)
        {
            try
            {
                // Show modal window.
                ServiceFactory.UserDialogs.ShowModalWindow(new EditConfigurationWizardViewModel());
            }
            catch (Infrastructure.Services.LayoutException ex)
            {
                ErrorHandler.Handle(Errors.FailedToShowEditConfigurationView, ex);
            }
        }

        /// <summary>
        /// Determines whether this instance can execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///     <c>true</c> if this instance can execute; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanExecute(SystemConfigurationInfoViewModel parameter)
        {
            return true;
        }
    }
}
