/*
 * Adds entries to the shared activity log and searches it. Each call works through
 * ActivityLogStore.Read or Update, so it runs under that store's lock on its one loaded copy.
 * Search and EstimateSearchResults share the Find filter, so the count covers the same entries the
 * pages come from. Search then orders them by SortKey and cuts out one page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Agilent.CyvaVik.ActivityLog.Data;
using Agilent.CyvaVik.Communication;

namespace Agilent.CyvaVik.ActivityLog.Service
{
    /// <summary>
    /// The activity log service: keeps the entries that clients and services add while the log is
    /// enabled (<see cref="ActivityLogSettingsManager"/>), and finds them again page by page.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    [AuthorizationBehavior]
    public class ActivityLogService : IActivityLogService
    {
        public void AddLogEntry(LogEntry entry)
        {
            if (entry == null) throw new ArgumentNullException("entry");

            // Returning false while the log is disabled drops the entry and skips the write;
            // returning true makes Update save the store through.
            ActivityLogStore.Update(store =>
            {
                if (!store.Settings.IsEnabled)
                    return false;
                // An entry with no time set is stamped with the current UTC time, so time-range
                // searches can still find it.
                if (entry.UniversalTime == default(DateTime))
                    entry.UniversalTime = DateTime.UtcNow;
                store.Entries.Add(entry);
                return true;
            });
        }

        public bool IsActivityLogEnabled()
        {
            return ActivityLogStore.Read(store => store.Settings.IsEnabled);
        }

        /// <summary>The page <see cref="PageInfo.PageNumber"/> (the first is 1) of the matching entries.</summary>
        public LogEntry[] Search(SearchInfo searchInfo, PageInfo pageInfo)
        {
            if (searchInfo == null) throw new ArgumentNullException("searchInfo");
            if (pageInfo == null) throw new ArgumentNullException("pageInfo");

            return ActivityLogStore.Read(store =>
            {
                IEnumerable<LogEntry> found = Find(store.Entries, searchInfo);
                Func<LogEntry, IComparable> key = SortKey(searchInfo.SortColumn);
                found = searchInfo.SortOrder == LogSortOrder.Ascending ? found.OrderBy(key) : found.OrderByDescending(key);
                // Pages start at 1: PageNumber 3 with PageSize 20 skips 40 entries and takes up to
                // 20, and a page past the end gives an empty array.
                return found.Skip((pageInfo.PageNumber - 1) * pageInfo.PageSize).Take(pageInfo.PageSize).ToArray();
            });
        }

        public int EstimateSearchResults(SearchInfo searchInfo)
        {
            if (searchInfo == null) throw new ArgumentNullException("searchInfo");

            return ActivityLogStore.Read(store => Find(store.Entries, searchInfo).Count());
        }

        private static IEnumerable<LogEntry> Find(IEnumerable<LogEntry> entries, SearchInfo search)
        {
            // Each criterion left empty matches everything: a null or empty string, no subsystem,
            // or a default TillTimeUtc. SinceTimeUtc always applies, and its default lets any time
            // through. Login compares whole and description as a substring, both ignoring case;
            // the object id must match exactly.
            return entries.Where(e =>
                e.UniversalTime >= search.SinceTimeUtc
                && (search.TillTimeUtc == default(DateTime) || e.UniversalTime <= search.TillTimeUtc)
                && (string.IsNullOrEmpty(search.UserLogin) || string.Equals(e.UserLogin, search.UserLogin, StringComparison.OrdinalIgnoreCase))
                && (!search.Subsystem.HasValue || e.Subsystem == search.Subsystem.Value)
                && (string.IsNullOrEmpty(search.ObjectId) || e.ObjectId == search.ObjectId)
                && (string.IsNullOrEmpty(search.Description)
                    || (e.Description ?? string.Empty).IndexOf(search.Description, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        private static Func<LogEntry, IComparable> SortKey(LogColumn column)
        {
            // Any other column sorts by entry time; null strings sort as empty.
            switch (column)
            {
                case LogColumn.UserLogin: return e => e.UserLogin ?? string.Empty;
                case LogColumn.ComputerName: return e => e.ComputerName ?? string.Empty;
                case LogColumn.Description: return e => e.Description ?? string.Empty;
                default: return e => e.UniversalTime;
            }
        }
    }
}
