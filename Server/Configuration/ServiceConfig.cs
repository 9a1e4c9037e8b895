using System.Xml.Serialization;
using Agilent.CyvaVik.Administration.Data;
using Agilent.CyvaVik.Configuration;

namespace Agilent.CyvaVik
{
    /// <summary>
    /// What kind of installation this server is: the section "Installation" of the configuration,
    /// a server installation where none is written.
    /// </summary>
    [XmlType("Installation")]
    public class InstallationInfo
    {
        public ServerSystemType Type { get; set; }
    }

    public static class ServiceConfig
    {
        public class Product : InstallationInfo
        {
        }

        public static Product GetInstallationInfo()
        {
            var section = new DBConfigSource().GetSectionWithDefault(new InstallationInfo { Type = ServerSystemType.Server });
            return new Product { Type = section.Type };
        }
    }
}
