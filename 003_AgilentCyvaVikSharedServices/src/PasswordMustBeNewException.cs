/*
 * The new password is one that the user had before.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class PasswordMustBeNewException : SharedServicesException
    {
        public PasswordMustBeNewException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
