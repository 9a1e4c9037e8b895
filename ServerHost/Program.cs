/*
 * Runs the server process: Main merges the config file's settings with key=value arguments, builds
 * a ServerProgram and blocks until Ctrl+C, after which disposal closes every host. The constructor
 * sets the data folder first, so the configuration and security steps that follow work on that
 * folder. On first start it seeds the installation and storage sections. It then starts security
 * and opens one ServiceHost per service, each sharing one binding factory and authorization
 * behavior.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ServiceModel;
using System.Threading;
using Agilent.CyvaVik.ActivityLog.Service;
using Agilent.CyvaVik.Administration.Data;
using Agilent.CyvaVik.Administration.Service;
using Agilent.CyvaVik.Communication;
using Agilent.CyvaVik.Configuration;
using Agilent.CyvaVik.EntityServices.Service;
using Agilent.CyvaVik.Notification.Service;
using Agilent.CyvaVik.Security.Service;
using Agilent.CyvaVik.Storage;

namespace Agilent.CyvaVik.ServerHost
{
    /// <summary>
    /// The server program: hosts the services under one base URI, each at the name its client uses,
    /// until it is stopped.
    /// </summary>
    public class ServerProgram : IDisposable
    {
        private readonly List<ServiceHost> _hosts = new List<ServiceHost>();

        public Uri BaseUri { get; private set; }

        /// <summary>
        /// Opens every service under <paramref name="baseUri"/>, keeping its data in <paramref name="dataFolder"/>;
        /// the first start writes the installation type (Server when null) and the storage (when null, LocalFile on
        /// the folder Projects in the data folder).
        /// </summary>
        public ServerProgram(Uri baseUri, string dataFolder, string adminName, string adminPassword, string installationType = null, string initialStorage = null)
        {
            BaseUri = baseUri;
            if (!string.IsNullOrEmpty(dataFolder))
                DataFolder.Path = dataFolder;
            var config = new DBConfigSource();
            // A missing StorageConfig section marks a first start, and both sections are written
            // only then; Enum.Parse ignores case and throws on a name that is not a
            // ServerSystemType.
            if (!config.TryGetSection(out StorageConfig _))
            {
                config.WriteSection(new InstallationInfo { Type = (ServerSystemType)Enum.Parse(typeof(ServerSystemType), installationType ?? "Server", true) });
                config.WriteSection(new StorageConfig { StorageParams = initialStorage ?? new StorageParams { StorageTypeId = "LocalFile", StoragePath = System.IO.Path.Combine(DataFolder.Path, "Projects") }.ToString() });
            }
            SecurityService.InitialAdministratorName = adminName;
            SecurityService.InitialAdministratorPassword = adminPassword;
            SecurityService.Initialize();

            // Entity, Security and Administration pass true and are handed the shared static data;
            // ActivityLog and Notification are not.
            Open(typeof(EntityService), typeof(Agilent.CyvaVik.EntityServices.IEntityService), "Entity", true);
            Open(typeof(EntityAwareSecurityService), typeof(Agilent.CyvaVik.Security.ISecurityService), "Security", true);
            Open(typeof(AdministrationService), typeof(Agilent.CyvaVik.Administration.IAdministrationService), "Administration", true);
            Open(typeof(ActivityLogService), typeof(Agilent.CyvaVik.ActivityLog.IActivityLogService), "ActivityLog", false);
            Open(typeof(NotificationService), typeof(Agilent.CyvaVik.Notification.INotificationService), "Notification", false);
        }

        private void Open(Type service, Type contract, string name, bool ownsStaticData)
        {
            var host = new ServiceHost(service);
            host.AddServiceEndpoint(contract, ServiceBinding.Create(), new Uri(BaseUri, name));
            AuthorizationBehaviorAttribute.ApplyTo(host);
            if (ownsStaticData)
                ServiceStaticData.GrantOwnershipTo(host);
            host.Open();
            _hosts.Add(host);
        }

        public void Dispose()
        {
            // Hosts close in the order they were opened, and the list is emptied so a second
            // Dispose closes nothing.
            foreach (var host in _hosts)
                host.Close();
            _hosts.Clear();
        }

        /// <summary>
        /// Settings come from the config file's appSettings; a command-line argument key=value overrides one,
        /// for the stand-ins too (they read it from the environment).
        /// </summary>
        public static void Main(string[] args)
        {
            var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string key in ConfigurationManager.AppSettings)
                settings[key] = ConfigurationManager.AppSettings[key];
            foreach (var arg in args)
            {
                var i = arg.IndexOf('=');
                // Only the first '=' splits, so "--DataFolder=C:\d" gives key "DataFolder" and
                // value "C:\d", and a value may itself contain '='; arguments without '=' or
                // starting with it are ignored.
                if (i > 0)
                {
                    var key = arg.Substring(0, i).TrimStart('-', '/');
                    settings[key] = arg.Substring(i + 1);
                    // The same pair is also placed in this process's environment under the trimmed
                    // key.
                    Environment.SetEnvironmentVariable(key, settings[key]);
                }
            }

            // An empty value counts as missing, so "BaseUri=" falls back to the default address
            // below.
            string Get(string key) => settings.TryGetValue(key, out var value) && value.Length > 0 ? value : null;

            using (var server = new ServerProgram(new Uri(Get("BaseUri") ?? "http://127.0.0.1:8090/CyvaVik/"),
                Get("DataFolder"), Get("InitialAdministratorName"), Get("InitialAdministratorPassword"), Get("InstallationType"), Get("InitialStorage")))
            {
                var stop = new ManualResetEvent(false);
                // Cancelling the event keeps the process alive, so control leaves the using block
                // and the hosts are closed instead of the process being killed.
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                Console.WriteLine("Serving at {0} with data in {1}. Ctrl+C stops.", server.BaseUri, DataFolder.Path);
                stop.WaitOne();
            }
        }
    }
}
