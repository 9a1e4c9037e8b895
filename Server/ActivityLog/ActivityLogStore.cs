using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Agilent.CyvaVik.ActivityLog.Data;
using Agilent.CyvaVik.Administration.Data;
using Agilent.CyvaVik.Configuration;

namespace Agilent.CyvaVik.ActivityLog.Service
{
    /// <summary>
    /// The activity log as the data folder keeps it (store "ActivityLog"): its settings and its entries.
    /// One copy is shared by every service instance; <see cref="Read{T}"/> and <see cref="Update"/> give it
    /// under a lock, the latter writing it through after a change.
    /// </summary>
    [DataContract(Name = "ActivityLog")]
    internal class ActivityLogStore
    {
        private const string StoreName = "ActivityLog";
        private static readonly object Lock = new object();
        private static ActivityLogStore _current;
        private static string _loadedFrom;

        [DataMember] public ActivityLogSettings Settings = new ActivityLogSettings { IsEnabled = true };
        [DataMember] public List<LogEntry> Entries = new List<LogEntry>();

        public static T Read<T>(Func<ActivityLogStore, T> read)
        {
            lock (Lock)
                return read(Current);
        }

        /// <summary>Applies the change; writes the store through when it tells that it changed something.</summary>
        public static void Update(Func<ActivityLogStore, bool> change)
        {
            lock (Lock)
            {
                if (change(Current))
                    DataFolder.Save(StoreName, _current);
            }
        }

        private static ActivityLogStore Current
        {
            get
            {
                if (_current == null || _loadedFrom != DataFolder.Path)
                {
                    _current = DataFolder.Load<ActivityLogStore>(StoreName) ?? new ActivityLogStore();
                    _loadedFrom = DataFolder.Path;
                }
                return _current;
            }
        }
    }
}
