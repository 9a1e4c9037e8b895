/*
 * The security service refused an operation that its rules don't allow.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class InvalidSecurityOperationException : SharedServicesException
    {
        public InvalidSecurityOperationException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
