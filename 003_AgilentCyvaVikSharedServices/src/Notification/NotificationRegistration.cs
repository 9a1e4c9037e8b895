/*
 * Immutable record of an event name, its targets and a message. The internal constructor builds it
 * from a server registration. The public one stores the caller's values as given.
 */
using System.Linq;

namespace Agilent.CyvaVik.SharedServices.Notification {
    public class NotificationRegistration {

        private readonly string _eventName;
        private readonly NotificationTarget[] _targets;
        private readonly string _message;
        internal NotificationRegistration(Agilent.CyvaVik.Notification.Data.NotificationRegistration serverRegistration) {

            // Every server target becomes an EmailTarget whatever its kind, taking only its
            // Address.
            _targets = serverRegistration.Targets.Select(t => { 
                    return new EmailTarget(t.Address);
            }).ToArray();

            _eventName = serverRegistration.EventName;
            _message = serverRegistration.Message;
        }

        public NotificationRegistration(string eventName, NotificationTarget[] targets, string message) {
            _eventName = eventName;
            // The caller's array is stored, not copied, so later changes to it show through
            // Targets.
            _targets = targets;
            _message = message;
        }

        public string EventName {
            get { return _eventName; }
        }

        public NotificationTarget[] Targets {
            get { return _targets; }
        }

        public string Message {
            get { return _message; }
        }
    }
}
