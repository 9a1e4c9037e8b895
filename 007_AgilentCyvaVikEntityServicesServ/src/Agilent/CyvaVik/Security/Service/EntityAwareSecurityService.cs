/*
 * Wraps a SecurityService built from the caller's ticket and forwards the interface calls to it,
 * adding authorization and activity logging around the writes. Most writes first require the
 * current user to hold Security_Manage on the root site. Changes to object access control instead
 * require the permission that TypesLookup names for the object's type. After a successful change
 * an entry goes to the activity log; deletes and unmaps write their entry first, because the log
 * reads the item's name by its reference. For users who hold Security_Manage, permission queries
 * are adjusted so the view and access-control permissions of any object's type count as held.
 * State comes from the session, from UnderlyingServices, and from lazily cached values of the
 * ServiceStaticData singleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.CyvaVik.ActivityLog.Data;
using Agilent.CyvaVik.Data;
using Agilent.CyvaVik.DataObjects;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.Communication;
using Agilent.CyvaVik.DataObjects.Service;
using Agilent.CyvaVik.EntityServices;
using Agilent.CyvaVik.EntityServices.Service;
using Agilent.CyvaVik.EntityServices.Service.ActivityLog;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.Security.Service;
using System.ServiceModel;

namespace Agilent.CyvaVik.Security.Service
{
    /// <summary>
    /// PerCall gives each WCF operation a fresh instance. The lazily cached fields and the current
    /// user therefore live for one call only, and WCF disposes the instance when the call ends.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    [AuthorizationBehavior]
    public class EntityAwareSecurityService : ISecurityService, IDisposable
    {
        #region fields/properties

        /// <summary>
        /// The wrapped service, built with the same ticket as this instance. It carries out every
        /// real read and write, and the checks in this class also query it directly, so those
        /// checks bypass the admin adjustments made here.
        /// </summary>
        private readonly ISecurityService _realService;

        /// <summary>
        /// May be null when the session carries no ticket. It is still passed as-is to the wrapped
        /// SecurityService.
        /// </summary>
        private readonly UserTicket _currentUserTicket;
        /// <summary>
        /// Holds UserRef.Empty when there is no ticket. The access-control checks treat an empty
        /// user as a technical session: CheckAccessControlEditPermission rejects it, and
        /// CheckThatUserStillHasAccessControlPermission skips its test.
        /// </summary>
        private readonly UserRef _currentUser;

        /// <summary>
        /// Created on first use by LogWriter, so calls that log nothing never build it.
        /// </summary>
        private ActivityLogWriter _logWriter;
        private EntityTypesLookup _typesLookup;
        /// <summary>
        /// Built from the session in the constructor. It feeds ReadInfo and the log writer and is
        /// released in Dispose.
        /// </summary>
        private readonly UnderlyingServices _services;

        private WellKnownPermissions _permissions;

        private RoleRef _everything;

        private ActivityLogWriter LogWriter
        {
            // Building the writer also forces TypesLookup to be fetched, because the writer takes
            // both Services and TypesLookup.
            get { return _logWriter ?? (_logWriter = new ActivityLogWriter(Services, TypesLookup)); }
        }

        private UnderlyingServices Services
        {
            get { return _services; }
        }

        private EntityTypesLookup TypesLookup
        {
            // Cached after the first read. Later static-data changes are not seen by this
            // instance, which lasts a single call.
            get { return _typesLookup ?? (_typesLookup = ServiceStaticData.GetInstance().TypesLookup); }
        }

        private WellKnownPermissions Permissions
        {
            get { return _permissions ?? (_permissions = ServiceStaticData.GetInstance().Permissions); }
        }

        /// <summary>
        /// Not cached; it is read from the singleton on every access. It is the object on which
        /// Security_Manage is checked, and the object whose Everything grants cascade to the two
        /// roots.
        /// </summary>
        private DataObjectRef SiteRef
        {
            get { return ServiceStaticData.GetInstance().RootSiteRef; }
        }
        private DataObjectRef RootLocationRef
        {
            get { return ServiceStaticData.GetInstance().RootLocationRef; }
        }

        private DataObjectRef RootProjectGroupRef
        {
            get { return ServiceStaticData.GetInstance().RootProjectGroupRef; }
        }

        private RoleRef Everything
        {
            // The Everything role. Grant and remove compare the requested role against it to apply
            // the root-location and root-project-group rules.
            get { return _everything ?? (_everything = ServiceStaticData.GetInstance().Everything); }
        }

        #endregion

        #region ctor

        /// <summary>
        /// Delegates to the session constructor with a freshly built SessionInfo, so the ticket is
        /// whatever that object supplies.
        /// </summary>
        public EntityAwareSecurityService() : this(new SessionInfo())
        {
        }

        public EntityAwareSecurityService(SessionInfo session)
        {
            _currentUserTicket = session.UserTicket;

            // Falls back to UserRef.Empty so later checks can call UserRef.IsNullOrEmpty instead
            // of dereferencing a null ticket.
            if(_currentUserTicket == null)
                _currentUser = UserRef.Empty;
            else
                _currentUser = _currentUserTicket.User;

            _services = new UnderlyingServices(session);

            // Receives the raw ticket, which may be null, rather than _currentUser.
            _realService = new SecurityService(_currentUserTicket);
        }

        #endregion

        #region helper methods

        private static readonly string SecurityMangmentPermissionKey = "Security_Manage";

        /// <summary>
        /// Asks the wrapped service whether the current user holds Security_Manage on the root
        /// site, and throws AuthorizationException if not. Callers invoke it before the wrapped
        /// call, so a refused request changes nothing and logs nothing. Because it skips this
        /// class's DoesUserHavePermissions, no admin adjustment applies here.
        /// </summary>
        private void CheckSecurityManagmentPermission()
        {
            var securityManagePermission = Permissions.Security_Manage;

            bool userCanManageSecurity = _realService.DoesUserHavePermissions(SiteRef, _currentUser, new PermissionRef[] { securityManagePermission.Reference });

            if (!userCanManageSecurity)
            {
                throw new AuthorizationException(Errors.UserDoesNotHaveSecManagementPermission);
            }
        }

        /// <summary>
        /// Translates DataObjectNotFoundException into EntityNotFoundException for callers of this
        /// service. Any other exception from the data-object service passes through unchanged.
        /// </summary>
        private DataObjectInfo ReadInfo(DataObjectRef doRef)
        {
            try
            {
                return Services.DataObjectService.GetDataObjectInfoByRef(doRef);
            }
            catch (DataObjectNotFoundException exception)
            {
                throw new EntityNotFoundException(exception);
            }
        }

        /// <summary>
        /// Requires the current user to hold the type-specific access-control permission on the
        /// object itself, not on the site. The permission lookup happens before the empty-user
        /// test, so lookup failures surface first.
        /// </summary>
        private void CheckAccessControlEditPermission(DataObjectInfo doEntity)
        {
            var accessControlPermission = TypesLookup.GetAccessControlPermission(doEntity.TypeAlternateId);
            // A ticketless session has no user to check, so access control cannot be edited from
            // it at all.
            if(UserRef.IsNullOrEmpty(_currentUser))
                throw new AuthorizationException(Errors.AccessControlCantBeChangedFromTechSession);
            // Goes through this class's DoesUserHavePermissions. For a user with Security_Manage,
            // that method removes the access-control permission from the list before asking the
            // wrapped service, so admins pass this check on any object.
            var hasPermission =
                DoesUserHavePermissions(doEntity.Reference, _currentUser, new[] { accessControlPermission.Reference });
            if (!hasPermission)
            {
                // The error text names the missing permission through the format argument.
                var error = string.Format(Errors.UserDoesNotHavePermission, accessControlPermission.Name);
                throw new AuthorizationException(error);
            }
        }

        /// <summary>
        /// Simulates the pending removal and throws if the current user would lose access-control
        /// rights on the object. It returns without checking for a technical session, and also when
        /// the principal being changed is not one of the current user's own principals.
        /// </summary>
        private void CheckThatUserStillHasAccessControlPermission(DataObjectInfo doInfo, PrincipalRef principalRef, RoleRef roleRef)
        {
            if(UserRef.IsNullOrEmpty(_currentUser))
                return;
            var userPrincipals = _realService.GetUserPrincipals(_currentUser);
            if (!userPrincipals.Contains(principalRef))
                return;

            // Pairs each of the user's principals with each role it holds on the object, drops
            // only the exact pair being removed, and keeps the role references. Example: the
            // user's principals are {U, G}, with U holding R1 and G holding R2. Removing (G, R2)
            // leaves {R1}. If G also held R1, that R1 would still count.
            var userRoles =
                (from pr in userPrincipals
                 from r in _realService.GetPrincipalRoles(doInfo.Reference, pr)
                 select new { pr, r })
                .Where(a => !a.pr.Equals(principalRef) || !a.r.Reference.Equals(roleRef))
                .Select(a => a.r.Reference);

            // Expands the remaining roles into their permission references. The query is lazy, so
            // the wrapped service is only queried when Contains below enumerates it, and
            // enumeration stops at the first match.
            var userPermissions = userRoles.SelectMany(r => _realService.GetPermissionsOfRole(r), (r, p) => p.Reference);

            var accessControlPerission = TypesLookup.GetAccessControlPermission(doInfo.TypeAlternateId);

            // If no remaining role grants the access-control permission, the removal would lock
            // the user out, so it is refused before anything changes.
            if (!userPermissions.Contains(accessControlPerission.Reference))
            {
                throw new InvalidSecurityOperationException(Errors.TryToRemoveAccessControlFromYouself);
            }
        }

        /// <summary>
        /// True when the given user holds Security_Manage on the root site. Unlike
        /// CheckSecurityManagmentPermission it returns the answer instead of throwing, and it is
        /// the test behind the admin adjustments below.
        /// </summary>
        public bool IsItSecurityAdmin(UserRef user)
        {
            return _realService.DoesUserHavePermissions(SiteRef, user, new PermissionRef[] { Permissions.Security_Manage.Reference });
        }

        /// <summary>
        /// Same test for a set of principals, used by DoPrincipalsHavePermissions.
        /// </summary>
        public bool IsItSecurityAdmin(PrincipalRef[] principals)
        {
            return _realService.DoPrincipalsHavePermissions(SiteRef, principals, new PermissionRef[] { Permissions.Security_Manage.Reference });
        }

        /// <summary>
        /// Returns the view and access-control permissions defined for the object's type, skipping
        /// either one when the lookup returns null, so the result holds zero to two entries.
        /// ReadInfo throws EntityNotFoundException if the object does not exist.
        /// </summary>
        private PermissionRef[] GetAdditionalAdminPermissions(DataObjectRef objRef)
        {
            var info = ReadInfo(objRef);
            var dataObjectType = info.TypeAlternateId;
            var permissions = new List<PermissionRef>();

            var viewPermission = TypesLookup.GetViewPermission(dataObjectType);
            if (viewPermission != null)
                permissions.Add(viewPermission.Reference);

            var allowAccessControlChange = TypesLookup.GetAccessControlPermission(dataObjectType);
            if(allowAccessControlChange != null)
                permissions.Add(allowAccessControlChange.Reference);

            return permissions.ToArray();
        }

        #endregion

        #region ISecurityService members

        #region provider info

        [AllowAnonymous]
        public ProviderInfo GetCurrentProviderInfo()
        {
            return _realService.GetCurrentProviderInfo();
        }

        [AllowAnonymous]
        public UserSecurityPolicy GetUserSecurityPolicy()
        {
            return _realService.GetUserSecurityPolicy();
        }

        /// <summary>
        /// Reading the policy needs no permission, but changing it requires Security_Manage.
        /// </summary>
        public void SetUserSecurityPolicy(UserSecurityPolicy policy)
        {
            CheckSecurityManagmentPermission();
            _realService.SetUserSecurityPolicy(policy);
        }

        #endregion

        #region IPermissionsManager Members

        /// <summary>
        /// Permission definitions need Security_Manage to change. Unlike roles, these changes are
        /// not written to the activity log.
        /// </summary>
        public Permission CreatePermission(Permission permissionPrototype)
        {
            CheckSecurityManagmentPermission();
            return _realService.CreatePermission(permissionPrototype);
        }

        public Permission UpdatePermission(Permission permission)
        {
            CheckSecurityManagmentPermission();
            return _realService.UpdatePermission(permission);
        }

        public void DeletePermission(PermissionRef permissionRef)
        {
            CheckSecurityManagmentPermission();
            _realService.DeletePermission(permissionRef);
        }

        public Permission GetPermissionByRef(PermissionRef permissionRef)
        {
            return _realService.GetPermissionByRef(permissionRef);
        }

        public Permission GetPermissionByAlternateId(string alternateId)
        {
            return _realService.GetPermissionByAlternateId(alternateId);
        }

        public Permission[] GetAllPermissions()
        {
            return _realService.GetAllPermissions();
        }

        public Permission[] GetPermissionsByGroup(PermissionGroupRef permissionGroupRef)
        {
            return _realService.GetPermissionsByGroup(permissionGroupRef);
        }

        /// <summary>
        /// The log entry takes its name from the prototype, not from the created role, and is
        /// written only after creation succeeds.
        /// </summary>
        public Role CreateRole(Role rolePrototype)
        {
            CheckSecurityManagmentPermission();
            var createdRole = _realService.CreateRole(rolePrototype);
            LogCreateRole(rolePrototype);
            return createdRole;
        }

        public Role UpdateRole(Role role)
        {
            CheckSecurityManagmentPermission();
            // Logs the role returned by the wrapped service, so the entry shows the stored name.
            var updatedRole = _realService.UpdateRole(role);
            LogUpdateRole(updatedRole);
            return updatedRole;
        }

        public void DeleteRole(RoleRef roleRef)
        {
            CheckSecurityManagmentPermission();
            // The log reads the role by reference to get its name, so it must run while the role
            // still exists. The entry is therefore written before the delete is attempted.
            LogDeleteRole(roleRef);
            _realService.DeleteRole(roleRef);
        }

        public Role GetRoleByRef(RoleRef roleRef)
        {
            return _realService.GetRoleByRef(roleRef);
        }

        public Role GetRoleByName(string name)
        {
            return _realService.GetRoleByName(name);
        }

        public Permission[] GetPermissionsOfRole(RoleRef roleRef)
        {
            return _realService.GetPermissionsOfRole(roleRef);
        }

        public void AddPermissionToRole(RoleRef roleRef, PermissionRef permissionRef)
        {
            CheckSecurityManagmentPermission();
            // The log entry is written only after the wrapped call returns. The logger then reads
            // both role and permission names by reference.
            _realService.AddPermissionToRole(roleRef, permissionRef);
            LogAddPermissionToRole(roleRef, permissionRef);
        }

        public void RemovePermissionFromRole(RoleRef roleRef, PermissionRef permissionRef)
        {
            CheckSecurityManagmentPermission();
            _realService.RemovePermissionFromRole(roleRef, permissionRef);
            LogRemovePermissionFromRole(roleRef, permissionRef);
        }

        public Role[] GetAllRoles()
        {
            return _realService.GetAllRoles();
        }

        public RoleRef GetRoleEverythingRef()
        {
            return _realService.GetRoleEverythingRef();
        }

        public PermissionGroup CreatePermissionGroup(PermissionGroup permissionGroupPrototype)
        {
            CheckSecurityManagmentPermission();
            return _realService.CreatePermissionGroup(permissionGroupPrototype);
        }

        public PermissionGroup UpdatePermissionGroup(PermissionGroup permissionGroup)
        {
            CheckSecurityManagmentPermission();
            return _realService.UpdatePermissionGroup(permissionGroup);
        }

        public void DeletePermissionGroup(PermissionGroupRef permissionGroupRef)
        {
            CheckSecurityManagmentPermission();
            _realService.DeletePermissionGroup(permissionGroupRef);
        }

        public PermissionGroup GetPermissionGroupByRef(PermissionGroupRef permissionGroupRef)
        {
            return _realService.GetPermissionGroupByRef(permissionGroupRef);
        }

        public PermissionGroup GetPermissionGroupByName(string name)
        {
            return _realService.GetPermissionGroupByName(name);
        }

        public PermissionGroup[] GetAllPermissionGroups()
        {
            return _realService.GetAllPermissionGroups();
        }

        #endregion

        #region ITicketManager Members

        /// <summary>
        /// Each failure type is logged with its own message and rethrown with throw;, so the caller
        /// receives the original exception and stack. Exceptions of any other type propagate
        /// without a log entry.
        /// </summary>
        [AllowAnonymous]
        public UserTicket ObtainUserTicket(string login, string domain, string password)
        {
            try
            {
                // A successful login is logged only after the ticket is obtained.
                var userTicket = _realService.ObtainUserTicket(login, domain, password);
                LogSuccessfulLogin(login, domain);
                return userTicket;
            }
            catch (UserIsDisabledException)
            {
                LogFailedLoginAttempt(login, domain, ActivityLogMessagesRes.UserIsDisabled);
                throw;
            }
            catch (UserIsTemporarilyBlockedException)
            {
                LogFailedLoginAttempt(login, domain, ActivityLogMessagesRes.UserIsTemporarilyBlocked);
                throw;
            }
            catch (AuthenticationException)
            {
                LogFailedLoginAttempt(login, domain, ActivityLogMessagesRes.FailedLoginAttempt);
                throw;
            }
        }

        [AllowAnonymous]
        public DataObjectTicket ObtainTechnicalTicket(DataObjectRef ownerObject)
        {
            // Passed straight through with no permission check or logging.
            return _realService.ObtainTechnicalTicket(ownerObject);
        }

        [AllowAnonymous]
        public UserTicket ObtainDefaultUserTicket()
        {
            return _realService.ObtainDefaultUserTicket();
        }

        #endregion

        #region IMembershipMappingManager Members

        public UserRef MapUser(NativeUserRef userRef)
        {
            CheckSecurityManagmentPermission();
            var mappedRef = _realService.MapUser(userRef);
            // A user mapping is logged only when the provider reports the AdoNetProvider
            // management style; other styles map silently. Group mappings below are always logged.
            if (_realService.GetCurrentProviderInfo().UserManagementStyle == UserManagementStyle.AdoNetProvider)
                LogMap(mappedRef);
            return mappedRef;
        }

        public ExternalGroupRef MapGroup(NativeGroupRef groupRef)
        {
            CheckSecurityManagmentPermission();
            var mappedRef = _realService.MapGroup(groupRef);
            LogMap(mappedRef);
            return mappedRef;
        }

        public void UnmapUser(UserRef userRef)
        {
            CheckSecurityManagmentPermission();
            // The unmap log looks the user up by mapped reference to get a name, so it runs before
            // the mapping is removed.
            LogUnmap(userRef);
            _realService.UnmapUser(userRef);
        }

        public void UnmapGroup(ExternalGroupRef groupRef)
        {
            CheckSecurityManagmentPermission();
            // Same ordering for groups: the name is read while the mapping still exists.
            LogUnmap(groupRef);
            _realService.UnmapGroup(groupRef);
        }

        public User GetMappedUserByRef(UserRef userRef)
        {
            return _realService.GetMappedUserByRef(userRef);
        }

        public User TryGetMappedUserByNativeRef(NativeUserRef userRef)
        {
            return _realService.TryGetMappedUserByNativeRef(userRef);
        }

        public User GetMappedUserByName(string name, string domain)
        {
            return _realService.GetMappedUserByName(name, domain);
        }

        public User[] GetAllMappedUsers(bool loadExternalData)
        {
            return _realService.GetAllMappedUsers(loadExternalData);
        }

        public User[] GetAllMappedUsersOfGroup(ExternalGroupRef groupRef)
        {
            return _realService.GetAllMappedUsersOfGroup(groupRef);
        }

        public UserValidationResult ValidateUser(string userName, string domain, string password)
        {
            return _realService.ValidateUser(userName, domain, password);
        }

        public void SetUserIsEnabled(UserRef userRef, bool isEnabled)
        {
            CheckSecurityManagmentPermission();
            // The log entry picks the enabled or disabled message from the same flag that was
            // applied.
            _realService.SetUserIsEnabled(userRef, isEnabled);
            LogSetUserIsEnabled(userRef, isEnabled);
        }

        public ExternalGroup GetMappedGroupByRef(ExternalGroupRef groupRef)
        {
            return _realService.GetMappedGroupByRef(groupRef);
        }

        public ExternalGroup GetMappedGroupByName(string name, string domain)
        {
            return _realService.GetMappedGroupByName(name, domain);
        }

        public ExternalGroup[] GetAllMappedGroups(bool loadExternalData)
        {
            return _realService.GetAllMappedGroups(loadExternalData);
        }

        public ExternalGroup[] GetAllMappedGroupsOfUser(UserRef userRef)
        {
            return _realService.GetAllMappedGroupsOfUser(userRef);
        }

        public PrincipalRef GetPrincipalEveryone()
        {
            return _realService.GetPrincipalEveryone();
        }

        public ExternalGroup GetMappedGroupByPrincipalRef(PrincipalRef principalRef)
        {
            return _realService.GetMappedGroupByPrincipalRef(principalRef);
        }

        public User GetMappedUserByPrincipalRef(PrincipalRef principalRef)
        {
            return _realService.GetMappedUserByPrincipalRef(principalRef);
        }

        #endregion

        #region IExternalMembershipManager Members

        public string[] GetAllAvailableDomains()
        {
            return _realService.GetAllAvailableDomains();
        }

        public User CreateUser(User userPrototype, string defaultPassword)
        {
            CheckSecurityManagmentPermission();
            // Logs the user returned by creation, not the prototype, unlike CreateRole and
            // CreateInternalGroup.
            var createResult = _realService.CreateUser(userPrototype, defaultPassword);
            LogCreate(createResult);
            return createResult;
        }

        public void UpdateUser(User user)
        {
            CheckSecurityManagmentPermission();
            _realService.UpdateUser(user);
            LogUpdate(user);
        }

        public void DeleteUser(NativeUserRef userRef)
        {
            CheckSecurityManagmentPermission();
            // The user is read by native reference for its name before deletion, so the entry is
            // written even if the delete then fails.
            LogDelete(userRef);
            _realService.DeleteUser(userRef);
        }

        public User GetUserByRef(NativeUserRef userRef)
        {
            return _realService.GetUserByRef(userRef);
        }

        public User GetUserByName(string name)
        {
            return _realService.GetUserByName(name);
        }

        /// <summary>
        /// An administrative reset that needs Security_Manage and no old password. ChangePassword
        /// below is the owner's own path.
        /// </summary>
        public void SetPassword(NativeUserRef userRef, string password)
        {
            CheckSecurityManagmentPermission();
            _realService.SetPassword(userRef, password);
            LogSetPassword(userRef);
        }

        /// <summary>
        /// No Security_Manage check. Only the owner may change the password: the native reference
        /// must map to a user whose Reference equals the current user. An unmapped user, another
        /// user, or a technical session with an empty user is refused.
        /// </summary>
        public void ChangePassword(NativeUserRef userRef, string oldPassword, string newPassword)
        {
            var mappedUser = _realService.TryGetMappedUserByNativeRef(userRef);
            // object.Equals tolerates a null Reference, and the null check on mappedUser is
            // evaluated first.
            if (mappedUser == null || !object.Equals(mappedUser.Reference, _currentUser))
            {
                // Refused attempts are written to the activity log before the exception is thrown.
                LogUnsuccessfulAttemptToChangePassword(userRef);
                throw new AuthorizationException(Errors.OnlyOwnerCanChangePassword);
            }

            try
            {
                _realService.ChangePassword(userRef, oldPassword, newPassword);
            }
            catch (System.Exception)
            {
                LogUnsuccessfulAttemptToChangePassword(userRef);
                throw;
            }

            // Runs only when the change succeeded, so each call writes exactly one of the two
            // password entries.
            LogChangePassword(userRef);
        }

        /// <summary>
        /// This search requires Security_Manage, unlike the lookup methods around it.
        /// </summary>
        public User[] SearchExternalUsers(string pattern, string domain)
        {
            CheckSecurityManagmentPermission();
            return _realService.SearchExternalUsers(pattern, domain);
        }

        public ExternalGroup[] GetExternalGroupsOfUser(NativeUserRef userRef)
        {
            return _realService.GetExternalGroupsOfUser(userRef);
        }

        /// <summary>
        /// External group writes require Security_Manage but write no activity-log entry.
        /// </summary>
        public ExternalGroup CreateExternalGroup(ExternalGroup groupPrototype)
        {
            CheckSecurityManagmentPermission();
            return _realService.CreateExternalGroup(groupPrototype);
        }

        public void UpdateExternalGroup(ExternalGroup group)
        {
            CheckSecurityManagmentPermission();
            _realService.UpdateExternalGroup(group);
        }

        public void DeleteExternalGroup(NativeGroupRef groupRef)
        {
            CheckSecurityManagmentPermission();
            _realService.DeleteExternalGroup(groupRef);
        }

        public ExternalGroup GetExternalGroupByRef(NativeGroupRef groupRef)
        {
            return _realService.GetExternalGroupByRef(groupRef);
        }

        public ExternalGroup GetExternalGroupByName(string name)
        {
            return _realService.GetExternalGroupByName(name);
        }

        public User[] GetUsersFromExternalGroup(NativeGroupRef groupRef)
        {
            return _realService.GetUsersFromExternalGroup(groupRef);
        }

        public void AddUserToExternalGroup(NativeGroupRef groupRef, NativeUserRef userRef)
        {
            CheckSecurityManagmentPermission();
            _realService.AddUserToExternalGroup(groupRef, userRef);
        }

        public void RemoveUserFromExternalGroup(NativeGroupRef groupRef, NativeUserRef userRef)
        {
            CheckSecurityManagmentPermission();
            _realService.RemoveUserFromExternalGroup(groupRef, userRef);
        }

        public ExternalGroup[] SearchExternalGroups(string pattern, string domain)
        {
            CheckSecurityManagmentPermission();
            return _realService.SearchExternalGroups(pattern, domain);
        }

        #endregion

        #region IAccessControlManager Members

        public PrincipalInfo GetPrincipalInfo(PrincipalRef principal)
        {
            return _realService.GetPrincipalInfo(principal);
        }

        public Role[] GetPrincipalRoles(DataObjectRef dataObjectRef, PrincipalRef principalRef)
        {
            return _realService.GetPrincipalRoles(dataObjectRef, principalRef);
        }

        /// <summary>
        /// Removal takes three steps: require access-control permission on the object, guard
        /// against self-lockout, then apply the Everything-role rules. ReadInfo throws
        /// EntityNotFoundException for a missing object before any check runs.
        /// </summary>
        public void RemovePrincipalAccess(DataObjectRef dataObjectRef, PrincipalRef principalRef, RoleRef roleRef)
        {
            var doInfo = ReadInfo(dataObjectRef);
            CheckAccessControlEditPermission(doInfo);
            // Security admins skip the self-lockout guard, except on the root site, where it
            // applies to everyone.
            if (!IsItSecurityAdmin(_currentUser) ||
                SiteRef.Equals(dataObjectRef))
                CheckThatUserStillHasAccessControlPermission(doInfo, principalRef, roleRef);

            // Everything cannot be removed from the root location or the root project group
            // directly. Removing it from the site also removes it from both roots.
            bool removingEveryone = Everything.Equals(roleRef);
            if (removingEveryone)
            {
                if (RootLocationRef.Equals(dataObjectRef))
                    throw new InvalidSecurityOperationException(Errors.FailedToRemoveEverythingFromRootLocation);
                if (RootProjectGroupRef.Equals(dataObjectRef))
                    throw new InvalidSecurityOperationException(Errors.FailedToRemoveEverythingFromRootPrjGroup);
                if (SiteRef.Equals(dataObjectRef))
                {
                    // The two root removals run before the site removal. For principal P, removing
                    // Everything from the site makes three wrapped calls in this order: root
                    // location, root project group, site. If a later call fails, the earlier ones
                    // stay applied.
                    _realService.RemovePrincipalAccess(RootLocationRef, principalRef, roleRef);
                    _realService.RemovePrincipalAccess(RootProjectGroupRef, principalRef, roleRef);
                }
            }
            _realService.RemovePrincipalAccess(dataObjectRef, principalRef, roleRef);

            // The entry is written after the wrapped removals. Its message format depends on the
            // principal's type.
            LogAccessChenge(doInfo, principalRef, roleRef, false);
        }

        /// <summary>
        /// Mirrors RemovePrincipalAccess without the self-lockout guard, since a grant cannot take
        /// rights away.
        /// </summary>
        public void GrantPrincipalAccess(DataObjectRef dataObjectRef, PrincipalRef principalRef, RoleRef roleRef)
        {
            var doInfo = ReadInfo(dataObjectRef);
            CheckAccessControlEditPermission(doInfo);
            bool addingEveryone = Everything.Equals(roleRef);
            if (addingEveryone)
            {
                if (RootLocationRef.Equals(dataObjectRef))
                    throw new InvalidSecurityOperationException(Errors.FailedToAssignEverythingToRootLocation);
                if (RootProjectGroupRef.Equals(dataObjectRef))
                    throw new InvalidSecurityOperationException(Errors.FailedToAssignEverythingToRootPrjGroup);
                // Granting Everything on the site also grants it on both roots first, the same
                // cascade as removal.
                if (SiteRef.Equals(dataObjectRef))
                {
                    _realService.GrantPrincipalAccess(RootLocationRef, principalRef, roleRef);
                    _realService.GrantPrincipalAccess(RootProjectGroupRef, principalRef, roleRef);
                }
            }
            _realService.GrantPrincipalAccess(dataObjectRef, principalRef, roleRef);

            LogAccessChenge(doInfo, principalRef, roleRef, true);
        }

        public User[] GetDataObjectUsers(DataObjectRef dataObjectRef)
        {
            return _realService.GetDataObjectUsers(dataObjectRef);
        }

        public ExternalGroup[] GetDataObjectExternalGroups(DataObjectRef dataObjectRef)
        {
            return _realService.GetDataObjectExternalGroups(dataObjectRef);
        }

        public InternalGroup[] GetDataObjectInternalGroups(DataObjectRef dataObjectRef)
        {
            return _realService.GetDataObjectInternalGroups(dataObjectRef);
        }

        /// <summary>
        /// For a user with Security_Manage, the object type's view and access-control permissions
        /// are removed from the request, so only the remaining permissions are decided by the
        /// wrapped service. Example: an admin asking for {View, Edit} becomes a request for {Edit},
        /// and asking only for {View} becomes an empty array.
        /// </summary>
        public bool DoesUserHavePermissions(DataObjectRef dataObjectRef, UserRef userRef, PermissionRef[] permissions)
        {
            if (IsItSecurityAdmin(userRef))
            {
                var adminPermissions = GetAdditionalAdminPermissions(dataObjectRef);
                // Except also drops duplicate entries from the request. ReadInfo runs only for
                // admins, so a missing object throws here only for them.
                permissions = permissions.Except(adminPermissions).ToArray();
            }
            return _realService.DoesUserHavePermissions(dataObjectRef, userRef, permissions);
        }

        public PrincipalRef[] GetUserPrincipals(UserRef userRef)
        {
            return _realService.GetUserPrincipals(userRef);
        }

        public bool DoPrincipalsHavePermissions(DataObjectRef dataObjectRef, PrincipalRef[] principals, PermissionRef[] permissions)
        {
            // Same adjustment when any principal set is judged an admin by
            // IsItSecurityAdmin(principals).
            if (IsItSecurityAdmin(principals))
            {
                var adminPermissions = GetAdditionalAdminPermissions(dataObjectRef);
                permissions = permissions.Except(adminPermissions).ToArray();
            }
            return _realService.DoPrincipalsHavePermissions(dataObjectRef, principals, permissions);
        }

        /// <summary>
        /// No admin adjustment here, so results for admins can differ from
        /// DoPrincipalsHavePermissions.
        /// </summary>
        public PrincipalRef[] FilterPrincipalsByPermissions(DataObjectRef dataObjectRef, PrincipalRef[] principals, PermissionRef[] permissions)
        {
            return _realService.FilterPrincipalsByPermissions(dataObjectRef, principals, permissions);
        }

        /// <summary>
        /// The admin adjustment works the other way here: the type's view and access-control
        /// permissions are appended to the result returned by the wrapped service.
        /// </summary>
        public DataObjectSecurityInfo GetEffectivePermissions(DataObjectRef dataObjectRef, UserRef userRef)
        {
            var dataObjectSecurityInfo = _realService.GetEffectivePermissions(dataObjectRef, userRef);

            if (IsItSecurityAdmin(userRef))
            {
                var adminPermissions = GetAdditionalAdminPermissions(dataObjectRef);
                // Concat keeps duplicates, so a permission the wrapped service already reported
                // can appear twice. The returned object is modified in place.
                dataObjectSecurityInfo.EffectivePermissions =
                    dataObjectSecurityInfo.EffectivePermissions.Concat(adminPermissions).ToArray();
            }

            return dataObjectSecurityInfo;
        }

        public bool IsPermissionsInherited(DataObjectRef dataObjectRef)
        {
            return _realService.IsPermissionsInherited(dataObjectRef);
        }

        public DataObjectRef GetSecuritySuperior(DataObjectRef dataObjectRef)
        {
            return _realService.GetSecuritySuperior(dataObjectRef);
        }

        /// <summary>
        /// Restoring inheritance needs the object's access-control permission. The log call
        /// receives false, which selects the restore message.
        /// </summary>
        public void InheritPermissionsFromParent(DataObjectRef dataObjectRef)
        {
            var info = ReadInfo(dataObjectRef);
            CheckAccessControlEditPermission(info);
            _realService.InheritPermissionsFromParent(dataObjectRef);
            LogChangePermissionsInheritance(info, false);
        }

        /// <summary>
        /// Breaking inheritance passes true, which selects the break message. Both variants log
        /// under the object type's subsystem.
        /// </summary>
        public void BreakPermissionInheritance(DataObjectRef dataObjectRef)
        {
            var info = ReadInfo(dataObjectRef);
            CheckAccessControlEditPermission(info);
            _realService.BreakPermissionInheritance(dataObjectRef);
            LogChangePermissionsInheritance(info, true);
        }

        public DataObjectSecurityInfo[] GetEffPermissionsOfDirectSecurityBreakers(PrincipalRef principal, DataObjectRef dataObjectRef)
        {
            return _realService.GetEffPermissionsOfDirectSecurityBreakers(principal, dataObjectRef);
        }

        public DataObjectSecurityInfo GetEffPermissionsOfParent(PrincipalRef principal, DataObjectRef dataObjectRef)
        {
            return _realService.GetEffPermissionsOfParent(principal, dataObjectRef);
        }

        #endregion

        #region IInternalGroupManager Members

        public InternalGroupRef CreateInternalGroup(InternalGroup groupPrototype)
        {
            CheckSecurityManagmentPermission();
            var result = _realService.CreateInternalGroup(groupPrototype);
            // The entry names the group from the prototype, because creation returns only a
            // reference.
            LogCreate(groupPrototype);
            return result;
        }

        public void UpdateInternalGroup(InternalGroup group)
        {
            CheckSecurityManagmentPermission();
            _realService.UpdateInternalGroup(group);
            LogUpdate(group);
        }

        public void DeleteInternalGroup(InternalGroupRef groupRef)
        {
            CheckSecurityManagmentPermission();
            // The group is read by reference for its name before it is deleted.
            LogDelete(groupRef);
            _realService.DeleteInternalGroup(groupRef);
        }

        public InternalGroup GetInternalGroupByRef(InternalGroupRef groupRef)
        {
            return _realService.GetInternalGroupByRef(groupRef);
        }

        public InternalGroup GetInternalGroupByName(string name)
        {
            return _realService.GetInternalGroupByName(name);
        }

        public User[] GetUsersFromInternalGroup(InternalGroupRef groupRef)
        {
            return _realService.GetUsersFromInternalGroup(groupRef);
        }

        public InternalGroup[] GetInternalGroupsOfUser(UserRef userRef)
        {
            return _realService.GetInternalGroupsOfUser(userRef);
        }

        public void AddUserToInternalGroup(InternalGroupRef groupRef, UserRef userRef)
        {
            CheckSecurityManagmentPermission();
            _realService.AddUserToInternalGroup(groupRef, userRef);
            // The entry is written after the change. The logger reads both group and user by
            // reference to fill a two-argument message.
            LogAddUserToGroup(groupRef, userRef);
        }

        public void RemoveUserFromInternalGroup(InternalGroupRef groupRef, UserRef userRef)
        {
            CheckSecurityManagmentPermission();
            _realService.RemoveUserFromInternalGroup(groupRef, userRef);
            LogRemoveUserFroupGroup(groupRef, userRef);
        }

        public InternalGroup[] GetAllInternalGroups()
        {
            return _realService.GetAllInternalGroups();
        }

        public InternalGroup GetInternalGroupByPrincipalRef(PrincipalRef principalRef)
        {
            return _realService.GetInternalGroupByPrincipalRef(principalRef);
        }

        #endregion

        #endregion

        #region Logging

        #region authentication log

        private void LogFailedLoginAttempt(string login, string domain, string messageFormat)
        {
            var userName = string.IsNullOrEmpty(domain)
                ? login
                : domain + "\\" + login;
            var message = string.Format(messageFormat, userName);

            // Unlike the other log calls, which pass null as the first argument, login events pass
            // the composed name there. The message is passed twice.
            LogWriter.LogSecurityEvent(userName, Subsystem.Authentication, message, message);
        }

        private void LogSuccessfulLogin(string login, string domain)
        {
            var userName = string.IsNullOrEmpty(domain)
                ? login
                : domain + "\\" + login;
            // Uses the same name composition as a failed attempt, so successful and failed entries
            // for one account read alike.
            var message = string.Format(ActivityLogMessagesRes.SuccessfulLogin, userName);
            LogWriter.LogSecurityEvent(userName, Subsystem.Authentication, message, message);
        }

        #endregion

        #region groups

        private void LogCreate(InternalGroup group)
        {
            var message = string.Format(ActivityLogMessagesRes.GroupCreate, group.Name);
            // Group, user and role events pass a fixed Subsystem value, while object access events
            // take their subsystem from the object's type.
            LogWriter.LogSecurityEvent(null, Subsystem.Group, message, message);
        }

        private void LogUpdate(InternalGroup group)
        {
            var message = string.Format(ActivityLogMessagesRes.GroupChange, group.Name);
            LogWriter.LogSecurityEvent(null, Subsystem.Group, message, message);
        }

        private void LogDelete(InternalGroupRef groupRef)
        {
            // Called before deletion, so the lookup still finds the group.
            var g = _realService.GetInternalGroupByRef(groupRef);
            var message = string.Format(ActivityLogMessagesRes.GropDelete, g.Name);
            LogWriter.LogSecurityEvent(null, Subsystem.Group, message, message);
        }

        private void LogUnmap(ExternalGroupRef groupRef)
        {
            // Called before unmapping. The mapped group must still be resolvable by its reference.
            var g = _realService.GetMappedGroupByRef(groupRef);
            var message = string.Format(ActivityLogMessagesRes.GroupUnmap, g.Name);
            LogWriter.LogSecurityEvent(null, Subsystem.Group, message, message);
        }

        private void LogMap(ExternalGroupRef groupRef)
        {
            // Called after mapping, with the reference the wrapped service returned.
            var g = _realService.GetMappedGroupByRef(groupRef);
            var message = string.Format(ActivityLogMessagesRes.GroupMap, g.Name);
            LogWriter.LogSecurityEvent(null, Subsystem.Group, message, message);
        }

        #endregion

        #region users

        private void LogCreate(User user)
        {
            var message = string.Format(ActivityLogMessagesRes.UserCreate, user.Name);
            LogWriter.LogSecurityEvent(null, Subsystem.User, message, message);
        }

        private void LogUpdate(User user)
        {
            var message = string.Format(ActivityLogMessagesRes.UserChange, user.Name);
            LogWriter.LogSecurityEvent(null, Subsystem.User, message, message);
        }

        private void LogDelete(NativeUserRef userRef)
        {
            // Looks up by native reference, so it must run before DeleteUser removes the account.
            var user = _realService.GetUserByRef(userRef);
            var message = string.Format(ActivityLogMessagesRes.UserDelete, user.Name);
            LogWriter.LogSecurityEvent(null, Subsystem.User, message, message);
        }

        private void LogUnmap(UserRef userRef)
        {
            var u = _realService.GetMappedUserByRef(userRef);
            var message = string.Format(ActivityLogMessagesRes.UserUnmap, u.Name);
            LogWriter.LogSecurityEvent(null, Subsystem.User, message, message);
        }

        private void LogMap(UserRef userRef)
        {
            // Called after MapUser, and only for the AdoNetProvider style.
            var u = _realService.GetMappedUserByRef(userRef);
            var message = string.Format(ActivityLogMessagesRes.UserMap, u.Name);
            LogWriter.LogSecurityEvent(null, Subsystem.User, message, message);
        }

        private void LogSetPassword(NativeUserRef userRef)
        {
            // Records a reset, for which the caller supplied only the new password.
            var u = _realService.GetUserByRef(userRef);
            var message = string.Format(ActivityLogMessagesRes.PasswordForUserWasReset, u.Name);
            LogWriter.LogSecurityEvent(null, Subsystem.User, message, message);
        }

        private void LogChangePassword(NativeUserRef userRef)
        {
            var u = _realService.GetUserByRef(userRef);
            var message = string.Format(ActivityLogMessagesRes.UserChangePassword, u.Name);
            LogWriter.LogSecurityEvent(null, Subsystem.User, message, message);
        }

        private void LogUnsuccessfulAttemptToChangePassword(NativeUserRef userRef)
        {
            // Also used when the caller is not the owner. The user is still looked up by the
            // native reference the caller supplied.
            var u = _realService.GetUserByRef(userRef);
            var message = string.Format(ActivityLogMessagesRes.UnsuccessfulAttemptToChangePassword, u.Name);
            LogWriter.LogSecurityEvent(null, Subsystem.User, message, message);
        }

        private void LogSetUserIsEnabled(UserRef userRef, bool isEnabled)
        {
            var u = _realService.GetMappedUserByRef(userRef);
            // Picks one of two message formats from the flag. Both take the user name as the only
            // argument.
            var formatString = isEnabled ? ActivityLogMessagesRes.UserEnabled : ActivityLogMessagesRes.UserDisabled;
            var message = string.Format(formatString, u.Name);
            LogWriter.LogSecurityEvent(null, Subsystem.User, message, message);
        }

        #endregion

        #region group members

        private void LogRemoveUserFroupGroup(InternalGroupRef groupRef, UserRef userRef)
        {
            // Both lookups run after the membership change, so they need group and user to still
            // exist afterwards.
            var group = _realService.GetInternalGroupByRef(groupRef);
            var user = _realService.GetMappedUserByRef(userRef);

            var message = string.Format(ActivityLogMessagesRes.RemoveUserFromGroup, user.Name, group.Name);
            LogWriter.LogSecurityEvent(null, Subsystem.Group, message, message);
        }

        private void LogAddUserToGroup(InternalGroupRef groupRef, UserRef userRef)
        {
            var group = _realService.GetInternalGroupByRef(groupRef);
            var user = _realService.GetMappedUserByRef(userRef);

            var message = string.Format(ActivityLogMessagesRes.AddUserToGroup, user.Name, group.Name);
            LogWriter.LogSecurityEvent(null, Subsystem.Group, message, message);
        }

        #endregion

        #region permissions

        private void LogChangePermissionsInheritance(DataObjectInfo doInfo, bool breakInheritance)
        {
            // The flag chooses between the break and restore formats. Both take the object's name.
            var message = breakInheritance
                ? string.Format(ActivityLogMessagesRes.BreakPermissionsInheritance, doInfo.Name)
                : string.Format(ActivityLogMessagesRes.RestorePermissionsInheritance, doInfo.Name);
            // The subsystem comes from the object type's activity-log settings rather than a fixed
            // value. The object's Id is passed as text in the extra argument.
            var doSubsystem = TypesLookup.GetActivityLogMessages(doInfo.TypeAlternateId).LogSubsystem;
            LogWriter.LogSecurityEvent(null, doSubsystem, message, message, doInfo.Reference.Id.ToString());
        }

        /// <summary>
        /// Builds one access-change entry from three lookups: the role, the principal, and the
        /// object's type settings. The message arguments are principal name, role name and object
        /// name, in that order.
        /// </summary>
        private void LogAccessChenge(DataObjectInfo doInfo, PrincipalRef principalRef, RoleRef roleRef, bool grant)
        {
            var role = _realService.GetRoleByRef(roleRef);
            var principalInfo = _realService.GetPrincipalInfo(principalRef);
            // Principals with a domain appear as domain\name, and those without appear as the bare
            // name.
            string principalName = string.IsNullOrEmpty(principalInfo.Domain)
                ? principalInfo.Name
                : principalInfo.Domain + "\\" + principalInfo.Name;

            string messageFormat;
            // Picks the format by principal type. External and internal groups share the group
            // messages, and Everyone has its own pair.
            switch (principalInfo.Type)
            {
                case PrincipalType.User:
                    messageFormat = grant
                        ? ActivityLogMessagesRes.UserRoleGranted
                        : ActivityLogMessagesRes.UserRoleRemoved;
                    break;
                case PrincipalType.ExternalGroup:
                case PrincipalType.InternalGroup:
                    messageFormat = grant
                        ? ActivityLogMessagesRes.GroupRoleGranted
                        : ActivityLogMessagesRes.GroupRoleRemoved;
                    break;
                case PrincipalType.Everyone:
                    messageFormat = grant
                        ? ActivityLogMessagesRes.EveryoneRoleGranted
                        : ActivityLogMessagesRes.EveryoneRoleRemoved;
                    break;
                default:
                    // Any other principal type throws. This runs after the access change was
                    // applied, so the change stays in place without an entry.
                    throw new NotSupportedException();
            }
            var doSubsystem = TypesLookup.GetActivityLogMessages(doInfo.TypeAlternateId).LogSubsystem;
            var message = string.Format(messageFormat, principalName, role.Name, doInfo.Name);
            LogWriter.LogSecurityEvent(null, doSubsystem, message, message, doInfo.Reference.Id.ToString());
        }

        #endregion

        #region roles

        private void LogUpdateRole(Role role)
        {
            // Uses the role object returned by UpdateRole, so no lookup is needed.
            var message = string.Format(ActivityLogMessagesRes.RoleChange, role.Name);
            LogWriter.LogSecurityEvent(null, Subsystem.Role, message, message);
        }

        private void LogCreateRole(Role role)
        {
            var message = string.Format(ActivityLogMessagesRes.RoleCreate, role.Name);
            LogWriter.LogSecurityEvent(null, Subsystem.Role, message, message);
        }

        private void LogDeleteRole(RoleRef roleRef)
        {
            // Runs before DeleteRole calls the wrapped service, while the role can still be read.
            var r = _realService.GetRoleByRef(roleRef);
            var message = string.Format(ActivityLogMessagesRes.RoleDelete, r.Name);
            LogWriter.LogSecurityEvent(null, Subsystem.Role, message, message);
        }

        private void LogAddPermissionToRole(RoleRef roleRef, PermissionRef permissionRef)
        {
            // Both names are read after the change. The permission name fills the first
            // placeholder and the role name the second.
            var role = _realService.GetRoleByRef(roleRef);
            var permission = _realService.GetPermissionByRef(permissionRef);
            var message = string.Format(ActivityLogMessagesRes.AddPermissionToRole, permission.Name, role.Name);
            LogWriter.LogSecurityEvent(null, Subsystem.Role, message, message);
        }

        private void LogRemovePermissionFromRole(RoleRef roleRef, PermissionRef permissionRef)
        {
            var role = _realService.GetRoleByRef(roleRef);
            var permission = _realService.GetPermissionByRef(permissionRef);
            var message = string.Format(ActivityLogMessagesRes.RemovePermissionFromRole, permission.Name, role.Name);
            LogWriter.LogSecurityEvent(null, Subsystem.Role, message, message);
        }

        #endregion

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases only the UnderlyingServices built in the constructor. Under PerCall, WCF calls
        /// this once at the end of each operation.
        /// </summary>
        public void Dispose()
        {
            _services.Dispose();
        }

        #endregion
    }
}
