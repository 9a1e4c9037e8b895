/*
 * Reads the activity log: checks whether logging is enabled, returns one page of matching entries,
 * and counts all matches.
 */
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.ActivityLog.Data;

namespace Agilent.CyvaVik.SharedServices.ClientServices.ActivityLog
{
	public interface IActivityLogViewer
	{
		bool GetIsEnabled();

		LogEntry[] Search(ActivityLogSearchInfo logSearchInfo, PageInfo pageInfo);

		int GetTotalEntriesCount(ActivityLogSearchInfo logSearchInfo);
	}
}
