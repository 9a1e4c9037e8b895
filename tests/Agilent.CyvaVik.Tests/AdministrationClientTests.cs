/*
 * Each test starts the server program in this process, opens a client Connection as its
 * administrator and drives the client library's administration classes through it. Directory and
 * ECM user data are written by StandInData before the calls that read them. The tests cover round
 * trips of the security policy and the storage, refusal for a user without the right, ECM and
 * Windows account searches, and changing provider and storage together, including that a refused
 * storage leaves the provider as it was. Dispose closes the connection before the server it talks
 * to.
 */
using System;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.Security.Service;
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.SharedServices.Administration;
using Agilent.CyvaVik.SharedServices.Exceptions;
using Agilent.CyvaVik.Storage;
using Xunit;

namespace Agilent.CyvaVik.Tests
{
    /// <summary>
    /// The administration client of the client library against the server program started in
    /// process, connected as its first administrator; the ECM and account directory stand-ins
    /// keep their data in the server's temporary folder.
    /// </summary>
    [Collection("DataFolder")]
    public class AdministrationClientTests : IDisposable
    {
        private readonly InProcessServer _server = new InProcessServer();
        private readonly Connection _connection;

        public AdministrationClientTests()
        {
            _connection = _server.ConnectAsAdmin();
        }

        public void Dispose()
        {
            _connection.Dispose();
            _server.Dispose();
        }

        [Fact]
        public void SecurityPolicyIsWrittenAndReadBack()
        {
            var manager = new UserSecuritySettingsManager(_connection);
            SecurityPolicy policy = manager.GetUserSecurityPolicy();
            policy.MinimumPasswordLength = 9;
            policy.PasswordExpirationPeriodDays = 30;
            policy.MaximumFailedLoginAttempts = 4;
            policy.UserAutoLockTimeMinutes = 15;
            policy.LockUITimeMinutes = 7;
            // Flipping the flag proves it is written whatever its starting value; the other five
            // settings take fixed numbers.
            policy.IsSingleSignOnEnabled = !policy.IsSingleSignOnEnabled;
            manager.SetUserSecurityPolicy(policy);

            // A new manager reads the policy back from the server, not from the object that was
            // just changed.
            SecurityPolicy read = new UserSecuritySettingsManager(_connection).GetUserSecurityPolicy();
            Assert.Equal(new object[] { 9, 30, 4, 15, 7, policy.IsSingleSignOnEnabled },
                new object[] { read.MinimumPasswordLength, read.PasswordExpirationPeriodDays, read.MaximumFailedLoginAttempts,
                    read.UserAutoLockTimeMinutes, read.LockUITimeMinutes, read.IsSingleSignOnEnabled });
        }

        [Fact]
        public void StorageIsChangedAndItsPathReadBack()
        {
            var config = new ConfigurationManager(_connection);
            config.ChangeStorage(new StorageParams { StorageTypeId = "LocalFile", StoragePath = @"C:\lab\data" });
            // An unknown storage type id throws WrongStorageTypeException, and the read-back below
            // shows the earlier LocalFile change is kept.
            Assert.Throws<WrongStorageTypeException>(() => config.ChangeStorage(new StorageParams { StorageTypeId = "Floppy", StoragePath = @"A:\data" }));

            UnifiedPath path = config.GetStoragePath();
            Assert.Equal(new[] { "LocalFile", @"C:\lab\data" }, new[] { path.StorageType.Id, path.AbsolutePath });
        }

        [Fact]
        public void AUserWithoutTheRightCannotChangeTheStorage()
        {
            // bob is made through an in-process SecurityService that holds a ticket for the
            // administrator. The user is created and then mapped by its native reference, and the
            // connection below signs in as bob.
            var admin = new SecurityService(new SecurityService(null).ObtainUserTicket(InProcessServer.AdminName, null, InProcessServer.AdminPassword));
            admin.MapUser(admin.CreateUser(new User { Name = "bob" }, "bob-secret").NativeReference);
            var config = new ConfigurationManager(_connection);
            string before = config.GetStoragePath().AbsolutePath;

            using (var bob = new Connection(_server.ConnectionString, "bob", null, "bob-secret"))
            {
                Assert.Throws<UserPermissionsException>(() => new ConfigurationManager(bob).ChangeStorage(
                    new StorageParams { StorageTypeId = "LocalFile", StoragePath = @"C:\bob" }));
            }
            // The storage path read as administrator is unchanged, so the refused call changed
            // nothing.
            Assert.Equal(before, config.GetStoragePath().AbsolutePath);
        }

