/*
 * Exercises the Windows domain and machine membership managers and EcmMembershipManager against an
 * account directory file written by the constructor. That file holds domains LAB and CORP plus
 * this machine's accounts. Its users are alice (enabled, in analysts), albert (disabled), reader,
 * carol and operator (in operators). Each test builds a manager, lists domains, searches users and
 * groups, turns names into native references and back, and validates passwords. The file path
 * travels in the AccountDirectoryStubFile environment variable; the constructor sets it, and
 * Dispose restores the earlier value and deletes the folder.
 */
using System;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using Agilent.CyvaVik.Configuration;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.Security.WindowsMembershipManager;
using Agilent.CyvaVik.SharedServices.Exceptions;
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
        /// <summary>
        /// A new GUID per instance keeps each test's folder apart from every other run's.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "MembershipTests", Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read before the constructor replaces the variable, so Dispose can put back whatever was
        /// set before, null included.
        /// </summary>
        private readonly string _previousDirectory = Environment.GetEnvironmentVariable("AccountDirectoryStubFile");
        private const string AliceSid = "S-1-5-21-10-20-30-1001";
        private const string AnalystsSid = "S-1-5-21-10-20-30-1004";

        public WindowsMembershipTests()
        {
            Environment.SetEnvironmentVariable("AccountDirectoryStubFile", Path.Combine(_folder, "directory.xml"));
            // The machine store gets no name, so StandInData.Store names it after
            // Environment.MachineName, which the machine test expects.
            StandInData.WriteDirectory(
                StandInData.Store(ContextType.Domain, "LAB",
                    StandInData.User(AliceSid, "alice", "a-pw", "Alice Archer", "alice@lab.example", memberOf: AnalystsSid),
                    StandInData.User("S-1-5-21-10-20-30-1002", "albert", "b-pw", enabled: false),
                    StandInData.User("S-1-5-21-10-20-30-1003", "reader", "r-pw"),
                    StandInData.Group(AnalystsSid, "analysts", "Lab analysts")),
                StandInData.Store(ContextType.Domain, "CORP", StandInData.User("S-1-5-21-11-21-31-1001", "carol", "c-pw")),
                StandInData.Store(ContextType.Machine, null,
                    StandInData.User("S-1-5-21-12-22-32-1001", "operator", "o-pw", memberOf: "S-1-5-21-12-22-32-1002"),
                    StandInData.Group("S-1-5-21-12-22-32-1002", "operators")));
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
                // Only the two domain stores are listed; the machine store is not among them.
                Assert.Equal(new[] { "CORP", "LAB" }, manager.GetAllAvailableDomains().OrderBy(d => d));

                // "AL" matches albert and alice regardless of case; ordering by name makes
                // users[1] alice and users[0] the disabled albert.
                User[] users = manager.SearchUsers("AL", "LAB").OrderBy(u => u.Name).ToArray();
                Assert.Equal(new[] { "albert", "alice" }, users.Select(u => u.Name));
                User alice = users[1];
                Assert.Equal(new[] { "LAB", "Alice Archer", "alice@lab.example", AliceSid },
                    new[] { alice.Domain, alice.FullName, alice.Email, alice.NativeReference.Id });
                Assert.Equal(AuthenticationProviderType.WindowsDomain, alice.ProviderType);
                Assert.True(alice.AccountEnabled);
                Assert.False(users[0].AccountEnabled);
                Assert.Equal("CORP", manager.SearchUsers("c", "CORP").Single().Domain);
                // Only the start of the name is compared, so "lice" finds nothing.
                Assert.Empty(manager.SearchUsers("lice", "LAB"));

                // With a null domain the search still finds analysts, which lives in LAB.
                ExternalGroup analysts = manager.SearchGroups("ana", null).Single();
                Assert.Equal(new[] { "Lab analysts", "LAB", AnalystsSid }, new[] { analysts.Description, analysts.Domain, analysts.NativeReference.Id });
                Assert.Equal("alice", manager.GetUserByRef(alice.NativeReference).Name);
                Assert.Equal("analysts", manager.GetGroupsOfUser(alice.NativeReference).Single().Name);
                Assert.Equal("alice", manager.GetUsersFromGroup(analysts.NativeReference).Single().Name);

                // Each failure has its own exception: an unknown group, an unknown domain, and a
                // password change this provider refuses.
                Assert.Throws<GroupNotFoundException>(() => manager.GetGroupByName("chemists", "LAB"));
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
                // A LAB\alice name with a null domain validates the same as name and domain given
                // apart.
                Assert.Equal(UserValidationResult.Valid, manager.ValidateUser(@"LAB\alice", null, "a-pw"));
                Assert.Equal(UserValidationResult.Invalid, manager.ValidateUser("alice", "LAB", "wrong"));
                // albert's right password still fails because his account is disabled.
                Assert.Equal(UserValidationResult.Invalid, manager.ValidateUser("albert", "LAB", "b-pw"));
            }

            // With a wrong password for the configured account, even a lookup fails with
            // ProviderNotAvailableException.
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
                // For the machine manager an empty or null domain both mean this machine; "OP"
                // matches operator regardless of case.
                User user = manager.SearchUsers("OP", string.Empty).Single();
                Assert.Equal(new[] { "operator", Environment.MachineName }, new[] { user.Name, user.Domain });
                Assert.Equal(AuthenticationProviderType.WindowsLocal, user.ProviderType);
                Assert.Equal("operators", manager.SearchGroups("op", null).Single().Name);
                Assert.Equal("operators", manager.GetGroupsOfUser(user.NativeReference).Single().Name);
                Assert.Equal(UserValidationResult.Valid, manager.ValidateUser("operator", null, "o-pw"));
                Assert.Equal(UserValidationResult.Invalid, manager.ValidateUser("operator", null, "wrong"));
                // alice belongs to LAB, not to this machine, so nothing is found.
                Assert.Empty(manager.SearchUsers("alice", null));
            }
        }

        [Fact]
        public void EcmManagerReachesTheWindowsDomainsBesideItsOwn()
        {
            using (var manager = new EcmMembershipManager("ecm-stand-in", "lab"))
            {
                // BUILT-IN, the manager's own domain, is listed beside the two directory domains.
                Assert.Equal(new[] { "BUILT-IN", "CORP", "LAB" }, manager.GetAllAvailableDomains().OrderBy(d => d));
                User alice = manager.SearchUsers("ali", "LAB").Single();
                // User references here join domain, name and SID with "::"; group references carry
                // only domain and SID.
                Assert.Equal("LAB::alice::" + AliceSid, alice.NativeReference.Id);
                Assert.Equal("Alice Archer", manager.GetUserByRef(alice.NativeReference).FullName);
                ExternalGroup analysts = manager.GetGroupsOfUser(alice.NativeReference).Single();
                Assert.Equal("LAB::" + AnalystsSid, analysts.NativeReference.Id);
                // Following the group reference back yields alice again, closing the round trip.
                Assert.Equal("alice", manager.GetUsersFromGroup(analysts.NativeReference).Single().Name);
            }
        }
    }
}
