using System;

namespace Agilent.CyvaVik.SharedServices.Security
{
	/// <summary>
	/// The exception that is thrown when an attempt to remove a user is made and that user is protected.
	/// </summary>
	public class UserCannotBeUnmapedException : SecurityException
	{
		/// <summary>
		/// Constructs a new instance of the <see cref="UserCannotBeUnmapedException"/> class.
		/// </summary>
		public UserCannotBeUnmapedException()
		{
		}

		/// <summary>
		/// Constructs a new instance of the <see cref="UserCannotBeUnmapedException"/> class with the specified 
		/// error message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public UserCannotBeUnmapedException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Constructs a new instance of the <see cref="UserCannotBeUnmapedException"/> class with the specified 
		/// error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="inner">The exception that is the cause of the current exception, or a null reference if no 
		/// inner exception is specified.</param>
		public UserCannotBeUnmapedException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
