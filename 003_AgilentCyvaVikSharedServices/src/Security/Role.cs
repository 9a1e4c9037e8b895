using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.CyvaVik.Data;
using Agilent.CyvaVik.Security.Data;
using static Agilent.CyvaVik.SharedServices.Security.SecurityEntity;
using Client = Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.SharedServices.Security
{
    /// <summary>
    /// Represents roles, which are identified by their name and subsystem.
    /// Roles act as containers for permissions.
    /// </summary>
    public sealed class Role : SecurityEntity
    {
        /// <summary>
        /// Gets a comparer that compares two roles by identity.
        /// </summary>
        public static readonly IEqualityComparer<Role> IdComparer = new RoleComparer();

        internal Client::Role _innerRole;
        PermissionCollection _permissions;

        internal Role(Connection connection, Client::Role innerRole)
            : base(connection)
        {
            _innerRole = innerRole;
            State.Set(SecurityEntityState.Attached);
            IsReadOnly = this.Reference.Equals(connection.Security.EverythingRef);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Role"/> class.
        /// </summary>
        public Role()
        {
            _innerRole = new Client::Role();
            IsReadOnly = false;
        }

        /// <summary>
        /// Gets the database ID of this role.
        /// </summary>
        public int Id { get { return _innerRole.Reference == null ? 0 : _innerRole.Reference.Id; } }

        internal RoleRef Reference { get { return _innerRole.Reference; } }

        /// <summary>
        /// Gets or sets the name of this role.
        /// </summary>
        public string Name
        {
            get { return _innerRole.Name; }
            set { CheckReadOnly(); _innerRole.Name = value; }
        }

        void CheckReadOnly()
        {
            if (IsReadOnly)
                throw new InvalidOperationException("This role is readonly");
        }

        /// <summary>
        /// Gets or sets the description of this role.
        /// </summary>
        public string Description
        {
            get { return _innerRole.Description; }
            set { CheckReadOnly(); _innerRole.Description = value; }
        }

        /// <summary>
        /// Gets whether this role is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the collection of permissions contained in this role.
        /// </summary>
        public PermissionCollection Permissions
        {
            get
            {
                if (_permissions == null)
                    _permissions = new PermissionCollection(LoadPermissions(), Type);
                return _permissions;
            }
        }

        /// <summary>
        /// Gets the subsystem this role belongs to.
        /// This property must be set before this instance is committed to the database via
        /// a call to <see cref="Create"/>.
        /// </summary>
        public Subsystem Type
        {
            get { return (Subsystem)_innerRole.Type; }
            set { State.Check(SecurityEntityState.NotCreatedYet); _innerRole.Type = (int)value; }
        }

        /// <summary>
        /// Updates all changes of this role to the database.
        /// The changes are not transactional, i.e., when some part of the update fails the role
        /// might end a partially updated state.
        /// </summary>
        public void Update()
        {
            CheckReadOnly();
            State.Check(SecurityEntityState.Attached);
            ValidateMandatoryPermission();
            SecurityService.UpdateRole(_innerRole);
            UpdatePermissions();
        }

        /// <summary>
        /// Commits this role to the database.
        /// The changes are not transactional, i.e., when some part of the update fails the role
        /// might end a partially updated state.
        /// </summary>
        /// <param name="connection">The database connection to use the operation on.</param>
        public void Create(Connection connection)
        {
            State.Check(SecurityEntityState.NotCreatedYet);
            this.Connection = connection;
            ValidateMandatoryPermission();
            var tmpRef = SecurityService.CreateRole(_innerRole).Reference;
            _innerRole = SecurityService.GetRoleByRef(tmpRef);
            State.Set(SecurityEntityState.Attached);
            UpdatePermissions();
        }

        private void ValidateMandatoryPermission()
        {   
            Permission mandatoryPermission = null;
            switch (Type)
            {
                case Subsystem.Instrument:
                    mandatoryPermission = new Permission("Instrument_View");
                    break;
                case Subsystem.Project:
                    mandatoryPermission = new Permission("Project_View");
                    break;
            }
            if (mandatoryPermission != null && !Permissions.Contains(mandatoryPermission, Permission.KeyComparer))
            {
                var message = string.Format("Privilege \"{0}\" is mandatory for roles of this type.", mandatoryPermission.Key);
                throw new InvalidOperationException(message);
            }
        }

        /// <summary>
        /// Deletes this role and all references to it.
        /// </summary>
        public void Delete()
        {
            CheckReadOnly();
            State.Check(SecurityEntityState.Attached);
            SecurityService.DeleteRole(Reference);
            State.Set(SecurityEntityState.Deleted);
        }

        internal void Refresh()
        {
            _permissions = null;
        }

        IEnumerable<Permission> LoadPermissions()
        {
            State.Check(SecurityEntityState.NotCreatedYet | SecurityEntityState.Attached);
            if (State.Current == SecurityEntityState.Attached)
                return from p in SecurityService.GetPermissionsOfRole(this.Reference)
                       select new Permission(Connection, p);
            else
                return new Permission[0];
        }

        void UpdatePermissions()
        {
            if (_permissions == null)
                return;
            foreach (var removed in _permissions.RemovedItems)
            { 
                removed.State.Check(SecurityEntityState.Attached);
                SecurityService.RemovePermissionFromRole(Reference, removed.Reference);
            }
            foreach (var added in _permissions.AddedItems)
            {
                added.State.Check(SecurityEntityState.Attached); 
                SecurityService.AddPermissionToRole(Reference, added.Reference);
            }
            _permissions.ResetTracking();
        }

        /// <summary>
        /// String representation for this object
        /// </summary>
        /// <returns>Name of this role</returns>
        public override string ToString()
        {
            return string.Format("Role: {0}", Name);
        }

        private class RoleComparer : IEqualityComparer<Role>
        {
            public bool Equals(Role x, Role y)
            {
                if (x.Reference == null || y.Reference == null)
                    return object.ReferenceEquals(x, y);
                return x.Id == y.Id;
            }

            public int GetHashCode(Role obj)
            {
                return obj.Id.GetHashCode();
            }
        }
    }
}
