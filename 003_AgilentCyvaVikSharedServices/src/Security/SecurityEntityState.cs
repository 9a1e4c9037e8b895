using System;
using System.Linq;

namespace Agilent.CyvaVik.SharedServices.Security
{
	[Flags]
	internal enum SecurityEntityState
	{
		// Specifies that the object was just created.
		Undefined = 0,

		// Specifies that the securable entity is not created neither 
		// in SQL Server nor in memory of Security Service.
		NotCreatedYet = 1,

		// Specifies that the object data is already attached 
		// to the SQL Server data, but not to memory of the Security Service.
		Attached = 2,

		// Specifies that the object is marked for deletion from repository.
		Deleted = 4
	}
}
