namespace Agilent.CyvaVik.SharedServices
{
	/// <summary>
	/// Denotes the persistent state of an object
	/// </summary>
	public enum EntityPersistentState
	{
		/// <summary>
		/// The entity is not accessible (for example: Cannot resolve argument).
		/// </summary>
		Inaccessible,

		/// <summary>
		/// The entity does not exist in persisted repository.
		/// </summary>
		DoesNotExist,

		/// <summary>
		/// The entity is upto date with the persisted repository.
		/// </summary>
		UpToDate,

		/// <summary>
		/// The entity is out of date of the entity in the persisted repository.
		/// </summary>
		OutOfDate
	}
}
