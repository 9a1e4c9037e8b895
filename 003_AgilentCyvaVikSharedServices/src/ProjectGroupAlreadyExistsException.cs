/*
 * Raised when a project group being created duplicates an existing one. The inner-only constructor
 * builds its message from the wrapped exception, which must not be null.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class ProjectGroupAlreadyExistsException : SharedServicesException
    {
        public ProjectGroupAlreadyExistsException()
        {
        }

        public ProjectGroupAlreadyExistsException(string message) : base(message)
        {
        }

        public ProjectGroupAlreadyExistsException(string message, Exception inner) : base(message, inner)
        {
        }

        public ProjectGroupAlreadyExistsException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
