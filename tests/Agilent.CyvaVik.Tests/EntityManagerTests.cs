using System;
using System.IO;
using System.Linq;
using Agilent.CyvaVik.ActivityLog.Data;
using Agilent.CyvaVik.ActivityLog.Service;
using Agilent.CyvaVik.Configuration;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices;
using Agilent.CyvaVik.EntityServices.Applications;
using Agilent.CyvaVik.EntityServices.Drivers;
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
        private static EntityService AsCaller(Ticket ticket)
        {
            TrustedConnection.CurrentTicket = ticket;
            return new EntityService();
        }

        private UserTicket CreateUser(string name)
        {
            var admin = new SecurityService(_adminTicket);
            admin.MapUser(admin.CreateUser(new User { Name = name, FullName = name }, name + "-secret").NativeReference);
            return admin.ObtainUserTicket(name, null, name + "-secret");
        }

        [Fact]
        public void InstrumentsKeepTheirDataAndRefuseDuplicatesStaleUpdatesAndUnknownReferences()
        {
            var service = AsCaller(_adminTicket);
            var lab = service.CreateLocation(new Location { Name = "Lab", ParentRef = service.GetRootLocationRef() });
            var app = service.CreateApplication(new Application { Name = "Chrom", UniqueKey = "chrom", Controlling = true });
            var driver = service.CreateInstrumentDriver(new InstrumentDriver { Name = "LC driver", UniqueKey = "lc", Application = app });
            var prototype = new Instrument { Name = "LC 1", ParentRef = lab, Driver = driver, Application = app, LastConfigurationDate = new DateTime(2020, 1, 2) };
            prototype.Attributes.Set("Serial", "S-42");
            var instrument = service.CreateInstrument(prototype);

            var read = service.ReadInstrument(instrument);
            Assert.Equal(new object[] { "LC 1", lab, driver, app, new DateTime(2020, 1, 2), "S-42" },
                new object[] { read.Name, read.ParentRef, read.Driver, read.Application, read.LastConfigurationDate, read.Attributes.Get<string>("Serial") });
            Assert.Equal(new[] { instrument }, service.FindInstrumentsByDriver(driver).Select(i => i.Reference));
            Assert.Equal(driver, service.FindInstrumentDriver("lc", app).Reference);
            Assert.Throws<InstrumentDriverNotFoundException>(() => service.FindInstrumentDriver("lc", null));
            Assert.Contains(new ActivityLogService().Search(new SearchInfo { ObjectId = instrument.Id.ToString() }, new PageInfo { PageNumber = 1, PageSize = 5 }),
                e => e.Subsystem == Subsystem.Instrument && e.Description == "Instrument 'LC 1' was created." && e.UserLogin == "admin (admin)");

            Assert.Throws<InstrumentAlreadyExistsException>(() => service.CreateInstrument(new Instrument { Name = "LC 1", ParentRef = lab }));
            Assert.True(service.IsDuplicateInstrumentName(lab, "LC 1"));

            var second = service.ReadInstrument(instrument);
            read.Description = "first change";
            service.UpdateInstrument(read);
            second.Description = "stale change";
            Assert.Throws<EntityIsOutOfDateException>(() => service.UpdateInstrument(second));
            Assert.Equal("first change", service.ReadInstrument(instrument).Description);

            Assert.Throws<LocationHasChildrenException>(() => service.DeleteLocation(lab));
            service.DeleteInstrument(instrument);
            Assert.Throws<InstrumentNotFoundException>(() => service.ReadInstrument(instrument));
            Assert.Throws<EntityNotFoundException>(() => service.GetEntityInfo(instrument));
        }

        [Fact]
        public void ACallerWithoutRightsIsRefusedAndARoleOnALocationReachesWhatIsUnderIt()
        {
            var bob = CreateUser("bob");
            var admin = AsCaller(_adminTicket);
            var lab = admin.CreateLocation(new Location { Name = "Lab", ParentRef = admin.GetRootLocationRef() });
            var other = admin.CreateLocation(new Location { Name = "Other", ParentRef = admin.GetRootLocationRef() });
            var inner = admin.CreateLocation(new Location { Name = "Inner", ParentRef = lab });

            var asBob = AsCaller(bob);
            Assert.Throws<AuthorizationException>(() => asBob.CreateInstrument(new Instrument { Name = "GC", ParentRef = inner }));
            Assert.Empty(asBob.GetAllAvailableLocations());

            TrustedConnection.CurrentTicket = _adminTicket;
            var security = new EntityAwareSecurityService();
            var bobUser = security.GetMappedUserByRef(bob.User);
            security.BreakPermissionInheritance(lab);
            security.GrantPrincipalAccess(lab, bobUser.PrincipalReference, security.GetRoleEverythingRef());

            asBob = AsCaller(bob);
            var gc = asBob.CreateInstrument(new Instrument { Name = "GC", ParentRef = inner });
            Assert.Equal("GC", asBob.ReadInstrument(gc).Name);
            Assert.Equal(new[] { "Inner", "Lab" }, asBob.GetAllAvailableLocations().Select(l => l.Name).OrderBy(n => n));
            Assert.Throws<AuthorizationException>(() => asBob.MoveInstrument(gc, other));
            Assert.Throws<AuthorizationException>(() => asBob.ReadLocation(other));
        }
    }
}
