/*
 * Missing-printer error under the not-found base, so it can be caught along with the other
 * missing-record errors. The inner-only constructor reuses the message of inner.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class PrinterNotFoundException : EntityNotFoundException
    {
        public PrinterNotFoundException()
        {
        }

        public PrinterNotFoundException(string message) : base(message)
        {
        }

        public PrinterNotFoundException(string message, Exception inner) : base(message, inner)
        {
        }

        public PrinterNotFoundException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
