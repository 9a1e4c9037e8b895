using Agilent.CyvaVik.SharedServices.Notification;

namespace Agilent.CyvaVik.SharedServices
{
	/// <summary>
	/// Models that notifying entities are activity log entries paired with the ability to be notified
	/// </summary>
	public interface INotifyingEntity : ILoggable
	{
		/// <summary>
		/// Notify the designated parties of a named event occurred on this object.
		/// </summary>
		/// <param name="eventName">The name of the event</param>
		/// <param name="detailedMessage">A detailed message providing additional information about the click</param>
		void Notify(string eventName, string detailedMessage);


        /// <summary>
        /// Notify the designated parties of a named event occurred on this object.
        /// </summary>
        /// <param name="eventName">The name of the event</param>
        /// <param name="detailedMessage">A detailed message providing additional information about the click</param>
        /// <param name="additionalRecipients">A list of additional receipients.</param>
        void Notify(string eventName, string detailedMessage, NotificationTarget[] additionalRecipients);

        /// <summary>
        /// Gets a list of notifications for this object
        /// </summary>
        EntityNotifications Notifications { get; }
        
        /// <summary>
        /// Gets the unique identifier for this object.
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Gets the name of this object.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets a description of this object.
        /// </summary>
        string Description { get; }
    }
}
