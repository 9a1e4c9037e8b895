using System;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.ActivityLog.Data
{
    /// <summary>
    /// The part of the system an entry belongs to. The first values match
    /// Agilent.CyvaVik.SharedServices.ActivityLogSubsystem of the client library.
    /// </summary>
    public enum Subsystem
    {
        System,
        InstrumentManagement,
        Instrument,
        ProjectManagement,
        InstrumentController,
        User,
        Group,
        Role,
        Security,
        Printer,
        License,
        Administration,
        Authentication
    }

    /// <summary>
    /// How important an entry is; matches Agilent.CyvaVik.SharedServices.EventLevel of the client library.
    /// </summary>
    public enum EventCategory
    {
        Info,
        Normal,
        Warning,
        Error
    }

    /// <summary>
    /// The column that search results are sorted by; matches Agilent.CyvaVik.SharedServices.ActivityLogColumn.
    /// </summary>
    public enum LogColumn
    {
        Time,
        UserLogin,
        ComputerName,
        Description
    }

    /// <summary>
    /// Matches Agilent.CyvaVik.SharedServices.SortOrder of the client library.
    /// </summary>
    public enum LogSortOrder
    {
        Descending,
        Ascending
    }

    [DataContract]
    public class LogEntry
    {
        [DataMember] public DateTime UniversalTime { get; set; }
        [DataMember] public string UserLogin { get; set; }
        [DataMember] public string ComputerName { get; set; }
        [DataMember] public string Application { get; set; }
        [DataMember] public EventCategory Category { get; set; }
        [DataMember] public Subsystem Subsystem { get; set; }
        /// <summary>The record the entry is about.</summary>
        [DataMember] public string ObjectId { get; set; }
        /// <summary>What happened, in one sentence.</summary>
        [DataMember] public string Description { get; set; }
        [DataMember] public string Details { get; set; }
    }

    /// <summary>
    /// Which entries to find; empty fields do not filter.
    /// </summary>
    [DataContract]
    public class SearchInfo
    {
        [DataMember] public DateTime SinceTimeUtc { get; set; }
        [DataMember] public DateTime TillTimeUtc { get; set; }
        [DataMember] public string UserLogin { get; set; }
        [DataMember] public Subsystem? Subsystem { get; set; }
        [DataMember] public string ObjectId { get; set; }
        /// <summary>A part of the description.</summary>
        [DataMember] public string Description { get; set; }
        [DataMember] public LogColumn SortColumn { get; set; }
        [DataMember] public LogSortOrder SortOrder { get; set; }
    }

    [DataContract]
    public class PageInfo
    {
        [DataMember] public int PageNumber { get; set; }
        [DataMember] public int PageSize { get; set; }
    }
}
