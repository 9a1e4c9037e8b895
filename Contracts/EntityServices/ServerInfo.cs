using System;
using System.Runtime.Serialization;
using Agilent.CyvaVik.Administration.Data;

namespace Agilent.CyvaVik.EntityServices
{
    /// <summary>
    /// What the server tells about itself, also to callers that are not signed in.
    /// </summary>
    [DataContract]
    public class ServerInfo
    {
        [DataMember] public ServerSystemType InstallationType { get; set; }
        [DataMember] public string Culture { get; set; }
        [DataMember] public string HostName { get; set; }
        [DataMember] public DateTime ServerUtcTime { get; set; }
        [DataMember] public TimeSpan Uptime { get; set; }
        [DataMember] public ServerVersion Version { get; set; }
        [DataMember] public string LicenseServer { get; set; }
        /// <summary>The storage parameters in their string form (see Agilent.CyvaVik.Storage.StorageParams).</summary>
        [DataMember] public string StorageParams { get; set; }
    }

    [DataContract]
    public class ServerVersion
    {
        [DataMember] public int MajorVersion { get; set; }
        [DataMember] public int MinorVersion { get; set; }
        [DataMember] public int BuildVersion { get; set; }
    }
}
