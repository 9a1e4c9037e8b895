using System;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.EntityServices.Printers
{
    /// <summary>The printer does not exist.</summary>
    [Serializable]
    public class PrinterNotFoundException : EntityNotFoundException
    {
        public PrinterNotFoundException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected PrinterNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>A printer with the same name or key exists already.</summary>
    [Serializable]
    public class PrinterAlreadyExistsException : EntityServicesException
    {
        public PrinterAlreadyExistsException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected PrinterAlreadyExistsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>A required field of the printer is empty.</summary>
    [Serializable]
    public class PrinterNullNotAllowedException : EntityServicesException
    {
        public PrinterNullNotAllowedException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected PrinterNullNotAllowedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>The print server does not exist.</summary>
    [Serializable]
    public class PrintServerNotFoundException : EntityNotFoundException
    {
        public PrintServerNotFoundException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected PrintServerNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>A print server with the same name or key exists already.</summary>
    [Serializable]
    public class PrintServerAlreadyExistsException : EntityServicesException
    {
        public PrintServerAlreadyExistsException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected PrintServerAlreadyExistsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>A required field of the print server is empty.</summary>
    [Serializable]
    public class PrintServerNullNotAllowedException : EntityServicesException
    {
        public PrintServerNullNotAllowedException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected PrintServerNullNotAllowedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
