/*
 * Activates the server's own user database as the authentication provider, creating the
 * administrator from the name, password and full name given.
 */
using Agilent.CyvaVik.Administration;
using Agilent.CyvaVik.Administration.Data;

namespace Agilent.CyvaVik.SharedServices.Administration
{
    /// <summary>
    /// Users and passwords that the server keeps itself, starting with a new administrator.
    /// </summary>
    public sealed class InternalProviderDescription : AuthenticationProviderDescription
    {
        private readonly InternalAuthParams _administrator;

        public InternalProviderDescription(string adminName, string adminPassword, string adminFullName)
        {
            // Built once, so every Activate call sends the same administrator.
            _administrator = new InternalAuthParams { UserName = adminName, Password = adminPassword, FullName = adminFullName };
        }

        internal override void Activate(IAdministrationService service, bool doNotChangeStorage, string storageParamsString)
        {
            service.ActivateDbProvider(_administrator, doNotChangeStorage, storageParamsString);
        }
    }
}
