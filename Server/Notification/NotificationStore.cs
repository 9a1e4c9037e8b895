using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Agilent.CyvaVik.Configuration;
using Agilent.CyvaVik.Notification.Data;

namespace Agilent.CyvaVik.Notification.Service
{
    /// <summary>
    /// What the notification service keeps in the data folder (store "Notification"): the mail
    /// server, the registrations of each record (by its id) and the names of the events seen so far.
    /// One copy is shared by every service instance; <see cref="Read{T}"/> and <see cref="Update"/> give it
    /// under a lock, the latter writing it through after a change.
    /// </summary>
    [DataContract(Name = "Notification")]
    internal class NotificationStore
    {
        private const string StoreName = "Notification";
        private static readonly object Lock = new object();
        private static NotificationStore _current;
        private static string _loadedFrom;

        [DataMember] public SmtpConfiguration Smtp;
        [DataMember] public Dictionary<int, NotificationRegistration[]> Registrations = new Dictionary<int, NotificationRegistration[]>();
        [DataMember] public List<string> EventNames = new List<string>();

        public static T Read<T>(Func<NotificationStore, T> read)
        {
            lock (Lock)
                return read(Current);
        }

        /// <summary>Applies the change; writes the store through when it tells that it changed something.</summary>
        public static void Update(Func<NotificationStore, bool> change)
        {
            lock (Lock)
            {
                if (change(Current))
                    DataFolder.Save(StoreName, _current);
            }
        }

        private static NotificationStore Current
        {
            get
            {
                if (_current == null || _loadedFrom != DataFolder.Path)
                {
                    _current = DataFolder.Load<NotificationStore>(StoreName) ?? new NotificationStore();
                    _loadedFrom = DataFolder.Path;
                }
                return _current;
            }
        }

        /// <summary>Adds the name to the known events; true when it was new.</summary>
        public bool AddEventName(string eventName)
        {
            if (string.IsNullOrEmpty(eventName) || EventNames.Contains(eventName))
                return false;
            EventNames.Add(eventName);
            return true;
        }
    }
}
