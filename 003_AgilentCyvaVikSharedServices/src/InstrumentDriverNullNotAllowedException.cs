/*
 * Raised when a required instrument driver argument is null. All four constructors forward to the
 * root type, and the inner-only one needs a non-null inner for its message.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class InstrumentDriverNullNotAllowedException : SharedServicesException
    {
        public InstrumentDriverNullNotAllowedException()
        {
        }

        public InstrumentDriverNullNotAllowedException(string message) : base(message)
        {
        }

        public InstrumentDriverNullNotAllowedException(string message, Exception inner) : base(message, inner)
        {
        }

        public InstrumentDriverNullNotAllowedException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
