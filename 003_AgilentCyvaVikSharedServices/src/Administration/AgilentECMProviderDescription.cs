/*
 * Activates an ECM-based authentication provider by sending the ECM parameters and the
 * administrator's name and domain to the administration service.
 */
using Agilent.CyvaVik.Administration;

namespace Agilent.CyvaVik.SharedServices.Administration
{
    /// <summary>
    /// The accounts of an ECM server, with the one that becomes administrator.
    /// </summary>
    public sealed class AgilentECMProviderDescription : AuthenticationProviderDescription
    {
        private readonly AgilentECMParameters _parameters;
        private readonly string _adminName;
        private readonly string _adminDomain;

        public AgilentECMProviderDescription(AgilentECMParameters parameters, string adminName, string adminDomain)
        {
            _parameters = parameters;
            _adminName = adminName;
            _adminDomain = adminDomain;
        }

        internal override void Activate(IAdministrationService service, bool doNotChangeStorage, string storageParamsString)
        {
            // The parameters are converted here, not in the constructor, so changes made to that
            // object after construction are still sent.
            service.ActivateEcmProvider(_parameters.ToData(), _adminName, _adminDomain, doNotChangeStorage, storageParamsString);
        }
    }
}
