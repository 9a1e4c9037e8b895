/*
 * Raised when a required printer argument is null. The four constructors forward to the root type,
 * and the inner-only one reuses the wrapped exception's message.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class PrinterNullNotAllowedException : SharedServicesException
    {
        public PrinterNullNotAllowedException()
        {
        }

        public PrinterNullNotAllowedException(string message) : base(message)
        {
        }

        public PrinterNullNotAllowedException(string message, Exception inner) : base(message, inner)
        {
        }

        public PrinterNullNotAllowedException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
