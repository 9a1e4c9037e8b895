using System;
using Agilent.CyvaVik.Storage;

namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// Class that contains basic server information.
    /// </summary>
    public sealed class ServerInfo
    {
        /// <summary>
        /// Server's installation type
        /// </summary>
        public InstallationType InstallationType { get; private set; }

        /// <summary>
        /// Server's UTC Time
        /// </summary>
        public DateTime ServerUtcTime { get; private set; }

        /// <summary>
        /// Time it's passed since the server started.
        /// </summary>
        public TimeSpan Uptime { get; private set; }

        /// <summary>
        /// Server's host name.
        /// </summary>
        public string HostName { get; private set; }

        /// <summary>
        /// Server culture name.
        /// </summary>
        public string CultureName { get; private set; }

        /// <summary>
        /// Server major version.
        /// </summary>
        public int MajorVersion { get; private set; }

        /// <summary>
        /// Server minor version.
        /// </summary>
        public int MinorVersion { get; private set; }

        /// <summary>
        /// Server build version.
        /// </summary>
        public int BuildVersion { get; private set; }

        /// <summary>
        /// A new Unified Storage URI.
        /// </summary>
        public UnifiedPath StorageRootPath { get; private set; }

        /// <summary>
        /// A new Unified Storage Parameters collection.
        /// </summary>
        public StorageParams StorageParams { get; private set; }

        /// <summary>
        /// Server version composed of MajorVersion.MinorVersion.BuildVersion
        /// </summary>
        /// <remarks>
        /// Build version may contain additional build information.
        /// </remarks>
        public string Version { get { return String.Format("{0}.{1}.{2}", MajorVersion, MinorVersion, BuildVersion); } }

        /// <summary>
        /// Server culture.
        /// </summary>
        public System.Globalization.CultureInfo Culture
        {
            get { return new System.Globalization.CultureInfo(CultureName); }
        }

        public ServerInfo(EntityServices.ServerInfo info)
        {
            ServerUtcTime = info.ServerUtcTime;
            Uptime = info.Uptime;
            HostName = info.HostName;
            CultureName = info.Culture;
            MajorVersion = info.Version.MajorVersion;
            MinorVersion = info.Version.MinorVersion;
            BuildVersion = info.Version.BuildVersion;
            InstallationType = (InstallationType)info.InstallationType;
            StorageParams = new StorageParams(info.StorageParams);
            StorageRootPath = StorageParams.UnifiedStoragePath;
        }
    }
}
