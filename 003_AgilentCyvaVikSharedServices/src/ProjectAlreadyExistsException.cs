/*
 * Raised when a project being created duplicates an existing one. The inner-only constructor
 * copies the wrapped exception's message and so requires a non-null argument.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class ProjectAlreadyExistsException : SharedServicesException
    {
        public ProjectAlreadyExistsException()
        {
        }

        public ProjectAlreadyExistsException(string message) : base(message)
        {
        }

        public ProjectAlreadyExistsException(string message, Exception inner) : base(message, inner)
        {
        }

        public ProjectAlreadyExistsException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
