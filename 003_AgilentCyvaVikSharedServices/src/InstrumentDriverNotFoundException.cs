/*
 * Missing-instrument-driver error under the not-found base. Callers can handle it alone or with
 * the other missing-record errors, and the inner-only constructor reuses the message of inner.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class InstrumentDriverNotFoundException : EntityNotFoundException
    {
        public InstrumentDriverNotFoundException()
        {
        }

        public InstrumentDriverNotFoundException(string message) : base(message)
        {
        }

        public InstrumentDriverNotFoundException(string message, Exception inner) : base(message, inner)
        {
        }

        public InstrumentDriverNotFoundException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
