/*
 * Signals a duplicate printer on creation. The inner-only constructor copies the wrapped
 * exception's message, so its argument must not be null.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class PrinterAlreadyExistsException : SharedServicesException
    {
        public PrinterAlreadyExistsException()
        {
        }

        public PrinterAlreadyExistsException(string message) : base(message)
        {
        }

        public PrinterAlreadyExistsException(string message, Exception inner) : base(message, inner)
        {
        }

        public PrinterAlreadyExistsException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
