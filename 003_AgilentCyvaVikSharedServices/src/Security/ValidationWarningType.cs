namespace Agilent.CyvaVik.SharedServices.Security
{
	/// <summary>
	/// Types of validation warnings, produced by Security Service.
	/// </summary>
	public enum ValidationWarningType
	{
		/// <summary>
		/// Default value.
		/// </summary>
		None,

		InaccessibleChild,

		InaccessibleParent
	}
}
