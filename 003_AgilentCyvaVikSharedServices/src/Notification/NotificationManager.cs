/*
 * Wraps the notification client reached through the connection and translates between the server's
 * registration records and the public NotificationRegistration type. Reads wrap each server
 * registration in the public type. Updates go the other way through ToServerRegistrations, which
 * rebuilds each target and derives a recipient name from its address. GetAncestorsNotifications
 * returns one group of wrapped registrations per entity, labelled with that entity's owner name.
 * The client is fetched from the connection on every call rather than kept in a field.
 */
using System.Collections.Generic;
using System.Linq;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.Notification;
using Agilent.CyvaVik.Notification.Data;


namespace Agilent.CyvaVik.SharedServices.Notification
{
    internal class NotificationManager
    {
        /// <summary>
        /// Only the connection is stored; each public method reads the notification client from its
        /// inner connection when called.
        /// </summary>
        private Connection _connection;

        public NotificationManager(Connection connection)
        {
            _connection = connection;
        }

        public NotificationRegistration[] GetRegistrations(DataObjectRef entity)
        {
            INotificationRegistrationManager notificationRegistrationManager = _connection.InnerConnection.NotificationClient;
            // The server result's Registrations are wrapped one by one, and the wrappers are
            // materialised into an array before returning.
            return notificationRegistrationManager.ReadRegistrations(entity).Registrations.Select(n => new NotificationRegistration(n)).ToArray();
        }

        public void UpdateRegistrationItems(DataObjectRef entity, IEnumerable<NotificationRegistration> items)
        {
            INotificationRegistrationManager notificationRegistrationManager = _connection.InnerConnection.NotificationClient;
            // All items are converted first, so a conversion failure on any item stops the call
            // before anything is sent.
            notificationRegistrationManager.UpdateRegistrations(entity, ToServerRegistrations(items));
        }

        private static Agilent.CyvaVik.Notification.Data.NotificationRegistration[] ToServerRegistrations(IEnumerable<NotificationRegistration> registrations)
        {
            var list = new List<Agilent.CyvaVik.Notification.Data.NotificationRegistration>();
            foreach (var externalRegistration in registrations)
            {
                var internalTargets = new List<Agilent.CyvaVik.Notification.Data.NotificationTarget>();
                foreach (var target in externalRegistration.Targets)
                {
                    var internalTarget = new Agilent.CyvaVik.Notification.Data.NotificationTarget();
                    // atIndex is -1 both for a null address and for one without an '@', so both
                    // fall through to the whole-address branch below.
                    int atIndex = target.Address == null ? -1 : target.Address.IndexOf('@');
                    // With '@' at index 4, the first four characters become the recipient name;
                    // otherwise the full address is used, and a null address gives a null name.
                    internalTarget.RecipientName = atIndex < 0 ? target.Address : target.Address.Substring(0, atIndex);
                    // The address itself is passed on unchanged; only the recipient name is
                    // derived from it.
                    internalTarget.Address = target.Address;
                    internalTargets.Add(internalTarget);
                }
                var internalRegistration = new Agilent.CyvaVik.Notification.Data.NotificationRegistration();
                internalRegistration.EventName = externalRegistration.EventName;
                internalRegistration.Targets = internalTargets.ToArray();
                internalRegistration.Message = externalRegistration.Message;
                list.Add(internalRegistration);
            }
            return list.ToArray();
        }

        public NotificationsInfo[] GetAncestorsNotifications(DataObjectRef dataObjectRef)
        {
            INotificationRegistrationManager notificationRegistrationManager = _connection.InnerConnection.NotificationClient;
            EntityRegistrations[] readAncestorsRegistrations =
                notificationRegistrationManager.ReadAncestorsRegistrations(dataObjectRef);
            // One NotificationsInfo is built per entity returned by the server, in the server's
            // order, and it takes that entity owner's name.
            return readAncestorsRegistrations.Select(r => new NotificationsInfo()
                {
                    Notifications = r.Registrations.Select(reg => new NotificationRegistration(reg)).ToArray(),
                    EntityName = r.Owner.Name
                }).ToArray();
        }
    }

    /// <summary>
    /// Notifications that correspond to an entity
    /// </summary>
    public class NotificationsInfo
    {
        /// <summary>
        /// The setters are internal, so only this assembly fills these values; callers get them
        /// read-only.
        /// </summary>
        public string EntityName { get; internal set; }
        public NotificationRegistration[] Notifications { get; internal set; }
    }
}
