using Agilent.CyvaVik.UI.Configuration.Properties;
using Agilent.CyvaVik.UI.Common;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security;

namespace Agilent.CyvaVik.UI.Configuration
{
    /// <summary>
    /// Specifies the group type.
    /// </summary>
    public enum GroupTypeEnum
    {
        /// <summary>
        /// Internal Groups
        /// </summary>
        Internal,

        /// <summary>
        /// External Groups (Active Directory/ECM Groups)
        /// </summary>
        External
    }
}
