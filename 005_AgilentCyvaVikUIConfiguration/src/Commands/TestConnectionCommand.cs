/*
 * A ribbon command that hands both its availability check and its execution to one
 * TestServerConnectionAction, passing the command parameter to it as a ServerItemViewModel.
 */
using Agilent.CyvaVik.UI.Configuration.Commands.Actions;
using Agilent.CyvaVik.UI.Configuration.ViewModels;
using Agilent.CyvaVik.UI.Infrastructure;

namespace Agilent.CyvaVik.UI.Configuration.Commands
{
    /// <summary>
    /// Tests the server that the server address dialog names; the dialog's button passes its
    /// TestServerCommandParameter.
    /// </summary>
    public class TestConnectionCommand : CommandPresentation
    {
        /// <summary>
        /// One action per command instance, so CanExecute and Execute always consult the same
        /// object.
        /// </summary>
        private readonly TestServerConnectionAction _action = new TestServerConnectionAction();

        public TestConnectionCommand()
        {
            Name = UIElements.CmdTestServerConnection;
            SetImage("RibbonTestConnection.png");
            ToolTip = UIElements.ToolTipTestServerCommand;
        }

        public override bool CanExecute(object parameter)
        {
            // The as-cast hands null to the action for a parameter of any other type; the action
            // decides what that means.
            return _action.CanExecuteAction(parameter as ServerItemViewModel);
        }

        public override void Execute(object parameter)
        {
            _action.ExecuteAction(parameter as ServerItemViewModel);
        }
    }
}
