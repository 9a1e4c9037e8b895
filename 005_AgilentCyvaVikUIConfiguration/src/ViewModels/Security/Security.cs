using Agilent.CyvaVik.UI.Configuration.ViewModels.Security;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security
{
    /// <summary>
    /// Specifies the criteria that should be used for searches.
    /// </summary>
    public enum SearchOptionsEnum
    {
        /// <summary>
        /// Search may return Users only.
        /// </summary>
        Users,

        /// <summary>
        /// Search may return Groups only.
        /// </summary>
        Groups,

        /// <summary>
        /// Search may return both, Users and Groups.
        /// </summary>
        UsersAndGroups
    };

    public enum InheritanceModeEnum
    {
        RootElementPermissions,
        BrokenInheritance,
        InheritedPermissions
    }
}
