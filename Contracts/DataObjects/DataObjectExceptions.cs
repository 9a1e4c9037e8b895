using System;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.DataObjects
{
    /// <summary>The record (or its parent) does not exist.</summary>
    [Serializable]
    public class DataObjectNotFoundException : Exception
    {
        public DataObjectNotFoundException(string message) : base(message)
        {
        }

        protected DataObjectNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>A record with the same name already exists under the same parent.</summary>
    [Serializable]
    public class DataObjectAlreadyExistsException : Exception
    {
        public DataObjectAlreadyExistsException(string message) : base(message)
        {
        }

        protected DataObjectAlreadyExistsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>The record cannot be deleted while it has children.</summary>
    [Serializable]
    public class DataObjectHasChildrenException : Exception
    {
        public DataObjectHasChildrenException(string message) : base(message)
        {
        }

        protected DataObjectHasChildrenException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>The record cannot be moved there, e.g. under itself or one of its children.</summary>
    [Serializable]
    public class InvalidDataObjectMovementException : Exception
    {
        public InvalidDataObjectMovementException(string message) : base(message)
        {
        }

        protected InvalidDataObjectMovementException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>The record was changed by someone else since it was read.</summary>
    [Serializable]
    public class OptimisticLockException : Exception
    {
        public OptimisticLockException(string message) : base(message)
        {
        }

        protected OptimisticLockException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>The record has no attachment of that name.</summary>
    [Serializable]
    public class AttachmentNotFoundException : Exception
    {
        public AttachmentNotFoundException(string message) : base(message)
        {
        }

        protected AttachmentNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
