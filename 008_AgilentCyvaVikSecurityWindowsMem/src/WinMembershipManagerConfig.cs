using System.Xml.Serialization;

namespace Agilent.CyvaVik.Security.WindowsMembershipManager
{
    /// <summary>
    /// The configuration section of the Windows domain provider: the domain to use when a call names none
    /// (none: the domain of this machine) and the domain account to read it as (none: the account that runs
    /// the server), its password kept through <see cref="PasswordObfuscator"/>.
    /// </summary>
    [XmlType("WindowsDomain")]
    public class WinMembershipManagerConfig
    {
        public string Domain { get; set; }
        public string UserName { get; set; }
        public string ObsfuscatedPassword { get; set; }
    }
}
