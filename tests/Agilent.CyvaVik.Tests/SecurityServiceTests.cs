/*
 * Calls the server-side security service with the administrator ticket supplied by the base class.
 * Records in the data-object tree are found or created through a data-object service built with an
 * empty user reference, and permissions are looked up by key. The tests grant roles on those
 * records. They then check inheritance breaks, access through internal groups, and what a restart
 * or a switch to no security does to tickets, permissions and users.
 */
using System;
using System.IO;
using System.Linq;
using Agilent.CyvaVik.Configuration;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.DataObjects.Service;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.Security.Service;
using Xunit;

namespace Agilent.CyvaVik.Tests
{
    /// <summary>
    /// The security service on a fresh data folder whose first start made "admin" the administrator
    /// of the internal provider.
    /// </summary>
    [Collection("DataFolder")]
    public class SecurityServiceTests : AdminSessionTest
    {
        /// <summary>
        /// Service bound to the administrator ticket; calls through it run as the administrator.
        /// </summary>
        private readonly SecurityService _admin;

        public SecurityServiceTests()
        {
            _admin = new SecurityService(_adminTicket);
        }

        /// <summary>
        /// Finds the one record of a type given the type's alternate id; Single throws if the type
        /// or its record is not unique.
        /// </summary>
        private static DataObjectRef FindByType(string typeId)
        {
            var service = new DataObjectService(UserRef.Empty);
            var type = service.GetAllDataObjectTypes().Single(t => t.AlternateId == typeId);
            return service.SearchDataObjectsByType(type.Reference).Single();
        }

        /// <summary>
        /// Creates a named record of the given type under parent and returns its reference.
        /// </summary>
        private static DataObjectRef Create(string typeId, DataObjectRef parent, string name)
        {
            var service = new DataObjectService(UserRef.Empty);
            var type = service.GetAllDataObjectTypes().Single(t => t.AlternateId == typeId);
            return service.CreateDataObject(new DataObject { TypeRef = type.Reference, ParentRef = parent, Name = name });
        }

        private PermissionRef Permission(string key)
        {
            return _admin.GetPermissionByAlternateId(key).Reference;
        }

        /// <summary>
        /// CreateUser only adds the user to the provider; MapUser then maps it, and the re-read
        /// returns the mapped user with its reference.
        /// </summary>
        private User CreateMappedUser(string name, string password)
        {
            var created = _admin.CreateUser(new User { Name = name, FullName = name }, password);
            _admin.MapUser(created.NativeReference);
            return _admin.GetMappedUserByName(name, null);
        }

        [Fact]
        public void FirstStartMakesTheAdministratorOfEverythingAndSurvivesARestart()
        {
            var site = FindByType("Type_System");
            var everything = _admin.GetRoleEverythingRef();

            Assert.True(SecurityService.IsTicketValid(_adminTicket));
            Assert.Equal(UserManagementStyle.CrudSupported, _admin.GetCurrentProviderInfo().UserManagementStyle);
            // The administrator holds both permissions on the system record, and Everything holds
            // as many permissions as exist.
            Assert.True(_admin.DoesUserHavePermissions(site, _adminTicket.User, new[] { Permission("Security_Manage"), Permission("Sign_Data_Files") }));
            Assert.Equal(_admin.GetAllPermissions().Length, _admin.GetPermissionsOfRole(everything).Length);
            // Everything refuses a manual addition.
            Assert.Throws<InvalidSecurityOperationException>(() => _admin.AddPermissionToRole(everything, Permission("Project_View")));

            // A newly created permission joins Everything without being added to it.
            var added = _admin.CreatePermission(new Permission { AlternateId = "Extra_Run", Name = "Run" });
            Assert.Contains(added.Reference, _admin.GetPermissionsOfRole(everything).Select(p => p.Reference));

            // A service on another data folder does not see the new permission, so it is stored in
            // the folder; the path is then restored.
            DataFolder.Path = Path.Combine(_folder, "other");
            Assert.DoesNotContain(new SecurityService(null).GetAllPermissions(), p => p.AlternateId == "Extra_Run");
            DataFolder.Path = _folder;
            // A service started again on the original folder still accepts the old ticket, reads
            // the permission and signs in the administrator.
            var restarted = new SecurityService(null);
            Assert.True(SecurityService.IsTicketValid(_adminTicket));
            Assert.Equal("Run", restarted.GetPermissionByAlternateId("Extra_Run").Name);
            Assert.NotNull(restarted.ObtainUserTicket("admin", null, "admin-secret"));
        }

