/*
 * Raised when a required instrument argument is null. The inner-only constructor reuses the
 * wrapped exception's message and therefore needs a non-null argument.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class InstrumentNullNotAllowedException : SharedServicesException
    {
        public InstrumentNullNotAllowedException()
        {
        }

        public InstrumentNullNotAllowedException(string message) : base(message)
        {
        }

        public InstrumentNullNotAllowedException(string message, Exception inner) : base(message, inner)
        {
        }

        public InstrumentNullNotAllowedException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
