using Agilent.CyvaVik.Administration;

namespace Agilent.CyvaVik.SharedServices.Administration
{
    /// <summary>
    /// The local accounts of the server's machine, with the one that becomes administrator.
    /// </summary>
    public sealed class WindowsLocalProviderDescription : AuthenticationProviderDescription
    {
        private readonly string _adminName;

        public WindowsLocalProviderDescription(string adminName)
        {
            _adminName = adminName;
        }

        internal override void Activate(IAdministrationService service, bool doNotChangeStorage, string storageParamsString)
        {
            service.ActivateWinLocalProvider(_adminName, doNotChangeStorage, storageParamsString);
        }
    }
}
