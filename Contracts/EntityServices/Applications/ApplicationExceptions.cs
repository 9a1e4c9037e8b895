using System;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.EntityServices.Applications
{
    /// <summary>The application does not exist.</summary>
    [Serializable]
    public class ApplicationNotFoundException : EntityNotFoundException
    {
        public ApplicationNotFoundException()
        {
        }

        public ApplicationNotFoundException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected ApplicationNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            ApplicationKey = info.GetString("ApplicationKey");
        }

        /// <summary>The unique key that was looked up, when the lookup was by key.</summary>
        public string ApplicationKey { get; set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ApplicationKey", ApplicationKey);
        }
    }

    /// <summary>An application with the same name or key exists already.</summary>
    [Serializable]
    public class ApplicationAlreadyExistsException : EntityServicesException
    {
        public ApplicationAlreadyExistsException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected ApplicationAlreadyExistsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>A required field of the application is empty.</summary>
    [Serializable]
    public class ApplicationNullNotAllowedException : EntityServicesException
    {
        public ApplicationNullNotAllowedException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected ApplicationNullNotAllowedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
