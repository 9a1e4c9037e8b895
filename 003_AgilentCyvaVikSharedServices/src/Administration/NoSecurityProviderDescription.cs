/*
 * Activates the provider that needs no sign-in, passing on only the storage choice.
 */
using Agilent.CyvaVik.Administration;

namespace Agilent.CyvaVik.SharedServices.Administration
{
    /// <summary>
    /// No sign-in at all.
    /// </summary>
    public sealed class NoSecurityProviderDescription : AuthenticationProviderDescription
    {
        internal override void Activate(IAdministrationService service, bool doNotChangeStorage, string storageParamsString)
        {
            service.ActivateNoSecurityProvider(doNotChangeStorage, storageParamsString);
        }
    }
}
