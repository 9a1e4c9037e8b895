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
        public SharedServicesServerException(string message) : base(message)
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

    /// <summary>
    /// The server refuses calls while it is under maintenance.
    /// </summary>
    [Serializable]
    public class ServerIsUnderMaintenanceException : Agilent.CyvaVik.Exceptions.ServerIsUnderMaintenanceException
    {
        protected ServerIsUnderMaintenanceException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// The server has no free licence for the call.
    /// </summary>
    [Serializable]
    public class NotEnoughLicensesException : Agilent.CyvaVik.Exceptions.NotEnoughLicensesException
    {
        protected NotEnoughLicensesException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
