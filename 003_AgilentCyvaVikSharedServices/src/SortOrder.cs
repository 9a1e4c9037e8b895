namespace Agilent.CyvaVik.SharedServices
{
	/// <summary>
	/// Describes row sort order.
	/// </summary>
	public enum SortOrder
	{
		Descending,
		Ascending
	}
}
