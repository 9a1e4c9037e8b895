using System.Runtime.Serialization;

namespace Agilent.CyvaVik.Security.Data
{
    /// <summary>
    /// Where users come from: the active provider of the server, and the origin of each user or group.
    /// </summary>
    [DataContract]
    public enum AuthenticationProviderType
    {
        [EnumMember] NoSecurity,
        /// <summary>Users and passwords that the server keeps itself.</summary>
        [EnumMember] Internal,
        [EnumMember] ECM,
        /// <summary>A user or group of the ECM server's own (built-in) domain.</summary>
        [EnumMember] EcmBuiltIn,
        [EnumMember] WindowsDomain,
        [EnumMember] WindowsLocal
    }

    [DataContract]
    public enum UserValidationResult
    {
        [EnumMember] Valid,
        [EnumMember] Invalid,
        [EnumMember] IsTemporarilyBlocked,
        [EnumMember] AuthenticationFailed,
        [EnumMember] ValidButDifferent
    }

    /// <summary>
    /// What the active provider lets the security configuration do with users.
    /// </summary>
    [DataContract]
    public enum UserManagementStyle
    {
        /// <summary>No sign-in at all.</summary>
        [EnumMember] None,
        /// <summary>Users are created, changed and deleted through the security service.</summary>
        [EnumMember] CrudSupported,
        /// <summary>Users of an outside directory are mapped into the configuration.</summary>
        [EnumMember] MappingSupported,
        [EnumMember] AdoNetProvider
    }

    [DataContract]
    public enum PrincipalType
    {
        [EnumMember] User,
        [EnumMember] InternalGroup,
        [EnumMember] ExternalGroup,
        [EnumMember] Everyone
    }
}
