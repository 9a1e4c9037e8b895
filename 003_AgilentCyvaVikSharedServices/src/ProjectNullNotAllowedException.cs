/*
 * Raised when a required project argument is null. All constructors forward to the root type, and
 * the inner-only one reuses the wrapped exception's message.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class ProjectNullNotAllowedException : SharedServicesException
    {
        public ProjectNullNotAllowedException()
        {
        }

        public ProjectNullNotAllowedException(string message) : base(message)
        {
        }

        public ProjectNullNotAllowedException(string message, Exception inner) : base(message, inner)
        {
        }

        public ProjectNullNotAllowedException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
