using System;

namespace Agilent.CyvaVik.SharedServices.Security
{
	[Flags]
	internal enum PrincipalState
	{
		// Specifies that the object was just created.
		Undefined = 0,

		// Specifies that the principal is not created neither in the service nor in AD.
		NotCreatedYet = 1,

		// Specifies that the object is already attached to an AD Item.
		Mapped = 2,

		// Specifies that the object is already attached to a non-AD Item.
		NotMapped = 4,

		// Specifies that the principal is deleted.
		Deleted = 8
	}
}
