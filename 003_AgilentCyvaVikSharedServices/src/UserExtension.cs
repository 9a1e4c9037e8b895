/*
 * Formats a user for display, falling back to the domain-and-name alone when no full name is set.
 */
using Agilent.CyvaVik.EntityServices.Attachments;
using Agilent.CyvaVik.EntityServices.UserSettings;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.SharedServices
{
    internal static class UserExtension
    {
        public static string GetPrintableName(this User user)
        {
            string domainAndName = user.DomainAndName;
            // For example, full name "X Y" with domain-and-name "D\xy" gives "X Y (D\xy)".
            return string.IsNullOrEmpty(user.FullName) ? domainAndName : string.Format("{0} ({1})", user.FullName, domainAndName);
        }

    }
}
