/*
 * Missing-instrument-controller error under the not-found base. Callers can catch it on its own or
 * together with every other missing-record error, and the inner-only constructor reuses the
 * message of inner.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class InstrumentControllerNotFoundException : EntityNotFoundException
    {
        public InstrumentControllerNotFoundException()
        {
        }

        public InstrumentControllerNotFoundException(string message) : base(message)
        {
        }

        public InstrumentControllerNotFoundException(string message, Exception inner) : base(message, inner)
        {
        }

        public InstrumentControllerNotFoundException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
