using System.Runtime.Serialization;

namespace Agilent.CyvaVik.Administration.Data
{
    /// <summary>
    /// What the server is installed as; matches Agilent.CyvaVik.SharedServices.InstallationType.
    /// </summary>
    public enum ServerSystemType
    {
        Workstation,
        Server
    }

    /// <summary>
    /// How to reach the ECM server, and the ECM user to do it as.
    /// </summary>
    [DataContract]
    public class EcmParams
    {
        [DataMember] public string EcmServerUrl { get; set; }
        [DataMember] public string Account { get; set; }
        [DataMember] public string Domain { get; set; }
        [DataMember] public string UserName { get; set; }
        [DataMember] public string Password { get; set; }
    }

    /// <summary>
    /// The Windows domain, and the domain user to read it as.
    /// </summary>
    [DataContract]
    public class WindowsDomainParams
    {
        [DataMember] public string Domain { get; set; }
        [DataMember] public string UserName { get; set; }
        [DataMember] public string Password { get; set; }
    }

    /// <summary>
    /// The first administrator of the internal accounts.
    /// </summary>
    [DataContract]
    public class InternalAuthParams
    {
        [DataMember] public string UserName { get; set; }
        [DataMember] public string FullName { get; set; }
        [DataMember] public string Password { get; set; }
    }

    /// <summary>
    /// The mail server that notifications are sent through.
    /// </summary>
    [DataContract]
    public class NotificationsSettings
    {
        [DataMember] public string SmtpServerHost { get; set; }
        [DataMember] public int SmtpServerPort { get; set; }
        [DataMember] public string SmtpServerUsername { get; set; }
        [DataMember] public string SmtpServerPassword { get; set; }
        [DataMember] public string FromAddress { get; set; }
    }

    [DataContract]
    public class ActivityLogSettings
    {
        [DataMember] public bool IsEnabled { get; set; }
    }
}
