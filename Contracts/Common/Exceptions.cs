using System;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.Exceptions
{
    /// <summary>
    /// A value that must be given is missing.
    /// </summary>
    [Serializable]
    public class NullNotAllowedException : Exception
    {
        public NullNotAllowedException()
        {
        }

        public NullNotAllowedException(string message) : base(message)
        {
        }

        public NullNotAllowedException(string message, Exception inner) : base(message, inner)
        {
        }

        protected NullNotAllowedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// The server is under maintenance and takes no calls; the client libraries catch it under this name or as
    /// the derived Agilent.CyvaVik.SharedServices.Exceptions type.
    /// </summary>
    [Serializable]
    public class ServerIsUnderMaintenanceException : Exception
    {
        public ServerIsUnderMaintenanceException()
        {
        }

        public ServerIsUnderMaintenanceException(string message) : base(message)
        {
        }

        public ServerIsUnderMaintenanceException(string message, Exception inner) : base(message, inner)
        {
        }

        protected ServerIsUnderMaintenanceException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// The server has no free licence for the call (see the derived Agilent.CyvaVik.SharedServices.Exceptions type).
    /// </summary>
    [Serializable]
    public class NotEnoughLicensesException : Exception
    {
        public NotEnoughLicensesException()
        {
        }

        public NotEnoughLicensesException(string message) : base(message)
        {
        }

        public NotEnoughLicensesException(string message, Exception inner) : base(message, inner)
        {
        }

        protected NotEnoughLicensesException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
