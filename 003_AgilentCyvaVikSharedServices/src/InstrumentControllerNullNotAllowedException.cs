/*
 * Raised when a required instrument controller argument is null. The constructors forward to the
 * root type, and the inner-only one takes its message from inner, which must not be null.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class InstrumentControllerNullNotAllowedException : SharedServicesException
    {
        public InstrumentControllerNullNotAllowedException()
        {
        }

        public InstrumentControllerNullNotAllowedException(string message) : base(message)
        {
        }

        public InstrumentControllerNullNotAllowedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        public InstrumentControllerNullNotAllowedException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
