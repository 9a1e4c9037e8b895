/*
 * Drives the client library's security management against a server started in the same process.
 * Each test gets its own server and administrator connection, because xUnit builds a new instance
 * of the class for every test. The constructor signs in, and Dispose closes that connection before
 * disposing the server. The two helpers create users and roles through the administrator
 * connection. The tests then read fresh copies back through the Security accessor to check what
 * the server stored, and assert the exceptions it raises when it refuses an operation.
 */
using System;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.SharedServices.Administration;
using Agilent.CyvaVik.SharedServices.Security;
using Xunit;
using RoleAlreadyExistsException = Agilent.CyvaVik.Security.RoleAlreadyExistsException;

namespace Agilent.CyvaVik.Tests
{
    /// <summary>Users, internal groups, roles and permissions through the client library's SecurityManagement, against the server program.</summary>
    [Collection("DataFolder")]
    public class SecurityManagementClientTests : IDisposable
    {
        /// <summary>
        /// Disposed in Dispose, after the administrator connection has been closed.
        /// </summary>
        private readonly InProcessServer _server = new InProcessServer();
        private readonly Connection _admin;

        public SecurityManagementClientTests()
        {
            // Every helper and test below writes through this administrator connection unless it
            // opens its own.
            _admin = _server.ConnectAsAdmin();
        }

        public void Dispose()
        {
            // The connection is closed first, while the server it belongs to is still running.
            _admin.Close();
            _server.Dispose();
        }

        /// <summary>
        /// Full name equals the login name, and the user may change his own password; Create sends
        /// the user and password through the administrator connection.
        /// </summary>
        private User CreateUser(string name, string password)
        {
            var user = new User { Name = name, FullName = name, CanChangePassword = true };
            user.Create(_admin, password);
            return user;
        }

        /// <summary>
        /// Each key is looked up among all permissions the server knows; Single throws if a key
        /// matches none or several. Permissions are added before Create because the roles test
        /// shows that a role with none is refused with InvalidOperationException.
        /// </summary>
        private Role CreateRole(string name, Subsystem type, params string[] permissionKeys)
        {
            var role = new Role { Name = name, Type = type };
            foreach (var key in permissionKeys)
                role.Permissions.Add(_admin.Security.GetAllPermissions().Single(p => p.Key == key));
            role.Create(_admin);
            return role;
        }

        [Fact]
        public void UsersAndInternalGroupsAreCreatedEditedJoinedAndDeleted()
        {
            // The internal provider must allow managing users for the creations below to succeed.
            Assert.True(_admin.Security.IsUserManagementEnabled);
            User bob = CreateUser("bob", "bobs-secret");
            bob.Email = "bob@example.com";
            // Update writes the changed email back, and the read by name below confirms it was
            // stored.
            bob.Update();
            var lab = new InternalGroup("Lab") { Description = "lab staff" };
            // The member is added before Create, so the group and its membership are created
            // together.
            lab.Users.Add(bob);
            lab.Create(_admin);

            // Fresh copies are read by name, so the asserts check stored data rather than the
            // local objects.
            User read = _admin.Security.GetMappedUserByName("bob", null);
            Assert.Equal("bob@example.com", read.Email);
            Assert.Equal(new[] { "Lab" }, read.InternalGroups.Select(g => g.Name));
            InternalGroup readLab = _admin.Security.GetInternalGroupByName("Lab");
            Assert.Equal(new[] { "bob" }, readLab.Users.Select(u => u.Name));
            // The user's principal ids include the group's principal id, which is how group
            // membership takes part in permission checks.
            Assert.Contains(readLab.PrincipalId, read.GetUserPrincipalIds());

            // Removes the only member; Single throws if the group held other than exactly one.
            readLab.Users.Remove(readLab.Users.Single());
            readLab.Description = "empty";
            readLab.Update();
            // Queried by the original user's id, so an empty result shows that Update saved the
            // removal.
            Assert.Empty(_admin.Security.GetInternalGroupsOfUser(bob.Id));
            Assert.Equal("empty", _admin.Security.GetInternalGroupById(readLab.Id).Description);
            readLab.Delete();
            bob.Delete();
            // Both deletions are checked by name against the full lists the server returns.
            Assert.DoesNotContain(_admin.Security.GetAllInternalGroups(), g => g.Name == "Lab");
            Assert.DoesNotContain(_admin.Security.GetAllMappedUsers(), u => u.Name == "bob");
            // Deleting the user behind the administrator connection's own sign-in throws
            // UserCannotBeUnmapedException.
            Assert.Throws<UserCannotBeUnmapedException>(() => _admin.Security.GetMappedUserById(_admin.CurrentUser.UserId).Delete());
        }

