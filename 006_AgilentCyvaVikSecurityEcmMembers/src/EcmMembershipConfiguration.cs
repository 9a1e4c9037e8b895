/*
 * Configuration section with XML type name ECM, holding the server URL and the account name.
 */
using Agilent.CyvaVik.Configuration;
using System.Xml.Serialization;

namespace Agilent.CyvaVik.Security.EcmMembershipManager
{
    [XmlType("ECM")]
    public class EcmMembershipConfiguration
    {
        public string EcmServerUrl { get; set; }
        public string Account { get; set; }
    }
}
