/*
 * Raised when a project group cannot be moved as requested. The inner-only constructor takes its
 * message from the wrapped exception, so that argument must not be null.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class InvalidProjectGroupMovementException : SharedServicesException
    {
        public InvalidProjectGroupMovementException()
        {
        }

        public InvalidProjectGroupMovementException(string message) : base(message)
        {
        }

        public InvalidProjectGroupMovementException(string message, Exception inner) : base(message, inner)
        {
        }

        public InvalidProjectGroupMovementException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
