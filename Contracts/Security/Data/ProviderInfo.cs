using System.Runtime.Serialization;
using Agilent.CyvaVik.DataObjects.Data;

namespace Agilent.CyvaVik.Security.Data
{
    /// <summary>
    /// The active authentication provider as sign-in screens need to know it.
    /// </summary>
    [DataContract]
    public class ProviderInfo
    {
        [DataMember] public string DisplayName { get; set; }
        [DataMember] public UserManagementStyle UserManagementStyle { get; set; }
        [DataMember] public bool IsDomainRequired { get; set; }
        [DataMember] public bool IsSingleSignOnPossible { get; set; }
        [DataMember] public string[] AvailableDomains { get; set; }
    }

    [DataContract]
    public class UserSecurityPolicy
    {
        [DataMember] public int MinimumPasswordLength { get; set; }
        [DataMember] public int PasswordExpirationPeriodDays { get; set; }
        [DataMember] public int MaximumFailedLoginAttempts { get; set; }
        [DataMember] public int UserAutoLockTimeMinutes { get; set; }
        [DataMember] public int LockUITimeMinutes { get; set; }
        [DataMember] public bool IsSingleSignOnEnabled { get; set; }
    }

    /// <summary>
    /// Name and kind of a principal.
    /// </summary>
    [DataContract]
    public class PrincipalInfo
    {
        [DataMember] public PrincipalType Type { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Domain { get; set; }
    }

    /// <summary>
    /// The permissions a principal or user has on one data object.
    /// </summary>
    [DataContract]
    public class DataObjectSecurityInfo
    {
        [DataMember] public DataObjectRef DataObject { get; set; }
        [DataMember] public PermissionRef[] EffectivePermissions { get; set; }
    }
}
