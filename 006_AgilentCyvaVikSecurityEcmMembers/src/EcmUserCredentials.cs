/*
 * Plain holder for domain, user name and password; GetHashKey yields "Domain\Username" and leaves
 * out the password.
 */
namespace Agilent.CyvaVik.Security.EcmMembershipManager
{
    internal class EcmUserCredentials
    {
        internal string Username;
        internal string Password;
        internal string Domain;

        internal string GetHashKey()
        {
            return Domain + "\\" + Username;
        }

    }
}
