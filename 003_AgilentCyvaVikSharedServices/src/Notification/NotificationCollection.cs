/*
 * Holds one entity's notification registrations as a local list, loaded from the server through a
 * NotificationManager when the object is built. Add, Remove and Clear change only that list.
 * Update sends the whole list for the entity to the server and then reloads it, so the local copy
 * matches what the server stored. SupportedEvents asks the notification client for every event
 * name on each read.
 */
using Agilent.CyvaVik.DataObjects.Data;
using System.Collections.Generic;
using System.Linq;
using Agilent.CyvaVik.Notification;
using Agilent.CyvaVik.Notification.Data;


namespace Agilent.CyvaVik.SharedServices.Notification {
    public sealed class EntityNotifications {
        private readonly INotifyingEntity _entity;
        private readonly List<NotificationRegistration> _eventRegistrations;
        private readonly Connection _connection;
        private readonly NotificationManager _manager;

        public EntityNotifications(Connection connection, INotifyingEntity entity) {
            _connection = connection;
            _entity = entity;
            _manager = new NotificationManager(connection);
            // ToList gives a mutable copy that Add, Remove and Clear can edit without touching the
            // server until Update.
            _eventRegistrations = _manager.GetRegistrations(new DataObjectRef(_entity.Id)).ToList();
        }

        public IEnumerable<Event> SupportedEvents {
            get {
                // GetAllEventNames runs when the getter is called, but Select is lazy, so fresh
                // Event objects are built on each enumeration.
                return _connection.InnerConnection.NotificationClient.GetAllEventNames().Select((name) => { return new Event(name); });
            }
        }

        /// <summary>
        /// Returns the live list, so edits made through it are also sent by Update.
        /// </summary>
        public  List<NotificationRegistration> Registrations {
            get {
                return _eventRegistrations;
            }
        }

        public void Update() {
           
            _manager.UpdateRegistrationItems(new DataObjectRef(_entity.Id), _eventRegistrations);
            // The list is cleared and refilled after the push, so it holds the server's view
            // rather than the objects the caller added.
            _eventRegistrations.Clear();
            _eventRegistrations.AddRange(_manager.GetRegistrations(new DataObjectRef(_entity.Id)));
        }

        public void Clear() {
            _eventRegistrations.Clear();
        }

        public void Add(NotificationRegistration registration) {
            _eventRegistrations.Add(registration);
        }

        public void Remove(NotificationRegistration registration) {
            _eventRegistrations.Remove(registration);
        }

        public void Remove(int index) {
            _eventRegistrations.RemoveAt(index);
        }

        public NotificationRegistration this[int index] {
            get { return _eventRegistrations[index]; }
        }

        public int Count {
            get { return _eventRegistrations.Count; }
        }
    }
}
