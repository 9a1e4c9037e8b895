/*
 * Each test starts the server program in process and drives it through the client library's
 * Connection. Covered are anonymous reachability, first-start settings, the three ways of signing
 * in, closing, the long-operation channel and its failure when the server goes away, and the ways
 * a sign-in can be refused. Connections are opened with the server's connection string, and Uri
 * wraps that string for the static Authentication and Connection.Test calls.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Agilent.CyvaVik.Administration.Data;
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.SharedServices.Administration;
using Agilent.CyvaVik.SharedServices.Security;
using Agilent.CyvaVik.Storage;
using Xunit;

namespace Agilent.CyvaVik.Tests
{
    /// <summary>Connection and sign-in, as a program of the client library makes them, against the server program.</summary>
    [Collection("DataFolder")]
    public class ConnectionClientTests : IDisposable
    {
        private readonly InProcessServer _server = new InProcessServer();

        public void Dispose()
        {
            _server.Dispose();
        }

        private Uri Uri => new Uri(_server.ConnectionString);

        [Fact]
        public void TheServerIsReachedAnonymouslyAndAClosedPortIsNot()
        {
            Assert.True(Connection.Test(Uri, true));
            // Port 0 gets a free port from the system, and stopping the listener leaves nothing
            // answering there. The test call is therefore expected to return false rather than
            // throw.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Assert.False(Connection.Test(new Uri("http://127.0.0.1:" + closedPort + "/CyvaVik/"), false));
        }

        [Fact]
        public void FirstStartSetsTheInstallationTypeAndALocalStorageInTheDataFolder()
        {
            // The class's server is disposed before a second one is started with "Workstation" as
            // the installation type.
            _server.Dispose();
            using (var server = new InProcessServer("Workstation"))
            using (var connection = server.ConnectAsAdmin())
            {
                var config = new ConfigurationManager(connection);
                Assert.Equal(ServerSystemType.Workstation, config.GetServerSystemType());
                // On first start the storage is LocalFile under the server folder's data\Projects,
                // as both the server info and the opened storage report.
                Assert.Equal(new[] { "LocalFile", Path.Combine(server.Folder, "data", "Projects") },
                    new[] { connection.GetServerInfo().StorageParams.StorageTypeId, connection.Storage.Params.StoragePath });
                // The new params are copied from the string form of the current ones, so only
                // StoragePath differs.
                config.ChangeStorage(new StorageParams(connection.Storage.Params.ToString()) { StoragePath = @"C:\lab" });
                Assert.Equal(@"C:\lab", config.GetStoragePath().AbsolutePath);
            }
        }

        [Fact]
        public void SignsInByPasswordTicketAndTicketContainerAndIsClosed()
        {
            Connection byPassword = _server.ConnectAsAdmin();
            Assert.True(byPassword.IsUserSession);
            Assert.Equal(InProcessServer.AdminName, byPassword.CurrentUser.UserName);

            // The bare ticket value and the ticket container's string each open a second session
            // for the same user, without a password.
            var byTicket = new Connection(_server.ConnectionString, byPassword.CurrentUser.BareOlssTicketValue);
            var byContainer = new Connection(_server.ConnectionString, byPassword.GetTicketContainer(false).ToString());
            Assert.Equal(new[] { byPassword.CurrentUser.UserId, byPassword.CurrentUser.UserId },
                new[] { byTicket.CurrentUser.UserId, byContainer.CurrentUser.UserId });
            Assert.Equal(byPassword.Root.Id, byContainer.ReadRoot().Id);

            byTicket.Close();
            Assert.Equal(ConnectionState.Closed, byTicket.State);
            // After Close the connection refuses calls with ConnectionNotOpenException, and
            // disposing it throws ObjectDisposedException.
            Assert.Throws<ConnectionNotOpenException>(() => byTicket.GetServerInfo());
            Assert.Throws<ObjectDisposedException>(() => byTicket.Dispose());
            // Closing one connection leaves the others signed in.
            Assert.Equal(InProcessServer.AdminName, byContainer.CurrentUser.UserName);
            byContainer.Close();
            byPassword.Close();
        }

        [Fact]
        public void WithoutCredentialsTheServerThatSignsUsersInRefusesAndSaysWhatItNeeds()
        {
            Assert.Throws<UserAuthenticationException>(() => new Connection(_server.ConnectionString));
            Assert.True(Authentication.IsLoginRequired(Uri));
            Assert.False(Authentication.IsDomainRequired(Uri));
            Assert.Equal(new[] { false, false }, new[] { Authentication.IsSingleSignOnEnabled(Uri), Authentication.IsSingleSignOnPossible(Uri) });
            Assert.False(string.IsNullOrEmpty(Authentication.GetCurrentProviderDescription(Uri).DisplayName));
        }

        [Fact]
        public void ALongOperationKeepsOneChannelAndALostServerFaultsIt()
        {
            Connection connection = _server.ConnectAsAdmin();
            // Inside the scope the state is Open; once the scope ends it returns to
            // PerCallConnection.
            using (connection.EnterLongOperationScope())
            {
                Assert.Equal(ConnectionState.Open, connection.State);
                Assert.Equal(connection.Root.Id, connection.ReadRoot().Id);
            }
            Assert.Equal(ConnectionState.PerCallConnection, connection.State);

            // With per-call reconnection turned off and the hosted server disposed, the next call
            // throws ConnectionFailureException and leaves the connection Faulted.
            connection.ReconnectForEveryCall = false;
            _server.Server.Dispose();
            Assert.Throws<ConnectionFailureException>(() => connection.ReadRoot());
            Assert.Equal(ConnectionState.Faulted, connection.State);
            connection.Close();
        }

        [Fact]
        public void SignInIsRefusedForAWrongPasswordADisabledUserAndAfterThePolicysFailedAttempts()
        {
            Connection admin = _server.ConnectAsAdmin();
            var policy = new Agilent.CyvaVik.SharedServices.Administration.UserSecuritySettingsManager(admin);
            var settings = policy.GetUserSecurityPolicy();
            // Two failures are allowed: one good sign-in, then two wrong passwords. The third
            // attempt is refused as temporarily blocked even with the right password, and the user
            // reads as TemporaryLocked.
            settings.MaximumFailedLoginAttempts = 2;
            policy.SetUserSecurityPolicy(settings);
            var bob = new User { Name = "bob", FullName = "Bob" };
            bob.Create(admin, "bobs-secret");

            new Connection(_server.ConnectionString, "bob", "bobs-secret").Close();
            Assert.Throws<UserAuthenticationException>(() => new Connection(_server.ConnectionString, "bob", "guess-1"));
            Assert.Throws<UserAuthenticationException>(() => new Connection(_server.ConnectionString, "bob", "guess-2"));
            Assert.Throws<AccountIsTemporarilyBlockedException>(() => new Connection(_server.ConnectionString, "bob", "bobs-secret"));
            Assert.True(admin.Security.GetMappedUserByName("bob", null).TemporaryLocked);
            Assert.Equal(UserValidationResult.TemporarilyBlocked, bob.Validate("bobs-secret"));

            // After SetPassword the new password signs in, so the block no longer stands.
            bob.SetPassword("new-secret");
            Connection asBob = new Connection(_server.ConnectionString, "bob", "new-secret");
            bob.Disable();
            // Disabling bob makes calls in his open session fail. A new sign-in gets
            // AccountIsDisabledException only with the right password; a wrong one gets the plain
            // authentication error.
            Assert.Throws<UserAuthenticationException>(() => asBob.Security.GetMappedUserById(asBob.CurrentUser.UserId));
            Assert.Throws<AccountIsDisabledException>(() => new Connection(_server.ConnectionString, "bob", "new-secret"));
            Assert.Throws<UserAuthenticationException>(() => new Connection(_server.ConnectionString, "bob", "wrong"));
            // The administrator's own account cannot be disabled.
            Assert.Throws<InvalidSecurityOperationException>(() => admin.Security.GetMappedUserById(admin.CurrentUser.UserId).Disable());
            bob.Enable();
            Assert.Equal("bob", new Connection(_server.ConnectionString, "bob", "new-secret").CurrentUser.UserName);
            admin.Close();
        }
    }
}
