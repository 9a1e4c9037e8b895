using System;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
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

    /// <summary>
    /// The users and groups of the ECM and account directory stand-ins, written as a person fills them (README,
    /// Stand-ins) into the files their settings name: the elements of each record in alphabetical order.
    /// </summary>
    public static class StandInData
    {
        private static readonly XNamespace Arrays = "http://schemas.microsoft.com/2003/10/Serialization/Arrays";

        private static XElement Record(string name, params XElement[] fields)
        {
            return new XElement(name, fields.Where(f => f != null).OrderBy(f => f.Name.LocalName, StringComparer.Ordinal));
        }

        private static XElement Field(string name, object value)
        {
            return value == null ? null : new XElement(name, value);
        }

        private static string Hash(string password)
        {
            using (var sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(password)).Select(b => b.ToString("x2")));
        }

        /// <summary>Writes ecm.xml with these users of ECM's own (built-in) domain.</summary>
        public static void WriteEcmUsers(params (string name, string password, string fullName)[] users)
        {
            string folder = Environment.GetEnvironmentVariable("EcmStubDataFolder");
            Directory.CreateDirectory(folder);
            Record("EcmServer", new XElement("Users", users.Select(u => Record("User",
                Field("Id", u.name), Field("UserName", u.name), Field("PasswordHash", Hash(u.password)), Field("FullName", u.fullName)))))
                .Save(Path.Combine(folder, "ecm.xml"));
        }

        /// <summary>Writes the account directory file with these stores.</summary>
        public static void WriteDirectory(params XElement[] stores)
        {
            string file = Environment.GetEnvironmentVariable("AccountDirectoryStubFile");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            new XElement("AccountDirectory", new XElement("Stores", stores)).Save(file);
        }

        /// <summary>A domain, or with no name this machine, with its users and groups.</summary>
        public static XElement Store(ContextType type, string name, params XElement[] accounts)
        {
            return Record("Store", Field("Type", type), Field("Name", name ?? Environment.MachineName), new XElement("Accounts", accounts));
        }

        /// <summary>A user; memberOf is the SID of a group of the same store.</summary>
        public static XElement User(string sid, string name, string password, string displayName = null, string email = null,
            bool enabled = true, string memberOf = null)
        {
            return Record("Account", Field("Sid", sid), Field("SamAccountName", name), Field("PasswordHash", Hash(password)),
                Field("DisplayName", displayName), Field("EmailAddress", email), Field("Enabled", enabled),
                memberOf == null ? null : new XElement("MemberOf", new XElement(Arrays + "string", memberOf)));
        }

        public static XElement Group(string sid, string name, string description = null)
        {
            return Record("Account", Field("Sid", sid), Field("SamAccountName", name), Field("IsGroup", true), Field("Description", description));
        }
    }
}
