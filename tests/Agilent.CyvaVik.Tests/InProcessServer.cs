using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Agilent.CyvaVik.Configuration;
using Agilent.CyvaVik.EntityServices.Service;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.Security.Service;
using Agilent.CyvaVik.ServerHost;
using Agilent.CyvaVik.SharedServices;
using Xunit;

// The data folder and the stand-ins' settings are process-wide: test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Agilent.CyvaVik.Tests
{
    /// <summary>
    /// The server program started in process on a free 127.0.0.1 port with a fresh temporary data folder
    /// and a first administrator; tests using it belong to the "DataFolder" collection.
    /// </summary>
    public sealed class InProcessServer : IDisposable
    {
        public const string AdminName = "admin";
        public const string AdminPassword = "admin-secret";

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "cyvavik-test-" + Guid.NewGuid().ToString("N"));
        public ServerProgram Server { get; }
        public string ConnectionString => Server.BaseUri.ToString();

        public InProcessServer(string installationType = null)
        {
            Environment.SetEnvironmentVariable("EcmStubDataFolder", Path.Combine(Folder, "ecm"));
            Environment.SetEnvironmentVariable("AccountDirectoryStubFile", Path.Combine(Folder, "directory.xml"));
            ServiceStaticData.ReleaseInstance();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Server = new ServerProgram(new Uri("http://127.0.0.1:" + port + "/CyvaVik/"), Path.Combine(Folder, "data"), AdminName, AdminPassword, installationType);
        }

        /// <summary>A connection signed in as the first administrator.</summary>
        public Connection ConnectAsAdmin()
        {
            return new Connection(ConnectionString, AdminName, AdminPassword);
        }

        public void Dispose()
        {
            Server.Dispose();
            SecurityService.InitialAdministratorName = null;
            SecurityService.InitialAdministratorPassword = null;
            ServiceStaticData.ReleaseInstance();
            Environment.SetEnvironmentVariable("EcmStubDataFolder", null);
            Environment.SetEnvironmentVariable("AccountDirectoryStubFile", null);
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// A fresh data folder whose first start made "admin" the administrator of the internal provider;
    /// the services are called in process as the user whose ticket is on the thread (first the administrator).
    /// </summary>
    public abstract class AdminSessionTest : IDisposable
    {
        protected readonly string _folder = Path.Combine(Path.GetTempPath(), "cyvavik-test-" + Guid.NewGuid().ToString("N"));
        protected readonly UserTicket _adminTicket;

        protected AdminSessionTest()
        {
            DataFolder.Path = _folder;
            ServiceStaticData.ReleaseInstance();
            SecurityService.InitialAdministratorName = "admin";
            SecurityService.InitialAdministratorPassword = "admin-secret";
            _adminTicket = new SecurityService(null).ObtainUserTicket("admin", null, "admin-secret");
            TrustedConnection.CurrentTicket = _adminTicket;
        }

        public void Dispose()
        {
            TrustedConnection.CurrentTicket = null;
            SecurityService.InitialAdministratorName = null;
            SecurityService.InitialAdministratorPassword = null;
            ServiceStaticData.ReleaseInstance();
            Directory.Delete(_folder, true);
        }
    }
}
