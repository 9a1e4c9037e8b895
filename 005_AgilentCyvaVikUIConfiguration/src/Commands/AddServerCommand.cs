using System;
using Agilent.CyvaVik.UI.Configuration.ViewModels;
using Agilent.CyvaVik.UI.Infrastructure;

namespace Agilent.CyvaVik.UI.Configuration.Commands
{
    public class AddServerCommand : ViewPartCommand<ServersListViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AddServerCommand"/> class.
        /// </summary>
        public AddServerCommand()
        {
            Name = UIElements.CmdAddServer;
            SetImage("RibbonCreate.png");
            ToolTip = UIElements.ToolTipAddServerCommand;
        }

        /// <summary>
        /// Shows the server address dialog for a new entry of the servers list.
        /// </summary>
        public override void Execute(ServersListViewModel parameter)
        {
            try
            {
                ServiceFactory.UserDialogs.ShowModalWindow(new EditServerAddressViewModel());
            }
            catch (Exception ex)
            {
                ErrorHandler.Handle(Errors.CannotEditServer, ex);
            }
        }
    }
}
