/*
 * Data-format error for an object of the wrong type. It derives from the data-format base, so
 * handlers for that base also catch it.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class WrongDataObjectTypeException : DataFormatException
    {
        public WrongDataObjectTypeException()
        {
        }

        public WrongDataObjectTypeException(string message) : base(message)
        {
        }

        public WrongDataObjectTypeException(string message, Exception e) : base(message, e)
        {
        }

        public WrongDataObjectTypeException(Exception e) : base(e.Message, e)
        {
        }
    }
}
