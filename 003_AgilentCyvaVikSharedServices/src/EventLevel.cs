namespace Agilent.CyvaVik.SharedServices
{
	/// <summary>
	/// Denotes the event level
	/// </summary>
	public enum EventLevel
	{
		/// <summary>
		/// Information level
		/// </summary>
		Info,
        /// <summary>
        /// Normal activity
        /// </summary>
        Normal,

		/// <summary>
		/// Warning level
		/// </summary>
		Warning,

		/// <summary>
		/// Error level
		/// </summary>
		Error
	}
}
