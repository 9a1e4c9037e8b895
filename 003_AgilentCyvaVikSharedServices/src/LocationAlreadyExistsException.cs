/*
 * Signals a duplicate location on creation. It derives from the root type, and its inner-only
 * constructor copies the wrapped exception's message, which must not be null.
 */
using System;

namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class LocationAlreadyExistsException : SharedServicesException
    {
        public LocationAlreadyExistsException()
        {
        }

        public LocationAlreadyExistsException(string message) : base(message)
        {
        }

        public LocationAlreadyExistsException(string message, Exception inner) : base(message, inner)
        {
        }

        public LocationAlreadyExistsException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