        [Fact]
        public void SecuritySuperiorBreakersAndParentsPermissionsFollowBrokenAndRestoredInheritance()
        {
            var site = FindByType("Type_System");
            var group = Create("Type_ProjectGroup", FindByType("Type_RootProjectGroup"), "Chemistry");
            var project = Create("Type_Project", group, "Batch 7");
            var everyone = _admin.GetPrincipalEveryone();
            var viewer = _admin.CreateRole(new Role { Name = "Viewer", Type = 3 });
            _admin.AddPermissionToRole(viewer.Reference, Permission("Project_View"));
            // Everyone gets the viewer role on the system record; with inheritance unbroken, the
            // project's security superior is that record.
            _admin.GrantPrincipalAccess(site, everyone, viewer.Reference);
            Assert.Equal(site, _admin.GetSecuritySuperior(project));

            // Breaking inheritance on the group makes it the project's superior, and removing
            // everyone's access leaves the group with no effective permissions for everyone.
            _admin.BreakPermissionInheritance(group);
            _admin.RemovePrincipalAccess(group, everyone, viewer.Reference);
            Assert.Equal(group, _admin.GetSecuritySuperior(project));
            // The group is the only direct breaker below the system record.
            var breaker = _admin.GetEffPermissionsOfDirectSecurityBreakers(everyone, site).Single();
            Assert.Equal(group, breaker.DataObject);
            Assert.Empty(breaker.EffectivePermissions);
            // For the project, the parent result is the group; for the group, the call returns
            // null.
            Assert.Equal(group, _admin.GetEffPermissionsOfParent(everyone, project).DataObject);
            Assert.Null(_admin.GetEffPermissionsOfParent(everyone, group));

            // Restoring inheritance removes the group from the breakers.
            _admin.InheritPermissionsFromParent(group);
            Assert.Empty(_admin.GetEffPermissionsOfDirectSecurityBreakers(everyone, site));
        }

        [Fact]
        public void PermissionsComeThroughInternalGroups()
        {
            var site = FindByType("Type_System");
            var bob = CreateMappedUser("bob", "bobs-secret");
            // CreateInternalGroup returns a reference, so the group is read to get the principal
            // reference that access is granted to.
            var lab = _admin.CreateInternalGroup(new InternalGroup { Name = "Lab" });
            var labGroup = _admin.GetInternalGroupByRef(lab);
            var manage = Permission("Components_Manage");
            var manager = _admin.CreateRole(new Role { Name = "Manager", Type = 1 });
            _admin.AddPermissionToRole(manager.Reference, manage);
            _admin.GrantPrincipalAccess(site, labGroup.PrincipalReference, manager.Reference);

            // Before joining the group, the user has no route to the permission.
            Assert.False(_admin.DoesUserHavePermissions(site, bob.Reference, new[] { manage }));
            _admin.AddUserToInternalGroup(lab, bob.Reference);
            Assert.Contains(labGroup.PrincipalReference, _admin.GetUserPrincipals(bob.Reference));
            Assert.True(_admin.DoesUserHavePermissions(site, bob.Reference, new[] { manage }));
            // Of the user's principals, only the group's holds the permission.
            Assert.Equal(new[] { labGroup.PrincipalReference },
                _admin.FilterPrincipalsByPermissions(site, _admin.GetUserPrincipals(bob.Reference), new[] { manage }));

            // Deleting the role takes away the permission it carried.
            _admin.DeleteRole(manager.Reference);
            Assert.False(_admin.DoesUserHavePermissions(site, bob.Reference, new[] { manage }));
        }

        [Fact]
        public void WithoutSecurityEverybodyActsAsTheDefaultUser()
        {
            CreateMappedUser("bob", "bobs-secret");
            // After switching to the empty configuration, a new service reports no user
            // management, refuses the administrator and no longer accepts the earlier ticket.
            SecurityService.SetupInitialEmptySecurityConfiguration("operator");

            var service = new SecurityService(null);
            Assert.Equal(UserManagementStyle.None, service.GetCurrentProviderInfo().UserManagementStyle);
            Assert.Throws<AuthenticationException>(() => service.ObtainUserTicket("admin", null, "admin-secret"));
            Assert.False(SecurityService.IsTicketValid(_adminTicket));
            // The default ticket belongs to the configured name and holds edit on the root
            // location. That name is the only mapped user listed, so the user mapped earlier is
            // gone.
            var ticket = service.ObtainDefaultUserTicket();
            Assert.Equal("operator", ticket.UserDomainAndName);
            Assert.True(service.DoesUserHavePermissions(FindByType("Type_RootLocation"), ticket.User, new[] { Permission("Instrument_Edit") }));
            Assert.Equal(new[] { "operator" }, service.GetAllMappedUsers(false).Select(u => u.Name));
        }
    }
}
