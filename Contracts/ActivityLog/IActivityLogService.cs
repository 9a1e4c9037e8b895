using System.ServiceModel;
using Agilent.CyvaVik.ActivityLog.Data;

namespace Agilent.CyvaVik.ActivityLog
{
    /// <summary>
    /// The activity log service ("ActivityLog"): who did what, when and where.
    /// </summary>
    [ServiceContract]
    public interface IActivityLogService
    {
        [OperationContract]
        void AddLogEntry(LogEntry entry);

        [OperationContract]
        bool IsActivityLogEnabled();

        /// <summary>One page of the entries that match, sorted as <paramref name="searchInfo"/> asks.</summary>
        [OperationContract]
        LogEntry[] Search(SearchInfo searchInfo, PageInfo pageInfo);

        /// <summary>How many entries match.</summary>
        [OperationContract]
        int EstimateSearchResults(SearchInfo searchInfo);
    }
}
