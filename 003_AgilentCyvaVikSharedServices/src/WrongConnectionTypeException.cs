/*
 * Reports a wrong connection type. It has no inner-only constructor, so wrapping another exception
 * always needs an explicit message.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    public class WrongConnectionTypeException : SharedServicesException
    {
        public WrongConnectionTypeException()
        {
        }

        public WrongConnectionTypeException(string message) : base(message)
        {
        }

        public WrongConnectionTypeException(string message, Exception e) : base(message, e)
        {
        }
    }
}
