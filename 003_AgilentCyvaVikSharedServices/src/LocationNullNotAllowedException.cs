/*
 * Raised when a required location argument is null. The constructors forward to the root type, and
 * the inner-only one takes its message from inner, which must not be null.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class LocationNullNotAllowedException : SharedServicesException
    {
        public LocationNullNotAllowedException()
        {
        }

        public LocationNullNotAllowedException(string message) : base(message)
        {
        }

        public LocationNullNotAllowedException(string message, Exception inner) : base(message, inner)
        {
        }

        public LocationNullNotAllowedException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
