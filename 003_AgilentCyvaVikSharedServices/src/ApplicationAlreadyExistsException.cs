/*
 * Signals that an application being added duplicates an existing one. The inner-only constructor
 * takes its message from the wrapped exception.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class ApplicationAlreadyExistsException : SharedServicesException
    {
        public ApplicationAlreadyExistsException()
        {
        }

        public ApplicationAlreadyExistsException(string message) : base(message)
        {
        }

        public ApplicationAlreadyExistsException(string message, Exception inner) : base(message, inner)
        {
        }

        public ApplicationAlreadyExistsException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
