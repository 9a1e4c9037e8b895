using System;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.Security
{
    /// <summary>
    /// The caller could not be authenticated: wrong name or password, or no valid ticket.
    /// </summary>
    [Serializable]
    public class AuthenticationException : Exception
    {
        public AuthenticationException()
        {
        }

        public AuthenticationException(string message) : base(message)
        {
        }

        protected AuthenticationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// The user's account is disabled.
    /// </summary>
    [Serializable]
    public class UserIsDisabledException : AuthenticationException
    {
        public UserIsDisabledException()
        {
        }

        public UserIsDisabledException(string message) : base(message)
        {
        }

        protected UserIsDisabledException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// The user's account is blocked for a while after too many failed sign-ins.
    /// </summary>
    [Serializable]
    public class UserIsTemporarilyBlockedException : AuthenticationException
    {
        public UserIsTemporarilyBlockedException()
        {
        }

        public UserIsTemporarilyBlockedException(string message) : base(message)
        {
        }

        protected UserIsTemporarilyBlockedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// The caller lacks a permission that the operation needs.
    /// </summary>
    [Serializable]
    public class AuthorizationException : Exception
    {
        public AuthorizationException(string message) : base(message)
        {
        }

        protected AuthorizationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// The operation would break the security configuration.
    /// </summary>
    [Serializable]
    public class InvalidSecurityOperationException : Exception
    {
        public InvalidSecurityOperationException(string message) : base(message)
        {
        }

        protected InvalidSecurityOperationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// The new password is shorter than the security policy allows.
    /// </summary>
    [Serializable]
    public class PasswordIsTooShortException : Exception
    {
        public PasswordIsTooShortException(string message) : base(message)
        {
        }

        protected PasswordIsTooShortException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// The new password equals the old one.
    /// </summary>
    [Serializable]
    public class PasswordMustBeNewException : Exception
    {
        public PasswordMustBeNewException(string message) : base(message)
        {
        }

        protected PasswordMustBeNewException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// The membership provider has no such user.
    /// </summary>
    [Serializable]
    public class UserNotFoundException : Exception
    {
        public UserNotFoundException()
        {
        }

        public UserNotFoundException(string message) : base(message)
        {
        }

        protected UserNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// The membership provider has no such group.
    /// </summary>
    [Serializable]
    public class GroupNotFoundException : Exception
    {
        public GroupNotFoundException()
        {
        }

        public GroupNotFoundException(string message) : base(message)
        {
        }

        protected GroupNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// A user of that name exists already.
    /// </summary>
    [Serializable]
    public class UserAlreadyExistsException : Exception
    {
        public UserAlreadyExistsException(string message) : base(message)
        {
        }

        public UserAlreadyExistsException(string message, Exception inner) : base(message, inner)
        {
        }

        protected UserAlreadyExistsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// A group of that name exists already.
    /// </summary>
    [Serializable]
    public class GroupAlreadyExistsException : Exception
    {
        public GroupAlreadyExistsException(string message) : base(message)
        {
        }

        public GroupAlreadyExistsException(string message, Exception inner) : base(message, inner)
        {
        }

        protected GroupAlreadyExistsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// A role of that name exists already.
    /// </summary>
    [Serializable]
    public class RoleAlreadyExistsException : Exception
    {
        public RoleAlreadyExistsException(string message) : base(message)
        {
        }

        protected RoleAlreadyExistsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// The user is not mapped into the security configuration.
    /// </summary>
    [Serializable]
    public class UserIsNotMappedException : Exception
    {
        public UserIsNotMappedException(string message) : base(message)
        {
        }

        protected UserIsNotMappedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// The user or group is mapped already.
    /// </summary>
    [Serializable]
    public class UserAlreadyMappedException : Exception
    {
        public UserAlreadyMappedException(string message) : base(message)
        {
        }

        protected UserAlreadyMappedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// The active membership provider does not allow the operation (its users are read-only).
    /// </summary>
    [Serializable]
    public class OperationNotAllowedByProvider : Exception
    {
        public OperationNotAllowedByProvider()
        {
        }

        public OperationNotAllowedByProvider(string message) : base(message)
        {
        }

        protected OperationNotAllowedByProvider(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
