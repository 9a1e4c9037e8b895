/*
 * The server refused the call because no licence is free.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class NotEnoughLicensesException : SharedServicesException
    {
        public NotEnoughLicensesException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
