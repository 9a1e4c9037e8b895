/*
 * Writes to and reads from the activity log through an InnerConnection's ActivityLogClient.
 * LogEvent stamps each entry with the process name, the current user and the host name, and casts
 * the caller's level and subsystem enums to the service's. Search and GetTotalEntriesCount reject
 * null arguments and then build the SearchInfo filter through GetSearchInfo, so a page of results
 * and the count use identical criteria.
 */
using System;
using System.Diagnostics;
using Agilent.CyvaVik.ActivityLog;
using Agilent.CyvaVik.ActivityLog.Data;
using System.Net;
using System.Security.Principal;

namespace Agilent.CyvaVik.SharedServices.ClientServices.ActivityLog
{
    internal class ActivityLogManager : IActivityLogManager, IActivityLogViewer
    {
        /// <summary>
        /// Read once when the type is initialized, so every instance and every entry reports the
        /// same host name for the life of the process.
        /// </summary>
        private static readonly String HostName = Dns.GetHostName();
        internal ActivityLogManager(InnerConnection connection)
        {
            _connection = connection;
            // ProcessName is the executable's name without its extension.
            _applicationName = Process.GetCurrentProcess().ProcessName;
        }

        private const string LogName = "Default";

        public void LogEvent(EventLevel eventLevel, string objectId, ActivityLogSubsystem subsystem, string details, string description)
        {
            // The enum casts go by numeric value, so EventLevel and ActivityLogSubsystem must keep
            // the same numbers as EventCategory and Subsystem, or entries land under the wrong
            // category.
            var logEntry = new LogEntry
                         {
                             Application = _applicationName, 
                             UserLogin = GetCurrentUserName(),
                             ComputerName = HostName,
                             Category = (EventCategory)eventLevel,
                             ObjectId = objectId,
                             Subsystem = (Subsystem)subsystem,
                             Details = details,
                             Description = description
                         };

            _connection.ActivityLogClient.AddLogEntry(logEntry);
        }

        private string GetCurrentUserName()
        {
            // In a technical session the user field gets the data object name from the technical
            // ticket instead of CurrentUser's printable name.
            if (_connection.IsTechnicalSession)
            {
                return _connection.TechnicalTicket.DataObjectName;
            }

            return _connection.CurrentUser.GetPrintableName();
        }

        public bool GetIsEnabled()
        {
            return _connection.ActivityLogClient.IsActivityLogEnabled();
        }

        public LogEntry[] Search(ActivityLogSearchInfo logSearchInfo, PageInfo pageInfo)
        {
            if (logSearchInfo == null)
            {
                throw new ArgumentNullException("logSearchInfo");
            }

            if (pageInfo == null)
            {
                throw new ArgumentNullException("pageInfo");
            }
            
            return _connection.ActivityLogClient.Search(GetSearchInfo(logSearchInfo), pageInfo);
        }

        public int GetTotalEntriesCount(ActivityLogSearchInfo logSearchInfo)
        {
            if (logSearchInfo == null)
            {
                throw new ArgumentNullException("logSearchInfo");
            }

            return _connection.ActivityLogClient.EstimateSearchResults(GetSearchInfo(logSearchInfo));
        }

        /// <summary>
        /// Copies the criteria field by field; a missing subsystem stays null rather than becoming
        /// a default value, and the sort column and order are cast by numeric value like the logged
        /// enums.
        /// </summary>
        private static SearchInfo GetSearchInfo(ActivityLogSearchInfo logSearchInfo)
        {
            SearchInfo searchInfo = new SearchInfo
            {
                SinceTimeUtc = logSearchInfo.FromTimeUtc,

                TillTimeUtc = logSearchInfo.ToTimeUtc,

                UserLogin = logSearchInfo.User,

                Subsystem = logSearchInfo.Subsystem.HasValue ? (Subsystem?)logSearchInfo.Subsystem : null,

                ObjectId = logSearchInfo.ObjectId,
                
                Description = logSearchInfo.Description,

                SortColumn = (LogColumn)logSearchInfo.SortColumn,

                SortOrder = (LogSortOrder)logSearchInfo.SortOrder
            };
            
            return searchInfo;
        }

        private readonly InnerConnection _connection;
        private readonly String _applicationName;
    }
}
