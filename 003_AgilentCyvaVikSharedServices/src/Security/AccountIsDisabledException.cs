using System;

namespace Agilent.CyvaVik.SharedServices.Security
{
	/// <summary>
	/// Represents the exception that is thrown when a user account has been disabled.
	/// </summary>
	[Serializable]
	public class AccountIsDisabledException : UserAuthenticationException
	{
		/// <summary>
		/// Creates a new instance with the given message.
		/// </summary>
		/// <param name="message">Error message</param>
		public AccountIsDisabledException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Creates a new instance with the given message and inner exception.
		/// </summary>
		/// <param name="message">Error message</param>
		/// <param name="innerException">Inner exception</param>
		public AccountIsDisabledException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
