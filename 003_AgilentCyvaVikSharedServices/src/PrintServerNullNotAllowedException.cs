/*
 * Raised when a required print server argument is null. The constructors forward to the root type,
 * and the inner-only one takes its message from inner, which must not be null.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class PrintServerNullNotAllowedException : SharedServicesException
    {
        public PrintServerNullNotAllowedException()
        {
        }

        public PrintServerNullNotAllowedException(string message) : base(message)
        {
        }

        public PrintServerNullNotAllowedException(string message, Exception inner) : base(message, inner)
        {
        }

        public PrintServerNullNotAllowedException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
