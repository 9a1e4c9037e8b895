/*
 * Declares the errors of instrument and location operations; the two not-found errors derive from
 * EntityNotFoundException, while duplicates, empty required fields, deleting a location with
 * children and invalid moves derive directly from EntityServicesException.
 */
using System;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.EntityServices.Instruments
{
    /// <summary>The instrument does not exist.</summary>
    [Serializable]
    public class InstrumentNotFoundException : EntityNotFoundException
    {
        /// <summary>
        /// Takes over the inner error's message and keeps that error as InnerException; this class
        /// has no parameterless or message-only constructor.
        /// </summary>
        public InstrumentNotFoundException(Exception inner) : base(inner.Message, inner)
        {
        }

        /// <summary>
        /// Runtime serialization calls this to rebuild the exception; with no fields of its own,
        /// the base restores the message and inner exception.
        /// </summary>
        protected InstrumentNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>An instrument with the same name or key exists already.</summary>
    [Serializable]
    public class InstrumentAlreadyExistsException : EntityServicesException
    {
        public InstrumentAlreadyExistsException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected InstrumentAlreadyExistsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>A required field of the instrument is empty.</summary>
    [Serializable]
    public class InstrumentNullNotAllowedException : EntityServicesException
    {
        public InstrumentNullNotAllowedException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected InstrumentNullNotAllowedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>The location does not exist.</summary>
    [Serializable]
    public class LocationNotFoundException : EntityNotFoundException
    {
        /// <summary>
        /// Wraps a lower-level error; as a subclass of EntityNotFoundException it is caught by
        /// handlers for any missing entity.
        /// </summary>
        public LocationNotFoundException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected LocationNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>A location with the same name or key exists already.</summary>
    [Serializable]
    public class LocationAlreadyExistsException : EntityServicesException
    {
        /// <summary>
        /// Reuses the wrapped error's message, so the text shown comes from the lower layer.
        /// </summary>
        public LocationAlreadyExistsException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected LocationAlreadyExistsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>A required field of the location is empty.</summary>
    [Serializable]
    public class LocationNullNotAllowedException : EntityServicesException
    {
        public LocationNullNotAllowedException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected LocationNullNotAllowedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>The location cannot be deleted while it has children.</summary>
    [Serializable]
    public class LocationHasChildrenException : EntityServicesException
    {
        /// <summary>
        /// Like the other errors here, it needs a non-null inner exception, since inner.Message is
        /// read before the base constructor runs.
        /// </summary>
        public LocationHasChildrenException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected LocationHasChildrenException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>The location cannot be moved there.</summary>
    [Serializable]
    public class InvalidLocationMovementException : EntityServicesException
    {
        /// <summary>
        /// Built only from a wrapped error; the class has no constructor that takes a message of
        /// its own.
        /// </summary>
        public InvalidLocationMovementException(Exception inner) : base(inner.Message, inner)
        {
        }

        /// <summary>
        /// Lets the exception cross a serialization boundary; the base class restores the message
        /// and inner exception.
        /// </summary>
        protected InvalidLocationMovementException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
