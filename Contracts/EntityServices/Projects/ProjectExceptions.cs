using System;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.EntityServices.Projects
{
    /// <summary>The project does not exist.</summary>
    [Serializable]
    public class ProjectNotFoundException : EntityNotFoundException
    {
        public ProjectNotFoundException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected ProjectNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>A project with the same name or key exists already.</summary>
    [Serializable]
    public class ProjectAlreadyExistsException : EntityServicesException
    {
        public ProjectAlreadyExistsException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected ProjectAlreadyExistsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>A required field of the project is empty.</summary>
    [Serializable]
    public class ProjectNullNotAllowedException : EntityServicesException
    {
        public ProjectNullNotAllowedException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected ProjectNullNotAllowedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>The project path is not valid or is in use.</summary>
    [Serializable]
    public class InvalidProjectPathException : EntityServicesException
    {
        public InvalidProjectPathException(string message) : base(message)
        {
        }

        protected InvalidProjectPathException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>The project group does not exist.</summary>
    [Serializable]
    public class ProjectGroupNotFoundException : EntityNotFoundException
    {
        public ProjectGroupNotFoundException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected ProjectGroupNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>A project group with the same name or key exists already.</summary>
    [Serializable]
    public class ProjectGroupAlreadyExistsException : EntityServicesException
    {
        public ProjectGroupAlreadyExistsException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected ProjectGroupAlreadyExistsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>A required field of the project group is empty.</summary>
    [Serializable]
    public class ProjectGroupNullNotAllowedException : EntityServicesException
    {
        public ProjectGroupNullNotAllowedException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected ProjectGroupNullNotAllowedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>The project group cannot be deleted while it has children.</summary>
    [Serializable]
    public class ProjectGroupHasChildrenException : EntityServicesException
    {
        public ProjectGroupHasChildrenException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected ProjectGroupHasChildrenException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>The project group cannot be moved there.</summary>
    [Serializable]
    public class InvalidProjectGroupMovementException : EntityServicesException
    {
        public InvalidProjectGroupMovementException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected InvalidProjectGroupMovementException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
