/*
 * A security principal, identified by a numeric id and a name.
 */
namespace Agilent.CyvaVik.SharedServices.Security
{
	public interface IPrincipal
	{
		int PrincipalId { get; }
		string Name { get; }
	}
}
