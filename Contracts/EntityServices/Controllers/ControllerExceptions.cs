/*
 * Declares the errors of instrument controller operations; the not-found error derives from
 * EntityNotFoundException and the others directly from EntityServicesException, so a caller can
 * catch all not-found cases of any entity type together.
 */
using System;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.EntityServices.Controllers
{
    /// <summary>The instrument controller does not exist.</summary>
    [Serializable]
    public class InstrumentControllerNotFoundException : EntityNotFoundException
    {
        public InstrumentControllerNotFoundException()
        {
        }

        /// <summary>
        /// Wraps a lower-level error, taking over its message and keeping it as the inner
        /// exception.
        /// </summary>
        public InstrumentControllerNotFoundException(Exception inner) : base(inner.Message, inner)
        {
        }

        /// <summary>
        /// Used when the exception is deserialized; the class adds no fields, so the base restores
        /// everything and no GetObjectData override is needed.
        /// </summary>
        protected InstrumentControllerNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>An instrument controller with the same name or key exists already.</summary>
    [Serializable]
    public class InstrumentControllerAlreadyExistsException : EntityServicesException
    {
        public InstrumentControllerAlreadyExistsException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected InstrumentControllerAlreadyExistsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>A required field of the instrument controller is empty.</summary>
    [Serializable]
    public class InstrumentControllerNullNotAllowedException : EntityServicesException
    {
        public InstrumentControllerNullNotAllowedException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected InstrumentControllerNullNotAllowedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>The controller still has instruments.</summary>
    [Serializable]
    public class InstrumentControllerCannotBeDeleted : EntityServicesException
    {
        /// <summary>
        /// Unlike the other controller errors, this one takes its message text directly and has no
        /// inner exception.
        /// </summary>
        public InstrumentControllerCannotBeDeleted(string message) : base(message)
        {
        }

        protected InstrumentControllerCannotBeDeleted(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
