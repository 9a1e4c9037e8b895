using System;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.EntityServices
{
    /// <summary>Base of the errors that the entity service reports.</summary>
    [Serializable]
    public class EntityServicesException : Exception
    {
        public EntityServicesException()
        {
        }

        public EntityServicesException(string message) : base(message)
        {
        }

        public EntityServicesException(string message, Exception inner) : base(message, inner)
        {
        }

        protected EntityServicesException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>The entity does not exist.</summary>
    [Serializable]
    public class EntityNotFoundException : EntityServicesException
    {
        public EntityNotFoundException()
        {
        }

        public EntityNotFoundException(string message) : base(message)
        {
        }

        public EntityNotFoundException(Exception inner) : base(inner.Message, inner)
        {
        }

        public EntityNotFoundException(string message, Exception inner) : base(message, inner)
        {
        }

        protected EntityNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>The entity was changed by someone else since it was read.</summary>
    [Serializable]
    public class EntityIsOutOfDateException : EntityServicesException
    {
        public EntityIsOutOfDateException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected EntityIsOutOfDateException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>Stored data has not the expected format.</summary>
    [Serializable]
    public class DataFormatException : EntityServicesException
    {
        public DataFormatException(string message) : base(message)
        {
        }

        protected DataFormatException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>A stored named value has not the expected type or format.</summary>
    [Serializable]
    public class WrongMetadataFormatException : DataFormatException
    {
        public WrongMetadataFormatException(string message) : base(message)
        {
        }

        protected WrongMetadataFormatException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>The record is not of the entity type that the operation expects.</summary>
    [Serializable]
    public class WrongDataObjectTypeException : DataFormatException
    {
        public WrongDataObjectTypeException(string message) : base(message)
        {
        }

        protected WrongDataObjectTypeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
