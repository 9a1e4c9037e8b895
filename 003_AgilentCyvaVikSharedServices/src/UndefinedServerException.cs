/*
 * Serializable exception that passes a caught exception to SharedServicesException's constructor.
 */
using System;

namespace Agilent.CyvaVik.SharedServices
{
	[Serializable]
	public class UndefinedServerException : SharedServicesException
	{
		internal UndefinedServerException(Exception ex)
			: base(ex)
		{
		}
	}
}
