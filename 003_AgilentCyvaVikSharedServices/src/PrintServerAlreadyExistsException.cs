/*
 * Signals a duplicate print server on creation. The inner-only constructor copies the wrapped
 * exception's message, so passing null throws NullReferenceException.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class PrintServerAlreadyExistsException : SharedServicesException
    {
        public PrintServerAlreadyExistsException()
        {
        }

        public PrintServerAlreadyExistsException(string message) : base(message)
        {
        }

        public PrintServerAlreadyExistsException(string message, Exception inner) : base(message, inner)
        {
        }

        public PrintServerAlreadyExistsException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
