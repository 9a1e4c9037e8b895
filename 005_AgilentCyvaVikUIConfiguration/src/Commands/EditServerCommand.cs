using System;
using Agilent.CyvaVik.UI.Configuration.ViewModels;
using Agilent.CyvaVik.UI.Controls;
using Agilent.CyvaVik.UI.Infrastructure;

namespace Agilent.CyvaVik.UI.Configuration.Commands
{
    public class EditServerCommand : ViewPartCommand<ServersListViewModel>
    {
        private readonly IConnectionExtension _connectionExtension;

        /// <summary>
        /// Initializes a new instance of the <see cref="EditServerCommand"/> class.
        /// </summary>
        public EditServerCommand()
        {
            Name = UIElements.CmdEditServer;
            SetImage("RibbonEdit.png");
            ToolTip = UIElements.ToolTipEditServerCommand;
            _connectionExtension = ServiceFactory.Get<IConnectionExtension>();
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(ServersListViewModel parameter)
        {
            try
            {
                ServiceFactory.UserDialogs.ShowModalWindow(new EditServerAddressViewModel(parameter.SelectedItem));
            }
            catch (Exception ex)
            {
                ErrorHandler.Handle(Errors.CannotEditServer, ex);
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
            return parameter != null && 
                parameter.SelectedItem != null && 
                parameter.SelectedItem.Id != _connectionExtension.LocalConnectionId;
        }
    }
}
