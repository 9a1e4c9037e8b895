using System.Runtime.Serialization;

namespace Agilent.CyvaVik.Security.Data
{
    /// <summary>
    /// What internal and external groups share.
    /// </summary>
    [DataContract]
    public abstract class Group
    {
        [DataMember] public PrincipalRef PrincipalReference { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
    }

    /// <summary>
    /// A group of the membership provider; <see cref="Reference"/> and <see cref="Group.PrincipalReference"/>
    /// are set once the group is mapped into the security configuration.
    /// </summary>
    [DataContract]
    public class ExternalGroup : Group
    {
        [DataMember] public ExternalGroupRef Reference { get; set; }
        [DataMember] public NativeGroupRef NativeReference { get; set; }
        [DataMember] public AuthenticationProviderType ProviderType { get; set; }
        [DataMember] public string Domain { get; set; }
    }

    /// <summary>
    /// A group that the security configuration keeps itself.
    /// </summary>
    [DataContract]
    public class InternalGroup : Group
    {
        [DataMember] public InternalGroupRef Reference { get; set; }
    }
}
