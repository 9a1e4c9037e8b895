/*
 * Gives one connection's client a front end to the security service. Each query asks the service
 * client, reached through the connection, and wraps the returned data in client types such as
 * User, ExternalGroup, InternalGroup, Role and Permission, all bound to the same connection.
 * Provider information, the Everything role and its reference, the Everyone group and two
 * permission lookup tables are fetched on first use and kept for the life of the instance. The
 * password policy is fetched again on every read. Both ResolvePermission overloads depend on one
 * LoadPermissionSnapshots call that fills both tables together.
 */
using System.Collections.Generic;
using System.Linq;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.SharedServices.Security
{
    public sealed class SecurityManagement
    {
        /// <summary>
        /// The connection that every wrapper created here is bound to; it also supplies the
        /// security service client and the current user.
        /// </summary>
        private readonly Connection _connection;
        /// <summary>
        /// Lazily filled caches: each stays null until the first read of its property, and this
        /// class never refreshes it after that.
        /// </summary>
        private RoleRef _everythingRef;
        private Role _everything;
        private GroupEveryone _everyone;
        private ProviderInfo _currentProviderInfo;
        /// <summary>
        /// Permission lookup tables built together by LoadPermissionSnapshots; both stay null until
        /// the first ResolvePermission call of either kind.
        /// </summary>
        private Dictionary<PermissionRef, Permission> _allPermissionsSnapshotByRef;
        private Dictionary<string, Permission> _allPermissionsSnapshotByKey;

        internal SecurityManagement(Connection connection)
        {
            _connection = connection;
        }

        /// <summary>
        /// Not cached, so MinimumPasswordLength, LockUITimeMinutes and the other policy properties
        /// each make a separate service call and return the policy as it is at the moment of
        /// reading.
        /// </summary>
        private UserSecurityPolicy SecurityPolicy => SecurityServiceClient.GetUserSecurityPolicy();

        /// <summary>
        /// Gets a value indicating whether login is required.
        /// </summary>
        public bool IsLoginRequired => CurrentProviderInfo.UserManagementStyle != UserManagementStyle.None;

        public bool IsDomainRequired => CurrentProviderInfo.IsDomainRequired;

        public IEnumerable<string> GetAvailableDomains()
        {
            return CurrentProviderInfo.AvailableDomains;
        }

        /// <summary>
        /// The provider properties all read the same cached UserManagementStyle: None turns
        /// IsLoginRequired off, CrudSupported is what User.Create requires and what makes
        /// User.Unmap refuse, and MappingSupported alone sets IsUserMappingEnabled.
        /// </summary>
        public bool IsUserManagementEnabled => CurrentProviderInfo.UserManagementStyle == UserManagementStyle.CrudSupported;

        public AuthenticationProviderDescription CurrentProvider
        {
            // A new description object is built on each read from the cached display name.
            get { return new AuthenticationProviderDescription(CurrentProviderInfo.DisplayName); }
        }

        public bool IsUserMappingEnabled => CurrentProviderInfo.UserManagementStyle == UserManagementStyle.MappingSupported;

        public bool IsPasswordChangingAllowedForCurrentUser
        {
            get
            {
                // Any failure while fetching the current user's mapped record, not only a missing
                // user, yields false instead of an exception.
                try
                {
                    return GetMappedUserById(_connection.CurrentUser.UserId).CanChangePassword;
                }
                catch
                {
                    // this most likely means that the user is Anonymous. 
                    // no changing password allowed
                    return false;
                }
            }
        }

        public int MinimumPasswordLength => SecurityPolicy.MinimumPasswordLength;
        public int LockUITimeMinutes => SecurityPolicy.LockUITimeMinutes;
        public int PasswordExpirationPeriodDays => SecurityPolicy.PasswordExpirationPeriodDays;
        public int MaximumFailedLoginAttempts => SecurityPolicy.MaximumFailedLoginAttempts;

        /// <summary>
        /// The service call runs at once, but Select builds the User wrappers during enumeration,
        /// so each pass over the result creates new User objects.
        /// </summary>
        public IEnumerable<User> GetAllMappedUsers()
        {
            var users = SecurityServiceClient.GetAllMappedUsers(true);
            return users.Select(u => new User(_connection, u));
        }

        public IEnumerable<User> SearchExternalUsers(string pattern, string domain)
        {
            var users = SecurityServiceClient.SearchExternalUsers(pattern, domain);
            return users.Select(u => new User(_connection, u));
        }

        public User GetMappedUserByName(string name, string domain)
        {
            return new User(_connection, SecurityServiceClient.GetMappedUserByName(name, domain));
        }

        public User GetMappedUserById(int id)
        {
            // The numeric id is wrapped in a UserRef, so it must be the mapped-user id that
            // User.Id returns, not the principal id.
            return new User(_connection, SecurityServiceClient.GetMappedUserByRef(new UserRef(id)));
        }

        public IEnumerable<ExternalGroup> GetAllMappedGroups()
        {
            var groups = SecurityServiceClient.GetAllMappedGroups(true);
            return groups.Select(g => new ExternalGroup(_connection, g));
        }

        public IEnumerable<InternalGroup> GetAllInternalGroups()
        {
            var groups = SecurityServiceClient.GetAllInternalGroups();
            return groups.Select(g => new InternalGroup(_connection, g));
        }

        public IEnumerable<ExternalGroup> SearchExternalGroups(string pattern, string domain)
        {
            var groups = SecurityServiceClient.SearchExternalGroups(pattern, domain);
            return groups.Select(g => new ExternalGroup(_connection, g));
        }

        public ExternalGroup GetMappedGroupByName(string name, string domain)
        {
            return new ExternalGroup(_connection, SecurityServiceClient.GetMappedGroupByName(name, domain));
        }

        public IEnumerable<ExternalGroup> GetAllMappedGroupsOfUser(int id)
        {
            var groups = SecurityServiceClient.GetAllMappedGroupsOfUser(new UserRef(id));
            return groups.Select(g => new ExternalGroup(_connection, g));
        }

        public ExternalGroup GetMappedGroupById(int id)
        {
            return new ExternalGroup(_connection, SecurityServiceClient.GetMappedGroupByRef(new ExternalGroupRef(id)));
        }

        public InternalGroup GetInternalGroupByName(string name)
        {
            return new InternalGroup(_connection, SecurityServiceClient.GetInternalGroupByName(name));
        }

        public IEnumerable<InternalGroup> GetInternalGroupsOfUser(int id)
        {
            var groups = SecurityServiceClient.GetInternalGroupsOfUser(new UserRef(id));
            return groups.Select(g => new InternalGroup(_connection, g));
        }

        public InternalGroup GetInternalGroupById(int id)
        {
            return new InternalGroup(_connection, SecurityServiceClient.GetInternalGroupByRef(new InternalGroupRef(id)));
        }

        public IEnumerable<Role> GetAllRoles()
        {
            var roles = SecurityServiceClient.GetAllRoles();
            return roles.Select(r => new Role(_connection, r));
        }

        public IEnumerable<Permission> GetAllPermissions()
        {
            var permissions = SecurityServiceClient.GetAllPermissions();
            return permissions.Select(p => new Permission(_connection, p));
        }

        public IEnumerable<PermissionGroup> GetPermissionGroups()
        {
            var permissions = SecurityServiceClient.GetAllPermissionGroups();
            return permissions.Select(g => new PermissionGroup(g, _connection));
        }

        internal RoleRef EverythingRef
        {
            // The null-coalescing assignment fetches the reference once; later reads return the
            // stored value, and Everything uses it to load the role.
            get { return _everythingRef ?? (_everythingRef = SecurityServiceClient.GetRoleEverythingRef()); }
        }

        public Role Everything
        {
            get
            {
                // The Role is built once, and later reads return the same object even if the role
                // changes on the server.
                if (_everything == null)
                {
                    var everything = SecurityServiceClient.GetRoleByRef(EverythingRef);
                    _everything = new Role(_connection, everything);
                }
                return _everything;
            }
        }

        public GroupEveryone Everyone
        {
            get
            {
                if (_everyone == null)
                {
                    _everyone = new GroupEveryone(SecurityServiceClient.GetPrincipalEveryone());
                }
                return _everyone;
            }
        }

        internal ProviderInfo CurrentProviderInfo
        {
            // Cached on first read; IsLoginRequired, IsDomainRequired, GetAvailableDomains and the
            // other provider properties all rely on this single fetch.
            get { return _currentProviderInfo ?? (_currentProviderInfo = SecurityServiceClient.GetCurrentProviderInfo()); }
        }

        internal Permission ResolvePermission(PermissionRef permissionRef)
        {
            // Each overload checks only its own table, but LoadPermissionSnapshots fills both, so
            // the first call of either kind prepares the other as well.
            if (_allPermissionsSnapshotByRef == null)
                LoadPermissionSnapshots();
            // The dictionary indexer throws KeyNotFoundException for a reference that is not in
            // the snapshot, and permissions added on the server after the load are not seen.
            return _allPermissionsSnapshotByRef[permissionRef];
        }

        internal Permission ResolvePermission(string permissionKey)
        {
            if (_allPermissionsSnapshotByKey == null)
                LoadPermissionSnapshots();
            return _allPermissionsSnapshotByKey[permissionKey];
        }

        /// <summary>
        /// ToDictionary throws ArgumentException if two permissions share a Reference or a Key.
        /// Each table comes from its own GetAllPermissions service call, so the two tables hold
        /// different Permission objects for the same permission.
        /// </summary>
        private void LoadPermissionSnapshots()
        {
            _allPermissionsSnapshotByRef = GetAllPermissions().ToDictionary(p => p.Reference);
            _allPermissionsSnapshotByKey = GetAllPermissions().ToDictionary(p => p.Key);
        }

        /// <summary>
        /// Resolved through the connection on every use, so the client in use is whatever
        /// InnerConnection holds at call time.
        /// </summary>
        private ISecurityService SecurityServiceClient => _connection.InnerConnection.SecurityClient;
    }
}
