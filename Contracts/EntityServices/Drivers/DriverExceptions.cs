/*
 * Declares the errors of instrument driver operations; only the not-found error also accepts a
 * plain message, besides its empty and wrapping constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.EntityServices.Drivers
{
    /// <summary>The instrument driver does not exist.</summary>
    [Serializable]
    public class InstrumentDriverNotFoundException : EntityNotFoundException
    {
        public InstrumentDriverNotFoundException()
        {
        }

        /// <summary>
        /// For failures that have no lower-level error to wrap; the message text is supplied by the
        /// caller.
        /// </summary>
        public InstrumentDriverNotFoundException(string message) : base(message)
        {
        }

        /// <summary>
        /// Passes inner.Message on as the message, so a null inner throws a NullReferenceException
        /// before the base constructor runs.
        /// </summary>
        public InstrumentDriverNotFoundException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected InstrumentDriverNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>An instrument driver with the same name or key exists already.</summary>
    [Serializable]
    public class InstrumentDriverAlreadyExistsException : EntityServicesException
    {
        public InstrumentDriverAlreadyExistsException(Exception inner) : base(inner.Message, inner)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data; the message and inner exception come back
        /// through the base.
        /// </summary>
        protected InstrumentDriverAlreadyExistsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>A required field of the instrument driver is empty.</summary>
    [Serializable]
    public class InstrumentDriverNullNotAllowedException : EntityServicesException
    {
        public InstrumentDriverNullNotAllowedException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected InstrumentDriverNullNotAllowedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
