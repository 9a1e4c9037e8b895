using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.SharedServices.Security;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security;
using Agilent.CyvaVik.UI.Controls;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.Services;
using Agilent.CyvaVik.UI.Infrastructure.Security;

namespace Agilent.CyvaVik.UI.Configuration.Commands
{
    /// <summary>
    /// Edit security policy command.
    /// </summary>
    public class EditSecurityPolicyCommand : ViewPartCommand<SecurityPolicyViewModel>
    {
        private readonly bool _canExecute;

        /// <summary>
        /// Initializes a new instance of the <see cref="EditSecurityPolicyCommand"/> class.
        /// </summary>
        public EditSecurityPolicyCommand()
        {
            Name = UIElements.CmdEditSecurityPolicy;
            SetImage("RibbonEdit.png");
            ToolTip = UIElements.ToolTipEditSecurityPolicyCommand;
            Connection connection = ConnectionPool.GetConnection();
            Site site = connection.ReadRoot();
            _canExecute = site.DoesUserHavePermissions(WellKnownPermissions.Administration.ManageSecurity);
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(SecurityPolicyViewModel parameter)
        {
            try
            {
                // Show Security Policy edit window.
                ServiceFactory.UserDialogs.ShowModalWindow(new SecurityPolicyDialogViewModel());
            }
            catch (LayoutException ex)
            {
                ErrorHandler.Handle(Errors.FailedToShowSecurityPolicyView, ex);
            }
        }

        /// <summary>
        /// Determines whether this instance can execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// true if this instance can execute; otherwise, false.
        /// </returns>
        public override bool CanExecute(SecurityPolicyViewModel parameter)
        {
            return _canExecute;
        }
    }
}
