using ActivityLogData = Agilent.CyvaVik.ActivityLog.Data;
using System;

namespace Agilent.CyvaVik.SharedServices
{
	/// <summary>
	/// Represents an entry in the ActivityLog.
	/// </summary>
	public class ActivityLogEntry
	{
		internal ActivityLogEntry(ActivityLogData.LogEntry innerEntry)
		{
			User = innerEntry.UserLogin;
			Description = innerEntry.Description;
			Details = innerEntry.Details;
			Level = (EventLevel)innerEntry.Category;
			ComputerName = innerEntry.ComputerName;
			Application = innerEntry.Application;
			Subsystem = (ActivityLogSubsystem)innerEntry.Subsystem;
			UniversalTime = innerEntry.UniversalTime;
		}

		/// <summary>
		/// Gets the user login.
		/// </summary>
		public string User { get; private set; }
		/// <summary>
		/// Gets the operation description.
		/// </summary>
		public string Description { get; private set; }
		/// <summary>
		/// Gets the operation details.
		/// </summary>
		public string Details { get; private set; }
		/// <summary>
		/// Gets the event level.
		/// </summary>
		public EventLevel Level { get; private set; }
		/// <summary>
		/// Gets the name of the computer.
		/// </summary>
		public string ComputerName { get; private set; }
		/// <summary>
		/// Gets the application.
		/// </summary>
		public string Application { get; private set; }
		/// <summary>
		/// Gets the subsystem.
		/// </summary>
		public ActivityLogSubsystem Subsystem { get; private set; }
		/// <summary>
		/// Gets the Coordinated Universal Time timestamp.
		/// </summary>
		public DateTime UniversalTime { get; private set; }
	}
}
