/*
 * Supplies activity-log text for an entity kind: its subsystem, create/update/move/delete messages
 * and localized property names.
 */
using Agilent.CyvaVik.ActivityLog.Data;


namespace Agilent.CyvaVik.EntityServices.Service
{
	public interface IEntityLogMessages
	{
		Subsystem LogSubsystem { get; }

		string CreateMsg { get; }
		string UpdateMsg { get; }
		string MoveMsg { get; }
		string DeleteMsg { get; }

		string GetLocalizedPropertyName(string engName);
	}
}
