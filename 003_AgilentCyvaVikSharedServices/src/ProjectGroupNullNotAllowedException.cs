/*
 * Raised when a required project group argument is null. It offers four constructors, and the
 * inner-only one reuses the wrapped exception's message.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class ProjectGroupNullNotAllowedException : SharedServicesException
    {
        public ProjectGroupNullNotAllowedException()
        {
        }

        public ProjectGroupNullNotAllowedException(string message) : base(message)
        {
        }

        public ProjectGroupNullNotAllowedException(string message, Exception inner) : base(message, inner)
        {
        }

        public ProjectGroupNullNotAllowedException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
