/*
 * Supplies, for each kind of entity the services log, an IEntityLogMessages whose subsystem and
 * kind name are fixed by a small nested class. The base formats each shared resource text with
 * that kind name on every read; ActivityLogWriter then formats the result a second time with the
 * entity's own name, and for moves with the new container.
 */
using Agilent.CyvaVik.ActivityLog.Data;
using Agilent.CyvaVik.EntityServices.Service.ActivityLog;

namespace Agilent.CyvaVik.EntityServices.Service
{
	/// <summary>
	/// The activity log texts of each kind of entity: its subsystem and the formats of what is logged
	/// when one is created, changed, moved or deleted ({0} its name, {1} the new container).
	/// </summary>
	public abstract class ActivityLogMessages : IEntityLogMessages
	{
		private readonly Subsystem _subsystem;
		/// <summary>
		/// Read from the resources once, at construction, so it stays in the culture current then.
		/// </summary>
		private readonly string _entityName;

		protected ActivityLogMessages(Subsystem subsystem, string entityName)
		{
			_subsystem = subsystem;
			_entityName = entityName;
		}

		public Subsystem LogSubsystem { get { return _subsystem; } }
		/// <summary>
		/// The format is read on each get, so a change of ActivityLogMessagesRes.Culture affects
		/// the format but not the kind name filled into it.
		/// </summary>
		public string CreateMsg { get { return string.Format(ActivityLogMessagesRes.EntityCreated, _entityName); } }
		public string UpdateMsg { get { return string.Format(ActivityLogMessagesRes.EntityChanged, _entityName); } }
		public string MoveMsg { get { return string.Format(ActivityLogMessagesRes.EntityMoved, _entityName); } }
		public string DeleteMsg { get { return string.Format(ActivityLogMessagesRes.EntityDeleted, _entityName); } }

		/// <summary>The server keeps the property names as they are.</summary>
		public string GetLocalizedPropertyName(string engName)
		{
			return engName;
		}

		/// <summary>
		/// Several kinds share a subsystem: Project and ProjectGroup log under ProjectManagement,
		/// Printer and PrintServer under Printer, and Site, Driver and Application under System;
		/// only the kind name tells them apart.
		/// </summary>
		public class Site : ActivityLogMessages
		{
			public Site() : base(Subsystem.System, ActivityLogMessagesRes.Site) { }
		}

		public class ProjectGroup : ActivityLogMessages
		{
			public ProjectGroup() : base(Subsystem.ProjectManagement, ActivityLogMessagesRes.ProjectGroup) { }
		}

		public class Project : ActivityLogMessages
		{
			public Project() : base(Subsystem.ProjectManagement, ActivityLogMessagesRes.Project) { }
		}

		public class Location : ActivityLogMessages
		{
			public Location() : base(Subsystem.InstrumentManagement, ActivityLogMessagesRes.Location) { }
		}

		public class Instrument : ActivityLogMessages
		{
			/// <summary>
			/// A constant, so other code can name the instrument subsystem without creating an
			/// instance.
			/// </summary>
			public const Subsystem SubsystemName = Subsystem.Instrument;

			/// <summary>
			/// These three static texts are returned unformatted and are not among the
			/// IEntityLogMessages members the base supplies.
			/// </summary>
			public static string Locked { get { return ActivityLogMessagesRes.InstrumentLocked; } }
			public static string Unlocked { get { return ActivityLogMessagesRes.InstrumentUnlocked; } }
			public static string Configured { get { return ActivityLogMessagesRes.InstrumentConfigured; } }

			public Instrument() : base(SubsystemName, ActivityLogMessagesRes.Instrument) { }
		}

		public class Controller : ActivityLogMessages
		{
			public Controller() : base(Subsystem.InstrumentController, ActivityLogMessagesRes.Controller) { }
		}

		public class Driver : ActivityLogMessages
		{
			public Driver() : base(Subsystem.System, ActivityLogMessagesRes.Driver) { }
		}

		public class Application : ActivityLogMessages
		{
			public Application() : base(Subsystem.System, ActivityLogMessagesRes.Application) { }
		}

		public class Printer : ActivityLogMessages
		{
			public Printer() : base(Subsystem.Printer, ActivityLogMessagesRes.Printer) { }
		}

		public class PrintServer : ActivityLogMessages
		{
			public PrintServer() : base(Subsystem.Printer, ActivityLogMessagesRes.PrintServer) { }
		}
	}
}
