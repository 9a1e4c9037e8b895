/*
 * Data-format error for malformed metadata. It derives from the data-format base, so handlers for
 * that base also catch it.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class WrongMetadataFormatException : DataFormatException
    {
        public WrongMetadataFormatException()
        {
        }

        public WrongMetadataFormatException(string message) : base(message)
        {
        }

        public WrongMetadataFormatException(string message, Exception e) : base(message, e)
        {
        }

        public WrongMetadataFormatException(Exception e) : base(e.Message, e)
        {
        }
    }
}
