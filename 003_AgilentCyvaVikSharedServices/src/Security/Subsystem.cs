/*
 * Security subsystems with fixed values; None, zero, is the default.
 */
namespace Agilent.CyvaVik.SharedServices.Security
{
	public enum Subsystem
	{
		None = 0,

		Administrative = 1,

		Instrument = 2,

		Project = 3
	}
}
