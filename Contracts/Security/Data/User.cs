using System;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.Security.Data
{
    /// <summary>
    /// A user of the membership provider; <see cref="Reference"/> and <see cref="PrincipalReference"/>
    /// are set once the user is mapped into the security configuration.
    /// </summary>
    [DataContract]
    public class User
    {
        [DataMember] public UserRef Reference { get; set; }
        [DataMember] public PrincipalRef PrincipalReference { get; set; }
        [DataMember] public NativeUserRef NativeReference { get; set; }
        [DataMember] public AuthenticationProviderType ProviderType { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Domain { get; set; }
        [DataMember] public string FullName { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public string Email { get; set; }
        [DataMember] public string Title { get; set; }
        [DataMember] public string ContactInformation { get; set; }
        [DataMember] public bool AccountEnabled { get; set; }
        [DataMember] public bool TemporaryLocked { get; set; }
        [DataMember] public bool CanChangePassword { get; set; }
        [DataMember] public bool MustChangePassword { get; set; }
        [DataMember] public DateTime? LastPasswordChangeUtc { get; set; }
        [DataMember] public DateTime CreationTimeUtc { get; set; }
        [DataMember] public DateTime LastModificationTimeUtc { get; set; }

        /// <summary>
        /// DOMAIN\name, or the name alone when there is no domain.
        /// </summary>
        public string DomainAndName
        {
            get { return string.IsNullOrEmpty(Domain) ? Name : Domain + "\\" + Name; }
        }
    }
}
