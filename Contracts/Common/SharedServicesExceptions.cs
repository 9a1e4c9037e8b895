using System;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.SharedServices.Exceptions
{
    /// <summary>
    /// A server-side failure of a shared service.
    /// </summary>
    [Serializable]
    public class SharedServicesServerException : Exception
    {
        public SharedServicesServerException()
        {
        }

        public SharedServicesServerException(string message) : base(message)
        {
        }

        public SharedServicesServerException(string message, Exception inner) : base(message, inner)
        {
        }

        protected SharedServicesServerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// The membership or storage provider (ECM server, Windows domain) cannot be reached.
    /// </summary>
    [Serializable]
    public class ProviderNotAvailableException : Exception
    {
        public ProviderNotAvailableException()
        {
        }

        public ProviderNotAvailableException(string message) : base(message)
        {
        }

        public ProviderNotAvailableException(string message, Exception inner) : base(message, inner)
        {
        }

        protected ProviderNotAvailableException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
