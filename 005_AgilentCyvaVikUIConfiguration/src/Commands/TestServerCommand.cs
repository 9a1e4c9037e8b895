using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.UI.Configuration.Commands.Actions;
using Agilent.CyvaVik.UI.Configuration.ViewModels;
using Agilent.CyvaVik.UI.Infrastructure;

namespace Agilent.CyvaVik.UI.Configuration.Commands
{
    public class TestServerCommand : ViewPartCommand<ServersListViewModel>
    {
        private readonly TestServerConnectionAction _action = new TestServerConnectionAction();

        /// <summary>
        /// Initializes a new instance of the <see cref="TestServerCommand"/> class.
        /// </summary>
        public TestServerCommand()
        {
            Name = UIElements.CmdTestServerConnection;
            SetImage("RibbonTestConnection.png");
            ToolTip = UIElements.ToolTipTestServerCommand;
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(ServersListViewModel parameter)
        {
            _action.ExecuteAction(parameter.SelectedItem);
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
            if (parameter == null)
            {
                return false;
            }

            return _action.CanExecuteAction(parameter.SelectedItem);
        }
    }
}
