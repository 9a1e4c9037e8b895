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
        public NullNotAllowedException(string message) : base(message)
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
        protected NotEnoughLicensesException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
