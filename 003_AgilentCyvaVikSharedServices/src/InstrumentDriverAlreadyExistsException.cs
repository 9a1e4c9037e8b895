/*
 * Signals that an instrument driver being added already exists. The inner-only constructor copies
 * the wrapped exception's message, so passing null throws NullReferenceException.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class InstrumentDriverAlreadyExistsException : SharedServicesException
    {
        public InstrumentDriverAlreadyExistsException()
        {
        }

        public InstrumentDriverAlreadyExistsException(string message) : base(message)
        {
        }

        public InstrumentDriverAlreadyExistsException(string message, Exception inner)
            : base(message, inner)
        {
        }

        public InstrumentDriverAlreadyExistsException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
