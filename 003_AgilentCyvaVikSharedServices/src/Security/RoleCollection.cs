using System.Collections.Generic;
using System.Linq;
using Agilent.CyvaVik.Diagnostics;
using static Agilent.CyvaVik.SharedServices.Security.SecurityEntity;

namespace Agilent.CyvaVik.SharedServices.Security
{
    /// <summary>
    /// Represents a change-tracking collection of roles.
    /// Roles may act as a container for permissions.
    /// </summary>
    public sealed class RoleCollection : ChangeTrackingSet<Role>
    {
        internal RoleCollection()
            : base(null, false, Role.IdComparer)
        {
        }

        internal RoleCollection(IEnumerable<Role> roles)
            : base(roles, false, Role.IdComparer)
        {
        }

        /// <summary>
        /// Adds a role to this collection.
        /// </summary>
        /// <param name="item">The role to add.</param>
        /// <returns><c>true</c> if the role was added; <c>false</c> if an equal role is already contained in this collection.</returns>
        public override bool Add(Role item)
        {
            item.State.Check(SecurityEntityState.Attached);
            return base.Add(item);
        }

        /// <summary>
        /// Removes a role from this collection.
        /// </summary>
        /// <param name="item">The role to remove.</param>
        /// <returns><c>true</c> if the role was removed; <c>false</c> otherwise.</returns>
        public override bool Remove(Role item)
        {
            item.State.Check(SecurityEntityState.Attached);
            return base.Remove(item);
        }
    }
}
