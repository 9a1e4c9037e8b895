/*
 * Reports an invalid project path. Its inner-only constructor chains to the root type's inner-only
 * constructor, which copies the message of inner, so inner must not be null.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class InvalidProjectPathException : SharedServicesException
    {
        public InvalidProjectPathException()
        {
        }

        public InvalidProjectPathException(string message) : base(message)
        {
        }

        public InvalidProjectPathException(string message, Exception inner) : base(message, inner)
        {
        }

        public InvalidProjectPathException(Exception innerException) : base(innerException)
        {
        }
    }
}
