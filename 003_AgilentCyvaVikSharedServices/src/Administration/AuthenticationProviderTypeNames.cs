/*
 * Turns an authentication provider type into the text shown to users.
 */
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.SharedServices.Administration
{
    /// <summary>
    /// The names that users read for the authentication providers.
    /// </summary>
    public static class AuthenticationProviderTypeNames
    {
        public static string GetName(AuthenticationProviderType type)
        {
            switch (type)
            {
                case AuthenticationProviderType.NoSecurity:
                    return "No security";
                case AuthenticationProviderType.Internal:
                    return "Internal accounts";
                case AuthenticationProviderType.WindowsDomain:
                    return "Windows domain";
                case AuthenticationProviderType.WindowsLocal:
                    return "Windows local";
                default:
                    // Any other value, including one with no named member, falls back to ToString:
                    // the member name, or the number as text.
                    return type.ToString();
            }
        }
    }
}
