/*
 * Reports a rejected password. Unlike the other types here, it has no parameterless or inner-only
 * constructor, so every instance carries a message.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class InvalidPasswordException : SharedServicesException
    {
        public InvalidPasswordException(string message)
            : base(message)
        {
        }

        public InvalidPasswordException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
