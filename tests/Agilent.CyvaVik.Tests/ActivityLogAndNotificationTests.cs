using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Agilent.CyvaVik.ActivityLog.Data;
using Agilent.CyvaVik.ActivityLog.Service;
using Agilent.CyvaVik.Administration.Data;
using Agilent.CyvaVik.Configuration;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.DataObjects.Service;
using Agilent.CyvaVik.Notification;
using Agilent.CyvaVik.Notification.Data;
using Agilent.CyvaVik.Notification.Service;
using Agilent.CyvaVik.Security.Data;
using Xunit;

namespace Agilent.CyvaVik.Tests
{
    [Collection("DataFolder")]
    public class ActivityLogAndNotificationTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "cyvavik-log-" + Guid.NewGuid().ToString("N"));

        public ActivityLogAndNotificationTests()
        {
            DataFolder.Path = _folder;
        }

        public void Dispose()
        {
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        [Fact]
        public void EntriesAreFoundPageByPageAndCountedAndNoneKeptWhileDisabled()
        {
            var service = new ActivityLogService();
            var start = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            for (int i = 0; i < 5; i++)
                service.AddLogEntry(new LogEntry
                {
                    UniversalTime = start.AddMinutes(i), UserLogin = i % 2 == 0 ? "anna" : "bob",
                    Subsystem = Subsystem.Instrument, Description = "Instrument " + i + " locked"
                });
            var byAnna = new SearchInfo
            {
                SinceTimeUtc = start, TillTimeUtc = start.AddDays(1), UserLogin = "ANNA",
                SortColumn = LogColumn.Time, SortOrder = LogSortOrder.Ascending
            };

            Assert.Equal(3, service.EstimateSearchResults(byAnna));
            Assert.Equal(new[] { "Instrument 4 locked" },
                service.Search(byAnna, new PageInfo { PageNumber = 2, PageSize = 2 }).Select(e => e.Description));
            byAnna.SortOrder = LogSortOrder.Descending;
            byAnna.Description = "locked";
            Assert.Equal(new[] { "Instrument 4 locked", "Instrument 2 locked" },
                service.Search(byAnna, new PageInfo { PageNumber = 1, PageSize = 2 }).Select(e => e.Description));

            new ActivityLogSettingsManager().WriteActivityLogSettings(new ActivityLogSettings { IsEnabled = false });
            service.AddLogEntry(new LogEntry { UniversalTime = start, UserLogin = "anna", Description = "x" });

            Assert.False(service.IsActivityLogEnabled());
            Assert.Equal(5, service.EstimateSearchResults(new SearchInfo()));
        }

        [Fact]
        public void ABadMailServerGivesTestNotificationException()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            Assert.Throws<TestNotificationException>(() => new NotificationService().SendTestEmailNotificationWithNewSettings(
                new SmtpConfiguration { Host = "127.0.0.1", Port = port, FromAddress = "lab@example.com", SendingTimeoutMsc = 10000 },
                "Test subject", "Test body", "admin@example.com"));
        }

        [Fact]
        public async Task NotifyMailsThoseRegisteredForTheEventOnAnAncestorOfTheRecord()
        {
            var records = new DataObjectService(UserRef.Empty);
            var types = records.GetAllDataObjectTypes();
            var root = records.SearchDataObjectsByType(types.Single(t => t.AlternateId == "Type_RootLocation").Reference)[0];
            var lab = records.CreateDataObject(new DataObject { TypeRef = types.Single(t => t.AlternateId == "Type_Location").Reference, ParentRef = root, Name = "Lab 1" });
            var instrument = records.CreateDataObject(new DataObject { TypeRef = types.Single(t => t.AlternateId == "Type_Instrument").Reference, ParentRef = lab, Name = "HPLC 1" });
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task<string> received = Task.Run(() => ServeOneMail(listener));
            var service = new NotificationService();
            service.SetSmtpConfiguration(new SmtpConfiguration { Host = "127.0.0.1", Port = ((IPEndPoint)listener.LocalEndpoint).Port, FromAddress = "lab@example.com", NextRetryTimeoutMsc = 1000 });
            SendersHost.RefreshConfiguration();
            service.UpdateRegistrations(lab, new[]
            {
                new NotificationRegistration { EventName = "Door open", Message = "Check the lab.", Targets = new[] { new NotificationTarget { Address = "tech@example.com" } } }
            });

            Assert.Equal("Lab 1", service.ReadAncestorsRegistrations(instrument).Single().Owner.Name);
            service.Notify("Door closed", instrument, "Closed.");
            service.Notify("Door open", instrument, "The door of HPLC 1 is open.");

            Assert.Same(received, await Task.WhenAny(received, Task.Delay(10000)));
            string told = await received;
            listener.Stop();
            Assert.Contains("RCPT TO:<tech@example.com>", told);
            Assert.Contains("Check the lab.", told);
            Assert.Contains("The door of HPLC 1 is open.", told);
            Assert.Equal(new[] { "Door open", "Door closed" }, service.GetAllEventNames());
        }

        /// <summary>The least of SMTP that a client needs to hand over one mail; returns what it was told.</summary>
        internal static string ServeOneMail(TcpListener listener)
        {
            var told = new StringBuilder();
            using (var client = listener.AcceptTcpClient())
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, Encoding.ASCII))
            using (var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
            {
                writer.WriteLine("220 localhost");
                bool inData = false;
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    told.AppendLine(line);
                    if (inData)
                    {
                        if (line == ".")
                        {
                            inData = false;
                            writer.WriteLine("250 OK");
                        }
                    }
                    else if (line.StartsWith("DATA", StringComparison.OrdinalIgnoreCase))
                    {
                        inData = true;
                        writer.WriteLine("354 Go on");
                    }
                    else if (line.StartsWith("QUIT", StringComparison.OrdinalIgnoreCase))
                    {
                        writer.WriteLine("221 Bye");
                        break;
                    }
                    else
                    {
                        writer.WriteLine("250 OK");
                    }
                }
            }
            return told.ToString();
        }
    }
}
