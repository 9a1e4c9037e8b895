using Agilent.CyvaVik.UI.Controls;
using Agilent.CyvaVik.UI.Configuration.ViewModels;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security;
using Agilent.CyvaVik.UI.Infrastructure;

namespace Agilent.CyvaVik.UI.Configuration.Commands
{
    public class ChangeUserPasswordCommand : ViewPartCommand<UserInfoViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeUserPasswordCommand"/> class.
        /// </summary>
        public ChangeUserPasswordCommand()
        {
            Name = UIElements.CmdChangeUserPassword;
            SetImage("RibbonChangePassword.png");
            ToolTip = UIElements.ToolTipChangeUserPasswordCommand;
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(UserInfoViewModel parameter)
        {
            try
            {
                ServiceFactory.UserDialogs.ShowModalWindow(new PasswordSettingsViewModel());
            }
            catch (Infrastructure.Services.LayoutException ex)
            {
                ErrorHandler.Handle(Errors.ChangePasswordViewCannotBeShown, ex);
            }
        }

        /// <summary>
        /// Determines whether this instance can execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///     <c>true</c> if this instance can execute; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanExecute(UserInfoViewModel parameter)
        {
            return true;
        }
    }
}
