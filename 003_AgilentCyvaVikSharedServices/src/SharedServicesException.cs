/*
 * Root of the service's error hierarchy: every exception type here derives from it, so one catch
 * clause can handle any of them.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class SharedServicesException : Exception
    {
        public SharedServicesException()
        {
        }

        public SharedServicesException
            (string message) : base(message)
        {
        }

        public SharedServicesException
            (string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Reuses the message of inner as its own, so passing a null inner throws
        /// NullReferenceException.
        /// </summary>
        public SharedServicesException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
