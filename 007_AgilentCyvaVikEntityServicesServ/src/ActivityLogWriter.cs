using Agilent.CyvaVik.ActivityLog.Data;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Service.ActivityLog;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.EntityServices.Service
{
	/// <summary>
	/// Writes the entries of the entity and security services into the activity log, in the name of
	/// the caller of the session and from its host and application.
	/// </summary>
	public class ActivityLogWriter
	{
		private readonly UnderlyingServices _services;
		private readonly EntityTypesLookup _typesLookup;

		public ActivityLogWriter(UnderlyingServices services, EntityTypesLookup typesLookup)
		{
			_services = services;
			_typesLookup = typesLookup;
		}

		public void LogEvent(DataObjectRef objRef, Subsystem subsystem, string description, string details)
		{
			Write(null, subsystem, description, details, objRef.Id.ToString());
		}

		/// <summary>An entry in the name of <paramref name="user"/>, or of the caller when it is null.</summary>
		public void LogSecurityEvent(string user, Subsystem subsystem, string description, string details, string objectId = null)
		{
			Write(user, subsystem, description, details, objectId);
		}

		/// <summary>The change of the entity, with the changes its change log tells as details.</summary>
		public void LogUpdated<T>(T obj) where T : BaseObject
		{
			IEntityLogMessages messages = _typesLookup.GetActivityLogMessages<T>();
			LogEvent(obj.Reference, messages.LogSubsystem, string.Format(messages.UpdateMsg, obj.Name),
				obj.ChangeLog.GetSummary(ActivityLogMessagesRes.OneChangeFormat));
		}

		public void LogDelete<T>(DataObjectInfo doObj) where T : BaseObject
		{
			IEntityLogMessages messages = _typesLookup.GetActivityLogMessages<T>();
			string message = string.Format(messages.DeleteMsg, doObj.Name);
			LogEvent(doObj.Reference, messages.LogSubsystem, message, message);
		}

		public void LogMove<T>(DataObjectInfo doObj, string newContainerName) where T : BaseObject
		{
			IEntityLogMessages messages = _typesLookup.GetActivityLogMessages<T>();
			string message = string.Format(messages.MoveMsg, doObj.Name, newContainerName);
			LogEvent(doObj.Reference, messages.LogSubsystem, message, message);
		}

		private void Write(string user, Subsystem subsystem, string description, string details, string objectId)
		{
			_services.ActivityLogService.AddLogEntry(new LogEntry
			{
				UserLogin = user ?? GetCurrentUserName(),
				ComputerName = _services.Session.RemoteHost,
				Application = _services.Session.RemoteApplication,
				Category = EventCategory.Normal,
				Subsystem = subsystem,
				ObjectId = objectId,
				Description = description,
				Details = details
			});
		}

		private string GetCurrentUserName()
		{
			SessionInfo session = _services.Session;
			if (session.IsTechnical)
				return session.TechnicalTicket.DataObjectName;
			if (UserRef.IsNullOrEmpty(session.CurrentUserRef))
				return string.Empty;
			return _services.BareSecurityService.GetMappedUserByRef(session.CurrentUserRef).GetPrintableName();
		}
	}
}
