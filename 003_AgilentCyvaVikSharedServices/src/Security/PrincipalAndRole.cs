/*
 * Pairs one principal with one role so assignments can be flattened and compared as sets; equality
 * and hashing depend only on the principal id and the role id, not on object identity.
 */
namespace Agilent.CyvaVik.SharedServices.Security
{
    class PrincipalAndRole
    {
        public PrincipalAndRole(IPrincipal principal, Role role)
        {
            Principal = principal;
            Role = role;
        }

        public IPrincipal Principal { get; private set; }

        public Role Role { get; private set; }

        public override bool Equals(object obj)
        {
            var pr = obj as PrincipalAndRole;
            if (pr == null)
                return false;
            // Role.Id is 0 for a role with no reference, so two unsaved roles for the same
            // principal compare equal.
            return pr.Principal.PrincipalId == Principal.PrincipalId && pr.Role.Id == Role.Id;
        }

        public override int GetHashCode()
        {
            return Principal.PrincipalId.GetHashCode() ^ Role.Id.GetHashCode();
        }

        /// <summary>
        /// string representatino of this object
        /// </summary>
        /// <returns>This object formatted to pretty string</returns>
        public override string ToString()
        {
            return string.Format("{0} - {1}", Principal.Name, Role.Id);
        }
    }
}
