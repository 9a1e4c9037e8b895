/*
 * Reports a missing user permission. Like the root type it is marked serializable, and of its four
 * constructors the inner-only one reuses the wrapped exception's message.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class UserPermissionsException : SharedServicesException
    {
        public UserPermissionsException()
        {
        }

        public UserPermissionsException(string message) : base(message)
        {
        }

        public UserPermissionsException(string message, Exception inner) : base(message, inner)
        {
        }

        public UserPermissionsException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
