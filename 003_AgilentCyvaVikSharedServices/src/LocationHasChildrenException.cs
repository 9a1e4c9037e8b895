/*
 * Signals that a location still has children, which blocks the requested change. The inner-only
 * constructor takes its message from the wrapped exception.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class LocationHasChildrenException : SharedServicesException
    {
        public LocationHasChildrenException()
        {
        }

        public LocationHasChildrenException(string message) : base(message)
        {
        }

        public LocationHasChildrenException(string message, Exception inner) : base(message, inner)
        {
        }

        public LocationHasChildrenException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
