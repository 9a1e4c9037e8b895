/*
 * Keeps the server's security state and runs sign-in, with every method reading the shared store
 * through SecurityState.Read or changing it through SecurityState.Change, each inside a delegate.
 * Work that belongs to the provider, such as creating users, checking passwords and listing group
 * members, goes through a membership manager that each instance makes lazily and disposes with
 * itself. Initialize runs once per data folder: it hooks ticket validation and, on a store not yet
 * configured, activates a first provider. Sign-in checks the mapping and any lock in the store,
 * then asks the provider, counts failures and registers a ticket record whose key IsTicketValid
 * later looks up. Mapping gives a provider user or group a server reference and a principal id;
 * unmapping removes that principal and, for users, their internal group memberships.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.CyvaVik.Communication;
using Agilent.CyvaVik.Configuration;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.Security.Service
{
    /// <summary>
    /// The security service of the server: the active provider and its users, the mapping of users and
    /// groups into the configuration, internal groups, permissions and roles, role assignments on data
    /// objects and the permissions that follow, sign-in and tickets. Its state is shared by all instances
    /// (one per call) and kept in the data folder (see <see cref="SecurityStore"/>); the caller's
    /// ticket tells who acts.
    /// </summary>
    public partial class SecurityService : ISecurityService, IDisposable
    {
        /// <summary>
        /// Lifetime of every ticket issued here, for users and for data objects alike. A ticket
        /// issued now expires 24 hours later, and that expiry time becomes part of the key it is
        /// registered under.
        /// </summary>
        private static readonly TimeSpan TicketLifetime = TimeSpan.FromHours(24);
        /// <summary>
        /// Serializes Initialize, so two first starts cannot both activate a provider; the second
        /// one finds the store configured and returns.
        /// </summary>
        private static readonly object InitializeLock = new object();
        /// <summary>
        /// Data folder path that Initialize last ran for, null before the first run. The
        /// constructor compares it with DataFolder.Path outside the lock, so a change of folder
        /// makes the next instance initialize again.
        /// </summary>
        private static string _initializedFor;

        /// <summary>
        /// Caller's ticket, which may be null. CheckNotSelf compares its user with the target, and
        /// Manager passes its ExtendedToken to the provider.
        /// </summary>
        private readonly UserTicket _ticket;
        private IMembershipManager _manager;
        /// <summary>
        /// Needed beside _manager because CreateMembershipManager returns null without sign-in, so
        /// a null _manager cannot by itself mean "not made yet".
        /// </summary>
        private bool _managerCreated;

        /// <summary>
        /// Settings of whoever starts the server, read at first start: the first administrator and
        /// its password. With a password the internal provider starts with that user; without one the
        /// server starts without sign-in and the user (by default the account running the server) is
        /// the default user.
        /// </summary>
        public static string InitialAdministratorName { get; set; }
        public static string InitialAdministratorPassword { get; set; }

        /// <summary>
        /// Acts for the ticket of the current trusted connection.
        /// </summary>
        public SecurityService() : this(TrustedConnection.CurrentUserTicket)
        {
        }

        public SecurityService(UserTicket ticket)
        {
            _ticket = ticket;
            // If two instances race past this check, both call Initialize; the lock makes them run
            // one after the other, and the second only resets the folder and validator.
            if (_initializedFor != DataFolder.Path)
                Initialize();
        }

        #region start, provider and policy

        /// <summary>
        /// Reads the security configuration, lets the services' behaviour validate tickets here and,
        /// at first start, activates the first provider with its administrator.
        /// </summary>
        public static void Initialize()
        {
            lock (InitializeLock)
            {
                // Set under the lock before the provider work below.
                _initializedFor = DataFolder.Path;
                // From here on the services' authorization behaviour asks IsTicketValid about
                // every incoming ticket.
                AuthorizationBehaviorAttribute.TicketValidator = IsTicketValid;
                // Configured is set only by ActivateProvider. Once it is set, later starts leave
                // the provider and its users alone and ignore the initial administrator settings.
                if (SecurityState.Read(s => s.Configured))
                    return;
                // Without a password the server runs without sign-in, with the given name or else
                // the account running the process as default user. A password without a name makes
                // ActivateProvider throw.
                if (string.IsNullOrEmpty(InitialAdministratorPassword))
                    ActivateProvider(AuthenticationProviderType.NoSecurity, InitialAdministratorName ?? Environment.UserName, null, null);
                else
                    ActivateProvider(AuthenticationProviderType.Internal, InitialAdministratorName, null, InitialAdministratorPassword);
            }
        }

        /// <summary>
        /// The security configuration without sign-in: everybody acts as <paramref name="defaultUserName"/>,
        /// who has the role Everything on the site.
        /// </summary>
        public static void SetupInitialEmptySecurityConfiguration(string defaultUserName)
        {
            ActivateProvider(AuthenticationProviderType.NoSecurity, defaultUserName, null, null);
        }

        /// <summary>
        /// Makes <paramref name="type"/> the active provider (its own section, if any, written before).
        /// On a change of provider the users and groups of the old one are unmapped. The administrator
        /// (created with <paramref name="adminPassword"/> for the internal provider, else looked up) is
        /// mapped, enabled and given the role Everything on the site and the roots; <paramref name="lookup"/>, if given, looks it up.
        /// </summary>
        public static void ActivateProvider(AuthenticationProviderType type, string adminName, string adminDomain, string adminPassword, IMembershipManager lookup = null)
        {
            // Null and empty names are both refused before any provider is touched.
            if (string.IsNullOrEmpty(adminName))
                throw new ArgumentNullException("adminName");
            User admin;
            var manager = lookup ?? CreateMembershipManager(type, null);
            try
            {
                // Without sign-in the user is built here; its native reference is just the name,
                // and no provider is asked.
                if (type == AuthenticationProviderType.NoSecurity)
                {
                    admin = new User
                    {
                        Name = adminName,
                        FullName = adminName,
                        NativeReference = new NativeUserRef(adminName),
                        ProviderType = type,
                        CreationTimeUtc = DateTime.UtcNow,
                        LastModificationTimeUtc = DateTime.UtcNow
                    };
                }
                else if (type == AuthenticationProviderType.Internal && adminPassword != null)
                {
                    // SearchUsers takes a pattern, so its result is narrowed to the exact name
                    // with SameName. An existing user keeps its account and only gets the new
                    // password.
                    admin = manager.SearchUsers(adminName, null).FirstOrDefault(u => InternalMembershipManager.SameName(u.Name, adminName));
                    if (admin == null)
                        admin = manager.CreateUser(new User { Name = adminName, FullName = adminName, CanChangePassword = true }, adminPassword);
                    else
                        manager.SetPassword(admin.NativeReference, adminPassword);
                }
                else
                {
                    // For the other providers, or the internal one without a password, the
                    // administrator must already exist in the provider and is looked up by name
                    // and domain.
                    admin = manager.GetUserByName(adminName, adminDomain);
                }
            }
            finally
            {
                if (manager != null)
                    manager.Dispose();
            }

            // Site and root chains are gathered before the store is changed, outside its delegate.
            var owners = DataObjectTree.FindSiteAndRoots().Select(r => DataObjectTree.Chain(r)).ToList();
            // Read before the new section is written at the end of this method, so it still names
            // the provider that was active.
            var previous = CurrentProviderType;
            SecurityState.Change(s =>
            {
                // On the first configuration or on a switch of provider, every mapped user and
                // group loses its principal and is dropped. Internal groups survive but are
                // emptied, because their member ids point at users that no longer exist.
                if (!s.Configured || previous != type)
                {
                    foreach (var principal in s.Users.Select(u => u.User.PrincipalReference).Concat(s.Groups.Select(g => g.PrincipalReference)))
                        s.RemovePrincipal(principal.Id);
                    s.Users.Clear();
                    s.Groups.Clear();
                    s.InternalGroups.ForEach(g => g.UserIds.Clear());
                }
                // The administrator keeps its ids when it is already mapped under the same native
                // reference; otherwise Map gives it new ones.
                var record = s.Users.FirstOrDefault(u => u.User.NativeReference.Equals(admin.NativeReference)) ?? Map(s, admin);
                // Re-enabled and unlocked even if it had been disabled or blocked, so activation
                // always leaves a usable administrator.
                record.User.AccountEnabled = true;
                record.FailedAttempts = 0;
                record.LockedUntilUtc = null;
                s.DefaultUserId = type == AuthenticationProviderType.NoSecurity ? record.User.Reference.Id : 0;
                // One assignment of the role Everything for the administrator's principal on the
                // site and on each root.
                foreach (var chain in owners)
                    AddAssignment(s, chain, record.User.PrincipalReference.Id, s.EverythingRoleId);
                s.Configured = true;
            });
            // CurrentProviderType reads this section, so managers made after this point and
            // sign-in use the new provider.
            new DBConfigSource().WriteSection(new AuthenticationProviderSection { Type = type });
        }

        /// <summary>The active provider (a section of the configuration).</summary>
        public static AuthenticationProviderType CurrentProviderType
        {
            get
            {
                // Without the section the server counts as running without sign-in, which is how
                // Initialize finds a fresh data folder.
                return new DBConfigSource()
                    .GetSectionWithDefault(new AuthenticationProviderSection { Type = AuthenticationProviderType.NoSecurity }).Type;
            }
        }

        /// <summary>
        /// The one place where membership managers are made: none without sign-in, the server's own
        /// users for the internal provider, and for the others the provider's plug-in, found by type name
        /// and given the configuration (ECM: with the user's ECM token when there is one).
        /// </summary>
        public static IMembershipManager CreateMembershipManager(AuthenticationProviderType type, string extendedToken)
        {
            IConfigurationSource config = new DBConfigSource();
            switch (type)
            {
                case AuthenticationProviderType.NoSecurity:
                    // Callers must expect null here; Manager and RequireManager handle it.
                    return null;
                case AuthenticationProviderType.Internal:
                    return new InternalMembershipManager();
                case AuthenticationProviderType.ECM:
                    // The ECM plug-in is constructed with one or two arguments, depending on
                    // whether the caller's ticket carried a token.
                    return CreatePlugIn("Agilent.CyvaVik.Security.EcmMembershipManager.MembershipManager, Agilent.CyvaVik.Security.EcmMembershipManager",
                        extendedToken == null ? new object[] { config } : new object[] { config, extendedToken });
                case AuthenticationProviderType.WindowsDomain:
                    return CreatePlugIn("Agilent.CyvaVik.Security.WindowsMembershipManager.MembershipManagerDomain, Agilent.CyvaVik.Security.WindowsMembershipManager",
                        new object[] { config });
                case AuthenticationProviderType.WindowsLocal:
                    // The local-machine plug-in is built without the configuration.
                    return CreatePlugIn("Agilent.CyvaVik.Security.WindowsMembershipManager.MembershipManagerMachine, Agilent.CyvaVik.Security.WindowsMembershipManager",
                        new object[0]);
                default:
                    throw new NotSupportedException("Provider " + type + " is not supported.");
            }
        }

        private static IMembershipManager CreatePlugIn(string typeName, object[] arguments)
        {
            // With throwOnError true, a missing assembly or type throws here instead of yielding
            // null. A type that does not implement IMembershipManager fails at the cast.
            var type = System.Type.GetType(typeName, true);
            return (IMembershipManager)Activator.CreateInstance(type, arguments);
        }

        private IMembershipManager Manager
        {
            get
            {
                // Made on first use with the provider active at that moment; a later switch of
                // provider does not affect this instance.
                if (!_managerCreated)
                {
                    _manager = CreateMembershipManager(CurrentProviderType, _ticket == null ? null : _ticket.ExtendedToken);
                    _managerCreated = true;
                }
                return _manager;
            }
        }

        private IMembershipManager RequireManager()
        {
            // Used by operations that cannot work without a provider, turning a null manager into
            // the provider's own error.
            if (Manager == null)
                throw new OperationNotAllowedByProvider("The server runs without a membership provider.");
            return Manager;
        }

        public ProviderInfo GetCurrentProviderInfo()
        {
            var type = CurrentProviderType;
            // Defaults: the enum name as display name and mapping supported. The switch changes
            // only what differs, for example the internal provider lets users be created and
            // edited.
            var info = new ProviderInfo { DisplayName = type.ToString(), UserManagementStyle = UserManagementStyle.MappingSupported };
            switch (type)
            {
                case AuthenticationProviderType.NoSecurity:
                    info.DisplayName = "No security";
                    info.UserManagementStyle = UserManagementStyle.None;
                    break;
                case AuthenticationProviderType.Internal:
                    info.UserManagementStyle = UserManagementStyle.CrudSupported;
                    break;
                case AuthenticationProviderType.ECM:
                    info.IsDomainRequired = true;
                    break;
                case AuthenticationProviderType.WindowsDomain:
                    info.DisplayName = "Windows domain";
                    info.IsDomainRequired = true;
                    break;
                case AuthenticationProviderType.WindowsLocal:
                    info.DisplayName = "Windows local";
                    break;
            }
            // Empty array when there is no manager.
            info.AvailableDomains = GetAllAvailableDomains();
            return info;
        }

        public UserSecurityPolicy GetUserSecurityPolicy()
        {
            return SecurityState.Read(s => SecurityState.Copy(s.Policy));
        }

        public void SetUserSecurityPolicy(UserSecurityPolicy policy)
        {
            if (policy == null)
                throw new ArgumentNullException("policy");
            SecurityState.Change(s => { s.Policy = SecurityState.Copy(policy); });
        }

        #endregion

        #region tickets

        public UserTicket ObtainUserTicket(string login, string domain, string password)
        {
            // Checked first, so the provider is never asked to check a password without sign-in.
            if (CurrentProviderType == AuthenticationProviderType.NoSecurity)
                throw new AuthenticationException("The server does not sign users in.");
            // A blocked user is refused from the store alone, before the password is tried, so
            // guesses made while blocked are not counted.
            var user = SecurityState.Read(s =>
            {
                var record = FindMappedByName(s, login, domain);
                if (record != null && record.IsLocked)
                    throw new UserIsTemporarilyBlockedException("The user " + login + " is temporarily blocked.");
                return record == null ? null : SecurityState.Copy(record.User);
            });
            // An unmapped name gets the same message as a wrong password.
            if (user == null)
                throw new AuthenticationException("Wrong user name or password.");

            // The provider checks the password; ValidButDifferent counts as success, like Valid.
            var result = Manager.ValidateUser(login, domain, password);
            if (result == UserValidationResult.IsTemporarilyBlocked)
                throw new UserIsTemporarilyBlockedException("The user " + login + " is temporarily blocked.");
            // Worked example: with a maximum of 3 and a lock time of 15, the third failure sets
            // the counter back to 0 and blocks the user until now plus 15 minutes. A maximum of 0
            // only counts and never blocks.
            if (result != UserValidationResult.Valid && result != UserValidationResult.ValidButDifferent)
            {
                SecurityState.Change(s =>
                {
                    // Found again inside Change by server reference; the copy read above is not
                    // written back.
                    var record = FindUser(s, user.Reference);
                    record.FailedAttempts++;
                    if (s.Policy.MaximumFailedLoginAttempts > 0 && record.FailedAttempts >= s.Policy.MaximumFailedLoginAttempts)
                    {
                        record.FailedAttempts = 0;
                        record.LockedUntilUtc = DateTime.UtcNow.AddMinutes(s.Policy.UserAutoLockTimeMinutes);
                    }
                });
                throw new AuthenticationException("Wrong user name or password.");
            }
            // Checked only after a right password, so wrong guesses on a disabled account still
            // count towards a block.
            if (!user.AccountEnabled)
                throw new UserIsDisabledException("The user " + login + " is disabled.");

            // A successful sign-in clears the failure counter.
            SecurityState.Change(s => { FindUser(s, user.Reference).FailedAttempts = 0; });
            // The provider's token travels in the ticket; a later instance built with this ticket
            // passes it back to the provider through Manager.
            return IssueUserTicket(user, Manager.GetExtAuthToken());
        }

        public UserTicket ObtainDefaultUserTicket()
        {
            var user = SecurityState.Read(s =>
            {
                // Zero stands for no default user, so no lookup is made.
                var record = s.DefaultUserId == 0 ? null : FindUser(s, new UserRef(s.DefaultUserId));
                return record == null ? null : SecurityState.Copy(record.User);
            });
            // Both must hold: a default user exists and the server still runs without sign-in.
            if (user == null || CurrentProviderType != AuthenticationProviderType.NoSecurity)
                throw new AuthenticationException("The server signs users in; there is no default user.");
            return IssueUserTicket(user, null);
        }

        public DataObjectTicket ObtainTechnicalTicket(DataObjectRef ownerObject)
        {
            // Carries no user; IsTicketValid accepts it on its registered key and expiry alone.
            var ticket = new DataObjectTicket
            {
                DataObjectId = ownerObject.Id,
                DataObjectName = DataObjectTree.GetName(ownerObject),
                UtcExpirationTime = DateTime.UtcNow + TicketLifetime
            };
            Register(ticket);
            return ticket;
        }

        private static UserTicket IssueUserTicket(User user, string extendedToken)
        {
            var ticket = new UserTicket
            {
                User = user.Reference,
                UserDomainAndName = user.DomainAndName,
                ExtendedToken = extendedToken,
                UtcExpirationTime = DateTime.UtcNow + TicketLifetime
            };
            Register(ticket);
            return ticket;
        }

        private static void Register(Ticket ticket)
        {
            // Each registration also prunes expired records, so the store holds only live tickets
            // and the new one.
            SecurityState.Change(s =>
            {
                s.Tickets.RemoveAll(t => t.ExpiresUtc < DateTime.UtcNow);
                s.Tickets.Add(new TicketRecord { Key = TicketKey(ticket), ExpiresUtc = ticket.UtcExpirationTime });
            });
        }

        /// <summary>
        /// Worked example: a user ticket for user 42 expiring at tick count T gets the key
        /// "U:42:T", and a data object ticket for object 7 gets "D:7:T". Anything else gets null,
        /// which IsTicketValid refuses.
        /// </summary>
        private static string TicketKey(Ticket ticket)
        {
            var user = ticket as UserTicket;
            // A user ticket without a user falls through and, not being a data object ticket, gets
            // null.
            if (user != null && user.User != null)
                return "U:" + user.User.Id + ":" + ticket.UtcExpirationTime.Ticks;
            var dataObject = ticket as DataObjectTicket;
            if (dataObject != null)
                return "D:" + dataObject.DataObjectId + ":" + ticket.UtcExpirationTime.Ticks;
            return null;
        }

        /// <summary>
        /// True for an unexpired ticket that this server issued; a user's ticket also needs the user
        /// still mapped, enabled and not blocked.
        /// </summary>
        public static bool IsTicketValid(Ticket ticket)
        {
            // The ticket's own expiry is checked first, without touching the store.
            if (ticket == null || ticket.UtcExpirationTime < DateTime.UtcNow)
                return false;
            var key = TicketKey(ticket);
            return key != null && SecurityState.Read(s =>
            {
                // A matching key proves this server issued a ticket with the same id and expiry;
                // no other field of the ticket is compared.
                if (!s.Tickets.Any(t => t.Key == key))
                    return false;
                var userTicket = ticket as UserTicket;
                if (userTicket == null)
                    return true;
                var record = FindUser(s, userTicket.User);
                // Unmapping, disabling or blocking a user invalidates the tickets already issued
                // to it at once, without waiting for their expiry.
                return record != null && record.User.AccountEnabled && !record.IsLocked;
            });
        }

        #endregion

        #region users of the provider

        public string[] GetAllAvailableDomains()
        {
            return Manager == null ? new string[0] : Manager.GetAllAvailableDomains();
        }

        public User CreateUser(User userPrototype, string defaultPassword)
        {
            // Checked against the policy before the provider is asked.
            CheckPasswordLength(defaultPassword);
            return RequireManager().CreateUser(userPrototype, defaultPassword);
        }

        public void UpdateUser(User user)
        {
            if (user == null)
                throw new ArgumentNullException("user");
            // Whatever the provider returns is copied into the mapped record, but only the
            // descriptive fields that CopyDetails takes.
            var updated = RequireManager().UpdateUser(user);
            SecurityState.Change(s =>
            {
                var record = s.Users.FirstOrDefault(u => u.User.NativeReference.Equals(updated.NativeReference));
                if (record != null)
                    CopyDetails(updated, record.User);
            });
        }

        public void DeleteUser(NativeUserRef userRef)
        {
            // Unmapped before the provider deletes the user. UnmapUser refuses the caller's own
            // account, so deleting oneself throws before the provider is touched.
            var mapped = TryGetMappedUserByNativeRef(userRef);
            if (mapped != null)
                UnmapUser(mapped.Reference);
            RequireManager().DeleteUser(userRef);
        }

        public User GetUserByRef(NativeUserRef userRef)
        {
            // WithMapping adds the server's ids and state when the user is mapped.
            return WithMapping(RequireManager().GetUserByRef(userRef));
        }

        public User GetUserByName(string name)
        {
            return WithMapping(RequireManager().GetUserByName(name, null));
        }

        public void SetPassword(NativeUserRef userRef, string password)
        {
            // A rejected password changes nothing.
            CheckPasswordLength(password);
            RequireManager().SetPassword(userRef, password);
            // An administrator's reset also clears the failure counter and any block of the mapped
            // user.
            SecurityState.Change(s =>
            {
                var record = s.Users.FirstOrDefault(u => u.User.NativeReference.Equals(userRef));
                if (record != null)
                {
                    record.FailedAttempts = 0;
                    record.LockedUntilUtc = null;
                }
            });
        }

        /// <summary>
        /// The owner's change of password: the user may change it, the old one must be right, the new one long enough and new.
        /// </summary>
        public void ChangePassword(NativeUserRef userRef, string oldPassword, string newPassword)
        {
            var manager = RequireManager();
            var user = manager.GetUserByRef(userRef);
            // Order of checks: permission, then old password, then length, then novelty, and only
            // then the new password is set.
            if (!user.CanChangePassword)
                throw new AuthorizationException("The user " + user.Name + " may not change the password.");
            var result = manager.ValidateUser(user.Name, user.Domain, oldPassword);
            // Failed checks here are not counted towards a block, unlike in ObtainUserTicket.
            if (result != UserValidationResult.Valid && result != UserValidationResult.ValidButDifferent)
                throw new AuthenticationException("The old password is wrong.");
            CheckPasswordLength(newPassword);
            if (newPassword == oldPassword)
                throw new PasswordMustBeNewException("The new password must differ from the old one.");
            manager.SetPassword(userRef, newPassword);
            SecurityState.Change(s =>
            {
                // Only the internal provider's record is updated; Describe reads
                // MustChangePassword from there for internal users.
                var record = s.InternalUsers.FirstOrDefault(u => u.User.NativeReference.Equals(userRef));
                if (record != null)
                    record.User.MustChangePassword = false;
            });
        }

        private static void CheckPasswordLength(string password)
        {
            var minimum = SecurityState.Read(s => s.Policy.MinimumPasswordLength);
            // Null counts as empty, so a minimum of 0 accepts any password, including null.
            if ((password ?? string.Empty).Length < minimum)
                throw new PasswordIsTooShortException("The password must have at least " + minimum + " characters.");
        }

        public User[] SearchExternalUsers(string pattern, string domain)
        {
            // Each provider user is returned with its server ids when it is mapped.
            return RequireManager().SearchUsers(pattern, domain).Select(WithMapping).ToArray();
        }

        public ExternalGroup[] GetExternalGroupsOfUser(NativeUserRef userRef)
        {
            return RequireManager().GetGroupsOfUser(userRef).Select(WithMapping).ToArray();
        }

        public ExternalGroup CreateExternalGroup(ExternalGroup groupPrototype)
        {
            return RequireManager().CreateGroup(groupPrototype);
        }

        public void UpdateExternalGroup(ExternalGroup group)
        {
            var updated = RequireManager().UpdateGroup(group);
            SecurityState.Change(s =>
            {
                // The mapped copy keeps its name and description in step with the provider.
                var mapped = s.Groups.FirstOrDefault(g => g.NativeReference.Equals(updated.NativeReference));
                if (mapped != null)
                {
                    mapped.Name = updated.Name;
                    mapped.Description = updated.Description;
                }
            });
        }

        public void DeleteExternalGroup(NativeGroupRef groupRef)
        {
            // Looked up by native reference; UnmapGroup removes it by its server reference.
            var mapped = SecurityState.Read(s => s.Groups.FirstOrDefault(g => g.NativeReference.Equals(groupRef)));
            if (mapped != null)
                UnmapGroup(mapped.Reference);
            RequireManager().DeleteGroup(groupRef);
        }

        public ExternalGroup GetExternalGroupByRef(NativeGroupRef groupRef)
        {
            return WithMapping(RequireManager().GetGroupByRef(groupRef));
        }

        public ExternalGroup GetExternalGroupByName(string name)
        {
            return WithMapping(RequireManager().GetGroupByName(name, null));
        }

        public User[] GetUsersFromExternalGroup(NativeGroupRef groupRef)
        {
            return RequireManager().GetUsersFromGroup(groupRef).Select(WithMapping).ToArray();
        }

        public void AddUserToExternalGroup(NativeGroupRef groupRef, NativeUserRef userRef)
        {
            // Only the provider's membership changes. Group-based queries here, such as
            // MappedGroupsOf, ask the provider each time, so no store change is needed.
            RequireManager().AddUserToGroup(groupRef, userRef);
        }

        public void RemoveUserFromExternalGroup(NativeGroupRef groupRef, NativeUserRef userRef)
        {
            RequireManager().RemoveUserFromGroup(groupRef, userRef);
        }

        public ExternalGroup[] SearchExternalGroups(string pattern, string domain)
        {
            return RequireManager().SearchGroups(pattern, domain).Select(WithMapping).ToArray();
        }

        /// <summary>
        /// Matched by native reference. For a mapped user the provider's object is filled with the
        /// server ids, enabled state and block, then returned; an unmapped user comes back as the
        /// provider gave it.
        /// </summary>
        private static User WithMapping(User user)
        {
            return SecurityState.Read(s =>
            {
                var record = s.Users.FirstOrDefault(u => u.User.NativeReference.Equals(user.NativeReference));
                if (record != null)
                {
                    user.Reference = record.User.Reference;
                    user.PrincipalReference = record.User.PrincipalReference;
                    user.AccountEnabled = record.User.AccountEnabled;
                    user.TemporaryLocked = record.IsLocked;
                }
                return user;
            });
        }

        /// <summary>
        /// As for users, but a group has only its reference and principal to fill.
        /// </summary>
        private static ExternalGroup WithMapping(ExternalGroup group)
        {
            return SecurityState.Read(s =>
            {
                var mapped = s.Groups.FirstOrDefault(g => g.NativeReference.Equals(group.NativeReference));
                if (mapped != null)
                {
                    group.Reference = mapped.Reference;
                    group.PrincipalReference = mapped.PrincipalReference;
                }
                return group;
            });
        }

        /// <summary>
        /// Only descriptive fields and the modification time; names, references, enabled state and
        /// password flags stay untouched.
        /// </summary>
        private static void CopyDetails(User from, User to)
        {
            to.FullName = from.FullName;
            to.Description = from.Description;
            to.Email = from.Email;
            to.Title = from.Title;
            to.ContactInformation = from.ContactInformation;
            to.LastModificationTimeUtc = from.LastModificationTimeUtc;
        }

        #endregion

        #region mapping

        public UserRef MapUser(NativeUserRef userRef)
        {
            var user = RequireManager().GetUserByRef(userRef);
            return SecurityState.Change(s =>
            {
                // A native reference can be mapped only once.
                if (s.Users.Any(u => u.User.NativeReference.Equals(user.NativeReference)))
                    throw new UserAlreadyMappedException("The user " + user.DomainAndName + " is mapped already.");
                return Map(s, user).User.Reference;
            });
        }

        /// <summary>
        /// Must run inside a Change delegate. It draws two fresh ids from the store, one for the
        /// user reference and one for the principal, and a newly mapped user always starts enabled
        /// and unblocked.
        /// </summary>
        private static UserRecord Map(SecurityStore s, User user)
        {
            var mapped = SecurityState.Copy(user);
            mapped.Reference = new UserRef(s.NewId());
            mapped.PrincipalReference = new PrincipalRef(s.NewId());
            mapped.AccountEnabled = true;
            mapped.TemporaryLocked = false;
            var record = new UserRecord { User = mapped };
            s.Users.Add(record);
            return record;
        }

        public ExternalGroupRef MapGroup(NativeGroupRef groupRef)
        {
            var group = RequireManager().GetGroupByRef(groupRef);
            return SecurityState.Change(s =>
            {
                // Same rule as for users, and it reuses the same exception type.
                if (s.Groups.Any(g => g.NativeReference.Equals(group.NativeReference)))
                    throw new UserAlreadyMappedException("The group " + group.Name + " is mapped already.");
                var mapped = SecurityState.Copy(group);
                mapped.Reference = new ExternalGroupRef(s.NewId());
                mapped.PrincipalReference = new PrincipalRef(s.NewId());
                s.Groups.Add(mapped);
                return mapped.Reference;
            });
        }

        public void UnmapUser(UserRef userRef)
        {
            // Checked before Change, so a refusal leaves the store untouched.
            CheckNotSelf(userRef, "unmap");
            SecurityState.Change(s =>
            {
                var record = RequireUser(s, userRef);
                // Removing the principal takes its assignments with it; the user also leaves every
                // internal group.
                s.RemovePrincipal(record.User.PrincipalReference.Id);
                s.InternalGroups.ForEach(g => g.UserIds.Remove(userRef.Id));
                s.Users.Remove(record);
                // When the default user goes, the server without sign-in has no default user left
                // and ObtainDefaultUserTicket refuses.
                if (s.DefaultUserId == userRef.Id)
                    s.DefaultUserId = 0;
            });
        }

        public void UnmapGroup(ExternalGroupRef groupRef)
        {
            SecurityState.Change(s =>
            {
                var group = RequireGroup(s, groupRef);
                // Members are not stored for mapped groups; they come from the provider.
                s.RemovePrincipal(group.PrincipalReference.Id);
                s.Groups.Remove(group);
            });
        }

        public User GetMappedUserByRef(UserRef userRef)
        {
            // Throws for an unmapped reference; Describe applies the internal details, block and
            // password expiry.
            return SecurityState.Read(s => Describe(s, RequireUser(s, userRef)));
        }

        public User TryGetMappedUserByNativeRef(NativeUserRef userRef)
        {
            return SecurityState.Read(s =>
            {
                var record = s.Users.FirstOrDefault(u => u.User.NativeReference.Equals(userRef));
                // Null for an unmapped user, unlike the lookups that throw.
                return record == null ? null : Describe(s, record);
            });
        }

        public User GetMappedUserByName(string name, string domain)
        {
            return SecurityState.Read(s =>
            {
                var record = FindMappedByName(s, name, domain);
                if (record == null)
                    throw new UserIsNotMappedException("The user " + name + " is not mapped.");
                return Describe(s, record);
            });
        }

        public User[] GetAllMappedUsers(bool loadExternalData)
        {
            var users = SecurityState.Read(s => s.Users.Select(u => Describe(s, u)).ToArray());
            // The internal provider is skipped because Describe already took its details from the
            // store. One batch call covers all users, and users the provider does not return keep
            // their stored details.
            if (loadExternalData && Manager != null && Manager.Type != AuthenticationProviderType.Internal && users.Length > 0)
            {
                var external = Manager.GetUsersByRefBatch(users.Select(u => u.NativeReference).ToArray());
                foreach (var user in users)
                {
                    var found = external.FirstOrDefault(e => e.NativeReference.Equals(user.NativeReference));
                    if (found != null)
                        CopyDetails(found, user);
                }
            }
            return users;
        }

        public User[] GetAllMappedUsersOfGroup(ExternalGroupRef groupRef)
        {
            var group = SecurityState.Read(s => RequireGroup(s, groupRef).NativeReference);
            // Members come from the provider; the result keeps only those that are mapped here.
            var members = RequireManager().GetUsersFromGroup(group).Select(u => u.NativeReference).ToList();
            return SecurityState.Read(s => s.Users.Where(u => members.Contains(u.User.NativeReference)).Select(u => Describe(s, u)).ToArray());
        }

        public UserValidationResult ValidateUser(string userName, string domain, string password)
        {
            // A block in the store wins over the password. This check counts no failures and sets
            // no lock.
            if (SecurityState.Read(s => { var r = FindMappedByName(s, userName, domain); return r != null && r.IsLocked; }))
                return UserValidationResult.IsTemporarilyBlocked;
            // Without a provider every check fails.
            return Manager == null ? UserValidationResult.AuthenticationFailed : Manager.ValidateUser(userName, domain, password);
        }

        public void SetUserIsEnabled(UserRef userRef, bool isEnabled)
        {
            // Enabling one's own account is allowed; only disabling it is refused.
            if (!isEnabled)
                CheckNotSelf(userRef, "disable");
            SecurityState.Change(s =>
            {
                var record = RequireUser(s, userRef);
                record.User.AccountEnabled = isEnabled;
                // Enabling or disabling also clears the failure counter and any block.
                record.FailedAttempts = 0;
                record.LockedUntilUtc = null;
            });
        }

        public ExternalGroup GetMappedGroupByRef(ExternalGroupRef groupRef)
        {
            return SecurityState.Read(s => SecurityState.Copy(RequireGroup(s, groupRef)));
        }

        public ExternalGroup GetMappedGroupByName(string name, string domain)
        {
            return SecurityState.Read(s =>
            {
                // SameAccount ignores the domain when either side lacks one; the first match wins.
                var group = s.Groups.FirstOrDefault(g => SameAccount(g.Name, g.Domain, name, domain));
                if (group == null)
                    throw new GroupNotFoundException("The group " + name + " is not mapped.");
                return SecurityState.Copy(group);
            });
        }

        public ExternalGroup[] GetAllMappedGroups(bool loadExternalData)
        {
            return SecurityState.Read(s => s.Groups.Select(SecurityState.Copy).ToArray());
        }

        public ExternalGroup[] GetAllMappedGroupsOfUser(UserRef userRef)
        {
            var native = SecurityState.Read(s => RequireUser(s, userRef).User.NativeReference);
            // The user's provider groups, narrowed below to those that are mapped.
            var ofUser = MappedGroupsOf(native);
            return SecurityState.Read(s => s.Groups.Where(g => ofUser.Contains(g.NativeReference)).Select(SecurityState.Copy).ToArray());
        }

        /// <summary>Native references of the user's groups in the provider, when any group is mapped.</summary>
        private List<NativeGroupRef> MappedGroupsOf(NativeUserRef user)
        {
            // With no group mapped, nothing could match, so the provider is not asked.
            if (Manager == null || !SecurityState.Read(s => s.Groups.Count > 0))
                return new List<NativeGroupRef>();
            return Manager.GetGroupsOfUser(user).Select(g => g.NativeReference).ToList();
        }

        public PrincipalRef GetPrincipalEveryone()
        {
            // The Everyone principal id is held in the store.
            return SecurityState.Read(s => new PrincipalRef(s.EveryonePrincipalId));
        }

        public ExternalGroup GetMappedGroupByPrincipalRef(PrincipalRef principalRef)
        {
            return SecurityState.Read(s =>
            {
                var group = s.Groups.FirstOrDefault(g => g.PrincipalReference.Equals(principalRef));
                if (group == null)
                    throw new GroupNotFoundException("No mapped group is principal " + principalRef + ".");
                return SecurityState.Copy(group);
            });
        }

        public User GetMappedUserByPrincipalRef(PrincipalRef principalRef)
        {
            return SecurityState.Read(s =>
            {
                var record = s.Users.FirstOrDefault(u => u.User.PrincipalReference.Equals(principalRef));
                if (record == null)
                    throw new UserIsNotMappedException("No mapped user is principal " + principalRef + ".");
                return Describe(s, record);
            });
        }

        /// <summary>A security administrator may not lock himself out.</summary>
        private void CheckNotSelf(UserRef userRef, string what)
        {
            // Applies only when both a ticket and a target are present; equality is decided by
            // UserRef.Equals.
            if (_ticket != null && userRef != null && userRef.Equals(_ticket.User))
                throw new InvalidSecurityOperationException("You cannot " + what + " your own account.");
        }

        /// <summary>The mapped user as callers see it: the internal provider's details, lock and expiry.</summary>
        private static User Describe(SecurityStore s, UserRecord record)
        {
            // Built on the stored record, then the internal provider's own details overlay it for
            // internal users.
            var user = SecurityState.Copy(record.User);
            var own = s.InternalUsers.FirstOrDefault(u => u.User.NativeReference.Equals(user.NativeReference));
            if (user.ProviderType == AuthenticationProviderType.Internal && own != null)
            {
                CopyDetails(own.User, user);
                user.CanChangePassword = own.User.CanChangePassword;
                user.MustChangePassword = own.User.MustChangePassword;
                user.LastPasswordChangeUtc = own.User.LastPasswordChangeUtc;
                user.CreationTimeUtc = own.User.CreationTimeUtc;
            }
            // Worked example: with 90 days and a last change 100 days ago, MustChangePassword
            // becomes true even if the stored flag is false. Zero turns expiry off, and this step
            // never sets the flag to false.
            var expiryDays = s.Policy.PasswordExpirationPeriodDays;
            if (expiryDays > 0 && user.LastPasswordChangeUtc.HasValue && user.LastPasswordChangeUtc.Value.AddDays(expiryDays) < DateTime.UtcNow)
                user.MustChangePassword = true;
            user.TemporaryLocked = record.IsLocked;
            return user;
        }

        private static UserRecord FindUser(SecurityStore s, UserRef userRef)
        {
            // A null reference finds nothing; users are matched on the id alone.
            return userRef == null ? null : s.Users.FirstOrDefault(u => u.User.Reference.Id == userRef.Id);
        }

        private static UserRecord RequireUser(SecurityStore s, UserRef userRef)
        {
            var record = FindUser(s, userRef);
            if (record == null)
                throw new UserIsNotMappedException("User " + userRef + " is not mapped.");
            return record;
        }

        private static ExternalGroup RequireGroup(SecurityStore s, ExternalGroupRef groupRef)
        {
            var group = groupRef == null ? null : s.Groups.FirstOrDefault(g => g.Reference.Equals(groupRef));
            if (group == null)
                throw new GroupNotFoundException("Group " + groupRef + " is not mapped.");
            return group;
        }

        private static UserRecord FindMappedByName(SecurityStore s, string name, string domain)
        {
            return s.Users.FirstOrDefault(u => SameAccount(u.User.Name, u.User.Domain, name, domain));
        }

        /// <summary>Same name; the domains count only where both are given.</summary>
        private static bool SameAccount(string name, string domain, string otherName, string otherDomain)
        {
            // Worked example: ("op", "A") matches ("op", "") but not ("op", "B").
            return InternalMembershipManager.SameName(name, otherName)
                && (string.IsNullOrEmpty(domain) || string.IsNullOrEmpty(otherDomain) || InternalMembershipManager.SameName(domain, otherDomain));
        }

        #endregion

        #region internal groups

        public InternalGroupRef CreateInternalGroup(InternalGroup groupPrototype)
        {
            return SecurityState.Change(s =>
            {
                // Names must be unique among internal groups only, compared with SameName.
                CheckGroupName(s, groupPrototype.Name, null);
                var group = SecurityState.Copy(groupPrototype);
                group.Reference = new InternalGroupRef(s.NewId());
                group.PrincipalReference = new PrincipalRef(s.NewId());
                s.InternalGroups.Add(new InternalGroupRecord { Group = group });
                return group.Reference;
            });
        }

        public void UpdateInternalGroup(InternalGroup group)
        {
            SecurityState.Change(s =>
            {
                var stored = RequireInternalGroup(s, group.Reference).Group;
                // The stored group is passed as itself, so it is excluded and keeping its own name
                // passes.
                CheckGroupName(s, group.Name, stored);
                stored.Name = group.Name;
                stored.Description = group.Description;
            });
        }

        private static void CheckGroupName(SecurityStore s, string name, InternalGroup self)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            if (s.InternalGroups.Any(g => g.Group != self && InternalMembershipManager.SameName(g.Group.Name, name)))
                throw new GroupAlreadyExistsException("A group named " + name + " exists already.");
        }

        public void DeleteInternalGroup(InternalGroupRef groupRef)
        {
            SecurityState.Change(s =>
            {
                var record = RequireInternalGroup(s, groupRef);
                // Removing the principal drops the group's assignments; its member list goes with
                // the record.
                s.RemovePrincipal(record.Group.PrincipalReference.Id);
                s.InternalGroups.Remove(record);
            });
        }

        public InternalGroup GetInternalGroupByRef(InternalGroupRef groupRef)
        {
            return SecurityState.Read(s => SecurityState.Copy(RequireInternalGroup(s, groupRef).Group));
        }

        public InternalGroup GetInternalGroupByName(string name)
        {
            return SecurityState.Read(s =>
            {
                var record = s.InternalGroups.FirstOrDefault(g => InternalMembershipManager.SameName(g.Group.Name, name));
                if (record == null)
                    throw new GroupNotFoundException("There is no group " + name + ".");
                return SecurityState.Copy(record.Group);
            });
        }

        public User[] GetUsersFromInternalGroup(InternalGroupRef groupRef)
        {
            return SecurityState.Read(s =>
            {
                var members = RequireInternalGroup(s, groupRef).UserIds;
                // Member ids of users that are no longer mapped simply do not appear.
                return s.Users.Where(u => members.Contains(u.User.Reference.Id)).Select(u => Describe(s, u)).ToArray();
            });
        }

        public InternalGroup[] GetInternalGroupsOfUser(UserRef userRef)
        {
            return SecurityState.Read(s => s.InternalGroups.Where(g => g.UserIds.Contains(userRef.Id))
                .Select(g => SecurityState.Copy(g.Group)).ToArray());
        }

        public void AddUserToInternalGroup(InternalGroupRef groupRef, UserRef userRef)
        {
            SecurityState.Change(s =>
            {
                var record = RequireInternalGroup(s, groupRef);
                // The user must be mapped; adding a member twice changes nothing.
                RequireUser(s, userRef);
                if (!record.UserIds.Contains(userRef.Id))
                    record.UserIds.Add(userRef.Id);
            });
        }

        public void RemoveUserFromInternalGroup(InternalGroupRef groupRef, UserRef userRef)
        {
            // Removing a non-member is not an error, and the user need not be mapped.
            SecurityState.Change(s => { RequireInternalGroup(s, groupRef).UserIds.Remove(userRef.Id); });
        }

        public InternalGroup[] GetAllInternalGroups()
        {
            return SecurityState.Read(s => s.InternalGroups.Select(g => SecurityState.Copy(g.Group)).ToArray());
        }

        public InternalGroup GetInternalGroupByPrincipalRef(PrincipalRef principalRef)
        {
            return SecurityState.Read(s =>
            {
                var record = s.InternalGroups.FirstOrDefault(g => g.Group.PrincipalReference.Equals(principalRef));
                if (record == null)
                    throw new GroupNotFoundException("No internal group is principal " + principalRef + ".");
                return SecurityState.Copy(record.Group);
            });
        }

        private static InternalGroupRecord RequireInternalGroup(SecurityStore s, InternalGroupRef groupRef)
        {
            // A null reference is refused like an unknown one.
            var record = groupRef == null ? null : s.InternalGroups.FirstOrDefault(g => g.Group.Reference.Equals(groupRef));
            if (record == null)
                throw new GroupNotFoundException("There is no group " + groupRef + ".");
            return record;
        }

        #endregion

        public void Dispose()
        {
            // Disposes only a manager this instance made. _managerCreated stays true, so
            // afterwards Manager yields null and RequireManager throws.
            if (_manager != null)
            {
                _manager.Dispose();
                _manager = null;
            }
        }
    }
}
