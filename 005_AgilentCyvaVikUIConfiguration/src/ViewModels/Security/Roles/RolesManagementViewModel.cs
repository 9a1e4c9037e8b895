/*
 * Backs the roles management region. It loads every role into Roles and reloads the whole list
 * whenever a role created, updated or deleted event is published on the shared event aggregator.
 * Dispose removes the same three subscriptions.
 */
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.SharedServices.Security;
using System.Collections.ObjectModel;
using System.Windows;
using Agilent.CyvaVik.UI.Configuration.Events;
using Agilent.CyvaVik.UI.Configuration.Services;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;
using Microsoft.Practices.Composite.Events;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Roles
{
    public class RolesManagementViewModel : RegionViewModel, IHelpContent
    {
        /// <summary>
        /// The help topic number returned by HelpTopicId.
        /// </summary>
        private const int HelpTopicManageRoles = 22;
        private RoleViewModel _selectedRole;

        public RoleViewModel SelectedRole { 
            get { return _selectedRole; } 
            set { SetValue(ref _selectedRole, value, "SelectedRole"); }
        }
        
        public ObservableCollection<RoleViewModel> Roles
        {
            get { return _roles; }
        }

        /// <summary>
        /// This is readonly: the same instance is cleared and refilled, so bindings to Roles stay
        /// attached.
        /// </summary>
        readonly ObservableCollection<RoleViewModel> _roles = new ObservableCollection<RoleViewModel>();

        public RolesManagementViewModel()
        {
            InitializeRegionData();

            UpdateRoles();

            SubscribeEvents();
        }

        /// <summary>
        /// Rebuilds the list from scratch with new wrappers, so a wrapper held in SelectedRole is
        /// not one of the reloaded items.
        /// </summary>
        private void UpdateRoles()
        {
            Roles.Clear();
            var conn = ConnectionPool.GetConnection();
            var roles = conn.Security.GetAllRoles();
            foreach (var role in roles)
            {
                Roles.Add(new RoleViewModel(role));
            }
        }

        private void SubscribeEvents()
        {
            IEventAggregator services = ServiceFactory.Events;
            services.GetEvent<RoleCreatedEvent>().Subscribe(OnRoleAction);
            services.GetEvent<RoleUpdatedEvent>().Subscribe(OnRoleAction);
            services.GetEvent<RoleDeletedEvent>().Subscribe(OnRoleAction);
        }

        // unsubscribe from events
        public override void Dispose()
        {
            // Removes exactly the three subscriptions made in SubscribeEvents and does nothing
            // else.
            IEventAggregator services = ServiceFactory.Events;
            services.GetEvent<RoleCreatedEvent>().Unsubscribe(OnRoleAction);
            services.GetEvent<RoleUpdatedEvent>().Unsubscribe(OnRoleAction);
            services.GetEvent<RoleDeletedEvent>().Unsubscribe(OnRoleAction);
        }

        /// <summary>
        /// The role argument is not used. Every create, update or delete event causes a full reload
        /// from the connection.
        /// </summary>
        private void OnRoleAction(Role role)
        {
            // repopulate collection
            UpdateRoles();
        }

        private void InitializeRegionData()
        {
            // It uses the same title for all regions being opened.
            Title = UIElements.TitleRoles;
        }


        #region IHelpContent members

        /// <summary>
        /// Returns the fixed constant, whatever the region's state.
        /// </summary>
        public int HelpTopicId { get { return HelpTopicManageRoles; } }

        #endregion
    }
}
