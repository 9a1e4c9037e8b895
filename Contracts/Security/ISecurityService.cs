/*
 * Declares the WCF contracts of the security service. IAccessControlManager covers role grants of
 * principals on data objects, the permission checks that follow from them, and inheritance of
 * permissions between data objects. ISecurityService extends it with provider policy, the
 * catalogue of permissions, roles and permission groups, ticket issue, mapping of provider users
 * and groups, the provider's own users and groups, and internal groups. Because ISecurityService
 * inherits IAccessControlManager, one proxy of ISecurityService reaches every operation of both.
 * Operation names must stay unique across both interfaces, since WCF rejects overloads that lack
 * an explicit Name.
 */
using System.ServiceModel;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.Security
{
    /// <summary>
    /// Who may do what on which data object: role assignments of principals and the permissions
    /// that follow from them.
    /// </summary>
    [ServiceContract]
    public interface IAccessControlManager
    {
        /// <summary>
        /// A User carries its PrincipalRef in PrincipalReference, and the ...ByPrincipalRef lookups
        /// of ISecurityService take this same kind of reference for users, external groups and
        /// internal groups.
        /// </summary>
        [OperationContract]
        PrincipalInfo GetPrincipalInfo(PrincipalRef principal);
        [OperationContract]
        Role[] GetPrincipalRoles(DataObjectRef dataObjectRef, PrincipalRef principalRef);
        [OperationContract]
        void RemovePrincipalAccess(DataObjectRef dataObjectRef, PrincipalRef principalRef, RoleRef roleRef);
        /// <summary>
        /// RemovePrincipalAccess takes the same three references as this method, so undoing a grant
        /// names the same data object, principal and role.
        /// </summary>
        [OperationContract]
        void GrantPrincipalAccess(DataObjectRef dataObjectRef, PrincipalRef principalRef, RoleRef roleRef);
        [OperationContract]
        User[] GetDataObjectUsers(DataObjectRef dataObjectRef);
        [OperationContract]
        ExternalGroup[] GetDataObjectExternalGroups(DataObjectRef dataObjectRef);
        [OperationContract]
        InternalGroup[] GetDataObjectInternalGroups(DataObjectRef dataObjectRef);
        [OperationContract]
        bool DoesUserHavePermissions(DataObjectRef dataObjectRef, UserRef userRef, PermissionRef[] permissions);
        /// <summary>
        /// Returns PrincipalRef[], the type that DoPrincipalsHavePermissions and
        /// FilterPrincipalsByPermissions take, so the result can be passed straight to them.
        /// </summary>
        [OperationContract]
        PrincipalRef[] GetUserPrincipals(UserRef userRef);
        [OperationContract]
        bool DoPrincipalsHavePermissions(DataObjectRef dataObjectRef, PrincipalRef[] principals, PermissionRef[] permissions);
        [OperationContract]
        PrincipalRef[] FilterPrincipalsByPermissions(DataObjectRef dataObjectRef, PrincipalRef[] principals, PermissionRef[] permissions);
        [OperationContract]
        DataObjectSecurityInfo GetEffectivePermissions(DataObjectRef dataObjectRef, UserRef userRef);
        /// <summary>
        /// IsPermissionsInherited, GetSecuritySuperior, InheritPermissionsFromParent and
        /// BreakPermissionInheritance take only a data object, not a principal or a role.
        /// </summary>
        [OperationContract]
        bool IsPermissionsInherited(DataObjectRef dataObjectRef);
        [OperationContract]
        DataObjectRef GetSecuritySuperior(DataObjectRef dataObjectRef);
        [OperationContract]
        void InheritPermissionsFromParent(DataObjectRef dataObjectRef);
        [OperationContract]
        void BreakPermissionInheritance(DataObjectRef dataObjectRef);
        [OperationContract]
        DataObjectSecurityInfo[] GetEffPermissionsOfDirectSecurityBreakers(PrincipalRef principal, DataObjectRef dataObjectRef);
        [OperationContract]
        DataObjectSecurityInfo GetEffPermissionsOfParent(PrincipalRef principal, DataObjectRef dataObjectRef);
    }

    /// <summary>
    /// The security service (relative name "Security"): provider info and policy, permissions and
    /// roles, sign-in tickets, users and groups of the membership provider and their mapping,
    /// internal groups, and the access control of <see cref="IAccessControlManager"/>.
    /// </summary>
    [ServiceContract]
    public interface ISecurityService : IAccessControlManager
    {
        [OperationContract]
        ProviderInfo GetCurrentProviderInfo();
        [OperationContract]
        UserSecurityPolicy GetUserSecurityPolicy();
        /// <summary>
        /// Takes a whole UserSecurityPolicy object rather than single settings.
        /// </summary>
        [OperationContract]
        void SetUserSecurityPolicy(UserSecurityPolicy policy);

        [OperationContract]
        Permission CreatePermission(Permission permissionPrototype);
        [OperationContract]
        Permission UpdatePermission(Permission permission);
        [OperationContract]
        void DeletePermission(PermissionRef permissionRef);
        [OperationContract]
        Permission GetPermissionByRef(PermissionRef permissionRef);
        /// <summary>
        /// A caller that knows a permission only by its AlternateId string, and not by its
        /// PermissionRef, looks the permission up here.
        /// </summary>
        [OperationContract]
        Permission GetPermissionByAlternateId(string alternateId);
        [OperationContract]
        Permission[] GetAllPermissions();
        [OperationContract]
        Permission[] GetPermissionsByGroup(PermissionGroupRef permissionGroupRef);
        [OperationContract]
        Role CreateRole(Role rolePrototype);
        [OperationContract]
        Role UpdateRole(Role role);
        [OperationContract]
        void DeleteRole(RoleRef roleRef);
        [OperationContract]
        Role GetRoleByRef(RoleRef roleRef);
        [OperationContract]
        Role GetRoleByName(string name);
        [OperationContract]
        Permission[] GetPermissionsOfRole(RoleRef roleRef);
        [OperationContract]
        void AddPermissionToRole(RoleRef roleRef, PermissionRef permissionRef);
        [OperationContract]
        void RemovePermissionFromRole(RoleRef roleRef, PermissionRef permissionRef);
        [OperationContract]
        Role[] GetAllRoles();
        [OperationContract]
        RoleRef GetRoleEverythingRef();
        [OperationContract]
        PermissionGroup CreatePermissionGroup(PermissionGroup permissionGroupPrototype);
        [OperationContract]
        PermissionGroup UpdatePermissionGroup(PermissionGroup permissionGroup);
        [OperationContract]
        void DeletePermissionGroup(PermissionGroupRef permissionGroupRef);
        [OperationContract]
        PermissionGroup GetPermissionGroupByRef(PermissionGroupRef permissionGroupRef);
        [OperationContract]
        PermissionGroup GetPermissionGroupByName(string name);
        [OperationContract]
        PermissionGroup[] GetAllPermissionGroups();

        /// <summary>
        /// The UserTicket holds the user's reference, the DOMAIN\name form and any provider token
        /// in ExtendedToken. Ticket.ToString turns it into the Base64 string that
        /// Ticket.DeserializeTicket reads back. TrustedConnection does that for the ticket in an
        /// incoming call header.
        /// </summary>
        [OperationContract]
        UserTicket ObtainUserTicket(string login, string domain, string password);
        /// <summary>
        /// The DataObjectTicket names a data object by id and name rather than a user.
        /// TrustedConnection.CurrentUserTicket casts the current ticket with as UserTicket, so it
        /// yields null for calls made with this ticket.
        /// </summary>
        [OperationContract]
        DataObjectTicket ObtainTechnicalTicket(DataObjectRef ownerObject);
        [OperationContract]
        UserTicket ObtainDefaultUserTicket();

        /// <summary>
        /// Turns a provider's NativeUserRef into the UserRef that DoesUserHavePermissions,
        /// GetUserPrincipals and AddUserToInternalGroup take.
        /// </summary>
        [OperationContract]
        UserRef MapUser(NativeUserRef userRef);
        [OperationContract]
        ExternalGroupRef MapGroup(NativeGroupRef groupRef);
        [OperationContract]
        void UnmapUser(UserRef userRef);
        [OperationContract]
        void UnmapGroup(ExternalGroupRef groupRef);
        [OperationContract]
        User GetMappedUserByRef(UserRef userRef);
        [OperationContract]
        User TryGetMappedUserByNativeRef(NativeUserRef userRef);
        [OperationContract]
        User GetMappedUserByName(string name, string domain);
        [OperationContract]
        User[] GetAllMappedUsers(bool loadExternalData);
        [OperationContract]
        User[] GetAllMappedUsersOfGroup(ExternalGroupRef groupRef);
        /// <summary>
        /// Has the same signature as IMembershipManager.ValidateUser.
        /// </summary>
        [OperationContract]
        UserValidationResult ValidateUser(string userName, string domain, string password);
        [OperationContract]
        void SetUserIsEnabled(UserRef userRef, bool isEnabled);
        [OperationContract]
        ExternalGroup GetMappedGroupByRef(ExternalGroupRef groupRef);
        [OperationContract]
        ExternalGroup GetMappedGroupByName(string name, string domain);
        [OperationContract]
        ExternalGroup[] GetAllMappedGroups(bool loadExternalData);
        [OperationContract]
        ExternalGroup[] GetAllMappedGroupsOfUser(UserRef userRef);
        [OperationContract]
        PrincipalRef GetPrincipalEveryone();
        [OperationContract]
        ExternalGroup GetMappedGroupByPrincipalRef(PrincipalRef principalRef);
        [OperationContract]
        User GetMappedUserByPrincipalRef(PrincipalRef principalRef);

        /// <summary>
        /// From here on, users and groups are addressed by NativeUserRef and NativeGroupRef, as in
        /// IMembershipManager. The differences are that UpdateUser and UpdateExternalGroup return
        /// nothing, and that GetUserByName and GetExternalGroupByName take no domain.
        /// </summary>
        [OperationContract]
        string[] GetAllAvailableDomains();
        [OperationContract]
        User CreateUser(User userPrototype, string defaultPassword);
        /// <summary>
        /// Returns nothing, unlike IMembershipManager.UpdateUser, so a caller that needs the stored
        /// user reads it again with GetUserByRef.
        /// </summary>
        [OperationContract]
        void UpdateUser(User user);
        [OperationContract]
        void DeleteUser(NativeUserRef userRef);
        [OperationContract]
        User GetUserByRef(NativeUserRef userRef);
        /// <summary>
        /// Takes only a name, without the domain that GetMappedUserByName and
        /// IMembershipManager.GetUserByName take.
        /// </summary>
        [OperationContract]
        User GetUserByName(string name);
        [OperationContract]
        void SetPassword(NativeUserRef userRef, string password);
        /// <summary>
        /// Takes the old password, which SetPassword does not.
        /// </summary>
        [OperationContract]
        void ChangePassword(NativeUserRef userRef, string oldPassword, string newPassword);
        [OperationContract]
        User[] SearchExternalUsers(string pattern, string domain);
        [OperationContract]
        ExternalGroup[] GetExternalGroupsOfUser(NativeUserRef userRef);
        [OperationContract]
        ExternalGroup CreateExternalGroup(ExternalGroup groupPrototype);
        [OperationContract]
        void UpdateExternalGroup(ExternalGroup group);
        [OperationContract]
        void DeleteExternalGroup(NativeGroupRef groupRef);
        [OperationContract]
        ExternalGroup GetExternalGroupByRef(NativeGroupRef groupRef);
        [OperationContract]
        ExternalGroup GetExternalGroupByName(string name);
        [OperationContract]
        User[] GetUsersFromExternalGroup(NativeGroupRef groupRef);
        [OperationContract]
        void AddUserToExternalGroup(NativeGroupRef groupRef, NativeUserRef userRef);
        [OperationContract]
        void RemoveUserFromExternalGroup(NativeGroupRef groupRef, NativeUserRef userRef);
        [OperationContract]
        ExternalGroup[] SearchExternalGroups(string pattern, string domain);

        /// <summary>
        /// Returns only the new InternalGroupRef, while CreateExternalGroup returns the whole
        /// ExternalGroup.
        /// </summary>
        [OperationContract]
        InternalGroupRef CreateInternalGroup(InternalGroup groupPrototype);
        [OperationContract]
        void UpdateInternalGroup(InternalGroup group);
        [OperationContract]
        void DeleteInternalGroup(InternalGroupRef groupRef);
        [OperationContract]
        InternalGroup GetInternalGroupByRef(InternalGroupRef groupRef);
        [OperationContract]
        InternalGroup GetInternalGroupByName(string name);
        [OperationContract]
        User[] GetUsersFromInternalGroup(InternalGroupRef groupRef);
        [OperationContract]
        InternalGroup[] GetInternalGroupsOfUser(UserRef userRef);
        /// <summary>
        /// Internal groups hold UserRef, not NativeUserRef, so a provider user needs a UserRef from
        /// MapUser before it can be added.
        /// </summary>
        [OperationContract]
        void AddUserToInternalGroup(InternalGroupRef groupRef, UserRef userRef);
        [OperationContract]
        void RemoveUserFromInternalGroup(InternalGroupRef groupRef, UserRef userRef);
        [OperationContract]
        InternalGroup[] GetAllInternalGroups();
        [OperationContract]
        InternalGroup GetInternalGroupByPrincipalRef(PrincipalRef principalRef);
    }
}
