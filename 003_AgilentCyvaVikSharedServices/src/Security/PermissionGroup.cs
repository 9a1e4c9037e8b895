using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Agilent.CyvaVik.Data;
using Agilent.CyvaVik.Security.Data;
using Client = Agilent.CyvaVik.Security.Data;
using static Agilent.CyvaVik.SharedServices.Security.SecurityEntity;

namespace Agilent.CyvaVik.SharedServices.Security
{
    /// <summary>
    /// Represents a permission group.
    /// </summary>
    public sealed class PermissionGroup : SecurityEntity
    {
        Client::PermissionGroup _innerPermissionGroup;
        PermissionCollection _permissions;

        internal Client::PermissionGroup InnerPermissionGroup { get { return _innerPermissionGroup; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="PermissionGroup"/> class.
        /// </summary>
        /// <param name="name">The name of the permission group to create.</param>
        public PermissionGroup(string name)
        {
            _innerPermissionGroup = new Client::PermissionGroup();
            Name = name;
            State.Set(SecurityEntityState.NotCreatedYet);
        }

        internal PermissionGroup(Client::PermissionGroup innerPermissionGroup, Connection connection)
            : base(connection)
        {
            _innerPermissionGroup = innerPermissionGroup;
            State.Set(SecurityEntityState.Attached);
        }

        internal PermissionGroupRef Reference { get { return _innerPermissionGroup.Reference; } }

        /// <summary>
        /// Gets the database ID of this permission group.
        /// </summary>
        public int Id { get { return _innerPermissionGroup.Reference == null ? 0 : _innerPermissionGroup.Reference.Id; } }

        /// <summary>
        /// Gets or sets the name of this permission group.
        /// </summary>
        public string Name
        {
            get { return _innerPermissionGroup.Name; }
            set { _innerPermissionGroup.Name = value; }
        }

        /// <summary>
        /// Gets or sets the description of this permission group.
        /// </summary>
        public string Description
        {
            get { return _innerPermissionGroup.Description; }
            set { _innerPermissionGroup.Description = value; }
        }

        /// <summary>
        /// Gets the collection of permissions contained in this group.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public PermissionCollection Permissions
        {
            get
            {
                State.Check(SecurityEntityState.NotCreatedYet | SecurityEntityState.Attached);
                if (_permissions == null)
                    _permissions = new PermissionCollection(LoadPermission(), false);
                return _permissions;
            }
        }

        private IEnumerable<Permission> LoadPermission()
        {
            if (State.Current == SecurityEntityState.NotCreatedYet)
                return new Permission[0];

            return from p in SecurityService.GetPermissionsByGroup(_innerPermissionGroup.Reference)
                   select new Permission(Connection, p);
        }

        /// <summary>
        /// Commits this permission group to the database.
        /// </summary>
        /// <param name="connection">Database connection to use for saving.</param>
        public void Create(Connection connection)
        {
            State.Check(SecurityEntityState.NotCreatedYet);
            this.Connection = connection;
            var tmpRef = SecurityService.CreatePermissionGroup(_innerPermissionGroup).Reference;
            _innerPermissionGroup = SecurityService.GetPermissionGroupByRef(tmpRef);
            State.Set(SecurityEntityState.Attached);
            UpdatePermissions();
        }

        /// <summary>
        /// Updates all changes made to the permission group to the database.
        /// </summary>
        public void Update()
        {
            State.Check(SecurityEntityState.Attached);
            SecurityService.UpdatePermissionGroup(_innerPermissionGroup);
            UpdatePermissions();
        }

        /// <summary>
        /// Deletes the permission from the database, including all references from roles.
        /// </summary>
        public void Delete()
        {
            State.Check(SecurityEntityState.Attached);
            Permissions.Clear();
            UpdatePermissions();
            SecurityService.DeletePermissionGroup(_innerPermissionGroup.Reference);
            State.Set(SecurityEntityState.Deleted);
        }

        internal void Refresh()
        {
            _permissions = null;
        }

        void UpdatePermissions()
        {
            if (_permissions == null)
                return;
            foreach (var permission in _permissions.AddedItems)
            {
                permission.Group = this;
                permission.Update();
            }
            foreach (var permission in _permissions.RemovedItems)
            {
                permission.Group = null;
                permission.Update();
            }
            _permissions.ResetTracking();
        }
    }
}
