/*
 * Missing-instrument error under the not-found base. The inner-only constructor hands the message
 * of inner to the base, so a null inner throws NullReferenceException.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class InstrumentNotFoundException : EntityNotFoundException
    {
        public InstrumentNotFoundException()
        {
        }

        public InstrumentNotFoundException(string message) : base(message)
        {
        }

        public InstrumentNotFoundException(string message, Exception inner) : base(message, inner)
        {
        }

        public InstrumentNotFoundException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