        [Fact]
        public void RolesAndPermissionsAreCreatedEditedAndDeletedAndEverythingIsReadOnly()
        {
            Role viewer = CreateRole("Viewer", Subsystem.Instrument, "Instrument_View");
            // A second role with an existing name throws RoleAlreadyExistsException, and exactly
            // one log entry records the creation, so the refused duplicate added no entry.
            Assert.Throws<RoleAlreadyExistsException>(() => CreateRole("Viewer", Subsystem.Instrument, "Instrument_View"));
            Assert.Equal(1, _admin.Reporting.ActivityLog.GetTotalEntriesCount(new ActivityLogSearchInfo { Description = "Role 'Viewer' was created." }));
            // A role with no permissions is refused at Create.
            Assert.Throws<InvalidOperationException>(() => new Role { Name = "No view", Type = Subsystem.Instrument }.Create(_admin));
            // Adding the Project_View permission to this Instrument role throws from Add itself.
            Assert.Throws<InvalidOperationException>(() => viewer.Permissions.Add(_admin.Security.GetAllPermissions().Single(p => p.Key == "Project_View")));

            // A new Instrument permission is created on the server first, so that it can then join
            // the role.
            var run = new Permission("Instrument_Run") { Description = "starts runs", Type = Subsystem.Instrument };
            run.Create(_admin);
            viewer.Permissions.Add(run);
            viewer.Description = "sees and runs";
            viewer.Update();
            // Keys are sorted before comparing, so the test does not depend on the order of
            // Permissions.
            Role read = _admin.Security.GetAllRoles().Single(r => r.Name == "Viewer");
            Assert.Equal(new[] { "Instrument_Run", "Instrument_View" }, read.Permissions.Select(p => p.Key).OrderBy(k => k));
            Assert.Equal("sees and runs", read.Description);
            // Deleting the permission also removes it from the role that held it, leaving only the
            // view permission.
            run.Delete();
            Assert.Equal(new[] { "Instrument_View" }, _admin.Security.GetAllRoles().Single(r => r.Name == "Viewer").Permissions.Select(p => p.Key));

            // Everything is read-only and holds as many permissions as the server lists.
            Role everything = _admin.Security.Everything;
            Assert.True(everything.IsReadOnly);
            Assert.Equal(_admin.Security.GetAllPermissions().Count(), everything.Permissions.Count());
            Assert.Contains(_admin.Security.GetPermissionGroups(), g => g.Name == "Instrument");
            // read is the copy fetched from the server, and deleting it removes the role by name.
            read.Delete();
            Assert.DoesNotContain(_admin.Security.GetAllRoles(), r => r.Name == "Viewer");
        }

