/*
 * Builds the list for a role-picking dialog. The constructor reads every role from the connection
 * and keeps only those whose type is among the given subsystems, wrapping each as a selectable
 * item.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.SharedServices.Administration;
using Agilent.CyvaVik.SharedServices.Security;

using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;
using Agilent.CyvaVik.UI.Infrastructure.Presentation;
using Agilent.CyvaVik.UI.Configuration.Events;
using Agilent.CyvaVik.Security;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Roles
{
    public class RoleSelectionListViewModel : DialogContentViewModel
    {
        public ObservableCollection<RoleSelectionViewModel> Roles { get; private set; }
        /// <summary>
        /// This command is not created here. The caller assigns it, and it is typed to receive this
        /// list model.
        /// </summary>
        public RelayCommand<RoleSelectionListViewModel> OkCommand { get; set; }

        public RoleSelectionListViewModel(IEnumerable<Subsystem> filteringTypes)
        {
            Roles = new ObservableCollection<RoleSelectionViewModel>();
            var conn = ConnectionPool.GetConnection();
            var roles = conn.Security.GetAllRoles();
            // With an empty filter the list stays empty. For example, a filter of {Project} keeps
            // Project roles and drops Administrative and Instrument roles.
            foreach (var role in roles.Where(item => filteringTypes.Contains(item.Type)))
            {
                Roles.Add(new RoleSelectionViewModel(role));
            }
            Title = UIElements.RolesListTitle;
        }
    }
}
