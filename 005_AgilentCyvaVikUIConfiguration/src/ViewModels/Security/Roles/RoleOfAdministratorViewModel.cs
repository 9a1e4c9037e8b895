/*
 * A role's name and description plus a checked flag, held as plain properties for binding.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.SharedServices.Administration;

using Agilent.CyvaVik.UI.Configuration.Events;
using Agilent.CyvaVik.UI.Configuration.Services;
using Agilent.CyvaVik.UI.Controls;
using Agilent.CyvaVik.UI.Controls.Commands;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;
using Agilent.CyvaVik.Security;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Roles
{
    public class RoleOfAdministratorViewModel : BaseViewModel
    {
        /// <summary>
        /// These are plain auto-properties, so setting IsChecked, Name or Description raises no
        /// change notification.
        /// </summary>
        public bool IsChecked { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