        [Fact]
        public void RoleAssignmentsOnARecordAndItsBrokenAndRestoredInheritanceDecideEffectivePermissions()
        {
            User bob = CreateUser("bob", "bobs-secret");
            Role viewer = CreateRole("Viewer", Subsystem.Instrument, "Instrument_View");
            var view = _admin.Security.GetAllPermissions().Single(p => p.Key == "Instrument_View");
            var edit = _admin.Security.GetAllPermissions().Single(p => p.Key == "Instrument_Edit");
            // Assignments made on this root are inherited by locations created beneath it.
            RootLocation root = _admin.Instruments.Root;
            // Assignments collect locally and reach the server only on Save.
            root.RoleAssignments.Add(new RoleAssignment(bob, viewer));
            root.RoleAssignments.Save();
            var lab = new Location { Name = "Lab 1" };
            // The new location has no assignments of its own, so the test user's viewer grant on
            // root decides its permissions: view is granted, edit is not.
            lab.Create(_admin, root);

            Assert.False(lab.HasUniqueRoleAssignments);
            Assert.True(lab.DoesUserHavePermissions(bob, view));
            Assert.False(lab.DoesUserHavePermissions(bob, edit));
            Assert.Equal(new[] { "Instrument_View" }, lab.GetEffectivePermissionsForUser(bob).Select(p => p.Key));
            // The overload without a user passes here for both view and edit, unlike the check for
            // the test user above.
            Assert.True(lab.DoesUserHavePermissions(view, edit));

            // Breaking inheritance keeps the parent's assignments on the location as its own, so
            // the viewer assignment is still listed afterwards.
            lab.BreakRoleInheritance();
            Assert.True(lab.HasUniqueRoleAssignments);
            Assert.Contains(lab.RoleAssignments, a => a.Member.PrincipalId == bob.PrincipalId);
            // The assignment is matched by its user and role, and Save sends the removal.
            lab.RoleAssignments.Remove(new RoleAssignment(bob, viewer));
            lab.RoleAssignments.Save();
            // The location is read again from the server, so the check sees the saved assignments;
            // root keeps its own grant.
            Assert.False(_admin.Instruments.GetLocation(lab.Id).DoesUserHavePermissions(bob, view));
            Assert.True(root.DoesUserHavePermissions(bob, view));

            // Restoring inheritance makes the location follow root again, and the root's grant
            // applies once more.
            lab.ResetRoleInheritance();
            Assert.False(lab.HasUniqueRoleAssignments);
            Assert.True(lab.DoesUserHavePermissions(bob, view));
        }

        [Fact]
        public void AUserChangesHisOwnPasswordUnderThePolicy()
        {
            // The whole settings object is read and written back with one value changed, so the
            // other policy values are sent unchanged.
            var policy = new UserSecuritySettingsManager(_admin);
            var settings = policy.GetUserSecurityPolicy();
            settings.MinimumPasswordLength = 8;
            policy.SetUserSecurityPolicy(settings);
            CreateUser("bob", "bobs-secret");
            // A five-character password is under the new minimum of 8, so the user is not created.
            Assert.Throws<PasswordIsTooShortException>(() => CreateUser("ann", "short"));

            // Signed in as the test user, who sees the minimum and is allowed to change his
            // password.
            using (var asBob = new Connection(_server.ConnectionString, "bob", "bobs-secret"))
            {
                Assert.Equal(8, asBob.Security.MinimumPasswordLength);
                Assert.True(asBob.Security.IsPasswordChangingAllowedForCurrentUser);
                User me = asBob.Security.GetMappedUserById(asBob.CurrentUser.UserId);
                // A four-character new password is refused, as are a repeat of the old password
                // and a wrong old password.
                Assert.Throws<PasswordIsTooShortException>(() => me.ChangePassword("bobs-secret", "tiny"));
                Assert.Throws<PasswordMustBeNewException>(() => me.ChangePassword("bobs-secret", "bobs-secret"));
                Assert.Throws<UserAuthenticationException>(() => me.ChangePassword("wrong-old-one", "another-one"));
                // From this connection, changing the administrator's password and creating a user
                // are both refused with UserPermissionsException.
                Assert.Throws<UserPermissionsException>(() => asBob.Security.GetMappedUserById(_admin.CurrentUser.UserId).ChangePassword("admin-secret", "another-one"));
                Assert.Throws<UserPermissionsException>(() => new User { Name = "ann" }.Create(asBob, "anns-secret"));
                // After a successful change, the old password no longer signs in and the new one
                // does.
                me.ChangePassword("bobs-secret", "brand-new-one");
            }
            Assert.Throws<UserAuthenticationException>(() => new Connection(_server.ConnectionString, "bob", "bobs-secret"));
            Assert.Equal("bob", new Connection(_server.ConnectionString, "bob", "brand-new-one").CurrentUser.UserName);
        }

