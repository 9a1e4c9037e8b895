/*
 * Holds a display name that only this assembly can set; public callers can read it.
 */
namespace Agilent.CyvaVik.SharedServices.Security
{
    public sealed class AuthenticationProviderDescription
    {
        public string DisplayName { get; private set; }

        internal AuthenticationProviderDescription(string displayName)
        {
            DisplayName = displayName;
        }
    }
}