        /// <summary>The ECM API runs only in a 32-bit process: in a 64-bit one the server can't reach ECM.</summary>
        [Fact]
        public void EcmSettingsAreCheckedAndItsUsersSearched()
        {
            StandInData.WriteEcmUsers(("analyst", "pw", "Ann Analyst"), ("reviewer", "pw", null));
            var good = new AgilentECMParameters { EcmServerUrl = "ecm-stand-in", Account = "lab", Domain = "built-in", UserName = "analyst", Password = "pw" };
            var bad = new AgilentECMParameters { EcmServerUrl = "ecm-stand-in", Account = "lab", Domain = "built-in", UserName = "analyst", Password = "wrong" };
            var config = new ConfigurationManager(_connection);

            // IntPtr.Size is 4 only in a 32-bit process. In a 64-bit process the check is expected
            // to return false and the search to throw with a message naming 32 bit.
            if (IntPtr.Size != 4)
            {
                Assert.False(config.CheckEcmParameters(good));
                Assert.Contains("32 bit", Assert.Throws<ProviderNotAvailableException>(() => config.SearchEcmUsers(good, "ana", "built-in")).Message);
                return;
            }
            Assert.Equal(new[] { true, false }, new[] { config.CheckEcmParameters(good), config.CheckEcmParameters(bad) });
            // The domain was given as "built-in", so it is looked for ignoring case.
            Assert.Contains("BUILT-IN", config.GetEcmDomains(good), StringComparer.OrdinalIgnoreCase);
            // Of the two users written above, only analyst matches "ana".
            Assert.Equal(new[] { "analyst" }, config.SearchEcmUsers(good, "ana", "built-in").Select(u => u.Name));
        }

        [Fact]
        public void WindowsDomainSettingsAreCheckedAndItsUsersSearched()
        {
            StandInData.WriteDirectory(StandInData.Store(ContextType.Domain, "LAB",
                StandInData.User("S-1-5-21-10-20-30-1001", "reader", "pw"), StandInData.User("S-1-5-21-10-20-30-1002", "jdoe", "pw")));
            var good = new WindowsAuthParameters { Domain = "LAB", UserName = "reader", Password = "pw" };
            var bad = new WindowsAuthParameters { Domain = "LAB", UserName = "reader", Password = "wrong" };
            var config = new ConfigurationManager(_connection);

            Assert.Equal(new[] { true, false }, new[] { config.CheckWinDomainParameters(good), config.CheckWinDomainParameters(bad) });
            Assert.Contains("LAB", config.GetWinDomains(good));
            // Single also proves that "jd" matches jdoe alone, and the found user carries the
            // domain LAB.
            var found = config.SearchWinDomainUsers(good, "jd", "LAB").Single();
            Assert.Equal(new[] { "jdoe", "LAB" }, new[] { found.Name, found.Domain });
        }

        [Fact]
        public void WindowsLocalUsersAreSearched()
        {
            StandInData.WriteDirectory(StandInData.Store(ContextType.Machine, null,
                StandInData.User("S-1-5-21-12-22-32-1001", "labtech", "pw"), StandInData.User("S-1-5-21-12-22-32-1002", "operator", "pw")));

            // These are local machine users: "lab" matches labtech but not operator.
            Assert.Equal(new[] { "labtech" }, new ConfigurationManager(_connection).SearchWinLocalUsers("lab").Select(u => u.Name));
        }

        [Fact]
        public void ProviderAndStorageAreChangedTogether()
        {
            StandInData.WriteDirectory(StandInData.Store(ContextType.Machine, null, StandInData.User("S-1-5-21-12-22-32-1001", "labtech", "pw")));
            var config = new ConfigurationManager(_connection);

            // One call switches to the Windows local provider, naming labtech, and sets the
            // storage. Signing in as labtech by password then shows that both changes took effect.
            config.ChangeConfiguration(new WindowsLocalProviderDescription("labtech"), new UnifiedPath(new StorageType("LocalFile"), @"C:\lab\other"));

            using (var labtech = new Connection(_server.ConnectionString, "labtech", null, "pw"))
            {
                var asLabtech = new ConfigurationManager(labtech);
                Assert.Equal(AuthenticationProviderType.WindowsLocal, asLabtech.GetCurrentAuthProviderType());
                Assert.Equal(@"C:\lab\other", asLabtech.GetStoragePath().AbsolutePath);
            }
            // After the switch to the Windows local provider, the server reports single sign-on as
            // not possible.
            Assert.False(SharedServices.Security.Authentication.IsSingleSignOnPossible(new Uri(_server.ConnectionString)));
        }

        [Fact]
        public void AProviderIsNotActivatedWithAStorageThatIsRefused()
        {
            StandInData.WriteDirectory(StandInData.Store(ContextType.Machine, null, StandInData.User("S-1-5-21-12-22-32-1001", "labtech", "pw")));

            // The UNC storage type with a drive-letter path is refused with ArgumentException. A
            // new administrator connection still reads Internal, so the provider did not change
            // either.
            Assert.Throws<ArgumentException>(() => new ConfigurationManager(_connection).ChangeConfiguration(
                new WindowsLocalProviderDescription("labtech"), new UnifiedPath(new StorageType("UNC"), @"C:\not-a-share")));
            using (var admin = _server.ConnectAsAdmin())
                Assert.Equal(AuthenticationProviderType.Internal, new ConfigurationManager(admin).GetCurrentAuthProviderType());
        }
    }
}
