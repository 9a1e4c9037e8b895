namespace Agilent.CyvaVik.SharedServices
{
	/// <summary>
	/// Denotes the column returned by the activity log web service
	/// </summary>
	public enum ActivityLogColumn
	{
		/// <summary>
		/// The time of the activity
		/// </summary>
		Time,

		/// <summary>
		/// The name of the user executing the activity
		/// </summary>
		UserLogin,

		/// <summary>
		/// The name of the computer on which the activity occurred
		/// </summary>
		ComputerName,

		/// <summary>
		/// The user oriented description of the activity
		/// </summary>
		Description
	}
}
