using System;
using Agilent.CyvaVik.SharedServices.Security;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.Configuration;
using Agilent.CyvaVik.UI.Infrastructure.Security;

namespace Agilent.CyvaVik.UI.Configuration.Commands
{
    /// <summary>
    /// Edits the access rights on the site, the record at the root of all others, from the system
    /// configuration page: who holds which of the roles that have no subsystem or the administrative one.
    /// </summary>
    public class EditSitePermissionsCommand : ViewPartCommand<ContainerViewModel>
    {
        private readonly bool _canExecute;

        public EditSitePermissionsCommand()
        {
            Name = UIElements.EditPermissionsTitle;
            SetImage("RibbonEdit.png");
            ToolTip = UIElements.EditPermissionsTitle;
            _canExecute = PermissionChecker.CheckRootAccess(WellKnownPermissions.Administration.ManageSecurity);
        }

        public override void Execute(ContainerViewModel parameter)
        {
            try
            {
                var site = ConnectionPool.GetConnection().ReadRoot();
                ServiceFactory.UserDialogs.ShowModalWindow(new BusinessObjectAccessViewModel(site, new[] { Subsystem.None, Subsystem.Administrative }));
            }
            catch (Exception ex)
            {
                ErrorHandler.Handle(Errors.FailedToLoadObjectAccessEditor, ex);
            }
        }

        public override bool CanExecute(ContainerViewModel parameter)
        {
            return parameter != null && _canExecute;
        }
    }
}