        [Fact]
        public void AUserWhoMayNotChangeHisPasswordKeepsThatAndIsRefused()
        {
            // A user created with the flag cleared keeps it when read back.
            new User { Name = "carl", FullName = "carl", CanChangePassword = false }.Create(_admin, "carls-secret");
            User bob = CreateUser("bob", "bobs-secret");
            // Clearing the flag on an existing user through Update takes effect for his next
            // sign-in.
            bob.CanChangePassword = false;
            bob.Update();

            Assert.False(_admin.Security.GetMappedUserByName("carl", null).CanChangePassword);
            using (var asBob = new Connection(_server.ConnectionString, "bob", "bobs-secret"))
            {
                Assert.False(asBob.Security.IsPasswordChangingAllowedForCurrentUser);
                // Even with the correct old password, the change is refused.
                Assert.Throws<UserPermissionsException>(() => asBob.Security.GetMappedUserById(asBob.CurrentUser.UserId).ChangePassword("bobs-secret", "brand-new-one"));
            }
        }

        [Fact]
        public void UsersAndGroupsOfAWindowsDomainAreSearchedMappedSignedInAndUnmapped()
        {
            // Writes a directory store for domain LAB with two users and a group; memberOf makes
            // the second user a member of the group by naming its id.
            StandInData.WriteDirectory(StandInData.Store(ContextType.Domain, "LAB",
                StandInData.User("S-1-5-21-10-20-30-1001", "alice", "a-pw"),
                StandInData.User("S-1-5-21-10-20-30-1002", "reader", "r-pw", memberOf: "S-1-5-21-10-20-30-1003"),
                StandInData.Group("S-1-5-21-10-20-30-1003", "analysts")));
            // Switches the server to the Windows domain provider, which binds with the second
            // user's credentials; the first user named here is the one who can sign in afterwards.
            new ConfigurationManager(_admin).ChangeAuthenticationProvider(new WindowsDomainProviderDescription(
                new WindowsAuthParameters { Domain = "LAB", UserName = "reader", Password = "r-pw" }, "alice", "LAB"), false);
            // After the switch, the built-in administrator can no longer sign in.
            Assert.Throws<UserAuthenticationException>(() => _server.ConnectAsAdmin());

            using (var alice = new Connection(_server.ConnectionString, "alice", "LAB", "a-pw"))
            {
                Assert.True(alice.Security.IsUserMappingEnabled);
                Assert.Equal(new[] { "LAB" }, alice.Security.GetAvailableDomains());
                // The second domain user is refused until he is mapped.
                Assert.Throws<UserAuthenticationException>(() => new Connection(_server.ConnectionString, "reader", "LAB", "r-pw"));
                // Searches by a name fragment within the domain; Single requires exactly one
                // match.
                User reader = alice.Security.SearchExternalUsers("rea", "LAB").Single();
                reader.Map();
                ExternalGroup analysts = alice.Security.SearchExternalGroups("ana", "LAB").Single();
                analysts.Map();
                // Once mapped, he signs in, and his mapped groups hold the directory group he
                // belongs to.
                using (var asReader = new Connection(_server.ConnectionString, "reader", "LAB", "r-pw"))
                    Assert.Equal(new[] { "analysts" }, alice.Security.GetAllMappedGroupsOfUser(asReader.CurrentUser.UserId).Select(g => g.Name));

                // Unmapping both leaves no mapped groups, and the second user is refused again.
                reader.Unmap();
                analysts.Unmap();
                Assert.Empty(alice.Security.GetAllMappedGroups());
                Assert.Throws<UserAuthenticationException>(() => new Connection(_server.ConnectionString, "reader", "LAB", "r-pw"));
            }
        }
    }
}
