/*
 * Translates between the administration NotificationsSettings data and the notification service's
 * SmtpConfiguration, creating a new NotificationService for each call. Writes keep the stored
 * password when the new one is blank, apply fixed timeouts, refresh the senders' configuration and
 * log the change. Test sends use either the stored configuration or a candidate one, which is
 * never saved.
 */
using Agilent.CyvaVik.Administration.Data;
using Agilent.CyvaVik.Notification;
using Agilent.CyvaVik.Notification.Service;

namespace Agilent.CyvaVik.Administration.Service
{
    internal class NotificationsSettingsManager : INotificationsSettingsManager
    {
        /// <summary>
        /// The password is never copied into the returned settings, so a read-then-write round trip
        /// relies on the blank-password rule in WriteNotificationsSettings.
        /// </summary>
        public Administration.Data.NotificationsSettings ReadNotificationsSettings()
        {
            SmtpConfiguration smtpConfig = new NotificationService().GetConfiguration();

            Administration.Data.NotificationsSettings notificationSettings = new NotificationsSettings()
            {
                FromAddress = smtpConfig.FromAddress,
                SmtpServerHost = smtpConfig.Host,
                SmtpServerPort = smtpConfig.Port,
                SmtpServerUsername = smtpConfig.Username,
            };
            return notificationSettings;
        }

        public void WriteNotificationsSettings(Administration.Data.NotificationsSettings settings)
        {
            // The current configuration is read only for its password: a null or empty
            // SmtpServerPassword keeps the stored one, so clients can save other fields without
            // resending it. The retry and sending timeouts are always set to 60000 ms and 10000
            // ms.
            SmtpConfiguration actualSmtpConfig = new NotificationService().GetConfiguration();

            SmtpConfiguration smtpConfig = new SmtpConfiguration()
            {
                FromAddress = settings.FromAddress,
                Host = settings.SmtpServerHost,
                Port = settings.SmtpServerPort,
                Username = settings.SmtpServerUsername,
                Password = string.IsNullOrEmpty(settings.SmtpServerPassword) ? actualSmtpConfig.Password : settings.SmtpServerPassword,
                NextRetryTimeoutMsc = 60000,
                SendingTimeoutMsc = 10000
            };

            new NotificationService().SetSmtpConfiguration(smtpConfig);
            // Runs after the save, and logging runs only if both the save and this refresh return
            // without throwing.
            SendersHost.RefreshConfiguration();
            LogNotificationSettingsChange(settings);
        }

        public void SendTestEmailNotification(string subject, string message, string address)
        {
            new NotificationService().SendTestEmailNotification(subject, message, address);
        }

        public void SendTestEmailNotificationWithNewSettings(Administration.Data.NotificationsSettings settings, string subject, string message, string address)
        {
            // Builds the candidate configuration with the same blank-password rule and timeouts as
            // WriteNotificationsSettings, but it is used only for this send.
            SmtpConfiguration smtpConfig = new SmtpConfiguration()
            {
                FromAddress = settings.FromAddress,
                Host = settings.SmtpServerHost,
                Port = settings.SmtpServerPort,
                Username = settings.SmtpServerUsername,
                Password = string.IsNullOrEmpty(settings.SmtpServerPassword) ? new NotificationService().GetConfiguration().Password : settings.SmtpServerPassword,
                NextRetryTimeoutMsc = 60000,
                SendingTimeoutMsc = 10000
            };
            try
            {
                new NotificationService().SendTestEmailNotificationWithNewSettings(smtpConfig, subject, message, address);
            }
            catch (System.Exception e)
            {
                // Any failure is rethrown as TestNotificationException, whose message carries the
                // original type, message and stack trace as text. The original exception is not
                // attached as the inner exception.
                throw new TestNotificationException(string.Format("Type={0} Message={1} Stack={2}", e.GetType(), e.Message, e.StackTrace));
            }

        }

        private void LogNotificationSettingsChange(Administration.Data.NotificationsSettings settings)
        {
            string format = ActivityLogMessages.NotificationsSettingsFormat;
            // The details list host, port, username and from address; the password is left out of
            // the log.
            string details = string.Format(format, settings.SmtpServerHost, settings.SmtpServerPort, settings.SmtpServerUsername, settings.FromAddress);
            new ActivityLogWriter().LogEvent(ActivityLog.Data.Subsystem.Administration,
                ActivityLogMessages.NotificationSettingsChanged,
                details);
        }
    }
}
