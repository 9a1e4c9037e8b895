/*
 * Reports a problem with optional projects. The inner-only constructor chains to the root type's
 * inner-only constructor, which reuses the message of inner and needs a non-null argument.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    public class OptionalProjectsException : SharedServicesException
    {
        public OptionalProjectsException()
        {
        }

        public OptionalProjectsException(string message) : base(message)
        {
        }

        public OptionalProjectsException(string message, Exception inner) : base(message, inner)
        {
        }

        public OptionalProjectsException(Exception innerException) : base(innerException)
        {
        }
    }
}
