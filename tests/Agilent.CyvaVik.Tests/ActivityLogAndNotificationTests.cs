/*
 * Each test instance points the static DataFolder.Path at its own new temporary folder and deletes
 * that folder when disposed. One test checks that a test mail sent to a loopback port with no
 * listener fails as TestNotificationException. ServeOneMail answers a single SMTP client and
 * returns every line that client sent.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Agilent.CyvaVik.Configuration;
using Agilent.CyvaVik.Notification;
using Agilent.CyvaVik.Notification.Data;
using Agilent.CyvaVik.Notification.Service;
using Xunit;

namespace Agilent.CyvaVik.Tests
{
    [Collection("DataFolder")]
    public class ActivityLogAndNotificationTests : IDisposable
    {
        /// <summary>
        /// The "N" format writes the GUID as 32 hex digits without hyphens, and xUnit creates one
        /// instance per test, so each test gets a folder of its own.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "cyvavik-log-" + Guid.NewGuid().ToString("N"));

        public ActivityLogAndNotificationTests()
        {
            DataFolder.Path = _folder;
        }

        public void Dispose()
        {
            // The folder exists only if the code under test wrote into it, so the check comes
            // before the recursive delete.
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        [Fact]
        public void ABadMailServerGivesTestNotificationException()
        {
            // Binding to port 0 lets the system pick a free port. Stopping the listener straight
            // away leaves nothing on that port, so the mail client's connection is refused rather
            // than answered.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            Assert.Throws<TestNotificationException>(() => new NotificationService().SendTestEmailNotificationWithNewSettings(
                new SmtpConfiguration { Host = "127.0.0.1", Port = port, FromAddress = "lab@example.com", SendingTimeoutMsc = 10000 },
                "Test subject", "Test body", "admin@example.com"));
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
                // The client waits for this greeting before it sends anything. AutoFlush pushes
                // each reply out at once; without it client and server would both sit waiting on a
                // read.
                writer.WriteLine("220 localhost");
                bool inData = false;
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    told.AppendLine(line);
                    // Between DATA and a line holding only "." every line is message body and gets
                    // no reply. The lone dot ends the body and is answered with 250.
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
