/*
 * Signals an out-of-date entity. The inner-only constructor reuses the wrapped exception's
 * message, so a null inner throws before construction completes.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class EntityIsOutOfDateException : SharedServicesException
    {
        public EntityIsOutOfDateException()
        {
        }

        public EntityIsOutOfDateException(string message) : base(message)
        {
        }

        public EntityIsOutOfDateException(string message, Exception inner) : base(message, inner)
        {
        }

        public EntityIsOutOfDateException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
