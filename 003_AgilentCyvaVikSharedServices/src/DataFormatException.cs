/*
 * Base for data-format errors. The wrong-object-type and wrong-metadata-format exceptions extend
 * it, so one catch clause handles any malformed input.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class DataFormatException : SharedServicesException
    {
        public DataFormatException()
        {
        }

        public DataFormatException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public DataFormatException(string message) : base(message)
        {
        }

        /// <summary>
        /// Adopts the message of e, so e must not be null.
        /// </summary>
        public DataFormatException(Exception e) : base(e.Message, e)
        {
        }
    }
}
