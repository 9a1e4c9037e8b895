using System;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using Agilent.CyvaVik.Configuration;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.Security.Service;
using Agilent.CyvaVik.Security.WindowsMembershipManager;
using Agilent.CyvaVik.SharedServices.Exceptions;
using Agilent.ECMAPI;
using Xunit;
using EcmMembershipManager = Agilent.CyvaVik.Security.EcmMembershipManager.MembershipManager;

namespace Agilent.CyvaVik.Tests
{
    /// <summary>
    /// The Windows domain and local providers, and the Windows domains that the ECM provider reaches, on the
    /// account directory stand-in: domains LAB (the default) and CORP, and this machine's own accounts.
    /// </summary>
    [Collection("DataFolder")]
    public class WindowsMembershipTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "MembershipTests", Guid.NewGuid().ToString("N"));
        private readonly string _previousDirectory = Environment.GetEnvironmentVariable("AccountDirectoryStubFile");
        private readonly string _aliceSid;
        private readonly string _analystsSid;

        public WindowsMembershipTests()
        {
            Environment.SetEnvironmentVariable("AccountDirectoryStubFile", Path.Combine(_folder, "directory.xml"));
            _aliceSid = AccountDirectoryStub.AddUser(ContextType.Domain, "LAB", "alice", "a-pw", "Alice Archer", "alice@lab.example");
            AccountDirectoryStub.AddUser(ContextType.Domain, "LAB", "albert", "b-pw", enabled: false);
            AccountDirectoryStub.AddUser(ContextType.Domain, "LAB", "reader", "r-pw");
            _analystsSid = AccountDirectoryStub.AddGroup(ContextType.Domain, "LAB", "analysts", new[] { "alice" }, "Lab analysts");
            AccountDirectoryStub.AddUser(ContextType.Domain, "CORP", "carol", "c-pw");
            AccountDirectoryStub.AddUser(ContextType.Machine, null, "operator", "o-pw");
            AccountDirectoryStub.AddGroup(ContextType.Machine, null, "operators", new[] { "operator" });
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("AccountDirectoryStubFile", _previousDirectory);
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void DomainManagerListsDomainsSearchesByNameStartAndConvertsPrincipals()
        {
            using (var manager = new MembershipManagerDomain(new WinMembershipManagerConfig()))
            {
                Assert.Equal(new[] { "CORP", "LAB" }, manager.GetAllAvailableDomains().OrderBy(d => d));

                User[] users = manager.SearchUsers("AL", "LAB").OrderBy(u => u.Name).ToArray();
                Assert.Equal(new[] { "albert", "alice" }, users.Select(u => u.Name));
                User alice = users[1];
                Assert.Equal(new[] { "LAB", "Alice Archer", "alice@lab.example", _aliceSid },
                    new[] { alice.Domain, alice.FullName, alice.Email, alice.NativeReference.Id });
                Assert.Equal(AuthenticationProviderType.WindowsDomain, alice.ProviderType);
                Assert.True(alice.AccountEnabled);
                Assert.False(users[0].AccountEnabled);
                Assert.Equal("CORP", manager.SearchUsers("c", "CORP").Single().Domain);
                Assert.Empty(manager.SearchUsers("lice", "LAB"));

                ExternalGroup analysts = manager.SearchGroups("ana", null).Single();
                Assert.Equal(new[] { "Lab analysts", "LAB", _analystsSid }, new[] { analysts.Description, analysts.Domain, analysts.NativeReference.Id });
                Assert.Equal("alice", manager.GetUserByRef(alice.NativeReference).Name);
                Assert.Equal("analysts", manager.GetGroupsOfUser(alice.NativeReference).Single().Name);
                Assert.Equal("alice", manager.GetUsersFromGroup(analysts.NativeReference).Single().Name);

                Assert.Throws<ProviderNotAvailableException>(() => manager.SearchUsers("a", "NOWHERE"));
                Assert.Throws<OperationNotAllowedByProvider>(() => manager.SetPassword(alice.NativeReference, "x"));
            }
        }

        [Fact]
        public void DomainManagerValidatesPasswordsAsItsConfiguredAccount()
        {
            var source = new ObjectsConfigSource();
            source.WriteSection(new WinMembershipManagerConfig { Domain = "LAB", UserName = "reader", ObsfuscatedPassword = PasswordObfuscator.Obfuscate("r-pw") });
            using (var manager = new MembershipManagerDomain(source))
            {
                Assert.Equal("reader", manager.GetUserByName("reader", "LAB").Name);
                Assert.Equal(UserValidationResult.Valid, manager.ValidateUser("alice", "LAB", "a-pw"));
                Assert.Equal(UserValidationResult.Valid, manager.ValidateUser(@"LAB\alice", null, "a-pw"));
                Assert.Equal(UserValidationResult.Invalid, manager.ValidateUser("alice", "LAB", "wrong"));
                Assert.Equal(UserValidationResult.Invalid, manager.ValidateUser("albert", "LAB", "b-pw"));
            }

            var wrongAccount = new WinMembershipManagerConfig { Domain = "LAB", UserName = "reader", ObsfuscatedPassword = PasswordObfuscator.Obfuscate("guess") };
            using (var manager = new MembershipManagerDomain(wrongAccount))
                Assert.Throws<ProviderNotAvailableException>(() => manager.GetUserByName("reader", "LAB"));
        }

        [Fact]
        public void MachineManagerReadsThisMachinesAccounts()
        {
            using (var manager = new MembershipManagerMachine())
            {
                Assert.Equal(new[] { Environment.MachineName }, manager.GetAllAvailableDomains());
                User user = manager.SearchUsers("OP", string.Empty).Single();
                Assert.Equal(new[] { "operator", Environment.MachineName }, new[] { user.Name, user.Domain });
                Assert.Equal(AuthenticationProviderType.WindowsLocal, user.ProviderType);
                Assert.Equal("operators", manager.SearchGroups("op", null).Single().Name);
                Assert.Equal("operators", manager.GetGroupsOfUser(user.NativeReference).Single().Name);
                Assert.Equal(UserValidationResult.Valid, manager.ValidateUser("operator", null, "o-pw"));
                Assert.Equal(UserValidationResult.Invalid, manager.ValidateUser("operator", null, "wrong"));
                Assert.Empty(manager.SearchUsers("alice", null));
            }
        }

        [Fact]
        public void EcmManagerReachesTheWindowsDomainsBesideItsOwn()
        {
            using (var manager = new EcmMembershipManager("ecm-stand-in", "lab"))
            {
                Assert.Equal(new[] { "BUILT-IN", "CORP", "LAB" }, manager.GetAllAvailableDomains().OrderBy(d => d));
                User alice = manager.SearchUsers("ali", "LAB").Single();
                Assert.Equal("LAB::alice::" + _aliceSid, alice.NativeReference.Id);
                Assert.Equal("Alice Archer", manager.GetUserByRef(alice.NativeReference).FullName);
                ExternalGroup analysts = manager.GetGroupsOfUser(alice.NativeReference).Single();
                Assert.Equal("LAB::" + _analystsSid, analysts.NativeReference.Id);
                Assert.Equal("alice", manager.GetUsersFromGroup(analysts.NativeReference).Single().Name);
            }
        }

        [Fact]
        public void SecurityServiceSignsInMappedUsersOfTheActiveWindowsProvider()
        {
            DataFolder.Path = Path.Combine(_folder, "data");
            new SecurityService(null);

            SecurityService.ActivateProvider(AuthenticationProviderType.WindowsDomain, "alice", "LAB", null);
            var service = new SecurityService(null);
            Assert.Equal(new[] { "CORP", "LAB" }, service.GetAllAvailableDomains().OrderBy(d => d));
            UserTicket ticket = service.ObtainUserTicket("alice", "LAB", "a-pw");
            Assert.Equal(@"LAB\alice", ticket.UserDomainAndName);
            Assert.Throws<AuthenticationException>(() => service.ObtainUserTicket("alice", "LAB", "wrong"));
            Assert.Throws<AuthenticationException>(() => service.ObtainUserTicket("reader", "LAB", "r-pw"));

            var admin = new SecurityService(ticket);
            admin.MapUser(admin.SearchExternalUsers("rea", "LAB").Single().NativeReference);
            admin.MapGroup(admin.SearchExternalGroups("ana", "LAB").Single().NativeReference);
            Assert.NotNull(new SecurityService(null).ObtainUserTicket("reader", "LAB", "r-pw"));
            Assert.Equal("analysts", admin.GetAllMappedGroups(false).Single().Name);

            SecurityService.ActivateProvider(AuthenticationProviderType.WindowsLocal, "operator", null, null);
            Assert.NotNull(new SecurityService(null).ObtainUserTicket("operator", null, "o-pw"));
            Assert.Throws<AuthenticationException>(() => new SecurityService(null).ObtainUserTicket("alice", "LAB", "a-pw"));
        }
    }

    /// <summary>
    /// The ECM provider's own (built-in) users on the ECM stand-in. The ECM API runs only in a 32-bit process:
    /// in a 64-bit one the provider refuses to connect.
    /// </summary>
    [Collection("EcmStub")]
    public class EcmMembershipTests
    {
        [Fact]
        public void EcmBuiltInUsersSignInAndAreFoundOnlyInA32BitProcess()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string previous = Environment.GetEnvironmentVariable("EcmStubDataFolder");
            Environment.SetEnvironmentVariable("EcmStubDataFolder", folder);
            try
            {
                EcmStubDirectory.AddUser("analyst", "pw", "Ann Analyst");
                EcmStubDirectory.AddGroup("chemists", new[] { "analyst" });
                using (var manager = new EcmMembershipManager("ecm-stand-in", "lab"))
                {
                    if (IntPtr.Size != 4)
                    {
                        Assert.Contains("32 bit", Assert.Throws<ProviderNotAvailableException>(() => manager.ValidateUser("analyst", "built-in", "pw")).Message);
                        return;
                    }
                    Assert.Equal(UserValidationResult.AuthenticationFailed, manager.ValidateUser("analyst", "built-in", "wrong"));
                    Assert.Equal(UserValidationResult.Valid, manager.ValidateUser("analyst", "built-in", "pw"));
                    User analyst = manager.SearchUsers("ana", "BUILT-IN").Single();
                    Assert.Equal("Ann Analyst", analyst.FullName);
                    Assert.Equal("chemists", manager.GetGroupsOfUser(analyst.NativeReference).Single().Name);
                    Assert.Equal("chemists", manager.SearchGroups("chem", "built-in").Single().Name);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("EcmStubDataFolder", previous);
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }
    }
}
