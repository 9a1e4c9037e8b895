/*
 * Checks activity log search, notification mails and server settings from a client connection to a
 * server started in the same process. Settings without a client class go through the
 * Administration helper. The helper rebuilds the connection's ticket and opens a channel proxy to
 * the administration endpoint under the connection's address. Mail tests listen on a loopback
 * port, and a helper from another test class serves one mail per task, so the text the server sent
 * can be inspected.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Agilent.CyvaVik.Administration;
using Agilent.CyvaVik.Administration.Data;
using Agilent.CyvaVik.Communication;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.SharedServices.Notification;
using Xunit;
using User = Agilent.CyvaVik.SharedServices.Security.User;

namespace Agilent.CyvaVik.Tests
{
    /// <summary>
    /// The activity log (Reporting), notifications and the server's settings reached from a connection,
    /// through WCF and the server program; the settings that no class of the client library writes go
    /// through the administration service's channel with the connection's ticket.
    /// </summary>
    [Collection("DataFolder")]
    public class ServerJobsClientTests : IDisposable
    {
        private readonly InProcessServer _server = new InProcessServer();
        private readonly Connection _admin;

        public ServerJobsClientTests()
        {
            _admin = _server.ConnectAsAdmin();
        }

        public void Dispose()
        {
            _admin.Close();
            _server.Dispose();
        }

        /// <summary>
        /// The ticket is deserialised from the connection, so the server checks that connection's
        /// user. The proxy is disposed after each call, so every call opens a fresh channel.
        /// </summary>
        private T Administration<T>(Connection connection, Func<IAdministrationService, T> call)
        {
            var ticket = Ticket.DeserializeTicket(connection.CurrentUser.BareOlssTicketValue);
            using (var proxy = new ChannelProxy<IAdministrationService>(new Uri(connection.ResolvedConnectionUri, "Administration"), true, ticket))
                return call(proxy.GetTransparentProxy());
        }

        private void Administration(Connection connection, Action<IAdministrationService> call)
        {
            // Adapts a void call to the generic overload by returning 0, which is ignored.
            Administration(connection, s => { call(s); return 0; });
        }

        /// <summary>
        /// Creates a location under the instruments root, which adds a creation entry to the
        /// activity log.
        /// </summary>
        private Location CreateLab()
        {
            var lab = new Location { Name = "Lab 1" };
            lab.Create(_admin, _admin.Instruments.Root);
            return lab;
        }

        [Fact]
        public void EntriesOfTheJobsAreSearchedPageByPageAndCounted()
        {
            new User { Name = "bob", FullName = "Bob" }.Create(_admin, "bobs-secret");
            Location lab = CreateLab();
            lab.LogMessage("Door checked");
            var log = _admin.Reporting.ActivityLog;
            // The user filter is in upper case yet matches entries whose user reads in lower case,
            // so this filter ignores case.
            var byAdmin = new ActivityLogSearchInfo { User = "ADMIN (admin)", SortColumn = ActivityLogColumn.Time, SortOrder = SortOrder.Ascending };

            Assert.True(log.GetIsActivityLogEnabled());
            // Three administrator entries: the user creation, the location creation and the logged
            // message. In ascending time order, arguments 2 and 1 pick the second entry, the
            // location creation; in descending order, arguments 1 and 1 pick the newest, the
            // message.
            Assert.Equal(3, log.GetTotalEntriesCount(byAdmin));
            Assert.Equal(new[] { "Location 'Lab 1' was created." }, log.Search(byAdmin, 2, 1).Select(e => e.Description));
            byAdmin.SortOrder = SortOrder.Descending;
            Assert.Equal(new[] { "Door checked" }, log.Search(byAdmin, 1, 1).Select(e => e.Description));
            // Filters by the location's id, subsystem and a lower-case part of the description,
            // which still finds the logged message.
            var aboutLab = new ActivityLogSearchInfo { ObjectId = lab.Id.ToString(), Subsystem = ActivityLogSubsystem.InstrumentManagement, Description = "door" };
            ActivityLogEntry entry = log.Search(aboutLab, 1, 10).Single();
            Assert.Equal(new[] { "Door checked", "admin (admin)" }, new[] { entry.Description, entry.User });
            // Only the user creation is logged in the User subsystem.
            Assert.Equal(1, log.GetTotalEntriesCount(new ActivityLogSearchInfo { Subsystem = ActivityLogSubsystem.User }));
        }

        [Fact]
        public async Task RegistrationsOnALocationAreKeptAndNotifyFromARecordBelowItAndTheTestMailReachTheMailServerOfTheSettings()
        {
            // Port 0 lets the system pick a free port, which the settings then give the server as
            // its mail host.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var settings = new NotificationsSettings { SmtpServerHost = "127.0.0.1", SmtpServerPort = ((IPEndPoint)listener.LocalEndpoint).Port, FromAddress = "lab@example.com" };
            Administration(_admin, s => s.WriteNotificationsSettings(settings));
            Assert.Equal(settings.SmtpServerPort, Administration(_admin, s => s.ReadNotificationsSettings()).SmtpServerPort);
            // The serve task starts before the send, so the listener is answering when the server
            // connects.
            Task<string> testMail = Task.Run(() => ActivityLogAndNotificationTests.ServeOneMail(listener));
            Administration(_admin, s => s.SendTestEmailNotification("Test subject", "Test body", "admin@example.com"));
            // Waits at most 10 seconds; if the delay wins, Same fails instead of the test hanging.
            Assert.Same(testMail, await Task.WhenAny(testMail, Task.Delay(10000)));
            string toldTest = await testMail;
            Assert.Contains("RCPT TO:<admin@example.com>", toldTest);
            Assert.Contains("Test subject", toldTest);
            Assert.Contains("Test body", toldTest);

            Location lab = CreateLab();
            // Registers an email target for an event on the location; Update stores it, and the
            // location is read again to check it.
            lab.Notifications.Add(new NotificationRegistration("Door open", new NotificationTarget[] { new EmailTarget("tech@example.com") }, "Check the lab."));
            lab.Notifications.Update();
            EntityNotifications read = _admin.Instruments.GetLocation(lab.Id).Notifications;
            Assert.Equal(new[] { "Door open" }, read.Registrations.Select(r => r.EventName));
            Assert.Equal("tech@example.com", read[0].Targets.Single().Address);
            Assert.Contains(read.SupportedEvents, e => e.Name == "Door open");

            var hplc = new Instrument { Name = "HPLC 1" };
            hplc.Create(_admin, lab);
            Task<string> mail = Task.Run(() => ActivityLogAndNotificationTests.ServeOneMail(listener));
            // An event raised by an instrument under the location reaches the location's
            // registration. The mail therefore holds both the registration's text and the event's
            // message.
            hplc.Notify("Door open", "The door of HPLC 1 is open.");
            Assert.Same(mail, await Task.WhenAny(mail, Task.Delay(10000)));
            // Stopped once the second mail has been served.
            listener.Stop();
            string told = await mail;
            Assert.Contains("RCPT TO:<tech@example.com>", told);
            Assert.Contains("Check the lab.", told);
            Assert.Contains("The door of HPLC 1 is open.", told);
        }

        [Fact]
        public void LicenceServerAndActivityLogSettingsAreSetByAnAdministratorOnly()
        {
            new User { Name = "bob", FullName = "Bob" }.Create(_admin, "bobs-secret");
            var bob = new Connection(_server.ConnectionString, "bob", "bobs-secret");
            // The plain user's attempt is refused with AuthorizationException through the proxy.
            Assert.Throws<Agilent.CyvaVik.Security.AuthorizationException>(() => Administration(bob, s => s.SetLicenseServer("27000@licences")));

            Administration(_admin, s => s.SetLicenseServer("27000@licences"));
            // The value is visible through the plain user's connection and is logged as the
            // administrator's change.
            Assert.Equal("27000@licences", bob.LicenseServer);
            Assert.Equal("27000@licences", Administration(_admin, s => s.GetLicenseServer()));
            ActivityLogEntry changed = _admin.Reporting.ActivityLog.Search(new ActivityLogSearchInfo { Description = "licence server" }, 1, 5).Single();
            Assert.Equal(new[] { "admin (admin)", "The licence server was changed to '27000@licences'." }, new[] { changed.User, changed.Description });

            // Once the log is disabled, the plain user reads it as disabled, and creating a
            // location leaves the entry count unchanged.
            Administration(_admin, s => s.WriteActivityLogSettings(new ActivityLogSettings { IsEnabled = false }));
            Assert.False(Administration(bob, s => s.ReadActivityLogSettings()).IsEnabled);
            Assert.False(bob.Reporting.ActivityLog.GetIsActivityLogEnabled());
            int before = _admin.Reporting.ActivityLog.GetTotalEntriesCount(new ActivityLogSearchInfo());
            CreateLab();
            Assert.Equal(before, _admin.Reporting.ActivityLog.GetTotalEntriesCount(new ActivityLogSearchInfo()));
            bob.Close();
        }
    }
}
