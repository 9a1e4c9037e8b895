/*
 * The users page: every mapped user of the server, refreshed whenever a user is created, updated,
 * deleted, mapped or unmapped; the ribbon's user commands act on the selected one.
 */
using System.Collections.ObjectModel;
using Agilent.CyvaVik.SharedServices.Security;
using Agilent.CyvaVik.UI.Configuration.Events;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;
using Microsoft.Practices.Composite.Events;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Users
{
    public class UsersManagementViewModel : RegionViewModel, IHelpContent
    {
        /// <summary>
        /// The value HelpTopicId returns for this page.
        /// </summary>
        private const int HelpTopicManageUsers = 20;

        /// <summary>
        /// Read-only so the view keeps binding to this one collection; refreshes clear and refill
        /// it rather than replacing it.
        /// </summary>
        private readonly ObservableCollection<UserViewModel> _users = new ObservableCollection<UserViewModel>();

        private UserViewModel _selectedUser;

        public UsersManagementViewModel()
        {
            Title = UIElements.UserManagementTitle;
            // The list is filled once here, before the subscriptions; every later fill comes from
            // one of the five user events.
            UpdateUsersList();
            SubscribeEvents();
        }

        public ObservableCollection<UserViewModel> Users
        {
            get { return _users; }
        }

        public UserViewModel SelectedUser
        {
            get { return _selectedUser; }
            set { SetValue(ref _selectedUser, value, "SelectedUser"); }
        }

        private void SubscribeEvents()
        {
            IEventAggregator eventAggregator = ServiceFactory.Events;
            eventAggregator.GetEvent<UserCreatedEvent>().Subscribe(OnActionUser);
            eventAggregator.GetEvent<UserUpdatedEvent>().Subscribe(OnActionUser);
            eventAggregator.GetEvent<UserDeletedEvent>().Subscribe(OnActionUser);
            eventAggregator.GetEvent<UserMappedEvent>().Subscribe(OnActionUser);
            eventAggregator.GetEvent<UserUnmappedEvent>().Subscribe(OnActionUser);
        }

        /// <summary>
        /// The event's user is not used: any create, update, delete, map or unmap reloads the whole
        /// list from the server instead of patching one entry.
        /// </summary>
        private void OnActionUser(User user)
        {
            UpdateUsersList();
        }

        private void UpdateUsersList()
        {
            // Each refresh builds new UserViewModel instances, so SelectedUser keeps pointing at
            // an instance from the earlier list until the view sets it again.
            Users.Clear();
            foreach (var user in ConnectionPool.GetConnection().Security.GetAllMappedUsers())
            {
                Users.Add(new UserViewModel(user));
            }
        }

        /// <summary>
        /// Removes exactly the five handlers SubscribeEvents added, so the event aggregator stops
        /// reloading a disposed page; keep the two lists in step when an event is added or removed.
        /// </summary>
        public override void Dispose()
        {
            IEventAggregator eventAggregator = ServiceFactory.Events;
            eventAggregator.GetEvent<UserCreatedEvent>().Unsubscribe(OnActionUser);
            eventAggregator.GetEvent<UserUpdatedEvent>().Unsubscribe(OnActionUser);
            eventAggregator.GetEvent<UserDeletedEvent>().Unsubscribe(OnActionUser);
            eventAggregator.GetEvent<UserMappedEvent>().Unsubscribe(OnActionUser);
            eventAggregator.GetEvent<UserUnmappedEvent>().Unsubscribe(OnActionUser);
        }

        public int HelpTopicId
        {
            get { return HelpTopicManageUsers; }
        }
    }
}
