using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using ActivityLogData = Agilent.CyvaVik.ActivityLog.Data;

namespace Agilent.CyvaVik.SharedServices
{
	/// <summary>
	/// Provides an access to the ActivityLog.
	/// </summary>
	public sealed class ActivityLog
	{
		private Connection _connection;

		internal ActivityLog(Connection connection)
		{
			_connection = connection;
		}

	    /// <summary>
		/// Gets a value indicating whether the ActivityLog is enabled or not.
		/// </summary>
		/// <returns>true if ActivityLog is enabled</returns>
		public bool GetIsActivityLogEnabled()
		{
			return Manager.GetIsEnabled();
		}

	    /// <summary>
		/// Gets all activity log entries that satisfy given filter.
		/// </summary>
		/// <param name="search">The settings for search.</param>
		/// <param name="pageNumber">The page number.</param>
		/// <param name="pageSize">The page size.</param>
		/// <returns>All activity log entries that satisfy given filter.</returns>
		public IEnumerable<ActivityLogEntry> Search(ActivityLogSearchInfo search, int pageNumber, int pageSize)
		{
			ActivityLogData.LogEntry[] entries = Manager.Search(search, new ActivityLogData.PageInfo()
			    {
			        PageNumber = pageNumber,
			        PageSize = pageSize
			    });

			return entries.Select(e => new ActivityLogEntry(e));
		}

	    /// <summary>
		/// Gets the total entries count.
		/// </summary>
		/// <param name="search">The search.</param>
		/// <returns>Total entries count.</returns>
		public int GetTotalEntriesCount(ActivityLogSearchInfo search)
		{
			return Manager.GetTotalEntriesCount(search);
		}

	    private ClientServices.ActivityLog.IActivityLogViewer Manager
		{
			get
			{
				return _connection.InnerConnection.GetActivityLogViewer();
			}
		}
	}
}
