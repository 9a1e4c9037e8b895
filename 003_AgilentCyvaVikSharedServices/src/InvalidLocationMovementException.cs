/*
 * Raised when a location cannot be moved as requested. The constructor that takes only an inner
 * exception copies that exception's message, so inner must not be null.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class InvalidLocationMovementException : SharedServicesException
    {
        public InvalidLocationMovementException()
        {
        }

        public InvalidLocationMovementException(string message) : base(message)
        {
        }

        public InvalidLocationMovementException(string message, Exception inner) : base(message, inner)
        {
        }

        public InvalidLocationMovementException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
