/*
 * Activates a Windows domain as the authentication provider, sending the domain parameters and the
 * administrator's name and domain.
 */
using Agilent.CyvaVik.Administration;

namespace Agilent.CyvaVik.SharedServices.Administration
{
    /// <summary>
    /// The accounts of a Windows domain, with the one that becomes administrator.
    /// </summary>
    public sealed class WindowsDomainProviderDescription : AuthenticationProviderDescription
    {
        private readonly WindowsAuthParameters _parameters;
        private readonly string _adminName;
        private readonly string _adminDomain;

        public WindowsDomainProviderDescription(WindowsAuthParameters parameters, string adminName, string adminDomain)
        {
            _parameters = parameters;
            _adminName = adminName;
            _adminDomain = adminDomain;
        }

        internal override void Activate(IAdministrationService service, bool doNotChangeStorage, string storageParamsString)
        {
            // _parameters is held by reference and converted at activation time. Edits made to
            // that WindowsAuthParameters object after construction are therefore included.
            service.ActivateWinDomainProvider(_parameters.ToData(), _adminName, _adminDomain, doNotChangeStorage, storageParamsString);
        }
    }
}
