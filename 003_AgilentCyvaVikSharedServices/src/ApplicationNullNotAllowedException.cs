/*
 * Raised when a required application argument is null. The inner-only constructor copies the
 * wrapped exception's message, so inner must not be null.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class ApplicationNullNotAllowedException : SharedServicesException
    {
        public ApplicationNullNotAllowedException()
        {
        }

        public ApplicationNullNotAllowedException(string message) : base(message)
        {
        }

        public ApplicationNullNotAllowedException(string message, Exception inner) : base(message, inner)
        {
        }

        public ApplicationNullNotAllowedException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
