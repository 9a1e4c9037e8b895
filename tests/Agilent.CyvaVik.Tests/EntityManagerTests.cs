/*
 * Checks the entity service's authorization rules. As administrator it builds Lab and Other under
 * the root, Inner under Lab, a controller and an instrument LC in Other. A new user with no rights
 * is refused and sees no locations. Once the administrator stops Lab inheriting permissions and
 * grants the user the everything role there, the user can create and read instruments under Lab
 * but cannot reach Other. Each helper sets the ticket on TrustedConnection and only then creates a
 * service.
 */
using System.IO;
using System.Linq;
using Agilent.CyvaVik.Configuration;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Controllers;
using Agilent.CyvaVik.EntityServices.Instruments;
using Agilent.CyvaVik.EntityServices.Service;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.Security.Service;
using Xunit;

namespace Agilent.CyvaVik.Tests
{
    /// <summary>
    /// The entity service's rules on a fresh data folder whose first start made "admin" the
    /// administrator; each call runs as the user whose ticket is on the thread.
    /// </summary>
    [Collection("DataFolder")]
    public class EntityManagerTests : AdminSessionTest
    {
        /// <summary>
        /// Sets the static ticket and then creates the service, so calls through it run as that
        /// caller until another ticket is set.
        /// </summary>
        private static EntityService AsCaller(Ticket ticket)
        {
            TrustedConnection.CurrentTicket = ticket;
            return new EntityService();
        }

        /// <summary>
        /// Creates, maps and signs in an internal user whose password is the name plus "-secret",
        /// with the administrator's ticket doing the creation and mapping.
        /// </summary>
        private UserTicket CreateUser(string name)
        {
            var admin = new SecurityService(_adminTicket);
            admin.MapUser(admin.CreateUser(new User { Name = name, FullName = name }, name + "-secret").NativeReference);
            return admin.ObtainUserTicket(name, null, name + "-secret");
        }

        [Fact]
        public void ACallerWithoutRightsIsRefusedAndARoleOnALocationReachesWhatIsUnderIt()
        {
            var bob = CreateUser("bob");
            var admin = AsCaller(_adminTicket);
            var lab = admin.CreateLocation(new Location { Name = "Lab", ParentRef = admin.GetRootLocationRef() });
            var other = admin.CreateLocation(new Location { Name = "Other", ParentRef = admin.GetRootLocationRef() });
            var inner = admin.CreateLocation(new Location { Name = "Inner", ParentRef = lab });
            var pc = admin.CreateInstrumentController(new InstrumentController { Name = "PC-1" });
            // LC sits in Other, outside Lab, so Other later serves as a place the user must not
            // reach.
            admin.CreateInstrument(new Instrument { Name = "LC", ParentRef = other, InstrumentController = pc });

            var asBob = AsCaller(bob);
            // Before any grant, creating under Inner fails and no location is visible at all.
            Assert.Throws<AuthorizationException>(() => asBob.CreateInstrument(new Instrument { Name = "GC", ParentRef = inner }));
            Assert.Empty(asBob.GetAllAvailableLocations());

            // Permission changes run as the administrator, so the ticket goes back to admin here.
            TrustedConnection.CurrentTicket = _adminTicket;
            var security = new EntityAwareSecurityService();
            var bobUser = security.GetMappedUserByRef(bob.User);
            // Lab stops inheriting before bob gets the everything role on it; the grant then also
            // covers Inner below it.
            security.BreakPermissionInheritance(lab);
            security.GrantPrincipalAccess(lab, bobUser.PrincipalReference, security.GetRoleEverythingRef());

            asBob = AsCaller(bob);
            var gc = asBob.CreateInstrument(new Instrument { Name = "GC", ParentRef = inner, InstrumentController = pc });
            Assert.Equal("GC", asBob.ReadInstrument(gc).Name);
            // LC also uses the controller but is not listed, because it lies under Other.
            Assert.Equal(new[] { "GC" }, asBob.FindInstrumentInfosByController(pc).Select(i => i.Name));
            Assert.Equal(new[] { "Inner", "Lab" }, asBob.GetAllAvailableLocations().Select(l => l.Name).OrderBy(n => n));
            // The grant on Lab does not reach its sibling Other, for moving into it or reading it.
            Assert.Throws<AuthorizationException>(() => asBob.MoveInstrument(gc, other));
            Assert.Throws<AuthorizationException>(() => asBob.ReadLocation(other));
        }
    }
}
