/*
 * Mails the targets of each registration for an event, looking on the record and on every record
 * above it, and manages those registrations and the mail server settings. Registrations, settings
 * and known event names live in NotificationStore and are read or changed under its lock. Record
 * names and parents come from DataObjectService, run with an empty user. Event mails are handed to
 * SendersHost.Send, while test mails go through SendersHost.Deliver, so that any failure reaches
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.ServiceModel;
using Agilent.CyvaVik.Communication;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.DataObjects.Service;
using Agilent.CyvaVik.Notification.Data;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.Notification.Service
{
    /// <summary>
    /// The notification service: who is told by e-mail of which events on a record (a registration
    /// on a record also covers the records below it), the mail server that the mails go through
    /// and a test mail to check it. State: <see cref="NotificationStore"/>; mails: <see cref="SendersHost"/>.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    [AuthorizationBehavior]
    public class NotificationService : INotificationService
    {
        #region INotificationService Members

        public string[] GetAllEventNames()
        {
            return NotificationStore.Read(store => store.EventNames.ToArray());
        }

        public void Notify(string eventName, DataObjectRef entity, string detailedMessage)
        {
            Notify(eventName, entity, detailedMessage, null);
        }

        public void Notify(string eventName, DataObjectRef entity, string detailedMessage, NotificationTarget[] recipients)
        {
            // The event name is recorded even when no registration matches and no mail goes out.
            NotificationStore.Update(store => store.AddEventName(eventName));

            // The entity must not be empty, since chain[0] is read; for record "Lab 1" and event
            // "Failed" the subject is "Lab 1: Failed".
            List<DataObjectInfo> chain = Chain(entity);
            string subject = string.Format("{0}: {1}", chain[0].Name, eventName);
            // Registrations on ancestors match too, so a target registered on several levels gets
            // one mail for each.
            foreach (var owner in chain)
            {
                foreach (var registration in RegistrationsOf(owner.Reference).Where(r => r.EventName == eventName))
                {
                    // The registration's own message, if any, goes first, with a blank line before
                    // the detailed message.
                    string body = string.IsNullOrEmpty(registration.Message)
                        ? detailedMessage
                        : registration.Message + Environment.NewLine + Environment.NewLine + detailedMessage;
                    Send(subject, body, registration.Targets);
                }
            }
            // Explicit recipients get the detailed message alone, in a separate mail.
            if (recipients != null && recipients.Length > 0)
                Send(subject, detailedMessage, recipients);
        }

        #endregion

        #region INotificationRegistrationManager Members

        public EntityRegistrations ReadRegistrations(DataObjectRef entity)
        {
            return new EntityRegistrations { Owner = GetInfo(entity), Registrations = RegistrationsOf(entity) };
        }

        public void UpdateRegistrations(DataObjectRef entity, NotificationRegistration[] registrations)
        {
            NotificationStore.Update(store =>
            {
                // A null or empty list removes the entry, so the store keeps no empty arrays.
                if (registrations == null || registrations.Length == 0)
                    store.Registrations.Remove(entity.Id);
                else
                    store.Registrations[entity.Id] = registrations;
                // The names are recorded so GetAllEventNames can list events that have never
                // fired.
                foreach (var registration in registrations ?? new NotificationRegistration[0])
                    store.AddEventName(registration.EventName);
                return true;
            });
        }

        public EntityRegistrations[] ReadAncestorsRegistrations(DataObjectRef entity)
        {
            // Skip(1) drops the record itself; the nearest ancestor comes first, and ancestors
            // with no registrations are left out.
            return Chain(entity).Skip(1)
                .Select(owner => new EntityRegistrations { Owner = owner, Registrations = RegistrationsOf(owner.Reference) })
                .Where(r => r.Registrations.Length > 0)
                .ToArray();
        }

        #endregion

        #region Mail server

        public SmtpConfiguration GetConfiguration()
        {
            // Defaults apply only while nothing is stored; they are not saved.
            return NotificationStore.Read(store => store.Smtp)
                ?? new SmtpConfiguration { Port = 25, NextRetryTimeoutMsc = 60000, SendingTimeoutMsc = 10000 };
        }

        /// <summary>Keeps the mail server settings; <see cref="SendersHost.RefreshConfiguration"/> puts them to use.</summary>
        public void SetSmtpConfiguration(SmtpConfiguration configuration)
        {
            NotificationStore.Update(store =>
            {
                store.Smtp = configuration;
                return true;
            });
        }

        /// <summary>Sends a mail at once through the mail server of the settings; <see cref="TestNotificationException"/> tells why it failed.</summary>
        public void SendTestEmailNotification(string subject, string message, string address)
        {
            SendTestEmailNotificationWithNewSettings(GetConfiguration(), subject, message, address);
        }

        /// <summary>Sends a mail at once through the given mail server; <see cref="TestNotificationException"/> tells why it failed.</summary>
        public void SendTestEmailNotificationWithNewSettings(SmtpConfiguration configuration, string subject, string message, string address)
        {
            try
            {
                using (var mail = new MailMessage { Subject = subject, Body = message })
                {
                    mail.To.Add(address);
                    SendersHost.Deliver(configuration, mail);
                }
            }
            catch (Exception e)
            {
                // The inner exception's message is appended, since it often carries the mail
                // server's actual reason.
                throw new TestNotificationException(e.InnerException == null ? e.Message : e.Message + " " + e.InnerException.Message);
            }
        }

        #endregion

        #region Private Implementation

        private static NotificationRegistration[] RegistrationsOf(DataObjectRef entity)
        {
            return NotificationStore.Read(store =>
            {
                NotificationRegistration[] registrations;
                // Returns the stored array itself, so callers must not change it; an unknown id
                // yields an empty array.
                return store.Registrations.TryGetValue(entity.Id, out registrations) ? registrations : new NotificationRegistration[0];
            });
        }

        private static DataObjectInfo GetInfo(DataObjectRef entity)
        {
            return new DataObjectService(UserRef.Empty).GetDataObjectInfoByRef(entity);
        }

        /// <summary>The record, its parent, the parent's parent and so on up to the top.</summary>
        private static List<DataObjectInfo> Chain(DataObjectRef entity)
        {
            var service = new DataObjectService(UserRef.Empty);
            var chain = new List<DataObjectInfo>();
            // Walks up through ParentRef and stops at an empty parent or at a reference already in
            // the chain, so a parent loop cannot make it run forever.
            for (var current = entity; !DataObjectRef.IsNullOrEmpty(current) && chain.All(i => !i.Reference.Equals(current));
                 current = chain[chain.Count - 1].ParentRef)
            {
                chain.Add(service.GetDataObjectInfoByRef(current));
            }
            return chain;
        }

        private static void Send(string subject, string body, IEnumerable<NotificationTarget> targets)
        {
            var mail = new MailMessage { Subject = subject, Body = body };
            foreach (var target in targets)
                mail.To.Add(new MailAddress(target.Address, target.RecipientName));
            // With no targets, no mail is sent; an invalid address makes MailAddress throw before
            // that point.
            if (mail.To.Count > 0)
                SendersHost.Send(mail);
        }

        #endregion
    }
}
