/*
 * Signals a duplicate instrument on creation. It derives from the root type, and its inner-only
 * constructor copies the wrapped exception's message, so inner must not be null.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class InstrumentAlreadyExistsException : SharedServicesException
    {
        public InstrumentAlreadyExistsException()
        {
        }

        public InstrumentAlreadyExistsException(string message) : base(message)
        {
        }

        public InstrumentAlreadyExistsException(string message, Exception inner) : base(message, inner)
        {
        }

        public InstrumentAlreadyExistsException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
