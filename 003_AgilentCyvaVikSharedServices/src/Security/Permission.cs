using System;
using System.Collections.Generic;
using System.Diagnostics;
using Agilent.CyvaVik.Data;
using Agilent.CyvaVik.Security.Data;
using Client = Agilent.CyvaVik.Security.Data;
using static Agilent.CyvaVik.SharedServices.Security.SecurityEntity;
using System.Linq;

namespace Agilent.CyvaVik.SharedServices.Security
{
    /// <summary>
    /// Represents a permission, which can be granted to a role.
    /// </summary>
    public sealed class Permission : SecurityEntity
    {
        /// <summary>
        /// Gets a comparer that compares two permissions by identity.
        /// </summary>
        public static readonly IEqualityComparer<Permission> KeyComparer = new PermissionComparer();

        Client::Permission _innerPermission;
        PermissionGroup _group;

        internal Permission(Connection connection, Client::Permission innerPermission)
            : base(connection)
        {
            _innerPermission = innerPermission;
            State.Set(SecurityEntityState.Attached);
        }

        internal Permission(Client::Permission innerPermission)
        {
            _innerPermission = innerPermission;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Permission"/> class.
        /// </summary>
        /// <param name="key">A unique key for this permission.</param>
        public Permission(string key)
            : this(null, key)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Permission"/> class.
        /// </summary>
        /// <param name="application">The application from which this permission originates, or <c>null</c> for an CyvaVik permission.</param>
        /// <param name="key">The (application unique) key for this permission.</param>
        public Permission(Application application, string key)
        {
            _innerPermission = new Client::Permission() { AlternateId = (application == null ? String.Empty : application.UniqueKey + '_') + key, Name = key };
        }

        internal Client::Permission InnerPermission { get { return _innerPermission; } }

        internal PermissionRef Reference { get { return _innerPermission.Reference; } }

        /// <summary>
        /// Gets the unique key for this permission.
        /// </summary>
        public string Key { get { return _innerPermission.AlternateId; } }

        /// <summary>
        /// Gets or sets the name of this permission.
        /// </summary>
        public string Name
        {
            get { return _innerPermission.Name; }
            set { _innerPermission.Name = value; }
        }

        /// <summary>
        /// Gets or sets the description of this permission.
        /// </summary>
        public string Description
        {
            get { return _innerPermission.Description; }
            set { _innerPermission.Description = value; }
        }

        /// <summary>
        /// Gets or sets the subsystem this permission belongs to.
        /// </summary>
        public Subsystem Type
        {
            get { return (Subsystem)_innerPermission.Type; }
            set { State.Check(SecurityEntityState.NotCreatedYet); _innerPermission.Type = (int)value; }
        }

        /// <summary>
        /// Gets or sets a group this permission belongs to.
        /// This member is mainly used by the UI.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public PermissionGroup Group
        {
            get
            {
                State.Check(SecurityEntityState.NotCreatedYet | SecurityEntityState.Attached);
                if (_group == null && _innerPermission.GroupId != null && _innerPermission.GroupId.Id != 0)
                    _group = new PermissionGroup(SecurityService.GetPermissionGroupByRef(_innerPermission.GroupId), Connection);
                return _group;
            }
            internal set
            {
                State.Check(SecurityEntityState.NotCreatedYet | SecurityEntityState.Attached);
                if (value != null)
                {
                    value.State.Check(SecurityEntityState.Attached);
                    _innerPermission.GroupId = value.Reference;
                    _group = value;
                }
                else
                {
                    _innerPermission.GroupId = null;
                    _group = null;
                }
            }
        }

        /// <summary>
        /// Updates the permission to the database.
        /// </summary>
        public void Update()
        {
            State.Check(SecurityEntityState.Attached);
            SecurityService.UpdatePermission(_innerPermission);
            _group = null;
        }

        /// <summary>
        /// Creates the permission in the database
        /// </summary>
        /// <param name="connection">Database connection to use for creation</param>
        public void Create(Connection connection)
        {
            State.Check(SecurityEntityState.NotCreatedYet);
            this.Connection = connection;
            var tmpRef = SecurityService.CreatePermission(_innerPermission).Reference;
            _innerPermission = SecurityService.GetPermissionByRef(tmpRef);
            State.Set(SecurityEntityState.Attached);
        }

        /// <summary>
        /// Deletes the permission from the database.
        /// </summary>
        public void Delete()
        {
            State.Check(SecurityEntityState.Attached);
            SecurityService.DeletePermission(Reference);
            State.Set(SecurityEntityState.Deleted);
        }
        /// <summary>
        /// String representation of this object
        /// </summary>
        /// <returns>Key of this permission</returns>
        public override string ToString()
        {
            return string.Format("Permission: {0}", this.Name);
        }

        private class PermissionComparer : IEqualityComparer<Permission>
        {
            public bool Equals(Permission x, Permission y)
            {
                return x.Key == y.Key;
            }

            public int GetHashCode(Permission obj)
            {
                return obj.Key.GetHashCode();
            }
        }
    }
}
