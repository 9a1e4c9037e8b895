/*
 * Three exception types form one chain: SecurityException derives from SharedServicesException,
 * UserAuthenticationException from SecurityException, and AccountIsTemporarilyBlockedException
 * from UserAuthenticationException. Every constructor passes its arguments straight up, so the
 * message and inner exception are held by the base types. A handler that catches SecurityException
 * therefore also catches both sign-in failures. Only UserAuthenticationException's parameterless
 * constructor supplies a default message, taken from the Errors resources. The locked-account type
 * always requires a message from its caller.
 */
using System;
using Agilent.CyvaVik.SharedServices.Properties;

namespace Agilent.CyvaVik.SharedServices.Security
{
    /// <summary>
    /// The constructors are internal, so code outside this assembly cannot create or subclass this
    /// type directly, but it can catch it.
    /// </summary>
    public class SecurityException : SharedServicesException
    {
        internal SecurityException() : base() { }
        /// <summary>
        /// Wraps ex without a message of its own, so the resulting text is decided by
        /// SharedServicesException.
        /// </summary>
        internal SecurityException(Exception ex) : base(ex) { }
        internal SecurityException(string message) : base(message) { }
        /// <summary>
        /// The two-argument constructors of both subclasses end up here, handing on the message and
        /// the inner exception unchanged.
        /// </summary>
        internal SecurityException(string message, Exception ex) : base(message, ex) { }
    }

    /// <summary>
    /// Thrown when authentication of a user fails.
    /// </summary>
    [Serializable()]
    public class UserAuthenticationException : SecurityException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserAuthenticationException"/> class.
        /// </summary>
        public UserAuthenticationException()
            : base(Errors.NotAuthenticated)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserAuthenticationException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public UserAuthenticationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserAuthenticationException"/> class.
        /// </summary>
        /// <param name="innerException">The inner exception.</param>
        public UserAuthenticationException(Exception innerException)
            : base(innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserAuthenticationException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public UserAuthenticationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Exception thrown due to Account temporarily blocked
    /// </summary>
    [Serializable()]
    public class AccountIsTemporarilyBlockedException : UserAuthenticationException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AccountIsTemporarilyBlockedException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public AccountIsTemporarilyBlockedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountIsTemporarilyBlockedException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public AccountIsTemporarilyBlockedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
