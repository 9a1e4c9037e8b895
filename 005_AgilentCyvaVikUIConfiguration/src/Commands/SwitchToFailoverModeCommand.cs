using System;
using Agilent.CyvaVik.UI.Configuration.ViewModels;
using Agilent.CyvaVik.UI.Controls;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.Tools;

namespace Agilent.CyvaVik.UI.Configuration.Commands
{
    public class SwitchToFailoverModeCommand : ViewPartCommand<ServersListViewModel>
    {
        private bool _canExecute;
        private readonly IConnectionExtension _connectionExtension;

        /// <summary>
        /// Initializes a new instance of the <see cref="SwitchToFailoverModeCommand"/> class.
        /// </summary>
        public SwitchToFailoverModeCommand()
        {
            Name = UIElements.CmdSwitchToFailoverMode;
            SetImage("RibbonSwitchMode.png");
            ToolTip = UIElements.ToolTipSwitchToFailoverModeCommand;
            _connectionExtension = ServiceFactory.Get<IConnectionExtension>();
            _canExecute = !_connectionExtension.IsLocalConnection; // Never do failover if already in failover.
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(ServersListViewModel parameter)
        {
            // Ask to confirm
            if ((MessageBoxDialogResult.OK != ServiceFactory.StandardDialogs.ShowConfirmationDialog(MessageBoxMode.OkCancel,
                    Messages.AskToSwitchToFailoverMode)))
            {
                return;
            }

            try
            {
                _connectionExtension.SetFailoverMode();
                _canExecute = false;
            }
            catch (Exception ex)
            {
                ErrorHandler.Handle(Errors.FailedToSwitchToFailoverMode, ex);
                return;
            }

            if ((MessageBoxDialogResult.OK == ServiceFactory.StandardDialogs.ShowConfirmationDialog(MessageBoxMode.OkCancel,
                 Messages.AskForRestartApplication)))
            {
                ApplicationManager.RestartApplication();
            }
                
        }

        /// <summary>
        /// Determines whether this instance can execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///     <c>true</c> if this instance can execute; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanExecute(ServersListViewModel parameter)
        {
            return _canExecute;
        }
    }
}
