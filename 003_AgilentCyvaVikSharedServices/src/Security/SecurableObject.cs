/*
 * Wraps one data object's security so callers can read its ACL id, effective permissions, role
 * assignments and inheritance state, and change them through the server security client. Values
 * fetched from the security and entity clients are cached lazily in fields on first access.
 * BreakRoleInheritance and ResetRoleInheritance call the service and then drop the permission,
 * ancestor and assignment caches, so the next read fetches them again. An instance built from a
 * DataObjectRef is read-only and rejects every mutating call, while one built from an
 * ISecureEntity may change assignments. Ancestors returned by FirstUniqueAncestor are always built
 * from references, so they are read-only.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Agilent.CyvaVik.Communication;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.Security.Data;
using DataObject = Agilent.CyvaVik.DataObjects.Data.DataObject;

namespace Agilent.CyvaVik.SharedServices.Security
{
    internal sealed class SecurableObject : ISecurableObject
    {
        private readonly Connection _connection;
        private readonly DataObjectRef _objectRef;
        private readonly UserRef _user;
        private readonly bool _readOnly;

        /// <summary>
        /// Null until AclId first reads it from the entity client.
        /// </summary>
        private int? _aclId;
        private PermissionCollection _effectivePermissions;
        private SecurableObject _firstUniqueAncestor;
        private RoleAssignmentCollection _assignments;
        private readonly ISecureEntity _entity;
        private readonly Subsystem _subsystem;

        /// <summary>
        /// Read-only form: no entity is kept, and GrantAccess, RemoveAccess, BreakRoleInheritance
        /// and ResetRoleInheritance all throw InvalidOperationException.
        /// </summary>
        internal SecurableObject(Connection connection, DataObjectRef obj, UserRef user, Subsystem subsystem)
        {
            _connection = connection;
            _objectRef = obj;
            _user = user;
            _readOnly = true;
            _subsystem = subsystem;
        }

        /// <summary>
        /// Writable form: the object reference is built from the entity's Id.
        /// </summary>
        internal SecurableObject(Connection connection, ISecureEntity entity, UserRef user, Subsystem subsystem)
        {
            _connection = connection;
            _objectRef = new DataObjectRef(entity.Id);
            _entity = entity;
            _user = user;
            _readOnly = false;
            _subsystem = subsystem;
        }

        internal DataObjectRef Reference
        {
            get { return _objectRef; }
        }

        internal Connection Connection
        {
            get { return _connection; }
        }

        internal Subsystem Subsystem
        {
            get { return _subsystem; }
        }

        #region ISecurableObject

        /// <summary>
        /// Clears the three lazily loaded caches, so the next read of EffectivePermissions,
        /// FirstUniqueAncestor or RoleAssignments reloads from the server.
        /// </summary>
        public void InvalidateSecurityInfo()
        {
            _effectivePermissions = null;
            _firstUniqueAncestor = null;
            _assignments = null;
        }

        /// <summary>
        /// Get AclId of this object.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int AclId
        {
            get
            {
                if (_aclId == null)
                {
                    _aclId = _connection.InnerConnection.EntityClient
                        .GetEntityInfo(_objectRef)
                        .Acl
                        .Id;
                }
                return _aclId.Value;
            }
        }

        public PermissionCollection EffectivePermissions
        {
            // Loaded once for the connection's user and wrapped in a PermissionCollection; it
            // stays until InvalidateSecurityInfo runs.
            get { return _effectivePermissions ?? (_effectivePermissions = new PermissionCollection(LoadEffectivePermissions(), true)); }
        }

        /// <summary>
        /// Not cached: each call asks the service for the given user's permissions.
        /// </summary>
        public Permission[] GetEffectivePermissionsForUser(User user)
        {
            return LoadEffectivePermissions(new UserRef(user.Id)).ToArray();
        }

        public ISecurableObject FirstUniqueAncestor
        {
            get { return _firstUniqueAncestor ?? (_firstUniqueAncestor = LoadFirstUniqueAncestor()); }
        }

        public bool HasUniqueRoleAssignments
        {
            get
            {
                // Queried on every read, not cached; unique means the service reports that the
                // object does not inherit permissions.
                return !SecuityService.IsPermissionsInherited(_objectRef);
            }
        }

        public RoleAssignmentCollection RoleAssignments
        {
            get { return _assignments ?? (_assignments = new RoleAssignmentCollection(this, LoadAssignments())); }
        }

        public void BreakRoleInheritance()
        {
            // Runs before the service call, so a read-only instance changes nothing on the server.
            CheckReadonly();

            SecuityService.BreakPermissionInheritance(_objectRef);
            InvalidateSecurityInfo();
        }

        public void ResetRoleInheritance()
        {
            CheckReadonly();

            SecuityService.InheritPermissionsFromParent(_objectRef);
            InvalidateSecurityInfo();
        }

        public void CheckPermissions(params Permission[] permissions)
        {
            CheckPermissionsInternal(permissions);
        }

        /// <summary>
        /// Uses the cached effective permissions of the connection's user, while the overload below
        /// loads fresh ones for the given user on each call.
        /// </summary>
        public bool DoesUserHavePermissions(params Permission[] permissions)
        {
            return DoesUserHavePermissionsInternal(permissions, EffectivePermissions);
        }

        public bool DoesUserHavePermissions(User user, params Permission[] permissions)
        {
            IEnumerable<Permission> effectivePermissions = LoadEffectivePermissions(user.Reference);
            return DoesUserHavePermissionsInternal(permissions, effectivePermissions);
        }

        #endregion

        /// <summary>
        /// Throws UserPermissionsException with the key of the first missing permission; null
        /// entries are skipped, and an empty list passes without a service call.
        /// </summary>
        public void CheckPermissionsInternal(IEnumerable<Permission> permissions)
        {
            foreach (var p in permissions.Where(p => (p != null)))
            {
                if (!EffectivePermissions.Contains(p))
                {
                    throw new UserPermissionsException(p.Key);
                }
            }
        }

        private bool DoesUserHavePermissionsInternal(IEnumerable<Permission> permissions, IEnumerable<Permission> effectivePermissions)
        {
            // Null entries count as granted and matching is by key, so a request of (null, X) is
            // true exactly when X's key is among the effective permissions; an empty request
            // returns true.
            return permissions.All(p => p == null || effectivePermissions.Contains(p, Permission.KeyComparer));
        }

        private IEnumerable<Permission> LoadEffectivePermissions()
        {
            return LoadEffectivePermissions(_user);
        }

        private IEnumerable<Permission> LoadEffectivePermissions(UserRef user)
        {
            // Each server entry is turned into a Permission through the connection's
            // ResolvePermission.
            return SecuityService.GetEffectivePermissions(_objectRef, user).EffectivePermissions.Select(_connection.Security.ResolvePermission);
        }

        private SecurableObject LoadFirstUniqueAncestor()
        {
            // When this object breaks inheritance, the search starts from its parent, so the
            // object itself is never returned, and an object with no parent yields null.
            if (HasUniqueRoleAssignments)
            {
                DataObjectRef parent = EntityService.GetEntityInfo(_objectRef).ParentRef;
                if (parent == null) return null;

                DataObjectRef ancestor = SecuityService.GetSecuritySuperior(parent);

                return new SecurableObject(_connection, ancestor, _user, _subsystem);
            }

            // Otherwise the service resolves the security superior of the object directly.
            DataObjectRef dataObjRef = SecuityService.GetSecuritySuperior(_objectRef);
            return new SecurableObject(_connection, dataObjRef, _user, _subsystem);
        }

        internal IEnumerable<RoleAssignment> LoadAssignments()
        {
            // These are deferred iterators, so no service call happens until the sequence is
            // enumerated; the order is everyone, then users, internal groups and external groups.
            return GetEveryoneAssignment()
                .Concat(GetUsersAssignments())
                .Concat(GetInternalGroupsAssignments())
                .Concat(GetExternalGroupsAssignments())
                ;
        }

        private IEnumerable<RoleAssignment> GetEveryoneAssignment()
        {
            var everyoneRef = new PrincipalRef(_connection.Security.Everyone.PrincipalId);
            Agilent.CyvaVik.Security.Data.Role[] serverRoles = SecuityService.GetPrincipalRoles(_objectRef, everyoneRef);
            // Everyone appears only when it holds at least one role, whereas the users and groups
            // below are yielded even with an empty role list.
            if (serverRoles.Any())
            {
                yield return new RoleAssignment(_connection.Security.Everyone, serverRoles.Select(r => new SharedServices.Security.Role(_connection, r)));
            }
        }

        private IEnumerable<RoleAssignment> GetExternalGroupsAssignments()
        {
            Agilent.CyvaVik.Security.Data.ExternalGroup[] groups = SecuityService.GetDataObjectExternalGroups(_objectRef);
            foreach (var v in groups)
            {
                Agilent.CyvaVik.Security.Data.Role[] serverRoles = SecuityService.GetPrincipalRoles(_objectRef, v.PrincipalReference);
                yield return new RoleAssignment(new SharedServices.Security.ExternalGroup(_connection, v), serverRoles.Select(r => new SharedServices.Security.Role(_connection, r)));
            }
        }

        private IEnumerable<RoleAssignment> GetInternalGroupsAssignments()
        {
            Agilent.CyvaVik.Security.Data.InternalGroup[] groups = SecuityService.GetDataObjectInternalGroups(_objectRef);
            foreach (var v in groups)
            {
                Agilent.CyvaVik.Security.Data.Role[] serverRoles = SecuityService.GetPrincipalRoles(_objectRef, v.PrincipalReference);
                yield return new RoleAssignment(new SharedServices.Security.InternalGroup(_connection, v), serverRoles.Select(r => new SharedServices.Security.Role(_connection, r)));
            }
        }

        private IEnumerable<RoleAssignment> GetUsersAssignments()
        {
            Agilent.CyvaVik.Security.Data.User[] users = SecuityService.GetDataObjectUsers(_objectRef);
            foreach (var v in users)
            {
                Agilent.CyvaVik.Security.Data.Role[] serverRoles = SecuityService.GetPrincipalRoles(_objectRef, v.PrincipalReference);
                yield return new RoleAssignment(new SharedServices.Security.User(_connection, v), serverRoles.Select(r => new SharedServices.Security.Role(_connection, r)));
            }
        }

        internal Permission GetVisibilityPermission()
        {
            // Instrument and Project map to their view permissions, None and Administrative return
            // null, and any other subsystem throws NotSupportedException.
            switch (this.Subsystem)
            {
                case Subsystem.Instrument:
                    return this.Connection.Security.ResolvePermission("Instrument_View");
                case Subsystem.Project:
                    return this.Connection.Security.ResolvePermission("Project_View");
                case Subsystem.None:
                    return null;
                case Subsystem.Administrative:
                    return null;
                default:
                    throw new NotSupportedException();
            }
        }

        internal bool IsVisibilityRole(Role r)
        {
            Permission visibilityPermission = GetVisibilityPermission();
            // Without a visibility permission, no role counts as a visibility role.
            if(visibilityPermission == null) return false;
            return r.Permissions.Contains(visibilityPermission, Permission.KeyComparer);
        }

        internal DataObjectRef ValidateForRemovingViewPermission(IPrincipal principal)
        {
            // Expects an Instrument or Project subsystem, since the Reference of the visibility
            // permission is read directly.
            var visibilityRef = GetVisibilityPermission().Reference;
            DataObjectSecurityInfo[] sb = SecuityService.GetEffPermissionsOfDirectSecurityBreakers(new PrincipalRef(principal.PrincipalId), _objectRef);
            // Returns the first object the service reports as a direct security breaker where the
            // principal still holds the view permission, or null if there is none.
            foreach (var v in sb)
            {
                if (v.EffectivePermissions.Contains(visibilityRef))
                {
                    return v.DataObject;
                }
            }
            return null;
        }

        internal DataObjectRef ValidateForAddingViewPermission(IPrincipal principal)
        {
            var visibilityRef = GetVisibilityPermission().Reference;
            // A null parent result means nothing blocks the addition; otherwise the parent's
            // reference is returned when the principal lacks the view permission there.
            DataObjectSecurityInfo parentEffectivePermissions = SecuityService.GetEffPermissionsOfParent(new PrincipalRef(principal.PrincipalId), _objectRef);
            if (parentEffectivePermissions != null) //this object inherits roles from its parent.
            {
                if (!parentEffectivePermissions.EffectivePermissions.Contains(visibilityRef))
                {
                    return parentEffectivePermissions.DataObject;
                }
            }
            return null;
        }

        internal void GrantAccess(PrincipalAndRole assignment)
        {
            IPrincipal principal = assignment.Principal;
            Role role = assignment.Role;

            CheckReadonly();
            // A principal id of 0 is rejected with the principal's name in the message; the
            // read-only check runs first, so a read-only instance throws that error instead.
            if (principal.PrincipalId == 0)
                throw new InvalidOperationException("This principal is not valid. Name:" + principal.Name);

            SecuityService.GrantPrincipalAccess(_objectRef, new PrincipalRef(principal.PrincipalId), role.Reference);
        }

        internal void RemoveAccess(PrincipalAndRole assignment)
        {
            IPrincipal principal = assignment.Principal;
            Role role = assignment.Role;

            CheckReadonly();
            if (principal.PrincipalId == 0)
                throw new InvalidOperationException("This principal is not valid. Name:" + principal.Name);

            SecuityService.RemovePrincipalAccess(_objectRef, new PrincipalRef(principal.PrincipalId), role.Reference);
        }

        private void CheckReadonly()
        {
            if (_readOnly)
                throw new InvalidOperationException("This securable object is readonly");
        }

        /// <summary>
        /// Read from the connection on every access rather than stored.
        /// </summary>
        private ISecurityService SecuityService
        {
            get { return _connection.InnerConnection.SecurityClient; }
        }

        private IEntityService EntityService
        {
            get { return _connection.InnerConnection.EntityClient; }
        }
    }
}
