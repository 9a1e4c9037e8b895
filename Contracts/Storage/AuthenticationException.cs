/*
 * Storage-side AuthenticationException, derived from ExternalStorageException. It is distinct from
 * Agilent.CyvaVik.Security.AuthenticationException, so code that imports both namespaces must
 * qualify the name.
 */
using System;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.Storage
{
    /// <summary>
    /// The storage did not accept the account or ticket.
    /// </summary>
    [Serializable]
    public class AuthenticationException : ExternalStorageException
    {
        public AuthenticationException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the storage's own error as InnerException.
        /// </summary>
        public AuthenticationException(string message, Exception inner) : base(message, inner)
        {
        }

        protected AuthenticationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
