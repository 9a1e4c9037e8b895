using System.Runtime.Serialization;

namespace Agilent.CyvaVik.Security.Data
{
    /// <summary>
    /// A named set of permissions; <see cref="Type"/> is the subsystem it belongs to.
    /// </summary>
    [DataContract]
    public class Role
    {
        [DataMember] public RoleRef Reference { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public int Type { get; set; }
    }

    /// <summary>
    /// A permission; <see cref="AlternateId"/> is its unique key, <see cref="Type"/> the subsystem
    /// it belongs to.
    /// </summary>
    [DataContract]
    public class Permission
    {
        [DataMember] public PermissionRef Reference { get; set; }
        [DataMember] public string AlternateId { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public PermissionGroupRef GroupId { get; set; }
        [DataMember] public int Type { get; set; }
    }

    [DataContract]
    public class PermissionGroup
    {
        [DataMember] public PermissionGroupRef Reference { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
    }
}
