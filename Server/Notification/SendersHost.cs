using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Threading;
using Agilent.CyvaVik.Diagnostics;

namespace Agilent.CyvaVik.Notification.Service
{
    /// <summary>
    /// Sends the notification mails in the background, one after another, through the mail server
    /// that the notification settings name. A mail that fails is tried again after
    /// <see cref="SmtpConfiguration.NextRetryTimeoutMsc"/>, or at once when the settings change.
    /// </summary>
    public static class SendersHost
    {
        private static readonly Logger Log = new Logger("Notification");
        private static readonly object Lock = new object();
        private static readonly Queue<MailMessage> Pending = new Queue<MailMessage>();
        private static SmtpConfiguration _configuration;
        private static Thread _sender;

        /// <summary>Reads the mail server settings again before the next mail.</summary>
        public static void RefreshConfiguration()
        {
            lock (Lock)
            {
                _configuration = null;
                Monitor.PulseAll(Lock);
            }
        }

        /// <summary>Queues the mail; it is sent from the address of the settings.</summary>
        public static void Send(MailMessage mail)
        {
            lock (Lock)
            {
                Pending.Enqueue(mail);
                if (_sender == null)
                {
                    _sender = new Thread(Run) { IsBackground = true, Name = "Notification senders" };
                    _sender.Start();
                }
                Monitor.PulseAll(Lock);
            }
        }

        /// <summary>Sends the mail at once through the given mail server; throws when it fails.</summary>
        public static void Deliver(SmtpConfiguration configuration, MailMessage mail)
        {
            mail.From = new MailAddress(configuration.FromAddress);
            using (var client = new SmtpClient(configuration.Host, configuration.Port))
            {
                if (configuration.SendingTimeoutMsc > 0)
                    client.Timeout = configuration.SendingTimeoutMsc;
                if (!string.IsNullOrEmpty(configuration.Username))
                    client.Credentials = new NetworkCredential(configuration.Username, configuration.Password);
                client.Send(mail);
            }
        }

        private static SmtpConfiguration Configuration
        {
            get { return _configuration ?? (_configuration = new NotificationService().GetConfiguration()); }
        }

        private static void Run()
        {
            while (true)
            {
                MailMessage mail;
                SmtpConfiguration configuration;
                lock (Lock)
                {
                    while (Pending.Count == 0)
                        Monitor.Wait(Lock);
                    mail = Pending.Peek();
                    configuration = Configuration;
                }
                try
                {
                    Deliver(configuration, mail);
                }
                catch (SmtpFailedRecipientException e)
                {
                    Log.Error(e);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                    lock (Lock)
                        Monitor.Wait(Lock, configuration.NextRetryTimeoutMsc);
                    continue;
                }
                lock (Lock)
                    Pending.Dequeue();
                mail.Dispose();
            }
        }
    }
}
