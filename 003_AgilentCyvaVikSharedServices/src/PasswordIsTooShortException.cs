/*
 * The new password is shorter than the security policy's minimum length.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class PasswordIsTooShortException : SharedServicesException
    {
        public PasswordIsTooShortException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
