/*
 * Each test starts the server program in process, opens an administrator Connection and works with
 * the client library's entity classes as a program would. Objects are built in memory, written by
 * Create or Update, and read back by id through the connection's collections, sometimes through a
 * second connection so the values must come from the server. Covered are the site, project groups
 * and projects with their signature settings, locations and instruments with live status,
 * controllers, drivers, applications, print servers and printers, and per-entity attributes,
 * attachments and user settings. Dispose closes the connection before the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.SharedServices.Administration;
using Agilent.CyvaVik.Storage;
using Xunit;
using RunInfo = Agilent.CyvaVik.EntityServices.Instruments.RunInfo;

namespace Agilent.CyvaVik.Tests
{
    /// <summary>The client library's record jobs run as a program would: through Connection, WCF and the server program.</summary>
    [Collection("DataFolder")]
    public class EntityClientTests : IDisposable
    {
        /// <summary>
        /// xUnit creates one instance per test, so each test gets a new server and administrator
        /// connection.
        /// </summary>
        private readonly InProcessServer _server = new InProcessServer();
        private readonly Connection _connection;

        public EntityClientTests()
        {
            _connection = _server.ConnectAsAdmin();
        }

        public void Dispose()
        {
            _connection.Close();
            _server.Dispose();
        }

        [Fact]
        public void SiteIsReadAndUpdated()
        {
            Site site = _connection.Root;
            site.Name = "Lab site";
            site.Description = "north wing";
            site.Update();

            // A second connection reads the site, so the values come from the server and not from
            // the changed object.
            using (var other = _server.ConnectAsAdmin())
            {
                Site read = other.ReadRoot();
                Assert.Equal(new[] { "Lab site", "north wing" }, new[] { read.Name, read.Description });
            }
        }

        /// <summary>
        /// Local builds a path of the LocalFile storage type, the one these tests use.
        /// </summary>
        private static UnifiedPath Local(string path) => new UnifiedPath(new StorageType("LocalFile"), path);

        private Application CreateApplication(string key, bool projects = true)
        {
            // Controlling is set on each application made here; projects lets one test make an
            // application without project support.
            var app = new Application(key) { Name = key, AreProjectsSupported = projects, Controlling = true };
            app.Create(_connection);
            return app;
        }

        [Fact]
        public void ProjectGroupsAndProjectsAreCreatedRenamedMovedAndDeleted()
        {
            // The storage root is set first, and the project paths below lie under it.
            new ConfigurationManager(_connection).ChangeStorage(new StorageParams { StorageTypeId = "LocalFile", StoragePath = @"C:\lab" });
            Application app = CreateApplication("Chromatography");
            RootProjectGroup root = _connection.Projects.Root;
            var chem = new ProjectGroup { Name = "Chem" };
            chem.Create(_connection, root);
            var bio = new ProjectGroup { Name = "Bio" };
            bio.Create(_connection, root);
            Assert.True(root.IsDuplicateProjectGroupName("Chem"));
            // A second group named Chem under the same parent is refused, and so is a group with
            // no name.
            Assert.Throws<ProjectGroupAlreadyExistsException>(() => new ProjectGroup { Name = "Chem" }.Create(_connection, root));
            Assert.Throws<ProjectGroupNullNotAllowedException>(() => new ProjectGroup().Create(_connection, root));

            var path = Local(@"C:\lab\p1");
            var project = new Project { Name = "P1", RootPath = path };
            project.Applications.Add(app);
            project.Create(_connection, chem);
            Assert.Equal("P1", chem.GetProjectsInfo().Single().Name);
            // An unused path under the storage is available, but a path inside P1's folder throws
            // rather than returning false.
            Assert.True(_connection.Projects.CheckPathAvailability(Local(@"C:\lab\p2")));
            // The name P1 is refused even with a free path, and P1's path is refused for a project
            // with another name.
            Assert.Throws<ProjectAlreadyExistsException>(() => new Project { Name = "P1", RootPath = Local(@"C:\lab\p2") }.Create(_connection, chem));
            Assert.Throws<InvalidProjectPathException>(() => _connection.Projects.CheckPathAvailability(Local(@"C:\lab\p1\sub")));
            Assert.Throws<InvalidProjectPathException>(() => new Project { Name = "P2", RootPath = path }.Create(_connection, chem));
            Assert.True(chem.IsDuplicateProjectName("P1"));

            project.Name = "P1 renamed";
            project.Update();
            // Chem moves under Bio and the project moves up to the root, so the root's only group
            // is now Bio.
            chem.AssignTo(bio);
            project.AssignTo(root);
            Project read = _connection.Projects.GetProject(project.Id);
            Assert.Equal("P1 renamed", read.Name);
            Assert.Equal(root.Id, read.Parent.Id);
            Assert.True(read.Applications.Contains("Chromatography"));
            Assert.Equal(bio.Id, _connection.Projects.GetProjectGroup(chem.Id).Parent.Id);
            Assert.Equal(new[] { "Bio" }, root.GetProjectGroups().Select(g => g.Name));
            // GetCollection with the root's id returns the root as its own type, RootProjectGroup.
            Assert.Equal(root.Name, Assert.IsType<RootProjectGroup>(_connection.Projects.GetCollection(root.Id)).Name);
            // Bio now holds Chem, so moving Bio under Chem would make a cycle and is refused. Bio
            // also cannot be deleted while it has a child.
            Assert.Throws<InvalidProjectGroupMovementException>(() => bio.AssignTo(chem));
            Assert.Throws<ProjectGroupHasChildrenException>(() => bio.Delete());

            // Chem no longer holds the project, which was moved to the root, so both deletes go
            // through.
            read.Delete();
            chem.Delete();
            Assert.Throws<ProjectNotFoundException>(() => _connection.Projects.GetProject(project.Id));
            Assert.Equal(new[] { "Bio" }, _connection.Projects.GetAllProjectGroupsInfo().Select(g => g.Name));
        }

        [Fact]
        public void ProjectSignatureSettingsAreWrittenAndReadBack()
        {
            new ConfigurationManager(_connection).ChangeStorage(new StorageParams { StorageTypeId = "LocalFile", StoragePath = @"C:\lab" });
            CreateApplication("Chromatography");
            var project = new Project { Name = "Signed", RootPath = Local(@"C:\lab\signed") };
            project.Create(_connection, _connection.Projects.Root);
            // MaxLevel is 2 with two levels, and Levels[1] is level 2, assigned to the
            // administrator. A single Update writes the reasons, levels and assignment together.
            SignatureAssignment signatures = project.SignatureAssignment;
            signatures.MaxLevel = 2;
            signatures.SignatureReasons = new List<string> { "Reviewed", "Approved" };
            signatures.Levels = new List<SignatureLevel> { new SignatureLevel { Level = 1, Description = "Review" }, new SignatureLevel { Level = 2, Description = "Approve" } };
            var admin = _connection.Security.GetMappedUserById(_connection.CurrentUser.UserId);
            signatures.AssignLevel(admin, signatures.Levels[1]);
            signatures.Update();

            SignatureAssignment read = _connection.Projects.GetProject(project.Id).SignatureAssignment;
            Assert.Equal(2, read.MaxLevel);
            Assert.Equal(new[] { "Reviewed", "Approved" }, read.SignatureReasons);
            Assert.Equal(new[] { "Review", "Approve" }, read.Levels.Select(l => l.Description));
            // AssignedLevels is keyed by principal, so the administrator's entry is found by
            // PrincipalId. The same level comes back as the current user's level.
            Assert.Equal(2, read.AssignedLevels.Single(a => a.Key.PrincipalId == admin.PrincipalId).Value.Level);
            Assert.Equal(2, read.GetCurrentUserSignatureLevel().Level);
        }

        [Fact]
        public void LocationsAndInstrumentsAreCreatedMovedLockedConfiguredFoundAndDeleted()
        {
            Application app = CreateApplication("Chromatography");
            var driver = new InstrumentDriver(app, "pump", "Pump driver");
            driver.Create(_connection);
            RootLocation root = _connection.Instruments.Root;
            var room1 = new Location { Name = "Room 1" };
            room1.Create(_connection, root);
            var room2 = new Location { Name = "Room 2" };
            room2.Create(_connection, root);
            // A second Room 1 under the same root is refused.
            Assert.Throws<LocationAlreadyExistsException>(() => new Location { Name = "Room 1" }.Create(_connection, root));

            var hplc = new Instrument { Name = "HPLC 1", Application = app, Driver = driver, OwnerContactInformation = "ext. 12" };
            hplc.Create(_connection, room1);
            Assert.True(room1.IsDuplicateInstrumentName("HPLC 1"));
            // An instrument name already used in room1 is refused.
            Assert.Throws<InstrumentAlreadyExistsException>(() => new Instrument { Name = "HPLC 1" }.Create(_connection, room1));
            // stale is read before room1 is changed and moved. Afterwards it reports OutOfDate,
            // and its Update throws instead of overwriting the newer record.
            Location stale = _connection.Instruments.GetLocation(room1.Id);
            room1.Description = "ground floor";
            room1.Update();
            hplc.AssignTo(room2);
            room1.AssignTo(room2);
            Assert.Equal(EntityPersistentState.OutOfDate, stale.GetPersistentState());
            Assert.Throws<EntityIsOutOfDateException>(() => stale.Update());
            // room1 now lies under room2, so the reverse move is refused, and room2 cannot be
            // deleted while it holds room1 and the instrument.
            Assert.Throws<InvalidLocationMovementException>(() => room2.AssignTo(room1));
            Assert.Throws<LocationHasChildrenException>(() => room2.Delete());
            // Lock and ConfirmConfigure are read back as IsLocked, Configured and
            // LastConfiguredBy, which is the signed-in admin.
            hplc.Lock();
            hplc.ConfirmConfigure();

            Instrument read = _connection.Instruments.GetInstrument(hplc.Id);
            Assert.Equal(new object[] { room2.Id, true, true, "admin", "ext. 12", "pump", "Chromatography" },
                new object[] { read.Parent.Id, read.IsLocked, read.Configured, read.LastConfiguredBy.Name, read.OwnerContactInformation, read.Driver.UniqueKey, read.Application.UniqueKey });
            // Unlock through the copy read by id takes effect on the server, as the next read
            // shows.
            read.Unlock();
            Assert.False(_connection.Instruments.GetInstrument(hplc.Id).IsLocked);
            Assert.Equal(room2.Id, _connection.Instruments.GetLocation(room1.Id).Parent.Id);
            // FindByDriver and FindByApplication each find the one instrument.
            Assert.Equal(new[] { hplc.Id }, _connection.Instruments.FindByDriver(driver).Select(i => i.Id));
            Assert.Equal(new[] { hplc.Id }, _connection.Instruments.FindByApplication(app).Select(i => i.Id));
            Assert.Equal(new[] { "HPLC 1" }, room2.GetInstrumentsInfo().Select(i => i.Name));
            Assert.Equal(root.Name, Assert.IsType<RootLocation>(_connection.Instruments.GetCollection(root.Id)).Name);

            hplc.Delete();
            room1.Delete();
            Assert.Throws<InstrumentNotFoundException>(() => _connection.Instruments.GetInstrument(hplc.Id));
            Assert.Equal(new[] { "Room 2" }, _connection.Instruments.GetAllLocationsInfo().Select(l => l.Name));
        }

        [Fact]
        public void LiveInstrumentStatusIsWrittenAndRead()
        {
            // An instrument with no application or driver is enough to hold a status.
            var hplc = new Instrument { Name = "HPLC 1" };
            hplc.Create(_connection, _connection.Instruments.Root);
            InstrumentStatus status = hplc.Status;
            status.State = InstrumentState.Running;
            status.CurrentRun = new RunInfo { Title = "Run 7", UserName = "admin" };
            status.RunQueue = new List<RunInfo> { new RunInfo { Title = "Run 8" } };
            // This status update is read back at once, and the state, current run and queue all
            // come back.
            status.Update(TimeSpan.FromMinutes(5), false);

            InstrumentStatus read = _connection.Instruments.GetInstrument(hplc.Id).Status;
            Assert.Equal(new object[] { InstrumentState.Running, "Run 7", "Run 8" }, new object[] { read.State, read.CurrentRun.Title, read.RunQueue.Single().Title });
            // The short status takes a list of ids and carries the state plus the current run's
            // title and user.
            ShortInstrumentStatus brief = _connection.Instruments.GetShortInstrumentStatus(new[] { hplc.Id }).Single();
            Assert.Equal(new object[] { hplc.Id, InstrumentState.Running, "Run 7", "admin" }, new object[] { brief.InstrumentId, brief.State, brief.Title, brief.UserName });

            var done = new System.Threading.ManualResetEvent(false);
            status.State = InstrumentState.Idle;
            status.UpdateComplete += (instrument, number) => done.Set();
            // For the one-argument Update, the test waits up to 30 seconds for UpdateComplete
            // before refreshing read.
            status.Update(TimeSpan.FromMinutes(5));
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)));
            read.Refresh();
            Assert.Equal(InstrumentState.Idle, read.State);
        }

        [Fact]
        public void ControllersKeepTheirInstrumentsBootPRecordsAndGiveATechnicalTicket()
        {
            Application app = CreateApplication("Chromatography");
            var driver = new InstrumentDriver(app, "pump", "Pump driver");
            driver.Create(_connection);
            // The controller carries a network location built from a host name and an address,
            // plus the installed application. The instrument is tied to the controller through
            // Controller.
            var controller = new InstrumentController { Name = "PC-1", NetworkLocation = new NetworkLocation("pc1", IPAddress.Parse("10.0.0.5")), Location = "Bench 3", CanBeControlledRemotely = true };
            controller.InstalledApplications.Add(app);
            controller.Create(_connection);
            var hplc = new Instrument { Name = "HPLC 1", Controller = controller };
            hplc.Create(_connection, _connection.Instruments.Root);
            controller.BootPRecords.Add(new BootPConfiguration { MacAddress = "00-11-22-33-44-55", IpAddress = IPAddress.Parse("10.0.0.9"),
                Subnetmask = IPAddress.Parse("255.255.255.0"), Gateway = IPAddress.Parse("10.0.0.1"), Description = "pump" });
            // BootP records are written by their own Save; the comment is written by the
            // controller's Update.
            controller.BootPRecords.Save();
            controller.Comment = "calibrated";
            controller.Update();

            InstrumentController read = _connection.Controllers.GetAllControllers().Single();
            // NetworkLocation.ToString gives the address, not the host name.
            Assert.Equal(new object[] { "PC-1", "10.0.0.5", "Bench 3", "calibrated", true }, new object[] { read.Name, read.NetworkLocation.ToString(), read.Location, read.Comment, read.CanBeControlledRemotely });
            Assert.Equal(new[] { "HPLC 1" }, read.AttachedInstruments.Select(i => i.Name));
            Assert.Equal(new[] { "HPLC 1" }, read.AllAttachedInstrumentInfos.Select(i => i.Name));
            Assert.Equal("Chromatography", read.InstalledApplications.Single().UniqueKey);
            // Only the application was installed, yet the driver made for it is listed among
            // InstalledDrivers.
            Assert.Equal(new[] { "pump" }, read.InstalledDrivers.Select(d => d.UniqueKey));
            Assert.Equal("10.0.0.9", read.BootPRecords.Single().IpAddress.ToString());
            Assert.Equal(controller.Id, _connection.Instruments.GetInstrument(hplc.Id).Controller.Id);

            // The controller's technical ticket opens a technical session, not a user session,
            // that names the controller's id and name.
            using (var technical = new Connection(_server.ConnectionString, read.GetTechnicalTicket()))
            {
                Assert.Equal(new object[] { true, controller.Id, "PC-1" }, new object[] { technical.IsTechnicalSession, technical.CurrentTechnicalSession.ObjectId, technical.CurrentTechnicalSession.ObjectName });
            }

            // A controller with an attached instrument cannot be deleted; once the instrument is
            // gone, the delete succeeds.
            Assert.Throws<InstrumentControllerCannotBeDeleted>(() => controller.Delete());
            hplc.Delete();
            controller.Delete();
            Assert.Throws<InstrumentControllerNotFoundException>(() => _connection.Controllers.Get(controller.Id));
        }

        [Fact]
        public void DriversKeepTheirIconsAndApplicationsTheirSettings()
        {
            // While the only application lacks project support, projects are disabled and making
            // one throws OptionalProjectsException.
            Application app = CreateApplication("Chromatography", projects: false);
            Assert.False(_connection.Projects.AreProjectsEnabled);
            Assert.Throws<OptionalProjectsException>(() => new Project { Name = "P1" }.Create(_connection, _connection.Projects.Root));
            Assert.Throws<ApplicationAlreadyExistsException>(() => CreateApplication("Chromatography"));
            var driver = new InstrumentDriver(app, "pump", "Pump driver");
            driver.Create(_connection);
            // The icons and the description are written by one Update.
            driver.SmallIcon = new byte[] { 1, 2, 3 };
            driver.LargeIcon = new byte[] { 4, 5 };
            driver.Description = "quaternary";
            driver.Update();
            // A driver can also be made without an application; it is found below by its key
            // alone.
            new InstrumentDriver("detector", "Detector driver").Create(_connection);

            InstrumentDriver read = _connection.Drivers[app, "pump"];
            Assert.Equal(new object[] { "Pump driver", "quaternary", "Chromatography" }, new object[] { read.Name, read.Description, read.Application.UniqueKey });
            Assert.Equal(new byte[] { 1, 2, 3 }, read.SmallIcon);
            Assert.Equal(new byte[] { 4, 5 }, _connection.Drivers[driver.Id].LargeIcon);
            // Setting SmallIcon to null on the read copy, with no Update, is seen by the next
            // read.
            read.SmallIcon = null;
            Assert.Null(_connection.Drivers[driver.Id].SmallIcon);
            Assert.Equal("detector", _connection.Drivers["detector"].UniqueKey);
            // GetAllDrivers counts two drivers: pump and detector.
            Assert.Equal(2, _connection.Drivers.GetAllDrivers().Count());
            driver.Delete();
            Assert.Throws<InstrumentDriverNotFoundException>(() => _connection.Drivers[driver.Id]);

            // Once the application supports projects, a second connection sees projects enabled
            // and deletes the application. The first connection's copy then fails to update with
            // ApplicationNotFoundException.
            app.AreProjectsSupported = true;
            app.Update();
            using (var other = _server.ConnectAsAdmin())
            {
                Assert.True(other.Projects.AreProjectsEnabled);
                Assert.True(other.Instruments.IsInstrumentControlEnabled);
                other.Applications["Chromatography"].Delete();
                Assert.Null(other.Applications.Find("Chromatography"));
            }
            Assert.Throws<ApplicationNotFoundException>(() => _connection.Applications["Chromatography"].Update());
        }

        [Fact]
        public void AnApplicationsKeyAndADriversKeyForItsApplicationAreUnique()
        {
            Application app = CreateApplication("Chromatography");
            new InstrumentDriver(app, "pump", "Pump driver").Create(_connection);

            // Keys are unique even under a new name: an application's key, and a driver's key
            // within its application.
            Assert.Throws<ApplicationAlreadyExistsException>(() => new Application("Chromatography") { Name = "Other" }.Create(_connection));
            Assert.Throws<InstrumentDriverAlreadyExistsException>(() => new InstrumentDriver(app, "pump", "Other pump").Create(_connection));
        }

        [Fact]
        public void PrintServersAndPrintersAreKeptAndAssignedToLocations()
        {
            var server = new PrintServer { Name = "Print host", Location = "print-host.lab" };
            server.Create(_connection);
            var printer = new Printer { Name = "Laser 1", Location = "Room 1", PrintJobsFolder = "jobs" };
            printer.Create(_connection, server);
            Assert.Throws<PrinterAlreadyExistsException>(() => new Printer { Name = "Laser 1" }.Create(_connection, server));
            // Clearing PrintJobsFolder is written back as null.
            printer.PrintJobsFolder = null;
            printer.Update();
            server.Location = "print-host2.lab";
            server.Update();
            RootLocation root = _connection.Instruments.Root;
            // The printer is set on the root location, and the instrument made in a room under the
            // root reports it as its printer.
            root.Printer = printer;
            root.Update();
            var room = new Location { Name = "Room 1" };
            room.Create(_connection, root);
            var hplc = new Instrument { Name = "HPLC 1" };
            hplc.Create(_connection, room);

            PrintServer readServer = _connection.PrintServers.GetAllPrintServers().Single();
            Assert.Equal("print-host2.lab", readServer.Location);
            Printer readPrinter = readServer.GetPrinters().Single();
            Assert.Equal(new[] { "Laser 1", "Room 1", null }, new[] { readPrinter.Name, readPrinter.Location, readPrinter.PrintJobsFolder });
            Assert.Equal(printer.Id, _connection.Instruments.GetInstrument(hplc.Id).Printer.Id);
            Assert.Equal(printer.Id, _connection.Printers.GetAllPrinters().Single().Id);

            // The printer is taken off the root before the printer, and then its server, are
            // deleted.
            root.Printer = null;
            root.Update();
            printer.Delete();
            server.Delete();
            Assert.Throws<PrinterNotFoundException>(() => _connection.Printers[printer.Id]);
            Assert.Throws<PrintServerNotFoundException>(() => _connection.PrintServers[server.Id]);
        }

        [Fact]
        public void AnEntityKeepsItsAttributesAttachmentsAndPerUserSettings()
        {
            var room = new Location { Name = "Room 1" };
            room.Create(_connection, _connection.Instruments.Root);
            // Attributes are written by Update, while attachments and user settings are stored by
            // Set alone, as the read below shows.
            room.Attributes.Set("Floor", 3);
            room.Update();
            room.Attachments.Set("manual", "read me");
            room.Attachments.Set("photo", new byte[] { 7, 8 });
            room.UserSettings.Set("layout", "grid");

            Location read = _connection.Instruments.GetLocation(room.Id);
            Assert.Equal(3, read.Attributes.Get<int>("Floor"));
            Assert.Equal(new[] { "manual", "photo" }, read.Attachments.Keys.OrderBy(k => k));
            // An attachment keeps its type: the string comes back as a string and the bytes as a
            // byte array.
            Assert.Equal("read me", read.Attachments.Get<string>("manual"));
            Assert.Equal(new byte[] { 7, 8 }, read.Attachments.Get<byte[]>("photo"));
            Assert.Equal("grid", read.UserSettings.Get<string>("layout"));
            Assert.True(read.UserSettings.Contains("layout"));

            // Removing an attachment and clearing the settings through read is seen through room,
            // the other copy.
            read.Attachments.Remove("manual");
            read.UserSettings.Clear();
            Assert.False(room.Attachments.Contains("manual"));
            Assert.Throws<AttachmentNotFoundException>(() => room.Attachments.Get<string>("manual"));
            Assert.Throws<UserSettingNotFoundException>(() => room.UserSettings.Get<string>("layout"));
            Assert.Equal(0, room.UserSettings.Count);
        }

        /// <remarks>ECM storage goes only with the ECM provider, whose API runs in a 32-bit process alone; local file paths are Windows paths, so the local storage is only opened here.</remarks>
        [Fact]
        public void StorageIsOpenedFromTheServersStorageSettings()
        {
            // The storage is switched to LocalFile first. A new connection then opens it from the
            // server's settings, both by password and by ticket container.
            new ConfigurationManager(_connection).ChangeStorage(new StorageParams { StorageTypeId = "LocalFile", StoragePath = @"C:\lab" });

            using (var connection = _server.ConnectAsAdmin())
            {
                Storage.Storage storage = connection.Storage;
                Assert.Equal(new[] { "LocalFile", @"C:\lab" }, new[] { storage.Params.StorageTypeId, storage.RootPath.AbsolutePath });
                Assert.IsType<Storage.LocalFs.LocalFsRepository>(storage.Repository);

                using (var byTicket = new Connection(_server.ConnectionString, connection.GetTicketContainer(true).ToString()))
                {
                    Assert.Equal(InProcessServer.AdminName, byTicket.CurrentUser.UserName);
                    Assert.IsType<Storage.LocalFs.LocalFsRepository>(byTicket.Storage.Repository);
                }
            }
        }
    }
}
