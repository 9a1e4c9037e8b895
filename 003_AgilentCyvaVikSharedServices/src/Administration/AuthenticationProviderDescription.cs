using Agilent.CyvaVik.Administration;

namespace Agilent.CyvaVik.SharedServices.Administration
{
    /// <summary>
    /// An authentication provider to make the server's active one, with what it needs for that
    /// (its settings and its first administrator).
    /// </summary>
    public abstract class AuthenticationProviderDescription
    {
        internal AuthenticationProviderDescription()
        {
        }

        /// <summary>
        /// Makes the provider the active one; with <paramref name="doNotChangeStorage"/> false the
        /// storage changes to the one <paramref name="storageParamsString"/> names.
        /// </summary>
        internal abstract void Activate(IAdministrationService service, bool doNotChangeStorage, string storageParamsString);
    }
}
