/*
 * The permissions that the desktop client checks, by the keys the server gives them, and the check
 * of one of them on the root of the system (the site) for the signed-in user.
 */
using Agilent.CyvaVik.SharedServices.Security;

namespace Agilent.CyvaVik.UI.Infrastructure.Security
{
    public static class WellKnownPermissions
    {
        public static class Administration
        {
            public static readonly Permission ManageComponents = new Permission("Components_Manage");
            public static readonly Permission ManageSecurity = new Permission("Security_Manage");
        }

        public static class Site
        {
            /// <summary>Access control on the site is granted by the security management permission.</summary>
            public static readonly Permission AccessControl = Administration.ManageSecurity;
        }

        public static class Project
        {
            public static readonly Permission View = new Permission("Project_View");
            public static readonly Permission AccessControl = new Permission("Project_Access_Edit");
        }

        public static class Instrument
        {
            public static readonly Permission View = new Permission("Instrument_View");
            public static readonly Permission AccessControl = new Permission("Instrument_Access_Edit");
        }
    }

    public static class PermissionChecker
    {
        public static bool CheckRootAccess(Permission permission)
        {
            return ConnectionPool.GetConnection().Root.DoesUserHavePermissions(permission);
        }
    }
}
