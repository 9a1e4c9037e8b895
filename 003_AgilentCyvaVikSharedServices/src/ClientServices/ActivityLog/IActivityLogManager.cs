using Agilent.CyvaVik.SharedServices;

namespace Agilent.CyvaVik.SharedServices.ClientServices.ActivityLog
{
	/// <summary>
	/// Provides methods for logging events through Activity Log service.
	/// </summary>
	public interface IActivityLogManager
	{
        /// <summary>
        /// Saves an event to the log table
        /// </summary>
        /// <param name="eventLevel">Level of the event, should correlate to Activity Log logging thresholds.</param>
        /// <param name="objectId">Identifier of the object which is related to the event.</param>
        /// <param name="subsystem">Identifies Activity Log subsystem, to which the event belongs.</param>
        /// <param name="details">Describes particular details, related to the event.</param>
        /// <param name="description">Gives a short description of the event in one sentance.</param>
        void LogEvent(EventLevel eventLevel, string objectId, ActivityLogSubsystem subsystem, string details, string description);
	}
}
