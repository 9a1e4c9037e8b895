namespace Agilent.CyvaVik.SharedServices
{
	/// <summary>
	/// Models entites that can be logged to the system activity log.
	/// </summary>
	public interface ILoggable
	{
		/// <summary>
		/// Log a message to the system activity log.
		/// </summary>
		/// <param name="message">A short message to post to the activity log</param>
		void LogMessage(string message);

        /// <summary>
        /// Log a message to the system activity log.
        /// </summary>
        /// <param name="level">The event level of the message. (Info, Normal, Warning, Error)</param>
        /// <param name="message">A short message to post to the activity log</param>
        /// <param name="details">Detailed description of the event</param>
        void LogMessage(EventLevel level, string message, string details);

        /// <summary>
        /// Log a change to the given aspect of this object to the system activity log.
        /// </summary>
        /// <param name="parameterName">The name of the aspect that changed</param>
        /// <param name="oldValue">The old value of the item</param>
        /// <param name="newValue">The newly assigned value to the item</param>
	    void LogChange(string parameterName, string oldValue, string newValue);
	}
}
