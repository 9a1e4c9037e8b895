using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.CyvaVik.Diagnostics;
using static Agilent.CyvaVik.SharedServices.Security.SecurityEntity;

namespace Agilent.CyvaVik.SharedServices.Security
{
    /// <summary>
    /// Represents a collection of permissions.
    /// </summary>
    public class PermissionCollection : ChangeTrackingSet<Permission>
    {
        Subsystem _type;

        internal PermissionCollection()
            : base(null, false, Permission.KeyComparer)
        {
        }

        internal PermissionCollection(IEnumerable<Permission> initialItems, bool readOnly)
            : base(initialItems, readOnly, Permission.KeyComparer)
        {
        }

        internal PermissionCollection(IEnumerable<Permission> initialItems, Subsystem type)
            : base(initialItems, false, Permission.KeyComparer)
        {
            _type = type;
        }

        /// <summary>
        /// Adds a permission to this collection.
        /// </summary>
        /// <param name="item">The permission to add.</param>
        /// <returns><c>true</c> if the permission was added; <c>false</c> if it's already contained in this collection.</returns>
        public override bool Add(Permission item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            item.State.Check(SecurityEntityState.Attached);
            if ((_type != Subsystem.None && _type != item.Type))
            {
                var message = string.Format("Only privileges with type \"{0}\" may be added to this collection.", _type);
                throw new InvalidOperationException(message);
            }
            return base.Add(item);
        }

        /// <summary>
        /// Removes a permission from this collection.
        /// </summary>
        /// <param name="item">The permission to remove.</param>
        /// <returns><c>true</c> if the permission was removed; <c>false</c> otherwise.</returns>
        public override bool Remove(Permission item)
        {
            item.State.Check(SecurityEntityState.Attached);
            return base.Remove(item);
        }
    }
}
