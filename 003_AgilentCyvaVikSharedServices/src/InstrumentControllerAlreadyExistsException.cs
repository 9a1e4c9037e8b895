/*
 * Raised when an instrument controller being added already exists. All four constructors forward
 * to the root type, and the inner-only one takes the message of inner, so inner must not be null.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class InstrumentControllerAlreadyExistsException : SharedServicesException
    {
        public InstrumentControllerAlreadyExistsException()
        {
        }

        public InstrumentControllerAlreadyExistsException(string message) : base(message)
        {
        }

        public InstrumentControllerAlreadyExistsException(string message, Exception inner)
            : base(message, inner)
        {
        }

        public InstrumentControllerAlreadyExistsException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
