using System;
using System.Collections.Generic;

namespace Agilent.CyvaVik.SharedServices.Security
{
    /// <summary>
    /// Represents an assignment for a principal and it's collection of roles.
    /// All access on a securable object is done indirectly via role assignments.
    /// </summary>
    public sealed class RoleAssignment
    {
        private class AssignmentComparer : IEqualityComparer<RoleAssignment>
        {
            public bool Equals(RoleAssignment x, RoleAssignment y)
            {
                return x.Member.PrincipalId == y.Member.PrincipalId;
            }

            public int GetHashCode(RoleAssignment obj)
            {
                return obj.Member.PrincipalId.GetHashCode();
            }
        }

        /// <summary>
        /// Gets a comparer that compares two role assignments by principal identity.
        /// </summary>
        public static readonly IEqualityComparer<RoleAssignment> PrincipalIdComparer = new AssignmentComparer();

        IPrincipal _principal;
        RoleCollection _roles;

        /// <summary>
        /// Initializes a new instance of the <see cref="RoleAssignment"/> class.
        /// </summary>
        /// <param name="principal">The principal to assign roles for.</param>
        public RoleAssignment(IPrincipal principal)
        {
            CheckPrincipalIsValid(principal);
            _principal = principal;
            _roles = new RoleCollection();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RoleAssignment"/> class.
        /// </summary>
        /// <param name="principal">The principal to assign roles for.</param>
        /// <param name="roles">The initial roles assigned to the principal.</param>
        public RoleAssignment(IPrincipal principal, IEnumerable<Role> roles)
        {
            CheckPrincipalIsValid(principal);
            _principal = principal;
            _roles = new RoleCollection(roles);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RoleAssignment"/> class.
        /// </summary>
        /// <param name="principal">The principal to assign roles for.</param>
        /// <param name="role">The initial role assigned to the principal.</param>
        public RoleAssignment(IPrincipal principal, Role role)
        {
            _principal = principal;
            _roles = new RoleCollection(new[] { role });
        }

        /// <summary>
        /// Gets the principal roles are gramted to.
        /// </summary>
        public IPrincipal Member { get { return _principal; } }

        /// <summary>
        /// Gets the roles for the principal.
        /// </summary>
        public RoleCollection Roles { get { return _roles; } }

        void CheckPrincipalIsValid(IPrincipal principal)
        {
            if (principal == null)
                throw new ArgumentNullException("principal");
            if (principal.PrincipalId < 1)
                throw new ArgumentException("Principal must be valid");
        }

        /// <summary>
        /// string representation for this object
        /// </summary>
        /// <returns>This role assignment formated to pretty string</returns>
        public override string ToString()
        {
            return string.Format("{0} -> {1}", this.Member, this.Roles);
        }
    }
}
