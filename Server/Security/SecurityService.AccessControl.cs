/*
 * Manages permissions, permission groups, roles and the role assignments of data objects, all held
 * in the security store. Reads go through SecurityState.Read and changes through
 * SecurityState.Change. Methods that need the object tree first build the chain (the object, its
 * parent, and so on up to the top) with DataObjectTree.Chain, before and outside those callbacks.
 * They then hand the chain to Superior, Assignments or Effective inside the callback. Deleting a
 * permission, a role or a group also removes the references to it from roles, assignment lists or
 * permissions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.Security.Service
{
    /// <summary>
    /// Permissions, roles and the access control of data objects. A data object either inherits the
    /// role assignments of its parent or, once inheritance is broken (and always at the top of the
    /// tree), has its own list; its "security superior" is the nearest object, itself included, whose
    /// list applies. Assignments read and changed on an object are those of its superior.
    /// </summary>
    public partial class SecurityService
    {
        #region permissions and groups of permissions

        /// <summary>
        /// AlternateId is required and must be unique, compared with == and so case-sensitive. The
        /// caller's Reference is replaced by a new id from s.NewId.
        /// </summary>
        public Permission CreatePermission(Permission permissionPrototype)
        {
            return SecurityState.Change(s =>
            {
                CheckPermissionKey(s, permissionPrototype.AlternateId, null);
                var permission = SecurityState.Copy(permissionPrototype);
                permission.Reference = new PermissionRef(s.NewId());
                s.Permissions.Add(permission);
                return SecurityState.Copy(permission);
            });
        }

        public Permission UpdatePermission(Permission permission)
        {
            return SecurityState.Change(s =>
            {
                // The stored permission is passed as self, so keeping its own AlternateId passes
                // the uniqueness check.
                var stored = RequirePermission(s, permission.Reference);
                CheckPermissionKey(s, permission.AlternateId, stored);
                stored.AlternateId = permission.AlternateId;
                stored.Name = permission.Name;
                stored.Description = permission.Description;
                stored.GroupId = permission.GroupId;
                stored.Type = permission.Type;
                return SecurityState.Copy(stored);
            });
        }

        private static void CheckPermissionKey(SecurityStore s, string key, Permission self)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException("AlternateId");
            // Self is excluded by reference. With self null, as in CreatePermission, any
            // permission with the same key is a conflict.
            if (s.Permissions.Any(p => p != self && p.AlternateId == key))
                throw new InvalidSecurityOperationException("A permission " + key + " exists already.");
        }

        public void DeletePermission(PermissionRef permissionRef)
        {
            SecurityState.Change(s =>
            {
                // RequirePermission throws before anything is removed. The id is then taken out of
                // every role's list, so no role keeps a deleted permission.
                s.Permissions.Remove(RequirePermission(s, permissionRef));
                s.Roles.ForEach(r => r.PermissionIds.Remove(permissionRef.Id));
            });
        }

        public Permission GetPermissionByRef(PermissionRef permissionRef)
        {
            return SecurityState.Read(s => SecurityState.Copy(RequirePermission(s, permissionRef)));
        }

        public Permission GetPermissionByAlternateId(string alternateId)
        {
            return SecurityState.Read(s =>
            {
                var permission = s.Permissions.FirstOrDefault(p => p.AlternateId == alternateId);
                if (permission == null)
                    throw NotFound("permission", alternateId);
                return SecurityState.Copy(permission);
            });
        }

        public Permission[] GetAllPermissions()
        {
            return SecurityState.Read(s => s.Permissions.Select(SecurityState.Copy).ToArray());
        }

        public Permission[] GetPermissionsByGroup(PermissionGroupRef permissionGroupRef)
        {
            // Equals here is object.Equals, so a null group ref matches permissions whose GroupId
            // is null, which lists the permissions in no group.
            return SecurityState.Read(s => s.Permissions.Where(p => Equals(p.GroupId, permissionGroupRef)).Select(SecurityState.Copy).ToArray());
        }

        public PermissionGroup CreatePermissionGroup(PermissionGroup permissionGroupPrototype)
        {
            return SecurityState.Change(s =>
            {
                // Unlike roles and permissions, group names are not checked for uniqueness, so
                // GetPermissionGroupByName returns the first group with that name.
                var group = SecurityState.Copy(permissionGroupPrototype);
                group.Reference = new PermissionGroupRef(s.NewId());
                s.PermissionGroups.Add(group);
                return SecurityState.Copy(group);
            });
        }

        public PermissionGroup UpdatePermissionGroup(PermissionGroup permissionGroup)
        {
            return SecurityState.Change(s =>
            {
                var stored = RequirePermissionGroup(s, permissionGroup.Reference);
                stored.Name = permissionGroup.Name;
                stored.Description = permissionGroup.Description;
                return SecurityState.Copy(stored);
            });
        }

        /// <summary>Deletes the group; its permissions stay, in no group.</summary>
        public void DeletePermissionGroup(PermissionGroupRef permissionGroupRef)
        {
            SecurityState.Change(s =>
            {
                s.PermissionGroups.Remove(RequirePermissionGroup(s, permissionGroupRef));
                foreach (var permission in s.Permissions.Where(p => Equals(p.GroupId, permissionGroupRef)))
                    permission.GroupId = null;
            });
        }

        public PermissionGroup GetPermissionGroupByRef(PermissionGroupRef permissionGroupRef)
        {
            return SecurityState.Read(s => SecurityState.Copy(RequirePermissionGroup(s, permissionGroupRef)));
        }

        public PermissionGroup GetPermissionGroupByName(string name)
        {
            return SecurityState.Read(s =>
            {
                // The name must match exactly, including case, unlike GetRoleByName.
                var group = s.PermissionGroups.FirstOrDefault(g => g.Name == name);
                if (group == null)
                    throw NotFound("permission group", name);
                return SecurityState.Copy(group);
            });
        }

        public PermissionGroup[] GetAllPermissionGroups()
        {
            return SecurityState.Read(s => s.PermissionGroups.Select(SecurityState.Copy).ToArray());
        }

        private static Permission RequirePermission(SecurityStore s, PermissionRef permissionRef)
        {
            var permission = s.Permissions.FirstOrDefault(p => p.Reference.Equals(permissionRef));
            if (permission == null)
                throw NotFound("permission", permissionRef);
            return permission;
        }

        private static PermissionGroup RequirePermissionGroup(SecurityStore s, PermissionGroupRef groupRef)
        {
            var group = s.PermissionGroups.FirstOrDefault(g => g.Reference.Equals(groupRef));
            if (group == null)
                throw NotFound("permission group", groupRef);
            return group;
        }

        /// <summary>
        /// Returns the exception rather than throwing it, so callers write "throw NotFound(...)".
        /// Every not-found case surfaces as InvalidSecurityOperationException.
        /// </summary>
        private static Exception NotFound(string what, object key)
        {
            return new InvalidSecurityOperationException("There is no " + what + " " + key + ".");
        }

        #endregion

        #region roles

        public Role CreateRole(Role rolePrototype)
        {
            return SecurityState.Change(s =>
            {
                // Role names are unique without regard to case, using the same comparison as user
                // names.
                CheckRoleName(s, rolePrototype.Name, null);
                var role = SecurityState.Copy(rolePrototype);
                role.Reference = new RoleRef(s.NewId());
                s.Roles.Add(new RoleRecord { Role = role });
                return SecurityState.Copy(role);
            });
        }

        public Role UpdateRole(Role role)
        {
            return SecurityState.Change(s =>
            {
                // RequireChangeableRole refuses the Everything role before any field is touched.
                var stored = RequireChangeableRole(s, role.Reference).Role;
                CheckRoleName(s, role.Name, stored);
                stored.Name = role.Name;
                stored.Description = role.Description;
                stored.Type = role.Type;
                return SecurityState.Copy(stored);
            });
        }

        private static void CheckRoleName(SecurityStore s, string name, Role self)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            if (s.Roles.Any(r => r.Role != self && InternalMembershipManager.SameName(r.Role.Name, name)))
                throw new RoleAlreadyExistsException("A role named " + name + " exists already.");
        }

        public void DeleteRole(RoleRef roleRef)
        {
            SecurityState.Change(s =>
            {
                // Removing the role also strips its assignments from every assignment list. The
                // list records themselves remain, even when they become empty.
                s.Roles.Remove(RequireChangeableRole(s, roleRef));
                foreach (var acl in s.Acls)
                    acl.Assignments.RemoveAll(a => a.RoleId == roleRef.Id);
            });
        }

        public Role GetRoleByRef(RoleRef roleRef)
        {
            return SecurityState.Read(s => SecurityState.Copy(RequireRole(s, roleRef).Role));
        }

        public Role GetRoleByName(string name)
        {
            return SecurityState.Read(s =>
            {
                var record = s.Roles.FirstOrDefault(r => InternalMembershipManager.SameName(r.Role.Name, name));
                if (record == null)
                    throw NotFound("role", name);
                return SecurityState.Copy(record.Role);
            });
        }

        /// <summary>The role's permissions; the role Everything has all of them.</summary>
        public Permission[] GetPermissionsOfRole(RoleRef roleRef)
        {
            return SecurityState.Read(s =>
            {
                // Goes through s.PermissionIdsOfRole instead of the record's own PermissionIds.
                // The ids are then filtered to permissions that still exist.
                var ids = s.PermissionIdsOfRole(RequireRole(s, roleRef).Role.Reference.Id).ToList();
                return s.Permissions.Where(p => ids.Contains(p.Reference.Id)).Select(SecurityState.Copy).ToArray();
            });
        }

        public void AddPermissionToRole(RoleRef roleRef, PermissionRef permissionRef)
        {
            SecurityState.Change(s =>
            {
                var record = RequireChangeableRole(s, roleRef);
                // The permission must exist, and an id already in the role is not added a second
                // time.
                RequirePermission(s, permissionRef);
                if (!record.PermissionIds.Contains(permissionRef.Id))
                    record.PermissionIds.Add(permissionRef.Id);
            });
        }

        public void RemovePermissionFromRole(RoleRef roleRef, PermissionRef permissionRef)
        {
            // The role must exist and be changeable, but the permission is not looked up, so
            // removing an id the role lacks does nothing.
            SecurityState.Change(s => { RequireChangeableRole(s, roleRef).PermissionIds.Remove(permissionRef.Id); });
        }

        public Role[] GetAllRoles()
        {
            return SecurityState.Read(s => s.Roles.Select(r => SecurityState.Copy(r.Role)).ToArray());
        }

        public RoleRef GetRoleEverythingRef()
        {
            return SecurityState.Read(s => new RoleRef(s.EverythingRoleId));
        }

        private static RoleRecord RequireRole(SecurityStore s, RoleRef roleRef)
        {
            var record = s.FindRole(roleRef);
            if (record == null)
                throw NotFound("role", roleRef);
            return record;
        }

        private static RoleRecord RequireChangeableRole(SecurityStore s, RoleRef roleRef)
        {
            // The Everything role is only readable. Update, delete and permission changes through
            // this helper all throw for it.
            var record = RequireRole(s, roleRef);
            if (record.Role.Reference.Id == s.EverythingRoleId)
                throw new InvalidSecurityOperationException("The role " + record.Role.Name + " cannot be changed.");
            return record;
        }

        #endregion

        #region access control

        public PrincipalInfo GetPrincipalInfo(PrincipalRef principal)
        {
            return SecurityState.Read(s =>
            {
                // Sources are tried in this order: Everyone, users, external groups, internal
                // groups. The first match decides the type and name.
                if (principal.Id == s.EveryonePrincipalId)
                    return new PrincipalInfo { Type = PrincipalType.Everyone, Name = "Everyone" };
                var user = s.Users.FirstOrDefault(u => u.User.PrincipalReference.Equals(principal));
                if (user != null)
                    return new PrincipalInfo { Type = PrincipalType.User, Name = user.User.Name, Domain = user.User.Domain };
                var group = s.Groups.FirstOrDefault(g => g.PrincipalReference.Equals(principal));
                if (group != null)
                    return new PrincipalInfo { Type = PrincipalType.ExternalGroup, Name = group.Name, Domain = group.Domain };
                var internalGroup = s.InternalGroups.FirstOrDefault(g => g.Group.PrincipalReference.Equals(principal));
                if (internalGroup != null)
                    return new PrincipalInfo { Type = PrincipalType.InternalGroup, Name = internalGroup.Group.Name };
                throw NotFound("principal", principal);
            });
        }

        public Role[] GetPrincipalRoles(DataObjectRef dataObjectRef, PrincipalRef principalRef)
        {
            // Only the superior's list counts. Assignments on ancestors above the superior do not
            // add roles.
            var chain = DataObjectTree.Chain(dataObjectRef);
            return SecurityState.Read(s =>
            {
                var roleIds = Assignments(s, chain).Where(a => a.PrincipalId == principalRef.Id).Select(a => a.RoleId).ToList();
                return s.Roles.Where(r => roleIds.Contains(r.Role.Reference.Id)).Select(r => SecurityState.Copy(r.Role)).ToArray();
            });
        }

        public void GrantPrincipalAccess(DataObjectRef dataObjectRef, PrincipalRef principalRef, RoleRef roleRef)
        {
            // The assignment lands on the superior, not necessarily on this object. For the chain
            // [doc, folder, site] with a list only on folder, it is added to folder's list and so
            // applies to every object inheriting from folder.
            var chain = DataObjectTree.Chain(dataObjectRef);
            SecurityState.Change(s =>
            {
                RequireRole(s, roleRef);
                if (!IsPrincipal(s, principalRef.Id))
                    throw NotFound("principal", principalRef);
                AddAssignment(s, chain, principalRef.Id, roleRef.Id);
            });
        }

        public void RemovePrincipalAccess(DataObjectRef dataObjectRef, PrincipalRef principalRef, RoleRef roleRef)
        {
            var chain = DataObjectTree.Chain(dataObjectRef);
            SecurityState.Change(s =>
            {
                // Removes from the superior's list, so on an inheriting object this changes the
                // parent's assignments. No error is raised when nothing matches.
                var acl = s.FindAcl(Superior(s, chain).Id);
                if (acl != null)
                    acl.Assignments.RemoveAll(a => a.PrincipalId == principalRef.Id && a.RoleId == roleRef.Id);
            });
        }

        public User[] GetDataObjectUsers(DataObjectRef dataObjectRef)
        {
            var chain = DataObjectTree.Chain(dataObjectRef);
            return SecurityState.Read(s =>
            {
                var ids = AssignedPrincipals(s, chain);
                return s.Users.Where(u => ids.Contains(u.User.PrincipalReference.Id)).Select(u => Describe(s, u)).ToArray();
            });
        }

        public ExternalGroup[] GetDataObjectExternalGroups(DataObjectRef dataObjectRef)
        {
            var chain = DataObjectTree.Chain(dataObjectRef);
            return SecurityState.Read(s =>
            {
                var ids = AssignedPrincipals(s, chain);
                return s.Groups.Where(g => ids.Contains(g.PrincipalReference.Id)).Select(SecurityState.Copy).ToArray();
            });
        }

        public InternalGroup[] GetDataObjectInternalGroups(DataObjectRef dataObjectRef)
        {
            var chain = DataObjectTree.Chain(dataObjectRef);
            return SecurityState.Read(s =>
            {
                var ids = AssignedPrincipals(s, chain);
                return s.InternalGroups.Where(g => ids.Contains(g.Group.PrincipalReference.Id)).Select(g => SecurityState.Copy(g.Group)).ToArray();
            });
        }

        public bool DoesUserHavePermissions(DataObjectRef dataObjectRef, UserRef userRef, PermissionRef[] permissions)
        {
            return DoPrincipalsHavePermissions(dataObjectRef, GetUserPrincipals(userRef), permissions);
        }

        /// <summary>
        /// The principals a user acts as: the user, Everyone, the internal groups it belongs to and the
        /// mapped groups of the provider that hold it. None for a user that is not mapped.
        /// </summary>
        public PrincipalRef[] GetUserPrincipals(UserRef userRef)
        {
            // For an unmapped user the empty array means DoPrincipalsHavePermissions returns
            // false, unless no permissions are asked for.
            var user = SecurityState.Read(s => FindUser(s, userRef));
            if (user == null)
                return new PrincipalRef[0];
            // The mapped groups are fetched between the two reads, outside any SecurityState
            // callback.
            var groups = MappedGroupsOf(user.User.NativeReference);
            return SecurityState.Read(s => new[] { user.User.PrincipalReference, new PrincipalRef(s.EveryonePrincipalId) }
                .Concat(s.InternalGroups.Where(g => g.UserIds.Contains(userRef.Id)).Select(g => g.Group.PrincipalReference))
                .Concat(s.Groups.Where(g => groups.Contains(g.NativeReference)).Select(g => g.PrincipalReference))
                .ToArray());
        }

        public bool DoPrincipalsHavePermissions(DataObjectRef dataObjectRef, PrincipalRef[] principals, PermissionRef[] permissions)
        {
            // An empty or null request is granted at once, even for no principals, and no chain is
            // built.
            if (permissions == null || permissions.Length == 0)
                return true;
            var chain = DataObjectTree.Chain(dataObjectRef);
            return SecurityState.Read(s =>
            {
                // Roles of all given principals are pooled. For principals {7, Everyone} and the
                // list [(Everyone, Reader), (9, Editor)], only Reader's permissions count.
                var effective = Effective(s, chain, principals.Select(p => p.Id));
                return permissions.All(p => effective.Contains(p.Id));
            });
        }

        public PrincipalRef[] FilterPrincipalsByPermissions(DataObjectRef dataObjectRef, PrincipalRef[] principals, PermissionRef[] permissions)
        {
            var chain = DataObjectTree.Chain(dataObjectRef);
            // Each principal is judged alone, so permissions a principal would get only through
            // another principal in the array do not count. An empty permissions array keeps every
            // principal.
            return SecurityState.Read(s => principals
                .Where(p => { var effective = Effective(s, chain, new[] { p.Id }); return permissions.All(x => effective.Contains(x.Id)); })
                .ToArray());
        }

        public DataObjectSecurityInfo GetEffectivePermissions(DataObjectRef dataObjectRef, UserRef userRef)
        {
            var principals = GetUserPrincipals(userRef).Select(p => p.Id).ToList();
            var chain = DataObjectTree.Chain(dataObjectRef);
            return SecurityState.Read(s => Info(dataObjectRef, Effective(s, chain, principals)));
        }

        public bool IsPermissionsInherited(DataObjectRef dataObjectRef)
        {
            var chain = DataObjectTree.Chain(dataObjectRef);
            // The top object (chain of one) never counts as inheriting. Any other object inherits
            // exactly when no list is stored for its own id.
            return chain.Count > 1 && SecurityState.Read(s => s.FindAcl(dataObjectRef.Id) == null);
        }

        public DataObjectRef GetSecuritySuperior(DataObjectRef dataObjectRef)
        {
            var chain = DataObjectTree.Chain(dataObjectRef);
            return SecurityState.Read(s => Superior(s, chain));
        }

        /// <summary>The object takes its parent's assignments again; its own are dropped.</summary>
        public void InheritPermissionsFromParent(DataObjectRef dataObjectRef)
        {
            // For the top object nothing is removed. Otherwise, once its list is gone, Superior
            // moves up to the nearest ancestor with a list.
            if (DataObjectTree.Chain(dataObjectRef).Count > 1)
                SecurityState.Change(s => { s.Acls.RemoveAll(a => a.DataObjectId == dataObjectRef.Id); });
        }

        /// <summary>The object gets its own assignments, a copy of those it inherited.</summary>
        public void BreakPermissionInheritance(DataObjectRef dataObjectRef)
        {
            var chain = DataObjectTree.Chain(dataObjectRef);
            SecurityState.Change(s =>
            {
                // Nothing happens when the object already has its own list or is the top object.
                if (s.FindAcl(dataObjectRef.Id) != null || chain.Count < 2)
                    return;
                s.Acls.Add(new AclRecord
                {
                    DataObjectId = dataObjectRef.Id,
                    Assignments = Assignments(s, chain).Select(a => new Assignment { PrincipalId = a.PrincipalId, RoleId = a.RoleId }).ToList()
                });
            });
        }

        /// <summary>
        /// The objects below <paramref name="dataObjectRef"/> with their own assignments and none
        /// in between, each with the permissions the principal has there.
        /// </summary>
        public DataObjectSecurityInfo[] GetEffPermissionsOfDirectSecurityBreakers(PrincipalRef principal, DataObjectRef dataObjectRef)
        {
            // Takes every object that has a list except the target itself. Chains are built
            // outside the read, and objects that no longer exist come back as null from TryChain
            // and are skipped.
            var breakers = SecurityState.Read(s => s.Acls.Select(a => a.DataObjectId).Where(id => id != dataObjectRef.Id).ToList());
            var chains = new List<List<DataObjectRef>>();
            foreach (var id in breakers)
            {
                var chain = DataObjectTree.TryChain(new DataObjectRef(id));
                // Skip(1) leaves out the object itself. The target appearing above it means the
                // object lies somewhere below the target.
                if (chain != null && chain.Skip(1).Contains(dataObjectRef))
                    chains.Add(chain);
            }
            return SecurityState.Read(s => chains
                .Where(c => c.Skip(1).TakeWhile(r => !r.Equals(dataObjectRef)).All(r => s.FindAcl(r.Id) == null))
                .Select(c => Info(c[0], Effective(s, c, new[] { principal.Id })))
                .ToArray());
        }

        /// <summary>
        /// Where the object inherits, the permissions the principal has on its parent's superior;
        /// null where it has its own assignments.
        /// </summary>
        public DataObjectSecurityInfo GetEffPermissionsOfParent(PrincipalRef principal, DataObjectRef dataObjectRef)
        {
            var chain = DataObjectTree.Chain(dataObjectRef);
            return SecurityState.Read(s =>
            {
                // The top object and objects with their own list have no inherited permissions to
                // report.
                if (chain.Count < 2 || s.FindAcl(dataObjectRef.Id) != null)
                    return null;
                var parentChain = chain.Skip(1).ToList();
                // The parent's chain starts at the parent, so both the reported object and the
                // permissions come from the parent's superior.
                return Info(Superior(s, parentChain), Effective(s, parentChain, new[] { principal.Id }));
            });
        }

        private static DataObjectSecurityInfo Info(DataObjectRef dataObjectRef, IEnumerable<int> permissionIds)
        {
            return new DataObjectSecurityInfo
            {
                DataObject = dataObjectRef,
                EffectivePermissions = permissionIds.Select(id => new PermissionRef(id)).ToArray()
            };
        }

        /// <summary>The first object of the chain (the object, its parent, ...) with its own list, else the top.</summary>
        private static DataObjectRef Superior(SecurityStore s, List<DataObjectRef> chain)
        {
            // chain[0] is the object itself. When no object in the chain has a list, the top is
            // returned even though it has none.
            return chain.FirstOrDefault(r => s.FindAcl(r.Id) != null) ?? chain[chain.Count - 1];
        }

        private static IEnumerable<Assignment> Assignments(SecurityStore s, List<DataObjectRef> chain)
        {
            // A superior without a list, only possible at the top, yields no assignments and so no
            // permissions.
            var acl = s.FindAcl(Superior(s, chain).Id);
            return acl == null ? Enumerable.Empty<Assignment>() : acl.Assignments;
        }

        private static List<int> AssignedPrincipals(SecurityStore s, List<DataObjectRef> chain)
        {
            return Assignments(s, chain).Select(a => a.PrincipalId).Distinct().ToList();
        }

        private static HashSet<int> Effective(SecurityStore s, List<DataObjectRef> chain, IEnumerable<int> principalIds)
        {
            // The principal ids go into a set for lookups. Roles are deduplicated before their
            // permission ids are merged, and the result is a set that callers query with Contains.
            var principals = new HashSet<int>(principalIds);
            return new HashSet<int>(Assignments(s, chain)
                .Where(a => principals.Contains(a.PrincipalId))
                .Select(a => a.RoleId).Distinct()
                .SelectMany(s.PermissionIdsOfRole));
        }

        private static void AddAssignment(SecurityStore s, List<DataObjectRef> chain, int principalId, int roleId)
        {
            // A first assignment at the top of the tree creates that object's list, since the top
            // is its own superior.
            var owner = Superior(s, chain).Id;
            var acl = s.FindAcl(owner);
            if (acl == null)
                s.Acls.Add(acl = new AclRecord { DataObjectId = owner });
            // An identical principal and role pair is not added twice.
            if (!acl.Assignments.Any(a => a.PrincipalId == principalId && a.RoleId == roleId))
                acl.Assignments.Add(new Assignment { PrincipalId = principalId, RoleId = roleId });
        }

        private static bool IsPrincipal(SecurityStore s, int id)
        {
            // Checks the same four sources as GetPrincipalInfo, without building a description.
            return id == s.EveryonePrincipalId
                || s.Users.Any(u => u.User.PrincipalReference.Id == id)
                || s.Groups.Any(g => g.PrincipalReference.Id == id)
                || s.InternalGroups.Any(g => g.Group.PrincipalReference.Id == id);
        }

        #endregion
    }
}
