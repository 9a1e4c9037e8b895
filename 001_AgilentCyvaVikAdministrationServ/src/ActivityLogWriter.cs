using Agilent.CyvaVik.ActivityLog.Data;
using Agilent.CyvaVik.ActivityLog.Service;
using Agilent.CyvaVik.EntityServices.Service;
using Agilent.CyvaVik.Security.Service;

namespace Agilent.CyvaVik.Administration.Service
{
	/// <summary>
	/// Writes the entries of the administration service into the activity log, in the name of the
	/// caller and from its host and application.
	/// </summary>
	public class ActivityLogWriter
	{
		public void LogEvent(Subsystem subsystem, string description, string details)
		{
			var session = new SessionInfo();
			new ActivityLogService().AddLogEntry(new LogEntry
			{
				UserLogin = GetUserName(session),
				ComputerName = session.RemoteHost,
				Application = session.RemoteApplication,
				Category = EventCategory.Normal,
				Subsystem = subsystem,
				Description = description,
				Details = details
			});
		}

		private static string GetUserName(SessionInfo session)
		{
			if (session.UserTicket == null)
				return string.Empty;
			using (var security = new SecurityService(session.UserTicket))
				return security.GetMappedUserByRef(session.CurrentUserRef).GetPrintableName();
		}
	}
}
