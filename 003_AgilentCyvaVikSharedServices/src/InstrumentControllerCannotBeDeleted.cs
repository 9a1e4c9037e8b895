/*
 * Reports that an instrument controller cannot be deleted. It derives directly from the root type,
 * and its inner-only constructor copies the wrapped exception's message, so inner cannot be null.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class InstrumentControllerCannotBeDeleted : SharedServicesException
    {
        public InstrumentControllerCannotBeDeleted()
        {
        }

        public InstrumentControllerCannotBeDeleted(string message) : base(message)
        {
        }

        public InstrumentControllerCannotBeDeleted(string message, Exception inner)
            : base(message, inner)
        {
        }

        public InstrumentControllerCannotBeDeleted(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
